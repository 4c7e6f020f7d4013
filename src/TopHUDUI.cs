/*
 * Runs the top bar over menus and races. Button clicks are wired only while the component is
 * enabled. They change UIController screens, leave the Photon room, toggle volume or settings, or
 * restart the race. ShowTopHUD sets the bar and each button's visibility, and the restart button
 * appears only in local races that have a Player instance. A coroutine started once in Start
 * refreshes the online player count and the number of running races every five seconds.
 */
using BrireZo.DirtTrackin;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0219, 0618

/// <summary>
/// Handles the Top HUD UI.
/// </summary>
public class TopHUDUI : MonoBehaviour
{
    /// <summary>
    /// ShowTopHUD toggles this image's object for the bar, while each button is set on its own
    /// object independently of it.
    /// </summary>
    public Image TopHUDBg;
    public Button BackButton;
    public Button HomeButton;
    public Button VolumeButton;
    public Button RestartButton;
    public Text PlayerCountText;
    public Button SettingsButton;
    public Text RunningRacesCountText;
    
    void Start()
    {
        // Start runs once, so the polling coroutine is not restarted if this GameObject is
        // deactivated and later reactivated.
        StartCoroutine(UpdatePlayerCountText());
    }

    void OnEnable()
    {
        // Each listener is removed again in OnDisable, so re-enabling never stacks duplicate
        // handlers.
        this.HomeButton.onClick.AddListener(this.ClickedHomeButton);
        this.BackButton.onClick.AddListener(this.ClickedBackButton);
        this.VolumeButton.onClick.AddListener(this.ClickedVolumeButton);
        this.SettingsButton.onClick.AddListener(this.ClickedSettingsButton);
        this.RestartButton.onClick.AddListener(this.ClickedRestartButton);
    }

    void OnDisable()
    {
        this.HomeButton.onClick.RemoveListener(this.ClickedHomeButton);
        this.BackButton.onClick.RemoveListener(this.ClickedBackButton);
        this.VolumeButton.onClick.RemoveListener(this.ClickedVolumeButton);
        this.SettingsButton.onClick.RemoveListener(this.ClickedSettingsButton);
        this.RestartButton.onClick.RemoveListener(this.ClickedRestartButton);
    }

    /// <summary>
    /// Shows the Top HUD root.
    /// </summary>
    /// <param name="state">If set to <c>true</c> state.</param>
    public void ShowTopHUD(bool state, bool showHomeButton = true, bool showSettingsButton = true)
    {
        this.TopHUDBg.gameObject.SetActive(state);
        // The home and settings flags apply even when state is false, so UIController.HideAllUI's
        // ShowTopHUD(false) turns both buttons on.
        this.HomeButton.gameObject.SetActive(showHomeButton);
        // Restart visibility ignores the parameters and is recomputed from the current player and
        // race mode on every call.
        this.RestartButton.gameObject.SetActive(this.ShouldShowRestartButton());
        this.SettingsButton.gameObject.SetActive(showSettingsButton);
    }

    #region Internal Methods

    /// <summary>
    /// Pressed home button.
    /// </summary>
	private void ClickedHomeButton()
    {
        Debug.Log("Clicked home button...");
       
        // Move to Main Menu UI.
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;

        // Setting CurrentUIScreen above has already refreshed the UI to the main menu, and the
        // empty scene is loaded only when a Player instance exists.
        if (BrireZo.DirtTrackin.Player.Instance != null)
        {
            PhotonNetwork.LoadLevel(DirtTrackinConstants.EMPTY_SCENE);
        }

        // The room is left whether or not a scene load was started.
        PhotonNetworkManager.Instance.LeaveRoom();            
    }

    /// <summary>
    /// Pressed back button.
    /// </summary>
    private void ClickedBackButton()
    {
        // The room is left before the screen changes, whatever the current screen is.
        PhotonNetworkManager.Instance.LeaveRoom();

        // For example, back from CreateQuickRaceMenu goes to MultiplayerOptionsMenu, while an
        // unlisted screen such as LobbyMenu logs a warning and falls back to MainMenu.
        switch(UIController.Instance.CurrentUIScreen)
        {
            case UIController.UIScreen.HotLapsScreen:
            case UIController.UIScreen.SinglePlayerScreen:
            case UIController.UIScreen.MultiplayerOptionsMenu:
                UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
                break;
            case UIController.UIScreen.CreateQuickRaceMenu:
                UIController.Instance.CurrentUIScreen = UIController.UIScreen.MultiplayerOptionsMenu;
                break;
            default:
                Debug.LogWarning(string.Format("Clicked back button on screen {0} but not handling screen transition. Going to Main Menu.", UIController.Instance.CurrentUIScreen));
                UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
                break;        
        }
    }

    /// <summary>
    /// Toggle the volume button.
    /// </summary>
    private void ClickedVolumeButton()
    {
        ApplicationManager.Instance.ToggleVolumeState();
    }

    /// <summary>
    /// Opens the settings pane.
    /// </summary>
    private void ClickedSettingsButton()
    {
        UIController.Instance.SettingsUIInstance.ToggleState();
    }

    /// <summary>
    /// Restarts the race.
    /// </summary>
    private void ClickedRestartButton()
    {
        ApplicationManager.Instance.LoadLevelToStartRace(-1);
    }

    /// <summary>
    /// If true button is for local only game modes.
    /// </summary>
    /// <returns><c>true</c>, if restart button was showed, <c>false</c> otherwise.</returns>
    private bool ShouldShowRestartButton()
    {
        // Returns true only when a Player instance exists and the race mode is neither MultiPlayer
        // nor CareerMode.
        if(BrireZo.DirtTrackin.Player.Instance == null)
        {
            return false;
        }

        if(ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.MultiPlayer ||
           ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.CareerMode)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Coroutine to update the player count.
    /// </summary>
    /// <returns>The player count text.</returns>
    private IEnumerator UpdatePlayerCountText()
    {
        // Loop forever . . 
        while(true)
        {
            // The wait comes first, so both texts keep their initial content for the first five
            // seconds.
            yield return new WaitForSeconds(5.0f);
            // Outside the lobby, the player count text is cleared.
            PlayerCountText.text = PhotonNetwork.insideLobby ? 
                string.Format("{0} players online.", PhotonNetwork.countOfPlayers) : string.Empty;

            // Get number of races in progress.
            RoomInfo[] allCurrentRooms = PhotonNetwork.GetRoomList();
            // A room counts as a running race when its open flag is false. When the count is zero,
            // the text is cleared rather than showing 0.
            int countOfRunningRaces = allCurrentRooms.Count(currentRoom => currentRoom.open == false);
            RunningRacesCountText.text = countOfRunningRaces > 0 ? string.Format("{0} races in progress.", countOfRunningRaces) : string.Empty;
        }
    }
    #endregion
}
