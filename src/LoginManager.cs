/*
 * Resumes or starts the player's sign-in using the login mode saved in the racer profile, then
 * hands off to PhotonNetworkManager to connect. ResumeLogin dispatches on that mode and picks a
 * per-platform default when none is saved. The Facebook path initialises the SDK, continues in
 * OnFbInitialised and logs in through LoginToFacebook when needed. On success it records Facebook
 * as the mode, saves prefs and connects to Photon.
 */
using UnityEngine;

using Facebook;
using Facebook.MiniJSON;

public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last instance to wake becomes Instance.
    /// </summary>
    private static LoginManager _instance;

	#region Public properties and variables

    public static LoginManager Instance
	{
		get
		{
            return _instance;
		}
	}

	#endregion

	#region Private properties and variables

    private void Awake()
    {
        _instance = this;
    }

	#endregion

	#region Public methods

    /// <summary>
    /// GameCenter, Guest and GooglePlus do nothing here, and Steam starts the Photon resume
    /// coroutine. For None, SetDefaultLastLoggedIn stores a non-None mode and calls back in, so the
    /// recursion stops after one step.
    /// </summary>
    public void ResumeLogin()
    {
        Debug.Log(string.Format("Login Manager - Resuming login with: {0}", MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType));

        switch (MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType)
        {
            case DirtTrackinConstants.LastLoggedInMode.None:
                    Debug.Log(string.Format("Login Manager - No preferred login found. Getting preferred login."));
                    
                    SetDefaultLastLoggedIn();
                break;
            
            case DirtTrackinConstants.LastLoggedInMode.Facebook:
                    // If the SDK is already initialised, nothing happens here; the rest of the
                    // Facebook flow runs from OnFbInitialised.
                    if (!FB.IsInitialized)
                    {
                        FB.Init(OnFbInitialised, OnHideUnity);
                    }
                break;
			
            case DirtTrackinConstants.LastLoggedInMode.GameCenter:
                break;
			
            case DirtTrackinConstants.LastLoggedInMode.Guest:
                break;
			
            case DirtTrackinConstants.LastLoggedInMode.GooglePlus:
                break;
			
            case DirtTrackinConstants.LastLoggedInMode.Steam:
                ConnectToPhotonWithSteam();
                break;
        }
    }

	/// <summary>
	/// Returns early when Photon is already connected, and reuses an existing Facebook session.
	/// Only otherwise does it open the login with an empty scope string.
	/// </summary>
	public void LoginToFacebook()
	{
        if (!FB.IsInitialized)
        {
            // On a first call this only starts initialisation. OnFbInitialised calls back here to
            // log in only when the saved mode is already Facebook.
            FB.Init(OnFbInitialised, OnHideUnity);
        }
        else
        {
            if (PhotonNetwork.connected)
            {
                Debug.Log(string.Format("LoginManager.LoginToFacebook() - Already connected to Photon - return."));
                return;
            }
			
            if (FB.IsLoggedIn)
            {
                Debug.Log(string.Format("LoginManager.LoginToFacebook() - Already logged in - resuming connection."));
                PhotonNetworkManager.Instance.ConnectToPhotonWithFacebook();
            }
            else
            {
                Debug.Log(string.Format("LoginManager.LoginToFacebook() - Logging in now."));
                FB.Login(string.Empty, OnFacebookLoginCallback);
            }
        }
	}

	#endregion

	#region Private methods

    private void OnFbInitialised()
    {
        Debug.Log("FB is init - Am I logged in? " + FB.IsLoggedIn);
        
        // An existing session is adopted directly: the mode is saved, the login buttons are hidden
        // and Photon connects without a login dialog.
        if (FB.IsLoggedIn)
        {
            MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.Facebook;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
            UIController.Instance.LoginUIInstance.ShowLoginButtons(false);

            PhotonNetworkManager.Instance.ConnectToPhotonWithFacebook();
        }
        else 
        {
            // Calling LoginToFacebook again does not loop, because FB is now initialised and that
            // call goes to FB.Login instead of FB.Init.
            if (MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType == DirtTrackinConstants.LastLoggedInMode.Facebook)
            {
                LoginToFacebook();
            }
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log(string.Format("LoginManager.OnHideUnity() {0}.", isGameShown));
    }
	
	private void OnFacebookLoginCallback(FBResult result)
	{
        Debug.Log(string.Format("LoginManager.OnFacebookLoginCallback. Text: {0}. Error: {1}", result.Text, result.Error));
			
		// Success is judged by FB.IsLoggedIn rather than result.Error; the name entry UI is shown
		// and the Photon connection starts in the same call.
		if(FB.IsLoggedIn)
		{
            Debug.LogWarning("LoginManager.OnFacebookLoginCallback - Logged in but no name.");

            UIController.Instance.EnterNameUIInstance.Show(true, true);
			
			// Sets the current mode on ApplicationManager and the profile's saved LastLoggedInModeType.
			ApplicationManager.Instance.CurrentLoggedInMode = DirtTrackinConstants.LastLoggedInMode.Facebook;
            MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.Facebook;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
			
            PhotonNetworkManager.Instance.ConnectToPhotonWithFacebook();
			
            Debug.Log(string.Format("LoginManager.OnFacebookLoginCallback() - Success logging in with Facebook. {0}", result.Text));
		}
		else
		{
            // On failure only the current mode is cleared; the profile's LastLoggedInModeType
            // keeps its value and is saved again unchanged.
            ApplicationManager.Instance.CurrentLoggedInMode = DirtTrackinConstants.LastLoggedInMode.None;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
		}
	}
	
    /// <summary>
    /// StartCoroutine ties the coroutine to this component, so it stops if this object is destroyed
    /// or deactivated.
    /// </summary>
    private void ConnectToPhotonWithSteam()
    {
        StartCoroutine(PhotonNetworkManager.Instance.ResumeConnection());
    }

    /// <summary>
    /// iPhone defaults to GameCenter, and Android and every other platform default to Facebook;
    /// ResumeLogin then acts on that choice.
    /// </summary>
    private void SetDefaultLastLoggedIn()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.Facebook;
                break;

            case RuntimePlatform.IPhonePlayer:
                MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.GameCenter;
                break;

            default:
                MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.Facebook;
                break;
        }

        ResumeLogin();
    }
	
	#endregion
}
