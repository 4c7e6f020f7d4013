/*
 * Queues text messages and scrolls them one at a time across a banner, fading the banner in and
 * out. Awake stores a static Instance and keeps the object across scene loads. Update waits
 * TimeBetweenMessages, takes the next message off the queue and slides it from _startXPos to its
 * negative over TimeToAnimateMessage. When nothing is showing and the queue is empty, a coroutine
 * fades the CanvasGroup out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// A non-generic queue holds objects, which are cast to string when taken off in Update.
    /// </summary>
    private readonly Queue _messageQueue = new Queue();

    [Range(0.5f, 5f)]
    public float TimeBetweenMessages = 2f;

    [Range(2f, 5f)]
    public float TimeToAnimateMessage = 2f;

    private float _startXPos;
    private float _elapsedTime;
    private bool _isBannerShowing;
    private bool _isShowingMessage;
    private float _textElementWidth;
   
    private static NotificationManager _instance;

    public Text MessageTextUI;
    public CanvasGroup ParentCanvasGroup;

    public static NotificationManager Instance
	{
		get { return _instance; }
	}
	
	public void Awake()
	{
		_instance = this;
        
        DontDestroyOnLoad(gameObject);
	}

    public void OnEnable()
    {
        // Half the text's preferred width at enable time; it is the base scroll offset for every
        // message.
        _textElementWidth = MessageTextUI.preferredWidth * 0.5f;

        // The fade-out sets alpha from 1 down toward 0 over about a second, so the banner starts
        // hidden.
        StartCoroutine(ShowNotificationBanner(false));
    }

    public void Update()
    {     
        if (!_isShowingMessage && _messageQueue.Count > 0)
        {
            _elapsedTime += Time.deltaTime;

            if (_elapsedTime > TimeBetweenMessages)
            {
                _elapsedTime = 0f;
                _isShowingMessage = true;

                // Setting starting position on the edge of the screen
                _startXPos = _textElementWidth;

                // Setting message text
                MessageTextUI.text = (string)_messageQueue.Dequeue();

                // If the message is longer than the space we have, 
                // add some additional distance to the starting position
                if (MessageTextUI.preferredWidth > _textElementWidth)
                {
                    // For example, with a base of 100 and a message 300 wide, the start becomes
                    // 100 + 200 = 300.
                    _startXPos += (MessageTextUI.preferredWidth - _textElementWidth);
                }

                // Continuing the example, the start becomes 450, so the text scrolls from 450 to
                // -450.
                _startXPos *= 1.5f;
            }
        }

        // if we are showing a message, we need to update it's position
        if (_isShowingMessage)
        {
            // The coroutine sets _isBannerShowing right away, so only one fade-in is started per
            // banner.
            if (!_isBannerShowing)
            {
                StartCoroutine(ShowNotificationBanner(true));
            }

            _elapsedTime += Time.deltaTime;

            // The same timer was reset when the message was taken, so the ratio runs from 0 to 1,
            // and Lerp holds the end position once it goes past 1.
            float xPos = Mathf.Lerp(_startXPos, -_startXPos, _elapsedTime / TimeToAnimateMessage);
            MessageTextUI.rectTransform.localPosition = new Vector3(xPos, 0, 0);

            if (_elapsedTime > TimeToAnimateMessage)
            {
                MessageTextUI.text = string.Empty;
                _isShowingMessage = false;
                _elapsedTime = 0f;
            }
        }

        // If we are showing the banner and the queue is empty, we need to fade it out
        if (_isBannerShowing && !_isShowingMessage && _messageQueue.Count <= 0)
        {
            // The fade-out coroutine clears _isBannerShowing at once, so this starts only one
            // fade.
            StartCoroutine(ShowNotificationBanner(false));
        }
    }

    private IEnumerator ShowNotificationBanner(bool state)
    {
        _isBannerShowing = state;

        float elapsedTimeFading = 0f;

        while (elapsedTimeFading < 1f)
        {
            // Steps of 0.05 seconds, about 20 of them, so a fade lasts about one second.
            elapsedTimeFading += 0.05f;
            yield return new WaitForSeconds(0.05f);

            ParentCanvasGroup.alpha = state ? Mathf.Lerp(0f, 1f, elapsedTimeFading / 1f) : Mathf.Lerp(1f, 0f, elapsedTimeFading / 1f);
        }
    }
    
    /// <summary>
    /// The banner is not hidden here; with the queue empty and no message showing, the next Update
    /// starts the fade-out.
    /// </summary>
    public void ResetQueue()
    {
        _elapsedTime = 0f;
        _messageQueue.Clear();
        _isShowingMessage = false;
    }

    public void AddMessageToQueue(string message)
    {
        _messageQueue.Enqueue(message);
    }
}
