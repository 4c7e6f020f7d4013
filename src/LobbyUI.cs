using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Lobby list of open rooms, public or private, one room per row; choosing a row goes to the
/// connection screen for that room.
/// </summary>
public class LobbyUI : MonoBehaviour
{
    public GameObject LobbyBg;
    /// <summary>
    /// The fixed rows; rooms past the last row are not listed.
    /// </summary>
    public Button[] RoomButtons;
    /// <summary>
    /// The label of each row, same length and order as RoomButtons.
    /// </summary>
    public Text[] RoomButtonTexts;

    private bool _isShown;
    private bool _isPrivate;
    private List<RacingRoom> _shownRooms = new List<RacingRoom>();
    private UnityAction[] _roomButtonListeners;

    private void OnEnable()
    {
        _roomButtonListeners = new UnityAction[RoomButtons.Length];
        for (int loop = 0; loop < RoomButtons.Length; loop++)
        {
            int rowIndex = loop;
            _roomButtonListeners[loop] = () => OnRoomButtonClicked(rowIndex);
            RoomButtons[loop].onClick.AddListener(_roomButtonListeners[loop]);
        }
    }

    private void OnDisable()
    {
        for (int loop = 0; loop < RoomButtons.Length; loop++)
        {
            RoomButtons[loop].onClick.RemoveListener(_roomButtonListeners[loop]);
        }
    }

    private void Update()
    {
        if (_isShown)
        {
            RefreshRoomList();
        }
    }

    public void ShowLobbyUI(bool show, bool isPrivate)
    {
        _isShown = show;
        _isPrivate = isPrivate;
        LobbyBg.SetActive(show);

        if (show)
        {
            RefreshRoomList();
        }
    }

    /// <summary>
    /// Fills the rows from the room list Photon's manager keeps up to date and hides the rows left
    /// over.
    /// </summary>
    private void RefreshRoomList()
    {
        // Public rooms are listed only on tracks the player owns, as join random race does.
        _shownRooms = _isPrivate
            ? RaceHelpers.GetAllOpenPrivateRaces(PhotonNetworkManager.Instance.CurrentRoomList)
            : RaceHelpers.GetAllOpenPublicRaces(PhotonNetworkManager.Instance.CurrentRoomList, true);

        for (int loop = 0; loop < RoomButtons.Length; loop++)
        {
            bool hasRoom = loop < _shownRooms.Count;
            RoomButtons[loop].gameObject.SetActive(hasRoom);

            if (hasRoom)
            {
                RacingRoom room = _shownRooms[loop];
                string trackName = RaceHelpers.BeautifyTrackName(room.RaceTrackName.ToString());
                if (_isPrivate)
                {
                    trackName = string.Format("{0} at {1}", RaceHelpers.GetFancyTracknameFromCustomData(room.CustomRoomProperties), trackName);
                }

                RoomButtonTexts[loop].text = string.Format("{0} - {1} - {2}/{3} players", trackName, room.RaceType, room.TotalPlayerCount, room.MaxPlayersInRoom);
            }
        }
    }

    /// <summary>
    /// A public room is joined at once; a private one is joined by the connection screen's PIN
    /// panel once the PIN is right.
    /// </summary>
    private void OnRoomButtonClicked(int rowIndex)
    {
        RacingRoom room = _shownRooms[rowIndex];
        // Read before the screen change, which hides the lobby and clears its private flag.
        bool isPrivate = _isPrivate;
        Debug.Log(string.Format("LobbyUI - Chose room {0}.", room));

        ApplicationManager.Instance.RoomToJoin = room;
        ApplicationManager.Instance.CurrentCarType = room.RaceType;
        ApplicationManager.Instance.ChosenRaceTrack = room.RaceTrackName;
        ApplicationManager.Instance.SetNumberOfLaps(MultiPlayerHelpers.GetNumberOfLaps(room));

        // The screen changes first, so a failed join can still send the player to the main menu.
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.RaceConnectionScreen;

        if (!isPrivate)
        {
            PhotonNetworkManager.Instance.JoinRoom();
        }
    }
}
