using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

#pragma warning disable 0219

/// <summary>
/// Creates text typing animations (letter by letter).
/// </summary>
public class AutoTextTyper : MonoBehaviour
{
    /// <summary>
    /// Instance of this object.
    /// </summary>
    private static AutoTextTyper _instance;

    /// <summary>
    /// Current running text coroutines.
    /// </summary>
    private Dictionary<GameObject, Coroutine> _routines; 

    /// <summary>
    /// Gets the instance of this object.
    /// </summary>
    /// <value>The instance.</value>
    public static AutoTextTyper Instance
    {
        get
        {
            return AutoTextTyper._instance;
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // The last instance to wake becomes the shared instance and persists across scenes.
        AutoTextTyper._instance = this;
        DontDestroyOnLoad(this.gameObject);
        this._routines = new Dictionary<GameObject, Coroutine>();
    }

    /// <summary>
    /// Starts animating a text component.
    /// </summary>
    /// <param name="objText">Object text.</param>
    /// <param name="fullText">Full text.</param>
    /// <param name="delayTime">Delay time.</param>
    /// <param name="timeBetweenCharacters">Time between characters.</param>
    public void SetText(Text objText, string fullText, float delayTime = 0, float timeBetweenCharacters = 0.05f)
    {
        // A text already animating is ignored until ResetText or the animation ends; a second call
        // does not restart it.
        if(this._routines.ContainsKey(objText.gameObject))
        {
            return;
        }

        Coroutine coroutine = this.StartCoroutine(this.StartTextAnim(objText, fullText, delayTime, timeBetweenCharacters));
        this._routines.Add(objText.gameObject, coroutine);
    }

    /// <summary>
    /// Forces the user to call SetText again.
    /// </summary>
    /// <param name="objText">Object text.</param>
    public void ResetText(Text objText)
    {
        if(this._routines.ContainsKey(objText.gameObject))
        {
            // Stops the running animation too, so a later SetText types alone.
            this.StopCoroutine(this._routines[objText.gameObject]);
            this._routines.Remove(objText.gameObject);
        }
    }

    /// <summary>
    /// Starts the text animation coroutine.
    /// </summary>
    /// <returns>The text anim.</returns>
    /// <param name="objText">Object text.</param>
    /// <param name="fullText">Full text.</param>
    /// <param name="delayTime">Delay time.</param>
    /// <param name="timeBetweenCharacters">Time between characters.</param>
    private IEnumerator StartTextAnim(Text objText, string fullText, float delayTime, float timeBetweenCharacters)
    {
        // Should have a delay before start typing.
        yield return new WaitForSeconds(delayTime);

        // Now do the typing animation.
        for(int i = 0; i < fullText.Length + 1; i++)
        {
            objText.text = fullText.Substring(0, i);
            yield return new WaitForSeconds(timeBetweenCharacters);
        }

        // Make sure the object is removed.
        if(this._routines.ContainsKey(objText.gameObject))
        {
            this._routines.Remove(objText.gameObject);
        }
    }
}
