/*
 * Steers the car from the device accelerometer when the profile chose tilt controls, and routes
 * pedal events into CarInput's power setters.
 */
using UnityEngine;

public class TiltInput : CarInput
{
    public bool TiltControlsEnabled
    {
        get;
        set;
    }

    void Start()
    {
        TiltControlsEnabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.Tilt;

        Debug.Log(string.Format("TiltInput Enabled: {0}", TiltControlsEnabled));
    }

    void OnEnable()
    {
        // Paired with removal in OnDisable, so a disabled component gets no presses and
        // re-enabling does not subscribe twice.
        GasPedal.OnGasPedalPress += SetPower;
        BreakPedal.OnBreakPedalPress += SetReversePower;
    }

    void OnDisable()
    {
        GasPedal.OnGasPedalPress -= SetPower;
        BreakPedal.OnBreakPedalPress -= SetReversePower;
    }

    void Update()
    {
        if (!TiltControlsEnabled)
            return;

        SteerValue = Input.acceleration.x;

        HandleCarForwardPower();

        // For example, tilt x 0.5 with sensitivity 2 steers at 1.0.
        SteerCar(SteerValue * UIController.Instance.SettingsUIInstance.TiltDirectionSensitivitySlider.value);
    }
}
