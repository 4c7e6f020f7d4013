/*
 * Runs the multiplayer main menu: it shows or hides the menu and hooks up its five buttons while
 * the component is enabled. Every 1.5 seconds it checks the current room list and turns the
 * join-random and join-private buttons on or off. Every button handler resets the racer profile
 * and then moves to another screen by setting UIController.Instance.CurrentUIScreen.
 * CreateMultiplayerRaceRoom is called from outside and goes to the connection screen without a
 * reset, and ShowRaceConnectionScreen shows or hides the connection panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerUI : MonoBehaviour
{
    #region Private Members
    /// <summary>
    /// Seconds between checks of the room list, so the list is not scanned every frame.
    /// </summary>
    private const float TIME_BETWEEN_CHECKS = 1.5f;
    /// <summary>
    /// Adds up Time.deltaTime and starts at zero, so the first check happens about 1.5 seconds
    /// after the component starts updating.
    /// </summary>
    private float _elapsedTimeSinceLastCheck;
    #endregion

    #region Public Members
    // Main Multiplayer buttons
    public Button GoToLobbyButton;
    public Button CreateQuickRaceButton;
    public Button JoinRandomRaceButton;
    public Text JoinRandomRaceButtonText;
    public Button CreatePrivateRaceButton;
    public Button JoinPrivateRaceButton;
    public Text JoinPrivateRaceButtonText;

    // Main Multiplayer menu
    public Image MultiplayerMainMenu;

    public RaceConnectionPanel RaceConnectionPanelUI;
    #endregion

    public void ShowMultiplayerUI(bool state)
    {
        // A default name is set only when the menu is shown and the stored user name is null or
        // empty; hiding the menu leaves the profile as it is.
        if (state && string.IsNullOrEmpty(MyPlayer.Instance.RacerProfileInstance.PlayerUserName))
        {
            MyPlayer.Instance.RacerProfileInstance.SetDefaultPlayerName();
        }

        MultiplayerMainMenu.gameObject.SetActive(state);
    }

    /// <summary>
    /// Listeners are added on every enable and removed in OnDisable, so each click fires its
    /// handler once.
    /// </summary>
    void OnEnable()
    {
        GoToLobbyButton.onClick.AddListener(GoToLobby);
        JoinRandomRaceButton.onClick.AddListener(JoinRandomRace);
        CreateQuickRaceButton.onClick.AddListener(CreateQuickRace);
        JoinPrivateRaceButton.onClick.AddListener(JoinPrivateRace);
        CreatePrivateRaceButton.onClick.AddListener(CreatePrivateRace);
    }

    void OnDisable()
    {
        GoToLobbyButton.onClick.RemoveListener(GoToLobby);
        JoinRandomRaceButton.onClick.RemoveListener(JoinRandomRace);
        CreateQuickRaceButton.onClick.RemoveListener(CreateQuickRace);
        JoinPrivateRaceButton.onClick.RemoveListener(JoinPrivateRace);
        CreatePrivateRaceButton.onClick.RemoveListener(CreatePrivateRace);
    }

    void Update()
    {
        // At 60 frames per second this branch runs for about 90 frames before each check, and only
        // the frames in between skip the room list.
        if (_elapsedTimeSinceLastCheck < TIME_BETWEEN_CHECKS)
        {
            _elapsedTimeSinceLastCheck += Time.deltaTime;
            return;
        }

        // The counter goes back to zero rather than subtracting the interval, so any extra time
        // beyond 1.5 seconds is dropped.
        _elapsedTimeSinceLastCheck = 0;

        // Update quick button race states
        JoinRandomRaceButton.interactable = RaceHelpers.AreThereAnyOpenPublicRaces(PhotonNetworkManager.Instance.CurrentRoomList, true);
        // Colour and label are read back from the interactable flag set just above, so these lines
        // must stay after that assignment.
        JoinRandomRaceButtonText.color = JoinRandomRaceButton.interactable ? DirtTrackinConstants.EnabledButtonBlueColor : DirtTrackinConstants.DisabledButtonBlueColor;
        JoinRandomRaceButtonText.text = JoinRandomRaceButton.interactable ? "Join random race" : "No races available";

        // Update Private race button states
        JoinPrivateRaceButton.interactable = RaceHelpers.AreThereAnyOpenPrivateRaces(PhotonNetworkManager.Instance.CurrentRoomList);
        JoinPrivateRaceButtonText.color = JoinPrivateRaceButton.interactable ? DirtTrackinConstants.EnabledButtonBlueColor : DirtTrackinConstants.DisabledButtonBlueColor;
        JoinPrivateRaceButtonText.text = JoinPrivateRaceButton.interactable ? "Private races lobby" : "No private races available";
    }

    void CreateQuickRace()
    {
        Debug.Log("==> CreateQuickRace");

        // Every menu handler clears the profile before it changes screen, so the next screen
        // starts from reset data.
        MyPlayer.Instance.RacerProfileInstance.ResetData();
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.CreateQuickRaceMenu;
    }

    void CreatePrivateRace()
    {
        MyPlayer.Instance.RacerProfileInstance.ResetData();
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.CreatePrivateRaceMenu;
        Debug.Log("==> CreatePrivateRace");
    }

    void JoinPrivateRace()
    {
        MyPlayer.Instance.RacerProfileInstance.ResetData();
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.PrivateLobbyMenu;

        Debug.Log("==> JoinPrivateRace");
    }
        
    void GoToLobby()
    {
        Debug.Log("==> GoToLobby");

        MyPlayer.Instance.RacerProfileInstance.ResetData();
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.LobbyMenu;
    }

    void JoinRandomRace()
    {
        Debug.Log("==> JoinRandomRace");

        // The join request is made first, and then the profile is reset and the connection screen
        // is set in the same call.
        PhotonNetworkManager.Instance.JoinRandomRoom();

        MyPlayer.Instance.RacerProfileInstance.ResetData();
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.RaceConnectionScreen;
    }

    public void ShowRaceConnectionScreen(bool state)
    {
        Debug.Log(string.Format("Showing race connection: {0}.", state));

        // Only the panel's GameObject is switched; the main menu's own visibility is handled by
        // ShowMultiplayerUI.
        RaceConnectionPanelUI.gameObject.SetActive(state);
    }

    public void CreateMultiplayerRaceRoom()
    {
        Debug.Log("Creating racing room instance...");

        // Unlike the button handlers, this path keeps the current profile data, so settings chosen
        // on a create-race screen remain for the new room.
        PhotonNetworkManager.Instance.CreateRaceRoom();

        UIController.Instance.CurrentUIScreen = UIController.UIScreen.RaceConnectionScreen;
    }
}
