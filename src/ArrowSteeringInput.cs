/*
 * Turns the on-screen arrow buttons and pedals into car input. Button and pedal events store
 * clamped steer values and pedal power, and Update passes them each frame to the inherited
 * CarInput gear and steering logic. Events are subscribed in OnEnable and unsubscribed in
 * OnDisable. Update does nothing unless the player's last control type, read once in Start, is the
 * arrow scheme.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowSteeringInput : CarInput
{
    public bool ArrowKeysEnabled { get; set; }

    private float _currentSteerValue;
    private float _clampedLeftDirectionWithSensitivity;
    private float _clampedRightDirectionWithSensitivity;

    // Use this for initialization
    private void Start()
    {
        ArrowKeysEnabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.ArrowDirection;
        Debug.Log(string.Format("ArrowSteeringInput Enabled: {0}", ArrowKeysEnabled));
    }

    private void OnEnable()
    {
        GasPedal.OnGasPedalPress += SetPower;
        BreakPedal.OnBreakPedalPress += SetReversePower;
        ArrowDirectionButton.OnRightDirectionPress += OnRightDirectionPress;
        ArrowDirectionButton.OnLeftDirectionPress += OnLeftDirectionPress;
    }

    private void OnDisable()
    {
        GasPedal.OnGasPedalPress -= SetPower;
        BreakPedal.OnBreakPedalPress -= SetReversePower;
        ArrowDirectionButton.OnRightDirectionPress -= OnRightDirectionPress;
        ArrowDirectionButton.OnLeftDirectionPress -= OnLeftDirectionPress;
    }

    #region SteeringHandling

    private void OnLeftDirectionPress(float leftDirection)
    {
        _clampedLeftDirectionWithSensitivity = leftDirection;
        // Left values are negative and grow with hold time, so only the lower bound of -1 needs
        // clamping.
        if (_clampedLeftDirectionWithSensitivity < -1f)
        {
            _clampedLeftDirectionWithSensitivity = -1f;
        }
    }

    private void OnRightDirectionPress(float rightDirection)
    {
        // Right values are positive, so only the upper bound of 1 is clamped.
        _clampedRightDirectionWithSensitivity = rightDirection;
        if (_clampedRightDirectionWithSensitivity > 1f)
        {
            _clampedRightDirectionWithSensitivity = 1f;
        }
    }

    private void Update()
    {
        if (ArrowKeysEnabled == false)
            return;

        HandleCarForwardPower();

        _currentSteerValue = 0f;
        if (Mathf.Approximately(_clampedRightDirectionWithSensitivity, 0f) == false)
        {
            _currentSteerValue = _clampedRightDirectionWithSensitivity;
        }

        // Left is checked last, so it wins when both arrows send nonzero values.
        if (Mathf.Approximately(_clampedLeftDirectionWithSensitivity, 0f) == false)
        {
            _currentSteerValue = _clampedLeftDirectionWithSensitivity;
        }

        // The clamped value, at most 1 either way, is scaled by the sensitivity slider; for
        // example, -1 with the slider at 0.5 gives -0.5.
        SteerValue = _currentSteerValue * UIController.Instance.SettingsUIInstance.ArrowDirectionSensitivitySlider.value;

        SteerCar(SteerValue);
    }

    #endregion
}
