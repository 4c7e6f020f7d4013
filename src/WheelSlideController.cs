/*
 * At start, sets every active IRDSWheel on this object and its children to realistic tyre mode.
 */
using UnityEngine;

public class WheelSlideController : MonoBehaviour
{
    void Start()
    {
        IRDSWheel[] wheels = GetComponentsInChildren<IRDSWheel>();
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].tyreMode = TyreMode.Realistic;
        }
    }
}
