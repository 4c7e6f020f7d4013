using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219, 0618

/// <summary>
/// Fades in or out on this object depending on the type.
/// </summary>
public class FadeInOut : MonoBehaviour
{
    /// <summary>
    /// The type of fade.
    /// </summary>
    public enum FadeType
    {
        None,
        FadeIn,
        FadeOut
    }

    /// <summary>
    /// If true and this object has a button, then we will always animate.
    /// </summary>
    public bool AnimateIfNotInterectable;

    /// <summary>
    /// Loop in and out of fade.
    /// </summary>
    public bool Loop = true;
   
    /// <summary>
    /// The time to fade in.
    /// </summary>
    public float TimeToFadeIn = 1.0f;
    
    /// <summary>
    /// The time to fade out.
    /// </summary>
    public float TimeToFadeOut = 1.0f;
    
    /// <summary>
    /// The max alpha.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float MaxAlpha = 1.0f;

    /// <summary>
    /// The min alpha.
    /// </summary>
    [Range(0.0f, 1.0f)]
    public float MinAlpha;
    
    /// <summary>
    /// The image to fade.
    /// </summary>
    public Image ImageToFade;

    /// <summary>
    /// OPTIONAL - non looping type.
    /// </summary>
    public FadeType FadeTypeMode;
    
    /// <summary>
    /// The init color of the graphic.
    /// </summary>
    private Color _initColor; 
    
    /// <summary>
    /// Current Fade type.
    /// </summary>
    private FadeType _currentFadeType;

    /// <summary>
    /// Elapsed time fading in.
    /// </summary>
    private float _elapsedTimeFadingIn;

    /// <summary>
    /// Elapsed time fading out.
    /// </summary>
    private float _elapsedTimeFadingOut;
    
    /// <summary>
    /// Selectable component if we have one.
    /// </summary>
    private Selectable _selectableComponent;
    
    #region Unity Methods
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        // Falls back to an Image on this object when none is assigned.
        if(this.ImageToFade == null)
        {
            this.ImageToFade = this.GetComponent<Image>();
        }

        // A Selectable such as a Button animates only while interactable, unless the flag is set.
        this._selectableComponent = this.GetComponent<Selectable>();

        // Record first color of image.
        this._initColor = this.ImageToFade.color;

        // Set fade type.
        this._currentFadeType = this.FadeTypeMode;
    }
    
    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        // A control that cannot be pressed is left untouched unless AnimateIfNotInterectable is
        // set; a plain image always animates.
        if(this._selectableComponent != null && !this._selectableComponent.interactable && !this.AnimateIfNotInterectable)
        {
            return;
        }

        // Set alpha
        float newAlpha = 1.0f;

        switch(this._currentFadeType)
        {
            case FadeType.FadeIn:
                this._elapsedTimeFadingIn += Time.deltaTime;
                // Lerp clamps the ratio, so alpha stops at MaxAlpha once elapsed passes
                // TimeToFadeIn; a zero time jumps straight to MaxAlpha.
                newAlpha = Mathf.Lerp(this.MinAlpha, this.MaxAlpha, this._elapsedTimeFadingIn / this.TimeToFadeIn);
                if(this._elapsedTimeFadingIn > this.TimeToFadeIn)
                {
                    // Without Loop the state becomes None, which keeps the last alpha.
                    this.ResetState(this.Loop ? FadeType.FadeOut : FadeType.None);
                }
                break;
            case FadeType.FadeOut:
                this._elapsedTimeFadingOut += Time.deltaTime;
                // With the defaults of 1s and alpha 1 to 0, half a second in gives alpha 0.5.
                newAlpha = Mathf.Lerp(this.MaxAlpha, this.MinAlpha, this._elapsedTimeFadingOut / this.TimeToFadeOut);
                if(this._elapsedTimeFadingOut > this.TimeToFadeOut)
                {
                    this.ResetState(this.Loop ? FadeType.FadeIn : FadeType.None);
                }
                break;
            case FadeType.None:
                return;
        }

        // Only alpha changes; the colour captured in Start is reapplied each frame.
        this.ImageToFade.color = new Color(this._initColor.r, this._initColor.g, this._initColor.b, newAlpha);
    }
    #endregion

    /// <summary>
    /// Resets the state.
    /// </summary>
    /// <param name="fadeType">Fade type.</param>
    private void ResetState(FadeType fadeType)
    {
        // Both timers are cleared so the next phase starts from zero.
        this._currentFadeType = fadeType;
        this._elapsedTimeFadingIn = 0.0f;
        this._elapsedTimeFadingOut = 0.0f;
    }
}
