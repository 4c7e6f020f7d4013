/*
 * Draws four immediate-mode GUI buttons every frame, and a click switches the assigned
 * CameraControl to index 0, 1, 2 or 3.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
    public CameraControl cameraControl;

    private void OnGUI()
    {
        if (GUILayout.Button("switch to 0"))
        {
            cameraControl.SwitchTo(0);
        }

        if (GUILayout.Button("switch to 1"))
        {
            cameraControl.SwitchTo(1);
        }

        if (GUILayout.Button("switch to 2"))
        {
            cameraControl.SwitchTo(2);
        }

        if (GUILayout.Button("switch to 3"))
        {
            cameraControl.SwitchTo(3);
        }
    }
}
