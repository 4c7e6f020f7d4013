/*
 * Base for the touch pedals. PowerValue is what a press sends, and subclasses override the empty
 * pointer handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CarPedal : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public float PowerValue = 1f;
    protected float ValueToSend;

    public virtual void OnPointerUp(PointerEventData eventData)
    {
    }

    public virtual void OnPointerDown(PointerEventData eventData)
    {
    }
}
