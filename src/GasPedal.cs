/*
 * Pedal button that raises a static event with its PowerValue when pressed and 0 when released;
 * ArrowSteeringInput feeds it to SetPower.
 */
using UnityEngine.EventSystems;

public class GasPedal : CarPedal
{
    public delegate void GasPedalPress(float power);

    public static event GasPedalPress OnGasPedalPress;

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        OnGasPedalPress(0f);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        OnGasPedalPress(PowerValue);
    }
}
