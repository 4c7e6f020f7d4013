using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219, 0618
/// <summary>
/// Handles the "4,3,2,1" start of a race.
/// </summary>
public class TimerAnimation : MonoBehaviour
{
    /// <summary>
    /// Max alpha.
    /// </summary>
    private const float MAX_ALPHA = 0.8f;
    
    /// <summary>
    /// If true then we start animating.
    /// </summary>
    private bool _animate;

    /// <summary>
    /// Timer "4,3,2,1"
    /// </summary>
    private Text _timerText;

    /// <summary>
    /// The elapsed time.
    /// </summary>
    private float _elapsedTime;

    /// <summary>
    /// The timer text color.
    /// </summary>
    private Color _timerTextColor;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        this._timerText = this.GetComponent<Text>();
        this._timerText.text = string.Empty;
        this._timerTextColor = this._timerText.color;
    }

    /// <summary>
    /// Update logic.
    /// </summary>
    void Update()
    {
        if(!this._animate)
        {
            return;
        }

        this._elapsedTime += Time.deltaTime;
        // The countdown runs for four seconds; at or past four the text is cleared and animation
        // stops.
        if(this._elapsedTime < DirtTrackinConstants.TIMER_TO_START_SINGLE_PLAYER_GAME)
        {
            // Ceiling maps elapsed time to the shown digit, e.g. 0.3s gives ceil(3.7) = 4 and 3.9s
            // gives ceil(0.1) = 1.
            int wholeNumber = (int)System.Math.Ceiling(DirtTrackinConstants.TIMER_TO_START_SINGLE_PLAYER_GAME - this._elapsedTime);
            if(wholeNumber > 0)
            {
                this._timerText.text = string.Format("{0:0}", wholeNumber);
            }

            // Fractional part of the elapsed time, so alpha restarts at MAX_ALPHA each whole
            // second and fades toward zero, e.g. 2.25s gives 0.25 and alpha 0.6.
            double decimalNumber = this._elapsedTime - System.Math.Truncate(this._elapsedTime);
            float newAlpha = Mathf.Lerp(TimerAnimation.MAX_ALPHA, 0.0f, (float)decimalNumber);
            this._timerText.color = new Color(this._timerTextColor.r, this._timerTextColor.g, this._timerTextColor.b, newAlpha);
        }
        else
        {
            this._animate = false;
            this._timerText.text = string.Empty;
        }
    }

    /// <summary>
    /// Starts the timer.
    /// </summary>
    public void StartTimer()
    {
        this._animate = true;
        // Resetting elapsed time lets the countdown be restarted while it is still running.
        this._elapsedTime = 0;
    }
}
