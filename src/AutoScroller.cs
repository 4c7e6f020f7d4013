/*
 * Loops the required Scrollbar's value upward from 0 over TIME_TO_ANIMATE seconds, then lets the
 * timer run TIME_TO_WAIT more seconds before restarting at 0. Awake can add a CanvasGroup that
 * keeps this object, or its parent, from blocking raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219, 0618

/// <summary>
/// Automatically scrolls/animates the a UI component (Image, Scrollbar, ect).
/// </summary>
[RequireComponent(typeof(Scrollbar))]
public class AutoScroller : MonoBehaviour
{
    public Scrollbar ScrollbarInstance;

    private float _elapsedTime;

    [Header("Options")]
    public float TIME_TO_WAIT = 0.5f;
    public float TIME_TO_ANIMATE = 1.2f;
    public bool AddCanvasGroup;
    public bool AddOnParent;
    public bool IsInterectable;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        if(this.AddCanvasGroup)
        {
            GameObject objectToAddCanvasGroup = this.gameObject;
            if(this.AddOnParent)
            {
                // AddOnParent needs this object to have a parent transform.
                objectToAddCanvasGroup = this.transform.parent.gameObject;
            }

            CanvasGroup cg = objectToAddCanvasGroup.AddComponent<CanvasGroup>();
            cg.blocksRaycasts = false;
            cg.interactable = this.IsInterectable;
        }
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        this._elapsedTime += Time.deltaTime;
        float newValue = this._elapsedTime / this.TIME_TO_ANIMATE;
        this.ScrollbarInstance.value = newValue;

        // With the defaults, value reaches 1 at 1.2 s, the ratio keeps climbing past 1 until 1.7
        // s, and then the timer resets.
        if(this._elapsedTime > this.TIME_TO_ANIMATE + this.TIME_TO_WAIT)
        {
            this._elapsedTime = 0.0f;
        }
    }
}
