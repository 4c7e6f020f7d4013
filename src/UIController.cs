using UnityEngine;
using BrireZo.DirtTrackin;

#pragma warning disable 0219

/// <summary>
/// Handles the logic for all UI in the game.
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// The UI screen.
    /// </summary>
    public enum UIScreen
    {
        MainMenu,
        HotLapsScreen,
        SinglePlayerScreen,
        MultiplayerOptionsMenu,
        LobbyMenu,
        CreateQuickRaceMenu,
        RaceConnectionScreen,
        InRace,
        Garage,
        EndOfRace,
        CreatePrivateRaceMenu,
        PrivateLobbyMenu,
        AppUpdateRequired,
        Store,
        CareerModeUI
    }

    /// <summary>
    /// Store UI.
    /// </summary>
    public StoreUI StoreUIInstance;
   
    /// <summary>
    /// Login UI instance shared for all scenes.
    /// </summary>
    public LoginUI LoginUIInstance;

    /// <summary>
    /// The in race UI instance.
    /// </summary>
	public InRaceUI InRaceInstance;
   
    /// <summary>
    /// Lobby UI instance.
    /// </summary>
    public LobbyUI LobbyUIInstance;

    /// <summary>
    /// The Top HUD instance.
    /// </summary>
    public TopHUDUI TopHUDUIInstance;
   
    /// <summary>
    /// Main Menu UI instance.
    /// </summary>
    public MainMenuUI MainMenuUIInstance;

    /// <summary>
    /// Recording in progress visual.
    /// </summary>
    public UnityEngine.UI.Image RecordingInProgressImage;

    /// <summary>
    /// The Bottom HUD UI instance.
    /// </summary>
    public BottomHUDUI BottomHUDUIInstance;

    /// <summary>
    /// Settings UI instance.
    /// </summary>
    public SettingsUI SettingsUIInstance;

    /// <summary>
    /// Create Quick Race UI instance.
    /// </summary>
    public CreateRaceUI CreateQuickRaceUI;

    /// <summary>
    /// End of race UI instance.
    /// </summary>
    public EndOfRaceUI EndOfRaceUIInstance;

    /// <summary>
    /// Enter name UI instance.
    /// </summary>
    public EnterNameUI EnterNameUIInstance;

    /// <summary>
    /// Career Mode UI instance.
    /// </summary>
    public CareerModeUI CareerModeUIInstance;

    /// <summary>
    /// Multiplayer UI instance.
    /// </summary>
    public MultiplayerUI MultiplayerUIInstance;

    /// <summary>
    /// Private Races UI instance.
    /// </summary>
    public PrivateRacesUI PrivateRacesUIInstance;

    /// <summary>
    /// App Update required UI instance.
    /// </summary>
    public AppUpdateRequiredUI AppUpdateRequiredUIInstance;

    /// <summary>
    /// Current UI screen.
    /// </summary>
    private UIScreen _currentUIScreen;

    /// <summary>
    /// Instance of this object.
    /// </summary>
    private static UIController _instance;

    /// <summary>
    /// Floodplains icon.
    /// </summary>
    public Sprite FloodplainsSpeedwayIcon;

    /// <summary>
    /// Lucas Oil Speedway icon.
    /// </summary>
    public Sprite LucasOilSpeedwayIcon;

    /// <summary>
    /// Fairbury Speedway icon.
    /// </summary>
    public Sprite FairburySpeedwayIcon;

    /// <summary>
    /// Dirt trackin motorplex.
    /// </summary>
    public Sprite DirtTrackinMotorplexIcon;

    /// <summary>
    /// Brownstown icon.
    /// </summary>
    public Sprite BrownstownIcon;

    /// <summary>
    /// Kentucky Lake Speedway icon.
    /// </summary>
    public Sprite KentuckyLakeSpeedwayIcon;

    /// <summary>
    /// USA Raceway icon.
    /// </summary>
    public Sprite USARacewayIcon;

    /// <summary>
    /// Atomic Speedway icon.
    /// </summary>
    public Sprite AtomicSpeedwayIcon;

    /// <summary>
    /// Elbows Up icon.
    /// </summary>
    public Sprite ElbowsUpIcon;

    /// <summary>
    /// Portsmouth icon.
    /// </summary>
    public Sprite PortsmouthIcon;

    /// <summary>
    /// Gateway Dirt Nationals icon.
    /// </summary>
    public Sprite GatewayDirtNationalsIcon;

    public Sprite TheClipIcon;
    public Sprite SniperSpeedwayIcon;
    public Sprite CushionPushinRacewayIcon;
    public Sprite SlideJobCityIcon;

    /// <summary>
    /// Gets the single instance of this object.
    /// </summary>
    /// <value>The instance.</value>
    public static UIController Instance
    {
        get
        {
            return UIController._instance;
        }
    }

    /// <summary>
    /// Gets or sets the current ui screen.
    /// </summary>
    /// <value>The current ui screen.</value>
    public UIController.UIScreen CurrentUIScreen
    {
        get
        {
            return this._currentUIScreen;
        }
        set
        {
            // Every assignment rebuilds the whole UI, even when the new value equals the current
            // one.
            this._currentUIScreen = value;
            RefreshUI();
        }
    }

    #region Unity Methods

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // The last instance to wake replaces the static instance; earlier ones are not destroyed
        // here.
        UIController._instance = this;
        // The controller survives scene loads, so its UI references must also persist across
        // scenes.
        DontDestroyOnLoad(this.gameObject);
    }
    
    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        this.RefreshUI();
    }

    #endregion

    /// <summary>
    /// Refreshs the UI.
    /// </summary>
    private void RefreshUI()
    {
        Debug.Log(string.Format("Refresh: {0} - Current scene: {1}.", this.CurrentUIScreen, Application.loadedLevelName));

        // Everything is hidden first, so each case only has to turn on what its screen needs.
        this.HideAllUI();
        switch(this.CurrentUIScreen)
        {
            case UIScreen.MainMenu:
                this.TopHUDUIInstance.ShowTopHUD(false);
                this.BottomHUDUIInstance.ShowBottomHUD(true);
                this.MainMenuUIInstance.ShowMainMenuUI(true);
                // Returning to the main menu always resets the racer profile data.
                MyPlayer.Instance.RacerProfileInstance.ResetData();
                break;
            case UIScreen.CareerModeUI:
                this.TopHUDUIInstance.ShowTopHUD(false);
                this.BottomHUDUIInstance.ShowBottomHUD(false);
                this.CareerModeUIInstance.Show(true);
                ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.instantiateCarsManually = false;
                ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.preloadCarsEnabled = true;
                break;
            case UIScreen.HotLapsScreen:
                this.TopHUDUIInstance.ShowTopHUD(true);
                this.CreateQuickRaceUI.ShowCreateRaceUI(true);
                // The back button is enabled after ShowTopHUD, which does not set it.
                this.TopHUDUIInstance.BackButton.gameObject.SetActive(true);
                // Career, hot laps and single player let the level loader preload cars; multiplayer
                // options switch to manual instantiation instead.
                ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.instantiateCarsManually = false;
                ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.preloadCarsEnabled = true;
                break;
            case UIScreen.SinglePlayerScreen:
                this.TopHUDUIInstance.ShowTopHUD(true);
                this.CreateQuickRaceUI.ShowCreateRaceUI(true);
                this.TopHUDUIInstance.BackButton.gameObject.SetActive(true);
                ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.instantiateCarsManually = false;
                ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.preloadCarsEnabled = true;
                break;
            case UIScreen.MultiplayerOptionsMenu:
                this.TopHUDUIInstance.ShowTopHUD(true);
                this.MultiplayerUIInstance.ShowMultiplayerUI(true);
                this.TopHUDUIInstance.BackButton.gameObject.SetActive(true);
                ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.instantiateCarsManually = true;
                ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.preloadCarsEnabled = false;
                break;
            case UIScreen.CreateQuickRaceMenu:
                this.TopHUDUIInstance.ShowTopHUD(true);
                this.CreateQuickRaceUI.ShowCreateRaceUI(true);
                this.TopHUDUIInstance.BackButton.gameObject.SetActive(true);
                // This screen leaves the car loading flags as they were set by the previous
                // screen.
                break;
            case UIScreen.CreatePrivateRaceMenu:
                this.TopHUDUIInstance.ShowTopHUD(true);
                this.PrivateRacesUIInstance.Show(true);
                this.CreateQuickRaceUI.ShowCreatePrivateRaceUI(true);
                // Set after HideAllUI, which clears the private race flag on every refresh.
                ApplicationManager.Instance.IsPrivateRace = true;
                this.TopHUDUIInstance.BackButton.gameObject.SetActive(true);
                break;
            case UIScreen.RaceConnectionScreen:
                // Home stays visible but settings is hidden on connection, end of race, lobby and
                // store screens.
                this.TopHUDUIInstance.ShowTopHUD(true, true, false);
                this.MultiplayerUIInstance.ShowRaceConnectionScreen(true);
                break;
            case UIScreen.InRace:
                // In race the top HUD is hidden and the back button stays off.
                this.InRaceInstance.ShowInRaceUI(true);
                this.TopHUDUIInstance.ShowTopHUD(false);
                break;
            case UIScreen.Garage:
                // Garage shows nothing; all UI stays hidden.
                break;
            case UIScreen.EndOfRace:
                this.TopHUDUIInstance.ShowTopHUD(true, true, false);
                this.EndOfRaceUIInstance.ShowEndOfRace(true);
                break;
            case UIScreen.LobbyMenu:
                this.LobbyUIInstance.ShowLobbyUI(true, false);
                this.TopHUDUIInstance.ShowTopHUD(true, true, false);
                break;
            case UIScreen.PrivateLobbyMenu:
                this.LobbyUIInstance.ShowLobbyUI(true, true);
                this.TopHUDUIInstance.ShowTopHUD(true, true, false);
                break;
            case UIScreen.AppUpdateRequired:
                // Only the update-required panel is shown; the top and bottom HUDs stay hidden.
                this.AppUpdateRequiredUIInstance.Show(true);
                break;
            case UIScreen.Store:
                this.StoreUIInstance.ShowStore(true);
                this.TopHUDUIInstance.ShowTopHUD(true, true, false);
                break;
        }
    }

    /// <summary>
    /// Hides all UI.
    /// </summary>
    private void HideAllUI()
    {
        this.StoreUIInstance.ShowStore(false);
        this.CareerModeUIInstance.Show(false);
        this.PrivateRacesUIInstance.Show(false);
        this.InRaceInstance.ShowInRaceUI(false);
        this.TopHUDUIInstance.ShowTopHUD(false);
        this.LobbyUIInstance.ShowLobbyUI(false, false);
        this.StoreUIInstance.ShowStorePopup(false);
        this.AppUpdateRequiredUIInstance.Show(false);
        this.BottomHUDUIInstance.ShowBottomHUD(false);
        this.EndOfRaceUIInstance.ShowEndOfRace(false);
        this.SettingsUIInstance.ShowSettingsUI(false);
        this.MainMenuUIInstance.ShowMainMenuUI(false);
        this.CreateQuickRaceUI.ShowCreateRaceUI(false);
        this.MultiplayerUIInstance.ShowMultiplayerUI(false);
        // Clearing the private race flag here means only the CreatePrivateRaceMenu case leaves it
        // true.
        ApplicationManager.Instance.IsPrivateRace = false;
        this.MultiplayerUIInstance.ShowRaceConnectionScreen(false);
        this.TopHUDUIInstance.BackButton.gameObject.SetActive(false);
        // The join private race panel is hidden with a null argument on every screen change.
        this.MultiplayerUIInstance.RaceConnectionPanelUI.JoinPrivateRacePanel.Show(false, null);
    }

    /// <summary>
    /// Refreshs the connection UI.
    /// </summary>
    public void RefreshConnectionUI()
    {
        if(PhotonNetwork.connected)
        {
            Debug.Log("UIController - Connected to Photon.");
        }

        // Login buttons are hidden whether or not Photon reports a connection.
        this.LoginUIInstance.ShowLoginButtons(false);
        this.BottomHUDUIInstance.Refresh();
    }

    /// <summary>
    /// Shows the warning popup.
    /// </summary>
    /// <param name="state">If set to <c>true</c> state.</param>
    /// <param name="heading">Heading.</param>
    /// <param name="message">Message.</param>
    /// <param name="buttonStateOption">Button state option.</param>
    public void ShowWarningPopup(bool state, string heading = "", string message = "", DirtTrackinConstants.ButtonStateOption buttonStateOption = DirtTrackinConstants.ButtonStateOption.Ok)
    {
        // Only logs the request; hiding does nothing.
        if (state)
        {
            Debug.LogWarning(string.Format("TODO: Show warning. Title: {0} - message: {1} - Buttons: {2}", heading, message, buttonStateOption));
        }
    }

    /// <summary>
    /// Auto-login with the last used login method.
    /// </summary>
    public void AutoLogin()
    {
        // Login modes other than the two handled here do nothing.
        switch (MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType)
        {
            case DirtTrackinConstants.LastLoggedInMode.Guest:
                this.LoginUIInstance.LoginAsGuest();
                break;
            case DirtTrackinConstants.LastLoggedInMode.Facebook:
                // The Facebook case only hides the login buttons; no login call is made here.
                this.LoginUIInstance.ShowLoginButtons(false);
                break;
        }
    }

    /// <summary>
    /// Logic to show or hide the recording in process UI.
    /// </summary>
    /// <param name="state">If set to <c>true</c> we're recording.</param>
    public void SetRecordingUI(bool state)
    {
        this.RecordingInProgressImage.gameObject.SetActive(state);
    }

    /// <summary>
    /// Gets the track icon by RaceTrack.
    /// </summary>
    /// <returns>The track icon.</returns>
    /// <param name="raceTrack">Race track.</param>
    public Sprite GetTrackIcon(DirtTrackinConstants.RaceTrack raceTrack)
    {
        switch(raceTrack)
        {
            case DirtTrackinConstants.RaceTrack.AtomicSpeedway:
                return this.AtomicSpeedwayIcon;
            case DirtTrackinConstants.RaceTrack.Brownstown:
                return this.BrownstownIcon;
            case DirtTrackinConstants.RaceTrack.CushionPushinRaceway:
                return this.CushionPushinRacewayIcon;
            case DirtTrackinConstants.RaceTrack.DirtTrackinMotorplex:
                return this.DirtTrackinMotorplexIcon;
            case DirtTrackinConstants.RaceTrack.ElbowsUp:
                return this.ElbowsUpIcon;
            case DirtTrackinConstants.RaceTrack.FairburySpeedway:
                return this.FairburySpeedwayIcon;
            case DirtTrackinConstants.RaceTrack.FloodplainsSpeedway:
                return this.FloodplainsSpeedwayIcon;
            case DirtTrackinConstants.RaceTrack.GatewayDirtNationals:
                return this.GatewayDirtNationalsIcon;
            case DirtTrackinConstants.RaceTrack.KentuckyLakeSpeedway:
                return this.KentuckyLakeSpeedwayIcon;
            case DirtTrackinConstants.RaceTrack.LucasOilSpeedway:
                return this.LucasOilSpeedwayIcon;
            case DirtTrackinConstants.RaceTrack.Portsmouth:
                return this.PortsmouthIcon;
            case DirtTrackinConstants.RaceTrack.SlideJobCity:
                return this.SlideJobCityIcon;
            case DirtTrackinConstants.RaceTrack.SniperSpeedway:
                return this.SniperSpeedwayIcon;
            case DirtTrackinConstants.RaceTrack.TheClip:
                return this.TheClipIcon;
            case DirtTrackinConstants.RaceTrack.USARaceway:
                return this.USARacewayIcon;
            // Unmapped tracks log an error and fall back to the Floodplains icon so callers never
            // get a null from this branch.
            default:
                Debug.LogError("No track icons set for track " + raceTrack);
                return this.FloodplainsSpeedwayIcon;
        }
    }
}
