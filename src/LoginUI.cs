using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sign-in buttons: guest (PlayFab account by device id) and Facebook.
/// </summary>
public class LoginUI : MonoBehaviour
{
    public GameObject LoginButtonsBg;
    public Button GuestLoginButton;
    public Button FacebookLoginButton;

    private void OnEnable()
    {
        GuestLoginButton.onClick.AddListener(LoginAsGuest);
        FacebookLoginButton.onClick.AddListener(OnFacebookLoginButtonClicked);
    }

    private void OnDisable()
    {
        GuestLoginButton.onClick.RemoveListener(LoginAsGuest);
        FacebookLoginButton.onClick.RemoveListener(OnFacebookLoginButtonClicked);
    }

    public void ShowLoginButtons(bool state)
    {
        LoginButtonsBg.SetActive(state);
    }

    /// <summary>
    /// A successful login connects to Photon, which records Guest as the last login mode.
    /// </summary>
    public void LoginAsGuest()
    {
        ShowLoginButtons(false);
        PlayerDataManager.Instance.LoginWithAndroidDeviceId();
    }

    /// <summary>
    /// Sets whether the Facebook button can be pressed, after a delay in seconds.
    /// </summary>
    public void SetFacebookButtonState(bool state, float delay)
    {
        StartCoroutine(WaitAndSetFacebookButtonState(state, delay));
    }

    private IEnumerator WaitAndSetFacebookButtonState(bool state, float delay)
    {
        yield return new WaitForSeconds(delay);
        FacebookLoginButton.interactable = state;
    }

    private void OnFacebookLoginButtonClicked()
    {
        // Locked so one press starts a single login; the connection unlocks it again.
        FacebookLoginButton.interactable = false;

        MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.Facebook;
        MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
        LoginManager.Instance.LoginToFacebook();
    }
}
