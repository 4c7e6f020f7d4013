using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Touch arrow that, while held, sends a steer value growing with hold time, and sends zero every
/// frame once released, and once when hidden.
/// </summary>
public class ArrowDirectionButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public enum Direction
    {
        /// <summary>
        /// The enum value is the steering sign that Update multiplies into the output.
        /// </summary>
        Left = -1,
        Right = 1,
    }

    public delegate void ArrowRightDirectionPress(float direction);

    public static event ArrowRightDirectionPress OnRightDirectionPress;

    public delegate void ArrowLeftDirectionPress(float direction);
    public static event ArrowLeftDirectionPress OnLeftDirectionPress;

    private bool _shouldSendUpdates;
    private float _elapsedTimeButtonPressed;

    public Direction arrowDirection;

    public float SensitivityMultiplier;

    private void OnEnable()
    {
        _shouldSendUpdates = false;
        // Re-read on every enable so a changed setting applies the next time the button shows.
        SensitivityMultiplier = UIController.Instance.SettingsUIInstance.GetArrowDirectionSensitivity();
    }

    private void OnDisable()
    {
        // Hidden while held, it gets no pointer up; zero is sent once so steering lets go.
        _shouldSendUpdates = false;
        Update();
    }

    private void Update()
    {
        float final = 0f;
        if (_shouldSendUpdates)
        {
            _elapsedTimeButtonPressed += Time.deltaTime;
            // Right held 0.5 s with multiplier 2 gives 1.0, left gives -1.0; growth is unbounded,
            // so listeners clamp.
            final = ((int)arrowDirection * (_elapsedTimeButtonPressed * SensitivityMultiplier));
        }
        else
        {
            // Reset while released so the next press ramps up from zero again.
            _elapsedTimeButtonPressed = 0f;
        }

        // Sends every frame, zero included, so listeners drop the last held value.
        switch (arrowDirection)
        {
            case Direction.Right:
                if (OnRightDirectionPress != null)
                    OnRightDirectionPress(final);
                break;

            case Direction.Left:
                if (OnLeftDirectionPress != null)
                    OnLeftDirectionPress(final);
                break;
        }
    }

    #region EventHandling

    public void OnPointerUp(PointerEventData eventData)
    {
        _shouldSendUpdates = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _shouldSendUpdates = true;
    }

    #endregion
}
