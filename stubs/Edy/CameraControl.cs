// Stand-in for Edy's Vehicle Physics CameraControl (plain: remembers the chosen camera).
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public int current;

    public void SwitchTo(int camera)
    {
        current = camera;
    }
}
