/*
 * Shows a frames-per-second readout in the top-left corner, averaged over half-second windows. It
 * is green, turns yellow below 30 and red below 10.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    const float UPDATE_INTERVAL = 0.5f;

    float _fps;
    float _accum;
    int _frames;
    float _timeleft;

    // Use this for initialization
    void Start()
    {
        _timeleft = UPDATE_INTERVAL;

        // In non-debug builds the component is switched off, which stops both Update and OnGUI.
        enabled = Debug.isDebugBuild;
    }

    // Update is called once per frame
    void Update()
    {
        _timeleft -= Time.deltaTime;
        // Each frame adds an instantaneous rate, and the window's mean over all its frames becomes
        // _fps. For example, a 0.02 s frame at time scale 1 adds 50.
        _accum += Time.timeScale / Time.unscaledDeltaTime;
        ++_frames;

        if (_timeleft <= 0d)
        {
            _fps = _accum / _frames;
            _timeleft = UPDATE_INTERVAL;
            _accum = 0.0f;
            _frames = 0;
        }
    }

    void OnGUI()
    {
        GUI.color = Color.green;

        if (_fps < 30)
        {
            GUI.color = Color.yellow;
        }

        if (_fps < 10)
        {
            GUI.color = Color.red;
        }

        GUI.Label(new Rect(0.0f, 0.0f, 150.0f, 50.0f), string.Format("{0:F2} fps.", _fps));
    }
}
