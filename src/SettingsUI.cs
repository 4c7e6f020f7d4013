/*
 * Runs the settings menu: player name, sign-in and sign-out, control type toggles and three
 * steering sensitivity sliders. ShowSettingsUI opens or closes the menu. Opening also mutes audio,
 * pauses through ApplicationManager and ticks the toggle for the saved control type; closing
 * reverses the pause and volume. Sensitivities live in PlayerPrefs: Start loads them into the
 * sliders, and each slider change writes straight back. Listeners are added in OnEnable, before
 * Start runs, and removed in OnDisable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SettingsUI : MonoBehaviour
{
    /// <summary>
    /// Mirrors whether the menu is open. ShowSettingsUI ignores calls that match it, and Update
    /// refreshes only while it is true.
    /// </summary>
    private bool _isShown = false;

    public Text PlayerNameText;
    public Button ChangeNameButton;
    public Button RestoreTransactionsIOSButton;

    [Header("Credits")]
    public Button DTLogoButton;
    public Button TORBENIALogoButton;

    [Header("Others")]
    public Button CloseButton;
    public Button VolumeButton;
    public Image VolumeOnImage;
    public Image VolumeOffImage;
    public Button FacebookSignInButton;
    public Button FacebookSignOutButton;
    public RectTransform SettingsParentTransform;

    public Toggle TiltDirectionSensitivityToggle;
    public Toggle ArrowDirectionSensitivityToggle;
    public Toggle SteeringDirectionSensitivityToggle;

    public Slider TiltDirectionSensitivitySlider;
    public Slider ArrowDirectionSensitivitySlider;
    public Slider SteeringDirectionSensitivitySlider;

    public Text TiltDirectionSensitivitySliderText;
    public Text ArrowDirectionSensitivitySliderText;
    public Text SteeringDirectionSensitivitySliderText;
    
    public void OnEnable()
    {
        DTLogoButton.onClick.AddListener(OnDTLogoButtonClicked);
        TORBENIALogoButton.onClick.AddListener(OnTORBENIALogoButtonClicked);
        CloseButton.onClick.AddListener(ClickedCloseButton);
        ChangeNameButton.onClick.AddListener(ClickedChangeNameButton);
        FacebookSignInButton.onClick.AddListener(ClickedFacebookSignInButton);
        FacebookSignOutButton.onClick.AddListener(ClickedFacebookSignOutButton);

        TiltDirectionSensitivityToggle.onValueChanged.AddListener(OnClickTiltControls);
        SteeringDirectionSensitivityToggle.onValueChanged.AddListener(OnClickSteeringControls);
        ArrowDirectionSensitivityToggle.onValueChanged.AddListener(OnClickArrowDirectionControls);

        TiltDirectionSensitivitySlider.onValueChanged.AddListener(TiltDirectionSensitivitySliderValueChanged);
        ArrowDirectionSensitivitySlider.onValueChanged.AddListener(ArrowDirectionSensitivitySliderValueChanged);
        SteeringDirectionSensitivitySlider.onValueChanged.AddListener(SteeringDirectionSensitivitySliderValueChanged);

        // The restore-purchases button is shown only when running on iOS.
        RestoreTransactionsIOSButton.gameObject.SetActive(Application.platform == RuntimePlatform.IPhonePlayer);
    }

    public void Start()
    {
        // Each call reads the saved value, pushes it into its slider and label, and writes it
        // back.
        GetTiltDirectionSensitivity();
        GetArrowDirectionSensitivity();
        GetSteeringDirectionSensitivity();
    }

    void Update()
    {
        if(_isShown)
        {
            // Follows the same rule as ShowSettingsUI; a pressed button stays locked while its
            // login is pending.
            bool shouldSetActive = !FB.IsLoggedIn && BrireZo.DirtTrackin.Player.Instance == null;
            if (FacebookSignInButton.gameObject.activeSelf != shouldSetActive)
            {
                FacebookSignInButton.interactable = shouldSetActive;
                FacebookSignInButton.gameObject.SetActive(shouldSetActive);
            }
            // Refreshed every frame, so a name changed while the menu is open shows at once.
            PlayerNameText.text = MyPlayer.Instance.RacerProfileInstance.PlayerUserName;   
        }
    }

    public void OnDisable()
    {
        DTLogoButton.onClick.RemoveListener(OnDTLogoButtonClicked);
        TORBENIALogoButton.onClick.RemoveListener(OnTORBENIALogoButtonClicked);
        CloseButton.onClick.RemoveListener(ClickedCloseButton);
        ChangeNameButton.onClick.RemoveListener(ClickedChangeNameButton);

        FacebookSignInButton.onClick.RemoveListener(ClickedFacebookSignInButton);
        FacebookSignOutButton.onClick.RemoveListener(ClickedFacebookSignOutButton);

        TiltDirectionSensitivityToggle.onValueChanged.RemoveListener(OnClickTiltControls);
        SteeringDirectionSensitivityToggle.onValueChanged.RemoveListener(OnClickSteeringControls);
        ArrowDirectionSensitivityToggle.onValueChanged.RemoveListener(OnClickArrowDirectionControls);

        TiltDirectionSensitivitySlider.onValueChanged.RemoveListener(TiltDirectionSensitivitySliderValueChanged);
        ArrowDirectionSensitivitySlider.onValueChanged.RemoveListener(ArrowDirectionSensitivitySliderValueChanged);
        SteeringDirectionSensitivitySlider.onValueChanged.RemoveListener(SteeringDirectionSensitivitySliderValueChanged);
    }

    public void ShowSettingsUI(bool state)
    {
        // Repeated calls with the same state are ignored, so pause and volume changes are not
        // applied twice.
        if(state == _isShown)
        {
            return;
        }

        _isShown = state;
        MuteSoundOnPauseMenu(state);
        ShowPreferredController(state);
        // IsPaused is set before RefreshTimeScale is called, so the refresh sees the new state.
        ApplicationManager.Instance.IsPaused = state;
        ApplicationManager.Instance.RefreshTimeScale();

        PlayerNameText.text = MyPlayer.Instance.RacerProfileInstance.PlayerUserName;
        SettingsParentTransform.gameObject.SetActive(state);

        // Sign-in shows only while the menu is open, FB reports no login and no
        // BrireZo.DirtTrackin.Player instance exists.
        bool shouldSetActive = state && !FB.IsLoggedIn && BrireZo.DirtTrackin.Player.Instance == null;
        FacebookSignInButton.interactable = shouldSetActive;
        FacebookSignInButton.gameObject.SetActive(shouldSetActive);

        // Sign-out needs the opposite login state under the same open and no-Player conditions.
        // The coroutine sets it after a zero-second wait.
        StartCoroutine(WaitAndSetFacebookButtonState(FB.IsLoggedIn && state && BrireZo.DirtTrackin.Player.Instance == null, 0.0f));

        // Outside a race the top HUD hides while the menu is open and comes back when it closes.
        if(BrireZo.DirtTrackin.Player.Instance == null)
        {
            UIController.Instance.TopHUDUIInstance.ShowTopHUD(!state);
        }
    }

    private void ShowPreferredController(bool state)
    {
        if (state)
        {
            // All toggles are cleared first. The change handlers act only on true, so clearing
            // does not alter the saved control type. Turning one on then runs its handler, which
            // saves the type again and updates the controls. A type with no case here leaves all
            // three off.
            TiltDirectionSensitivityToggle.isOn = false;
            ArrowDirectionSensitivityToggle.isOn = false;
            SteeringDirectionSensitivityToggle.isOn = false;

            switch(MyPlayer.Instance.RacerProfileInstance.LastControlsType)
            {
                case DirtTrackinConstants.ControlsType.Tilt:
                    TiltDirectionSensitivityToggle.isOn = true;
                    break;
                case DirtTrackinConstants.ControlsType.Steering:
                    SteeringDirectionSensitivityToggle.isOn = true;
                    break;
                case DirtTrackinConstants.ControlsType.ArrowDirection:
                    ArrowDirectionSensitivityToggle.isOn = true;
                    break;
            }
        }
    }

    public void ToggleState()
    {
        ShowSettingsUI(!_isShown);
    }

    public void UpdateVolumeImage()
    {
        // Both icons are hidden, then the one matching VolumeState is shown and made the button's
        // target graphic, so the button's transitions tint the visible icon.
        VolumeOnImage.gameObject.SetActive(false);
        VolumeOffImage.gameObject.SetActive(false);

        Image targetVolumeImage = ApplicationManager.Instance.VolumeState ? VolumeOnImage : VolumeOffImage;
        VolumeButton.targetGraphic = targetVolumeImage;
        targetVolumeImage.gameObject.SetActive(true);
    }

    public float GetTiltDirectionSensitivity()
    {
        // Defaults to 2.0 when nothing is saved.
        float result = PlayerPrefs.GetFloat(DirtTrackinConstants.PREFERRED_TILT_SENSITIVITY, 2.0f);
        TiltDirectionSensitivitySlider.value = result;
        // Called directly because setting a slider to the value it already holds raises no change
        // event, which would leave the label and saved value untouched.
        TiltDirectionSensitivitySliderValueChanged(result);

        return result;
    }

    public float GetArrowDirectionSensitivity()
    {
        float result = PlayerPrefs.GetFloat(DirtTrackinConstants.PREFERRED_ARROW_KEYS_SENSITIVITY, 2.0f);
        ArrowDirectionSensitivitySlider.value = result;
        ArrowDirectionSensitivitySliderValueChanged(result);

        return result;
    }

    public float GetSteeringDirectionSensitivity()
    {
        float result = PlayerPrefs.GetFloat(DirtTrackinConstants.PREFERRED_STEERING_SENSITIVITY, 2.0f);
        SteeringDirectionSensitivitySlider.value = result;
        SteeringDirectionSensitivitySliderValueChanged(result);

        return result;
    }

    private void OnRestoreTransactionsButtonClicked()
    {

    }

    private void OnAllowRecordingToggleChange(bool allowRecordingValue)
    {
        Debug.Log(string.Format("Settings UI - Switched allow recording toggle to: {0}.", allowRecordingValue));
    }

    private void TiltDirectionSensitivitySliderValueChanged(float sensitivityValue)
    {
        PlayerPrefs.SetFloat(DirtTrackinConstants.PREFERRED_TILT_SENSITIVITY, sensitivityValue);
        // The format drops needless zeros: 2.0 shows as "2", 0.5 as ".5" and 1.25 as "1.25".
        TiltDirectionSensitivitySliderText.text = sensitivityValue.ToString("##.##");
    }

    private void ArrowDirectionSensitivitySliderValueChanged(float sensitivityValue)
    {
        PlayerPrefs.SetFloat(DirtTrackinConstants.PREFERRED_ARROW_KEYS_SENSITIVITY, sensitivityValue);
        ArrowDirectionSensitivitySliderText.text = sensitivityValue.ToString("##.##");
    }

    private void SteeringDirectionSensitivitySliderValueChanged(float sensitivityValue)
    {
        PlayerPrefs.SetFloat(DirtTrackinConstants.PREFERRED_STEERING_SENSITIVITY, sensitivityValue);
        SteeringDirectionSensitivitySliderText.text = sensitivityValue.ToString("##.##");
    }

    private void ClickedCloseButton()
    {
        ShowSettingsUI(false);
    }

    private void MuteSoundOnPauseMenu(bool state)
    {
        if (state)
        {
            // Opening mutes all audio; closing reapplies the saved volume state through
            // ApplicationManager.
            AudioListener.volume = 0.0f;
        }
        else
        {
            ApplicationManager.Instance.SetVolumeState(ApplicationManager.Instance.VolumeState);
        }
    }

    private void OnClickTiltControls(bool state)
    {
        // Only a toggle turned on acts. It saves the control type, then updates the in-race
        // controls and, when one exists, the race Player's input.
        if (state)
        {
            MyPlayer.Instance.RacerProfileInstance.LastControlsType = DirtTrackinConstants.ControlsType.Tilt;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();

            UIController.Instance.InRaceInstance.UpdateControlsIfInRace();

            //Do the same for Player.
            if(BrireZo.DirtTrackin.Player.Instance != null)
            {
                BrireZo.DirtTrackin.Player.Instance.UpdateInputControls();
            }
        }
    }

    private void OnClickSteeringControls(bool state)
    {
        if (state)
        {
            MyPlayer.Instance.RacerProfileInstance.LastControlsType = DirtTrackinConstants.ControlsType.Steering;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();

            UIController.Instance.InRaceInstance.UpdateControlsIfInRace();

            //Do the same for Player.
            if(BrireZo.DirtTrackin.Player.Instance != null)
            {
                BrireZo.DirtTrackin.Player.Instance.UpdateInputControls();
            }

        }
    }

    private void OnClickArrowDirectionControls(bool state)
    {
        if (state)
        {
            MyPlayer.Instance.RacerProfileInstance.LastControlsType = DirtTrackinConstants.ControlsType.ArrowDirection;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();

            UIController.Instance.InRaceInstance.UpdateControlsIfInRace();

            //Do the same for Player.
            if(BrireZo.DirtTrackin.Player.Instance != null)
            {
                BrireZo.DirtTrackin.Player.Instance.UpdateInputControls();
            }
        }
    }

    private void ClickedFacebookSignOutButton()
    {
        // The button is locked at once and hidden after 1.5 seconds, whether or not a login
        // existed.
        FacebookSignOutButton.interactable = false;
        StartCoroutine(WaitAndSetFacebookButtonState(false, 1.5f));

        if (FB.IsLoggedIn)
        {
            // Logging out also drops the Photon connection and clears the saved login mode.
            FB.Logout();
            PhotonNetworkManager.Instance.DisconnectFromPhoton();
            MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.None;
        }
    }

    private void ClickedFacebookSignInButton()
    {
        FacebookSignInButton.interactable = false;
        // The button stays locked until ShowSettingsUI runs again or Update hides it once a login
        // is detected.
        StartCoroutine(ConnectUsingFacebook());
    }

    private IEnumerator ConnectUsingFacebook()
    {
        // An existing Photon connection is closed and given 1.5 seconds before the FB login
        // starts.
        if (PhotonNetwork.connected)
        {
            PhotonNetworkManager.Instance.DisconnectFromPhoton();
            yield return new WaitForSeconds(1.5f);
        }

        // The login mode is recorded before the login call is made.
        MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.Facebook;
        LoginManager.Instance.LoginToFacebook();
    }

    private IEnumerator WaitAndSetFacebookButtonState(bool isActive, float delayBeforeSwitchingState)
    {
        yield return new WaitForSeconds(delayBeforeSwitchingState);
        // Visibility and interactable change together, so a shown sign-out button can always be
        // clicked.
        FacebookSignOutButton.gameObject.SetActive(isActive);
        FacebookSignOutButton.interactable = isActive;
    }

    private void ClickedChangeNameButton()
    {
        // Opens the name entry panel; Update shows the new name once it is set.
        UIController.Instance.EnterNameUIInstance.Show(true);       
    }

    private void OnDTLogoButtonClicked()
    {
        Application.OpenURL("https://game-page.example/");
    }

    private void OnTORBENIALogoButtonClicked()
    {
        Application.OpenURL("https://www.studio-site.example/");
    }
}
