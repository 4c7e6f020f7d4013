// Stand-in for iRDS's IRDSCarControllInput (plain: remembers whether a person drives the car).
using UnityEngine;

public class IRDSCarControllInput : MonoBehaviour
{
    public bool carPilot;

    public void SetCarPilot(bool pilot)
    {
        carPilot = pilot;
    }
}
