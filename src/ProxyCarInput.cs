/*
 * Each frame applies the CarInput base's current power and steer values without reading any
 * device, and shows them in an on-screen label.
 */
using UnityEngine;
using BrireZo.DirtTrackin;

public class ProxyCarInput : CarInput
{

    #region Life Cycle

    private void Update()
    {
        HandleCarForwardPower();
        SteerCar(SteerValue);
    }

    void OnGUI()
    {
        GUI.Label(new Rect(10, 10, 400, 50), string.Format("Proxy car input. Power {0} - Reverse Value {1} - Steer {2}", PowerValue, ReverseValue, SteerValue));
    }

    #endregion
}
