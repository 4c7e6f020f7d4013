/*
 * Drives the lobby screen shown while joining or waiting in a Photon race room. Each frame, Update
 * does one of three things: it opens the private-race PIN panel; or, once in the room, it copies
 * car type, lap count and track from the room's custom properties into ApplicationManager and
 * fills the labels; or it counts time spent outside a room and returns to the main menu after 30
 * seconds. ShowCreatingRaceUI starts a timed loading bar, and when the bar ends on the master
 * client it schedules the car-spawn RPC. A coroutine started in OnEnable redraws the player list
 * once a second. Button listeners are added in OnEnable and removed in OnDisable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class RaceConnectionPanel : MonoBehaviour 
{
    /// <summary>
    /// Seconds the loading bar takes to fill on a non-master client; the master adds 3 more.
    /// </summary>
    private const float TIME_TO_FAKE_LOAD = 8.5f;
    private const float TIME_BETWEEN_REFRESH = 1.0f;
    /// <summary>
    /// Seconds outside a room, with no PIN panel pending, before Update sends the player back to
    /// the main menu.
    /// </summary>
    private const float MAX_TIME_TO_WAIT_ROOM_CONNECTION = 30.0f;

    public Button CloseButton;
    public Image PleaseWait;
    public Text CarTypeText;
    public Text RoomIdText;
    public Text NumOfLapsText;
    public Text TrackNameText;
    public Image LoadingFillImage;
    public Button StartRaceButton;
    public Button ForceStartRaceButton;
    public Color NormalTextColor;
    public Color MyPlayerTextColor;
    public RectTransform CarAndTrackTextsBg;
    public ScrollRect ConnectedPlayersScrollRect;

    public Text CreatingRaceMessageText;
    public RectTransform CreatingRaceRectTransform;
    /// <summary>
    /// Fixed pool of player rows. RefreshConnectedList fills them in key order and hides the rest.
    /// </summary>
    public ReadyToRaceUIElement[] ReadyToRaceUIElements;
    public JoinPrivateRacePanel JoinPrivateRacePanel;

    //Local
    private bool _spawningPlayers = false;
    /// <summary>
    /// Set only through ShowCreatingRaceUI. While true, the player list is hidden and the loading
    /// bar advances each frame.
    /// </summary>
    private bool _isShowingFakeLoading = false;
    private float _elapsedTimeFakeLoading = 0.0f;
    /// <summary>
    /// Reset on every in-room frame, so it measures the time since the client was last in a room.
    /// </summary>
    private float _elapsedTimeWaitingRoomConnection = 0.0f;

    public bool PinOK { get; set; }

    public void OnEnable()
    {
        // Starts with every row, the loading view and the player list hidden; the list appears on
        // the first in-room Update frame.
        DisableGridsContent();
        ShowCreatingRaceUI(false);
        ShowConnectedPlayersUI(false);

        // Re-enabled here because a click in ClickStartRaceButton leaves it non-interactable.
        StartRaceButton.interactable = true;
        StartRaceButton.gameObject.SetActive(false);

        // A new refresh loop starts on each enable; the loop's own check on enabled ends it.
        StartCoroutine(RefreshConnectedList());

        CloseButton.onClick.AddListener(ClickedCloseButton);
        StartRaceButton.onClick.AddListener(ClickStartRaceButton);
        ForceStartRaceButton.onClick.AddListener(ClickedForceStartRaceButton);
    }

    /// <summary>
    /// True only for a client that meets all of these: it is outside a room and not the master; it
    /// has a room picked whose properties mark it private; no PIN panel is open yet; and the PinOK
    /// read through UIController is false.
    /// </summary>
    private bool ShouldShowJoinPrivateRacePanel()
    {
        return !PhotonNetwork.inRoom &&
               !JoinPrivateRacePanel.IsShown && 
               !PhotonNetwork.isMasterClient && 
               ApplicationManager.Instance.RoomToJoin != null &&
               !UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.PinOK &&
               RaceHelpers.IsPrivateRace(ApplicationManager.Instance.RoomToJoin.CustomRoomProperties);
    }

    // Update is called once per frame
    public void Update()
    {
        // While this holds, the rest of Update is skipped, so neither the room sync nor the
        // 30-second timer runs.
        if(ShouldShowJoinPrivateRacePanel())
        {
            StartRaceButton.gameObject.SetActive(false);
            ForceStartRaceButton.gameObject.SetActive(false);
            JoinPrivateRacePanel.Show(true, RaceHelpers.GetTrackPinFromCustomData(ApplicationManager.Instance.RoomToJoin.CustomRoomProperties));
            return;
        }

        if (PhotonNetwork.inRoom && ApplicationManager.Instance.RoomToJoin != null)
        {
            _elapsedTimeWaitingRoomConnection = 0.0f;

            // Force start is shown only to the master and is hidden during the loading bar.
            // Whether it can be clicked is set by RefreshConnectedList.
            ForceStartRaceButton.gameObject.SetActive(PhotonNetwork.isMasterClient && !_isShowingFakeLoading);
            PleaseWait.gameObject.SetActive(false);
            StartRaceButton.gameObject.SetActive(true);

            // Local settings follow the room's properties, and each one is written only when it
            // differs from the current value.
            DirtTrackinConstants.CarType carType = RaceHelpers.GetCarTypeFromCustomData(ApplicationManager.Instance.RoomToJoin.CustomRoomProperties);
            if (carType != ApplicationManager.Instance.CurrentCarType)
            {
                ApplicationManager.Instance.CurrentCarType = carType;
            }

            int numberOfLaps = RaceHelpers.GetNumberOfLapsFromCustomData(ApplicationManager.Instance.RoomToJoin.CustomRoomProperties);
            if (numberOfLaps != ApplicationManager.Instance.NumberOfLaps)
            {
                ApplicationManager.Instance.SetNumberOfLaps(numberOfLaps);
            }

            DirtTrackinConstants.RaceTrack trackName = RaceHelpers.GetRaceTrackNameFromCustomData(ApplicationManager.Instance.RoomToJoin.CustomRoomProperties);
            if (trackName != ApplicationManager.Instance.ChosenRaceTrack)
            {
                ApplicationManager.Instance.ChosenRaceTrack = trackName;
            }

            CarTypeText.text = RaceHelpers.BeautifyCarType();
            TrackNameText.text = RaceHelpers.BeautifyTrackName(ApplicationManager.Instance.ChosenRaceTrack.ToString());

            NumOfLapsText.text = string.Format("{0} laps.", ApplicationManager.Instance.NumberOfLaps);

            // Falls back to the current room's name when no room name was recorded, and logs an
            // error when it does.
            if (string.IsNullOrEmpty(PhotonNetworkManager.Instance.RaceRoomToCreate))
            {
                PhotonNetworkManager.Instance.RaceRoomToCreate = PhotonNetwork.room.name;
                Debug.LogError(string.Format("RaceRoomToCreate was null so putting in room name instead = {0}", PhotonNetworkManager.Instance.RaceRoomToCreate));
            }

            // The shown ID is the third underscore-separated part, so a name like a_b_c shows c.
            // The name needs at least three parts.
            string[] roomIdSplitted = PhotonNetworkManager.Instance.RaceRoomToCreate.Split('_');
            RoomIdText.text = roomIdSplitted[2]; 

            if (_isShowingFakeLoading)
            {
                ShowConnectedPlayersUI(false);

                _elapsedTimeFakeLoading += Time.deltaTime;

                bool isMasterClient = PhotonNetwork.isMasterClient;
                // For example, a non-master fills in 8.5 seconds and the master in 11.5. Two
                // seconds in on the master gives a fill of about 0.17.
                float waitToSpawnTimeForMasterClient = isMasterClient ? 3.0f : 0.0f;
                float timeUntilSpawnMark = TIME_TO_FAKE_LOAD + waitToSpawnTimeForMasterClient;
                float fillAmount = Mathf.Clamp01(_elapsedTimeFakeLoading / timeUntilSpawnMark);
                LoadingFillImage.fillAmount = fillAmount;

                if (fillAmount >= 1.0f)
                {
                    AutoTextTyper.Instance.SetText(UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.CreatingRaceMessageText, "Waiting for players...", 0.5f, 0.05f);
                    // _spawningPlayers makes the master start the spawn coroutine only once, and
                    // it resets only when the client is outside a room. With the 4-second wait,
                    // the RPC goes out about 15.5 seconds after loading began.
                    if (isMasterClient && !_spawningPlayers)
                    {
                        _spawningPlayers = true;
                        Debug.Log("Spawning cars now.");
                        StartCoroutine(WaitAndSpawnCars());
                    }
                }
            }
            else
            {
                ShowConnectedPlayersUI(true);
            }
        }
        else
        {
            _spawningPlayers = false;

            _elapsedTimeWaitingRoomConnection += Time.deltaTime;
            if (_elapsedTimeWaitingRoomConnection > MAX_TIME_TO_WAIT_ROOM_CONNECTION)
            {
                _elapsedTimeWaitingRoomConnection = 0.0f;
                Debug.LogError(string.Format("RaceConnectionPanel.Update() -  Waiting for more than {0} and still not connected, so go back to main menu", MAX_TIME_TO_WAIT_ROOM_CONNECTION));
                // Returns the player to the main menu; the count was already restarted from zero.
                UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
            }
        }
    }

    private IEnumerator WaitAndSpawnCars()
    {
        yield return new WaitForSeconds(4.0f);
        PhotonNetworkManager.Instance.SendSpawnCarsRPC();
    }

    public void OnDisable()
    {
        CloseButton.onClick.RemoveListener(ClickedCloseButton);
        StartRaceButton.onClick.RemoveListener(ClickStartRaceButton);
        ForceStartRaceButton.onClick.RemoveListener(ClickedForceStartRaceButton);
    }

    /// <summary>
    /// Restarts the loading bar from zero and shows or hides its view. The loading message is typed
    /// in either case, and the top HUD is hidden only when showing.
    /// </summary>
    public void ShowCreatingRaceUI(bool state)
    {
        //Reset data
        _elapsedTimeFakeLoading = 0.0f;
        _isShowingFakeLoading = state;
        LoadingFillImage.fillAmount = 0.0f;
        ForceStartRaceButton.gameObject.SetActive(false);

        CreatingRaceRectTransform.gameObject.SetActive(state);
        string creatingRaceMessage = string.Format("Please hold - loading {0}...", RaceHelpers.BeautifyTrackName(ApplicationManager.Instance.ChosenRaceTrack.ToString()));
        AutoTextTyper.Instance.SetText(CreatingRaceMessageText, creatingRaceMessage, 0.0f, 0.05f);

        if (state)
        {
            UIController.Instance.TopHUDUIInstance.ShowTopHUD(false);
        }
    }

    public void ShowConnectedPlayersUI(bool state)
    {
        CarAndTrackTextsBg.gameObject.SetActive(state);
        ConnectedPlayersScrollRect.gameObject.SetActive(state);
    }
    private void ClickedCloseButton()
    {
        // Goes back to the multiplayer options screen, marks this player as out of the room's
        // state, resets the local profile and leaves the room.
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.MultiplayerOptionsMenu;
        PhotonNetworkManager.Instance.UpdatePlayersInRoomState(MyPlayer.Instance.RacerProfileInstance.PlayerId, false);
        MyPlayer.Instance.RacerProfileInstance.ResetData();
        PhotonNetworkManager.Instance.LeaveRoom();
    }

    private void ClickStartRaceButton()
    {
        Debug.Log("ClickedStartRaceButton");
        // Disabled after one click, so the ready RPC is sent once per enable.
        StartRaceButton.interactable = false;
        PhotonNetworkManager.Instance.SendRPCToSetReadyToRace();
        PhotonNetworkManager.Instance.UpdatePlayersInRoomState(MyPlayer.Instance.RacerProfileInstance.PlayerId, true);
    }

    private void ClickedForceStartRaceButton()
    {
        PhotonNetworkManager.Instance.SendRPCToStartRace();
    }

    private IEnumerator RefreshConnectedList()
    {
        // Loops once a second until the component is disabled; outside a room it only waits.
        while (this.enabled)
        {
            if (!PhotonNetwork.inRoom)
            {
                yield return new WaitForSeconds(TIME_BETWEEN_REFRESH);
                continue;
            }

            int index = 0;
            // Rows are filled in ascending key order, so the list order does not depend on the
            // dictionary's own order.
            var sortedPlayersInRoom = from entry in PhotonNetworkManager.Instance.PlayersInRoom orderby entry.Key select entry;

            // Force start needs more than one player in the room and this player marked ready.
            ForceStartRaceButton.interactable = PhotonNetworkManager.Instance.PlayersInRoom.Count > 1 &&
                                                PhotonNetworkManager.Instance.IsPlayerReady(MyPlayer.Instance.RacerProfileInstance.PlayerId);

            foreach (KeyValuePair<string, RacerProfile> currentRacer in sortedPlayersInRoom)
            {
                // The host marker goes on the master's row. The master matches its own PlayerId,
                // while other clients compare the master client's Photon ID with each racer's
                // PhotonId.
                if (PhotonNetwork.isMasterClient)
                {
                    ReadyToRaceUIElements[index].RaceHostGameObject.SetActive(currentRacer.Key == MyPlayer.Instance.RacerProfileInstance.PlayerId);
                }
                else
                {
                    ReadyToRaceUIElements[index].RaceHostGameObject.SetActive(PhotonNetwork.masterClient.ID == currentRacer.Value.PhotonId);
                }

                ReadyToRaceUIElements[index].PlayerNameText.text = string.Format("{0}", currentRacer.Value.PlayerUserName);
                ReadyToRaceUIElements[index].IsReadyToRaceText.text = currentRacer.Value.IsReadyToRace ? "Ready" : "Waiting...";
                ReadyToRaceUIElements[index].SetColor(currentRacer.Key == MyPlayer.Instance.RacerProfileInstance.PlayerId ? MyPlayerTextColor : NormalTextColor);
                ReadyToRaceUIElements[index].gameObject.SetActive(true);
                index++;
            }

            // Hides rows from the first unused one onward; with 3 players and 8 rows, rows 3 to 7
            // are hidden.
            DisableGridsContent(index);
            yield return new WaitForSeconds(TIME_BETWEEN_REFRESH);
        }
    }

    /// <summary>
    /// With no argument, every row is hidden.
    /// </summary>
    private void DisableGridsContent(int currentIndex = 0)
    {
        for(int i = currentIndex; i < ReadyToRaceUIElements.Length; i++)
        {
            ReadyToRaceUIElements[i].gameObject.SetActive(false);
        }
    }
}
