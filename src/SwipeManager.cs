using UnityEngine;

using System;
using BrireZo.DirtTrackin;

/// <summary>
/// Handles the mechanics needed to swipe on the screen and return delegates
/// to notify the observer where we stopped swiping.
/// </summary>
public class SwipeManager : MonoBehaviour
{
    /// <summary>
    /// Distance is in screen pixels, so the same swipe length is a smaller fraction of the screen
    /// on high resolution devices.
    /// </summary>
    private const float MIN_SWIPE_DIST = 50.0f; // Min pixels to start the swipe.
    private const float MAX_SWIPE_TIME = 0.5f; // Max time for the swipe.

    /// <summary>
    /// We are swiping.
    /// </summary>
    private bool _isSwipe;

    /// <summary>
    /// The _time when finger was set on.
    /// </summary>
    private float _fingerStartTime;

    /// <summary>
    /// The _finger start position.
    /// </summary>
    private Vector2 _fingerStartPos = Vector2.zero;
    
    /// <summary>
    /// Handles swipe events.
    /// </summary>
    public static event Action<DirtTrackinConstants.SwipeDirection> OnSwipe;
    
    #region Unity Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // Survives scene loads, so OnSwipe subscribers stay valid across levels unless they
        // unsubscribe.
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if (Input.touchCount > 0)
        {
            // All touches share one start time and position, so with several fingers the latest
            // Began overwrites the earlier one.
            foreach (Touch currentTouch in Input.touches)
            {
                switch(currentTouch.phase)
                {
                    case TouchPhase.Began:
                        this._isSwipe = true;
                        this._fingerStartTime = Time.time;
                        this._fingerStartPos = currentTouch.position;
                        break;
                    case TouchPhase.Canceled:
                        // A cancelled touch clears the swipe flag so its Ended event is not
                        // reported.
                        this._isSwipe = false;
                        break;
                    case TouchPhase.Ended:
                        float gestureTime = Time.time - this._fingerStartTime;
                        float gestureDist = (currentTouch.position - this._fingerStartPos).magnitude;
                        this.GetSwipe(gestureTime, gestureDist, currentTouch.position);
                        break;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Gets the swipe direction by a touch pos.
    /// </summary>
    /// <param name="gestureTime">Gesture time.</param>
    /// <param name="gestureDist">Gesture dist.</param>
    /// <param name="touchPosition">Touch position.</param>
    private void GetSwipe(float gestureTime, float gestureDist, Vector2 touchPosition)
    {
        // No subscribers means no work.
        if(SwipeManager.OnSwipe == null)
        {
            return;
        }

        // A swipe needs a held gesture shorter than 0.5s and longer than 50 pixels, e.g. 80 pixels
        // in 0.3s passes.
        if (this._isSwipe && gestureTime < MAX_SWIPE_TIME && gestureDist > MIN_SWIPE_DIST)
        {
            Vector2 direction = touchPosition - this._fingerStartPos;
            Vector2 swipeType;

            // The dominant axis decides the direction; a tie counts as vertical.
            if (Mathf.Abs(direction.x) > Mathf.Abs(direction.y))
            {
                swipeType = Vector2.right * Mathf.Sign(direction.x);
            }
            else
            {
                swipeType = Vector2.up * Mathf.Sign(direction.y);
            }

            // Vertical swipes produce no event; only left and right are reported.
            if (!Mathf.Approximately(swipeType.x, 0f))
            {
                // swipeType.x == 1 ? SwipeRight : SwipeLeft.
                SwipeManager.OnSwipe(swipeType.x > 0 ? DirtTrackinConstants.SwipeDirection.Right : DirtTrackinConstants.SwipeDirection.Left);
            }
        }
    }
}
