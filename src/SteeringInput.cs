/*
 * Turns the on-screen gas, brake and steering wheel events into car input. OnEnable and OnDisable
 * add and remove the handlers, and Update applies power and steering only while
 * SteeringControlsEnabled is true.
 */
using UnityEngine;
using BrireZo.DirtTrackin;

public class SteeringInput : CarInput 
{
    #region Properties

    /// <summary>
    /// Set in Start from the saved controls type and again by Player.UpdateInputControls; Update
    /// does nothing while it is false.
    /// </summary>
    public bool SteeringControlsEnabled { get; set; }

    #endregion

    #region Life Cycle

    private void Start()
    {
        SteeringControlsEnabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.Steering;
        Debug.Log(string.Format("SteeringInput Enabled: {0}", SteeringControlsEnabled));
    }

    /// <summary>
    /// Called when enabled.
    /// </summary>
    private void OnEnable()
    {
        GasPedal.OnGasPedalPress += SetPower;
        BreakPedal.OnBreakPedalPress += SetReversePower;
        SteeringWheel.OnSteeringTouch += SetSteerValue;
    }

    /// <summary>
    /// Called when disabled.
    /// </summary>
    private void OnDisable()
    {
        GasPedal.OnGasPedalPress -= SetPower;
        BreakPedal.OnBreakPedalPress -= SetReversePower;
        SteeringWheel.OnSteeringTouch -= SetSteerValue;
    }

    /// <summary>
    /// Called by unity
    /// </summary>
    private void Update()
    {
        if (!SteeringControlsEnabled)
        {
            return;
        }

        HandleCarForwardPower();
        SteerCar(SteerValue);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Sets the steer value.
    /// </summary>
    /// <param name="steervalue">Steervalue.</param>
    private void SetSteerValue(float steervalue)
    {
        // Scales the wheel value by the settings sensitivity slider, e.g. a wheel value of 0.5
        // with the slider at 2 gives 1.0.
        SteerValue = steervalue * UIController.Instance.SettingsUIInstance.SteeringDirectionSensitivitySlider.value;
    }

    #endregion
}
