/*
 * Draws a fixed 200×200 button at (200, 200) that erases every saved PlayerPrefs key when pressed.
 */
using UnityEngine;

public class DeletePlayerPrefs : MonoBehaviour
{
    void OnGUI()
    {
        if (GUI.Button(new Rect(200, 200, 200, 200), "DELETE ALL KEYS"))
        {
            PlayerPrefs.DeleteAll();
        }
    }
}
