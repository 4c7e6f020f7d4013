/*
 * Pedal button that raises a static event with its PowerValue when pressed and 0 when released;
 * ArrowSteeringInput uses it as reverse power.
 */
using UnityEngine.EventSystems;

public class BreakPedal : CarPedal
{
    public delegate void BreakPedalPress(float power);

    public static event BreakPedalPress OnBreakPedalPress;

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        OnBreakPedalPress(0f);
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        OnBreakPedalPress(PowerValue);
    }
}
