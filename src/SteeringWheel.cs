using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen steering wheel: while pressed it sends the pointer's horizontal offset from the
/// wheel's centre as a steer value from -1 (full left) to 1 (full right), and 0 on release.
/// </summary>
public class SteeringWheel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public delegate void SteeringTouch(float steerValue);

    public static event SteeringTouch OnSteeringTouch;

    /// <summary>
    /// Horizontal distance from the centre, in screen units, that gives a full steer.
    /// </summary>
    public float HalfWidth = 100f;

    public void OnPointerDown(PointerEventData eventData)
    {
        SendSteerValue(eventData);
    }

    /// <summary>
    /// Follows the pointer while it is held on the wheel.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        SendSteerValue(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnSteeringTouch != null)
        {
            OnSteeringTouch(0f);
        }
    }

    private void SendSteerValue(PointerEventData eventData)
    {
        // For example, with a half width of 100, a pointer 50 units right of the centre steers 0.5.
        float steerValue = Mathf.Clamp((eventData.position.x - transform.position.x) / HalfWidth, -1f, 1f);

        if (OnSteeringTouch != null)
        {
            OnSteeringTouch(steerValue);
        }
    }
}
