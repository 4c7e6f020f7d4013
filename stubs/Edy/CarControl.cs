// Stand-in for Edy's Vehicle Physics CarControl (holds the driver's inputs; the iRDS stand-in's plain race moves the car by them).
using UnityEngine;

/// <summary>
/// The driver's inputs. IRDSCarControllerAI reads motorInput, brakeInput and the sign of
/// gearInput to move the player's car.
/// </summary>
public class CarControl : MonoBehaviour
{
    public float steerInput;
    public float motorInput;
    public float brakeInput;
    public float handbrakeInput;
    public int gearInput;
}
