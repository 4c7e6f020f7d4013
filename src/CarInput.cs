/*
 * Maps pedal and steer values onto the CarControl on the same object. Subclasses set PowerValue,
 * ReverseValue and SteerValue, then call HandleCarForwardPower and SteerCar each frame. Both
 * methods do nothing before the IRDSCarControllerAI on the object raises its race-start event, and
 * again after its race-end event. The gear is chosen from the rigidbody's forward and sideways
 * speed. In a gear below neutral, the two pedals swap roles.
 */
using UnityEngine;

public class CarInput : MonoBehaviour {
    private bool _isInRace;

    #region Components

    private Rigidbody _rigidbody;
    private CarControl _edysCarControl;
    private IRDSCarControllerAI _irdsCarControllerAI;

    #endregion

    #region PedalsPower

    public float SteerValue { get; set; }
    public float PowerValue { get; set; }
    public float ReverseValue { get; set; }

    #endregion

    #region UnityMethods

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _edysCarControl = GetComponent<CarControl>();

        _irdsCarControllerAI = GetComponent<IRDSCarControllerAI>();
        // Subscribed in Awake and removed in OnDestroy rather than on enable, so the race state
        // keeps tracking while the component is disabled.
        _irdsCarControllerAI.onRaceEnd += OnRaceEnd;
        _irdsCarControllerAI.onRaceStart += OnRaceStart;
    }

    private void OnDestroy()
    { 
        _irdsCarControllerAI.onRaceEnd -= OnRaceEnd;
        _irdsCarControllerAI.onRaceStart -= OnRaceStart;
    }

    #endregion

    #region IRDSEvents
    private void OnRaceStart()
    {
        _isInRace = true;
    }

    private void OnRaceEnd()
    {
        _isInRace = false;
    }

    #endregion

    #region CarMovement

    public void SetPower(float power)
    {
        PowerValue = power;
    }

    public void SetReversePower(float reversePower)
    {
        ReverseValue = reversePower;
    }

    protected void HandleCarForwardPower()
    {
        if (_isInRace == false) return;

        float forwardSpeed = Vector3.Dot(_rigidbody.velocity, transform.forward);
        float sideSpeed = Vector3.Dot(_rigidbody.velocity, transform.right);

        float angularSpeed = _rigidbody.angularVelocity.magnitude;

        // Squared speeds are compared with MIN_SPEED (0.2), so the threshold is about 0.45 m/s.
        float speed = forwardSpeed * forwardSpeed;
        float yawSpeed = sideSpeed * sideSpeed;

        // When the car is almost stopped with no gas, it drops to neutral. The next check can then
        // pick reverse or forward; forward wins if both pedals are held, because it is set last.
        if (speed < DirtTrackinConstants.MIN_SPEED && Mathf.Approximately(PowerValue, 0f))
        {
            _edysCarControl.gearInput = DirtTrackinConstants.NEUTRAL_GEAR;
        }

        if (speed < DirtTrackinConstants.MIN_SPEED)
        {
            if (ReverseValue > 0f)
            {
                _edysCarControl.gearInput = DirtTrackinConstants.REVERSE_GEAR;
            }

            if (PowerValue > 0f)
            {
                _edysCarControl.gearInput = DirtTrackinConstants.FORWARD_GEAR;
            }
        }
        else if (yawSpeed < DirtTrackinConstants.MIN_SPEED && angularSpeed < DirtTrackinConstants.MIN_SPEED)
        {
            // Gears only change while the car is moving if sideways slide and spin are both small.
            if ((forwardSpeed > 0f && _edysCarControl.gearInput <= DirtTrackinConstants.NEUTRAL_GEAR && PowerValue > 0f) ||
                ReverseValue > 0f)
            {
                _edysCarControl.gearInput = DirtTrackinConstants.FORWARD_GEAR;
            }

            // Only a car rolling backwards goes into reverse, so braking while moving forward
            // keeps the gear at 1 and brakes.
            if (forwardSpeed < 0f && _edysCarControl.gearInput >= DirtTrackinConstants.NEUTRAL_GEAR && (PowerValue > 0f || ReverseValue > 0f))
            {
                _edysCarControl.gearInput = DirtTrackinConstants.REVERSE_GEAR;
            }
        }

        // Below NEUTRAL_GEAR the pedals swap, so ReverseValue drives the motor and PowerValue
        // brakes. For example, ReverseValue 1 gives full motor input in that gear.
        if (_edysCarControl.gearInput < DirtTrackinConstants.NEUTRAL_GEAR)
        {
            _edysCarControl.motorInput = ReverseValue;
            _edysCarControl.brakeInput = PowerValue;
        }
        else
        {
            _edysCarControl.motorInput = PowerValue;
            _edysCarControl.brakeInput = ReverseValue;
            _edysCarControl.handbrakeInput = 0f;
        }

    }

    public void SteerCar(float steeringValue)
    {
        if (_isInRace == false) return;

        _edysCarControl.steerInput = steeringValue;
    }
    #endregion
}
