/*
 * Runs the multiplayer session over Photon: it connects once the internet is verified, refreshes
 * the lobby room list, creates or joins race rooms, and builds PlayersInRoom by trading profile
 * RPCs as players join. When the master client sees enough players and all are ready, it closes
 * the room and every client loads the track through the StartRace RPC. OnLevelWasLoaded then
 * gathers spawn points, and SpawnCarRPC places each car at a slot taken from one shared player
 * order. Finish results arrive as RPCs into MultiPlayerEndOfRaceProfiles. Drops reconnect unless
 * DisconnectFromPhoton was called, and ApplicationManager.RoomToJoin lets a reconnect rejoin the
 * last room.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using BrireZo.DirtTrackin;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonNetworkManager : Photon.PunBehaviour {
    public AsyncOperation LoadLevelAsync;

    public string RaceRoomToCreate { get; set; }
    public bool LoggedToFb { get; private set; }

    /// <summary>
    /// Keyed by PlayerId. It is null until OnJoinedRoom first runs, then rebuilt with only the
    /// local profile on every room join, so the RPC handlers that use it assume a room has been
    /// joined.
    /// </summary>
    public Dictionary<string, RacerProfile> PlayersInRoom;
    /// <summary>
    /// Rebuilt from the Photon room list every two seconds while in the lobby, so JoinRandomRoom
    /// may pick from a list up to that old.
    /// </summary>
    public List<RacingRoom> CurrentRoomList = new List<RacingRoom>();
    /// <summary>
    /// Filled by FinishedRaceRPC with one entry per finish message received; nothing in this class
    /// clears it.
    /// </summary>
    public List<EndOfRaceProfile> MultiPlayerEndOfRaceProfiles = new List<EndOfRaceProfile>();
    public DateTime StartRaceDateTime { get; set; }
    public IRDSPlaceCars IrdsPlaceCarsInstance { get; private set; }

    /// <summary>
    /// Seconds between lobby room-list rebuilds in Update; a rebuild happens once the accumulated
    /// time is strictly greater than this.
    /// </summary>
    private const float TIME_TO_WAIT_BETWEEN_ROOM_REFRESH = 2f;
    /// <summary>
    /// Set when StartRace begins loading the track so that repeated StartRace RPCs are ignored;
    /// cleared only in OnLeftRoom.
    /// </summary>
    private bool _isLoadingLevel;
    private PhotonView _photonViewInstance;
    private float _elapsedTimeUpdatingLobby;
    /// <summary>
    /// Spawn transforms found under the track's RaceTrackPositions object after the track loads;
    /// element 0 is RaceTrackPositions itself, because GetComponentsInChildren includes the object
    /// it is called on.
    /// </summary>
    private Transform[] _raceTrackPositions;
    /// <summary>
    /// Cleared by DisconnectFromPhoton so OnDisconnectedFromPhoton does not reconnect, and set
    /// again whenever a connection succeeds.
    /// </summary>
    private bool _shouldRetryReconnectToPhoton = true;

    //Singleton logic
    private static PhotonNetworkManager _instance;
    public static PhotonNetworkManager Instance {
        get {
            return _instance;
        }
    }

    #region Monobehaviour logic

    /// <summary>
    /// Publishes this as the singleton and keeps it across scene loads; the PhotonView on the same
    /// object is used for every RPC sent or received here.
    /// </summary>
    public void Awake() {
        _instance = this;
        DontDestroyOnLoad(this.gameObject);
        _photonViewInstance = GetComponent<PhotonView>();
    }

    public void OnLevelWasLoaded(int level) {
        // Only the scene named after the chosen track is handled; any other scene load returns
        // early and leaves the room alone.
        if (Application.loadedLevelName != ApplicationManager.Instance.ChosenRaceTrack.ToString()) {
            // Certain scenes can be loaded and we will disconnect if that happens...
            // This is to catch a scene loaded and then disconnecting
#pragma warning disable 618
            Debug.LogWarning(String.Format("Ignore level loaded {0}. Track I want is: {1}. ", Application.loadedLevelName, ApplicationManager.Instance.ChosenRaceTrack));
#pragma warning restore 618
            return;
        }

        if (PhotonNetwork.connected && PhotonNetwork.inRoom) {
#pragma warning disable 618
            Debug.Log(String.Format("Level {0} loaded and I am in networked room {1}.", Application.loadedLevelName, PhotonNetwork.room.ToStringFull()));
#pragma warning restore 618

#pragma warning disable 618
            // RacingRoom reads room names as track_cartype_index, so a room whose description
            // lacks the loaded scene's name means this client is on the wrong track, and it
            // leaves.
            if (!PhotonNetwork.room.ToStringFull().Contains(Application.loadedLevelName)) {
                Debug.LogError(String.Format("This should never happen. Why are you in track {0} but in room {1}", Application.loadedLevelName, PhotonNetwork.room.ToStringFull()));
#pragma warning restore 618
                LeaveRoom();
                return;
            }
        }
        else { 
#pragma warning disable 618
            Debug.Log(String.Format("Level {0} loaded.", Application.loadedLevelName));
#pragma warning restore 618
            
        }

        // Spawn points are read on every handled track load; in multiplayer the InRace screen is
        // set later by SpawnPlayerCar, once the car exists.
        GetIrdsPositionsData();
        if (ApplicationManager.Instance.RaceMode != DirtTrackinConstants.RaceMode.MultiPlayer) {
            UIController.Instance.CurrentUIScreen = UIController.UIScreen.InRace;
        }
    }

    public void Update() {
        // The timer only grows while inside the lobby; at 60 frames per second about 0.0167 s is
        // added per frame, so the list is rebuilt roughly every 121 frames.
        if (PhotonNetwork.insideLobby) {
            _elapsedTimeUpdatingLobby += Time.deltaTime;
            if (_elapsedTimeUpdatingLobby > TIME_TO_WAIT_BETWEEN_ROOM_REFRESH) {
                _elapsedTimeUpdatingLobby = 0;
                RoomInfo[] roomList = PhotonNetwork.GetRoomList();
                // The list is emptied and refilled from scratch, so closed or vanished rooms drop
                // out; each RacingRoom constructor parses its room's name.
                CurrentRoomList.Clear();
                foreach (var roomInfo in roomList) {
                    RacingRoom racingRoom = new RacingRoom(roomInfo);
                    CurrentRoomList.Add(racingRoom);
                }
            }
        }

        // Checked every frame: being in a room is allowed only on the connection, in-race and
        // end-of-race screens, so moving the UI anywhere else makes this client leave.
        if (PhotonNetwork.inRoom && UIController.Instance.CurrentUIScreen != UIController.UIScreen.InRace && UIController.Instance.CurrentUIScreen != UIController.UIScreen.EndOfRace && UIController.Instance.CurrentUIScreen != UIController.UIScreen.RaceConnectionScreen) {
            LeaveRoom();
#pragma warning disable 618
            Debug.LogWarning(String.Format("Leaving room {0} while on screen {1}", PhotonNetwork.room.name, UIController.Instance.CurrentUIScreen));
#pragma warning restore 618
        }
        
    }

    #endregion

    #region Connection methods

    public void ConnectToPhotonWithAndroidDeviceId() {
        // ResumeConnection waits at least 4 seconds before connecting, so the PlayerId and guest
        // mode set below are in place first.
        StartCoroutine(ResumeConnection());
        // Keeps at most the first 10 characters; Mathf.Min keeps Substring from throwing on
        // shorter identifiers, so a 6-character id is used whole.
        string deviceId = SystemInfo.deviceUniqueIdentifier.Substring(0, Mathf.Min(10, SystemInfo.deviceUniqueIdentifier.Length));
        MyPlayer.Instance.RacerProfileInstance.PlayerId = deviceId;
        ApplicationManager.Instance.CurrentLoggedInMode = DirtTrackinConstants.LastLoggedInMode.Guest;
        MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType = DirtTrackinConstants.LastLoggedInMode.Guest;
        MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
    }

    public void ConnectToPhotonWithGameCenter(string userId) {
        MyPlayer.Instance.RacerProfileInstance.PlayerId = userId;
        StartCoroutine(ResumeConnection());
    }

    public void ConnectToPhotonWithFacebook() {
        // Uses Photon custom authentication of the Facebook type, sending the user id and access
        // token as the username and token parameters.
        LoggedToFb = FB.IsLoggedIn;
        PhotonNetwork.AuthValues = new AuthenticationValues {
               AuthType = CustomAuthenticationType.Facebook,
               UserId = FB.UserId
        };

        PhotonNetwork.AuthValues.AddAuthParameter("username", FB.UserId);
        PhotonNetwork.AuthValues.AddAuthParameter("token", FB.AccessToken);

        //FB will create id that cannot be authenticated to photon. We just checkin with the fb ID
        MyPlayer.Instance.RacerProfileInstance.PlayerId = FB.UserId;
        StartCoroutine(ResumeConnection());
    }

    /// <summary>
    /// Waits 4 seconds, then polls every 4 seconds until the reachability check reports
    /// NetVerified, and only then connects; there is no limit on the number of polls.
    /// </summary>
    public IEnumerator ResumeConnection() {
        yield return new WaitForSeconds(4f);
        while (InternetReachabilityVerifier.Instance.status != InternetReachabilityVerifier.Status.NetVerified) {
#pragma warning disable 618
            Debug.LogWarning(String.Format("Internet status is {0}... will retry connection in a few seconds.", InternetReachabilityVerifier.Instance.status));
#pragma warning restore 618
            yield return new WaitForSeconds(4f);
        }

        PhotonNetwork.ConnectUsingSettings("1.1");
        // With autoJoinLobby the connection continues into the lobby, which raises OnJoinedLobby
        // and lets Update start refreshing the room list.
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.automaticallySyncScene = false; //Need to manually sync. Will use IRDS's own feature

        UIController.Instance.RefreshConnectionUI();
        UIController.Instance.LoginUIInstance.SetFacebookButtonState(true, 1f);
    }

    #endregion

    #region Room management

    public void CreateRaceRoom() {

        // Track, car type and lap count are stored on the room, so clients that join later can
        // adopt the host's race settings.
        Hashtable customRoomProps = new Hashtable { { DirtTrackinConstants.TRACK_ID, ApplicationManager.Instance.ChosenRaceTrack }, { DirtTrackinConstants.CAR_CATEGORY, ApplicationManager.Instance.CurrentCarType }, {DirtTrackinConstants.NUMBER_OF_LAPS_KEY, ApplicationManager.Instance.NumberOfLaps} };
        // Password and friendly name are added only for private races, though both keys are always
        // listed as lobby-visible; public rooms simply lack those entries.
        if (ApplicationManager.Instance.IsPrivateRace) {
            customRoomProps.Add(DirtTrackinConstants.PASSWORD_KEY, ApplicationManager.Instance.PrivateRacePassword);
            customRoomProps.Add(DirtTrackinConstants.TRACK_FRIENDLY_NAME_KEY, ApplicationManager.Instance.PrivateRaceName);
        }

        RoomOptions roomOptions = new RoomOptions {
                                                      isOpen = true,
                                                      isVisible = true,
                                                      customRoomProperties = customRoomProps,
                                                      maxPlayers = DirtTrackinConstants.NUMBER_OF_PLAYERS,
                                                      customRoomPropertiesForLobby = new[] { DirtTrackinConstants.TRACK_ID, DirtTrackinConstants.CAR_CATEGORY, DirtTrackinConstants.PASSWORD_KEY, DirtTrackinConstants.NUMBER_OF_LAPS_KEY, DirtTrackinConstants.TRACK_FRIENDLY_NAME_KEY }
                                                  };

        RaceRoomToCreate = MultiPlayerHelpers.GetRaceRoomName();
        // A false return means the request could not be sent; a rejection by the server arrives
        // later in OnPhotonCreateRoomFailed, which returns to the main menu.
        bool success = PhotonNetwork.CreateRoom(RaceRoomToCreate, roomOptions, TypedLobby.Default);
        if (!success) {
            Debug.LogError("PNM.CreateRaceRoom - Failed creating room.");
        }
    }

    public void JoinRoom() {
        // Needs ApplicationManager.RoomToJoin to be set; OnJoinedLobby also calls this to rejoin
        // the last room after a reconnect.
        bool didJoin = PhotonNetwork.JoinRoom(ApplicationManager.Instance.RoomToJoin.FullRoomName);
        if (didJoin) {
            Debug.Log("PNM.JoinRoom - Success joining room.");
        }
        else {
            Debug.LogError("PNM.JoinRoom - Failed joining room.");
            UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
        }
    }

    public void JoinRandomRoom() {
        // With no open public race found, the player is sent to the multiplayer options menu
        // rather than having a race created.
        List<RacingRoom> allOpenRaces = RaceHelpers.GetAllOpenPublicRaces(CurrentRoomList, true);
        if (allOpenRaces == null || allOpenRaces.Count == 0) {
            UIController.Instance.CurrentUIScreen = UIController.UIScreen.MultiplayerOptionsMenu;
            return;
        }

        // Random.Range over ints excludes the maximum, so with 3 open races the index is 0, 1 or
        // 2.
        int randomRoomIndex = UnityEngine.Random.Range(0, allOpenRaces.Count);
        RacingRoom randomRoom = allOpenRaces[randomRoomIndex];
        // The room's car type, track and laps are copied into ApplicationManager before joining,
        // since StartRace, SpawnCarRPC and the IRDS setup read them from there.
        ApplicationManager.Instance.RoomToJoin = randomRoom;
        ApplicationManager.Instance.CurrentCarType = randomRoom.RaceType;
        ApplicationManager.Instance.ChosenRaceTrack = randomRoom.RaceTrackName;
        ApplicationManager.Instance.SetNumberOfLaps(MultiPlayerHelpers.GetNumberOfLaps(randomRoom));
        bool didJoin = PhotonNetwork.JoinRoom(allOpenRaces[randomRoomIndex].FullRoomName);
        if (!didJoin) {
            UIController.Instance.CurrentUIScreen = UIController.UIScreen.MultiplayerOptionsMenu;
        }
    }

    #endregion

    #region RPC calls

    public void SendRPCToSetReadyToRace() {
        // Sent only to other clients, so this client's own PlayersInRoom entry is not changed by
        // the call.
        _photonViewInstance.RPC("SetReadyToRace", PhotonTargets.Others, MyPlayer.Instance.RacerProfileInstance.PlayerId, true);
    }

    public void SendRPCToStartRace() {
        // Targets All so the master client loads the track through the same StartRace handler as
        // everyone else.
        _photonViewInstance.RPC("StartRace", PhotonTargets.All);
    }

    public void SendSpawnCarsRPC() {
        // The order is chosen once by the sender and the same array reaches every client, so each
        // one finds itself in the same list. Wrapping it in object[] sends it as one argument
        // instead of having it expanded as the params list.
        string[] orderedPlayersToSpawn = RaceHelpers.RandomisePlayerIds(PlayersInRoom);
        _photonViewInstance.RPC("SpawnCarRPC", PhotonTargets.All, new object[] { orderedPlayersToSpawn });
    }

    public void SendFinishedRaceRPC() {
        // Sends the local fastest lap and total race time to all clients, this one included, so
        // every client records the same result.
        _photonViewInstance.RPC("FinishedRaceRPC", PhotonTargets.All, MyPlayer.Instance.RacerProfileInstance.PlayerId, RaceHelpers.GetFastestLap(BrireZo.DirtTrackin.Player.Instance.LapTimes), BrireZo.DirtTrackin.Player.Instance.TotalRaceTime);
    }

    [PunRPC]
    public void FinishedRaceRPC(string playerId, float fastestLap, double totalRaceTime, PhotonMessageInfo info) {
        Debug.Log(String.Format("====>>>>> Player {0} finished race at {1} - Best lap: {2}.", playerId, totalRaceTime, fastestLap));
        RacerProfile finishedRacer;
        // Finish messages from players not in PlayersInRoom, or received before any room join, are
        // logged and dropped.
        if (playerId == null || PlayersInRoom == null || !PlayersInRoom.TryGetValue(playerId, out finishedRacer)) {
            Debug.LogWarning(String.Format("PNM.FinishedRaceRPC() - Player {0} does not exist in current room list.", playerId));
            return;
        }

        NotificationManager.Instance.AddMessageToQueue(string.Format(" <color=#00a5fe>{0}</color> finished race in {1:0.00}. Fastest lap: {2:0.00}", finishedRacer.PlayerUserName, totalRaceTime, fastestLap));
        EndOfRaceProfile endOfRaceProfile = new EndOfRaceProfile() {
                                                                       PlayerUserName = finishedRacer.PlayerUserName,
                                                                       PlayerId = playerId,
                                                                       BestLapTime = fastestLap,
                                                                       TotalTimeInSeconds = totalRaceTime
                                                                   };

        // Each received message appends one entry; the list is not sorted here.
        MultiPlayerEndOfRaceProfiles.Add(endOfRaceProfile);
    }

    /// <summary>
    /// A newcomer sends this to all others from OnJoinedRoom, and each existing player sends it
    /// back to the newcomer from OnPhotonPlayerConnected, so every client ends up holding
    /// everyone's profile. The values GetProfileDetails supplies must match these parameters in
    /// order and type.
    /// </summary>
    [PunRPC]
    public void TellOthersIJoinedRoom(string playerId, string playerUserName, string imageUrl, bool isReadyToRace, int lmMatCarIndex, int modMatCarIndex, int ssMatCarIndex, bool hasCustomSkin, string customisationCarNumber, string customisationCarNumberColor, string customisationCarOutlineNumberColor, string fontNameChosen, string customisationCarBodyColor, string customisationCarSkirtColor, string customisationCarWheelCoverColor, int lMCareerCustomisationSkin, PhotonMessageInfo info) {
        Debug.LogWarning(String.Format("Received 'TellOthersIJoinedRoom' RPC from Username: {2}. Owner: {0} - ViewId: {1}", info.photonView.ownerId, info.photonView.viewID, playerUserName));
        // A repeated announcement for an id already present is ignored, so the first profile
        // received is kept.
        if (PlayersInRoom.ContainsKey(playerId)) {
            Debug.LogWarning(String.Format("PNM.TellOthersIJoinedRoom() -  Player {0} already exists.", playerId));
            return;
        }

        // PhotonId stores the sender's actor number, which OnPhotonPlayerDisconnected later uses
        // to find this entry; colour strings are parsed from hex and the skin int is cast to its
        // enum.
        RacerProfile newRecipient = new RacerProfile {
                                                         PhotonId = info.sender.ID,
                                                         PlayerId = playerId,
                                                         PlayerUserName = playerUserName,
                                                         PlayerImageUrl = imageUrl,
                                                         IsReadyToRace = isReadyToRace,
                                                         LateModelMaterialIndex = lmMatCarIndex,
                                                         ModifiedsMaterialIndex = modMatCarIndex,
                                                         StreetStockMaterialIndex = ssMatCarIndex,
                                                         HasCustomSkin = hasCustomSkin,
                                                         CustomisationCarNumber = customisationCarNumber,
                                                         CustomisationCarNumberColor = HexColorUtil.FromHexString(customisationCarNumberColor),
                                                         CustomisationCarOutlineNumberColor = HexColorUtil.FromHexString(customisationCarOutlineNumberColor),
                                                         FontNameChosen = fontNameChosen,
                                                         CustomisationCarBodyColor = HexColorUtil.FromHexString(customisationCarBodyColor),
                                                         CustomisationCarSkirtColor = HexColorUtil.FromHexString(customisationCarSkirtColor),
                                                         CustomisationCarWheelCoverColor = HexColorUtil.FromHexString(customisationCarWheelCoverColor),
                                                         LMCareerCustomisationSkin = (DirtTrackinConstants.LMCareerCustomisationSkins)lMCareerCustomisationSkin
                                                     };

        Debug.Log(String.Format("New player joined. Id is: {0} - RacerProfile {1}.", info.sender.ID, newRecipient));
        PlayersInRoom.Add(playerId, newRecipient);
        // A new player may complete the count, but the race still starts only once everyone is
        // ready.
        CheckIfReadyToStartRace();
    }

    /// <summary>
    /// Received by the other clients after SendRPCToSetReadyToRace; a false state removes the
    /// player instead of marking them not ready.
    /// </summary>
    [PunRPC]
    public void SetReadyToRace(string playerId, bool state, PhotonMessageInfo info) {
        UpdatePlayersInRoomState(playerId, state);
        Debug.LogWarning(String.Format("Received 'SetReadyToRace' RPC from PlayerID: {0}. Owner: {1}.", playerId, info.photonView.ownerId));
    }

    /// <summary>
    /// Runs on every client, the master included; the guard turns a repeated StartRace into a no-op
    /// until OnLeftRoom resets it.
    /// </summary>
    [PunRPC]
    public void StartRace(PhotonMessageInfo info) {
        if (_isLoadingLevel == false) {
            _isLoadingLevel = true;
            Debug.LogWarning(String.Format("===>>>> Received 'StartRace' RPC from Owner: {0}. Loading level now...", info.photonView.ownerId));
            // The scene name is the track enum's name, the same name OnLevelWasLoaded checks
            // against.
            Application.LoadLevel(ApplicationManager.Instance.ChosenRaceTrack.ToString());
            UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.ShowCreatingRaceUI(true);
            UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.ShowConnectedPlayersUI(false);
            UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.CreatingRaceMessageText.text = "Loading race track...";

            SetMultiPlayerIRDSRaceProperties();
        }
    }

    /// <summary>
    /// Prefab paths sit under Multiplayer/ and are loaded by PhotonNetwork.Instantiate; for example
    /// Modified gives Multiplayer/Modified/Modified, while an unsupported type only logs a warning.
    /// </summary>
    [PunRPC]
    public void SpawnCarRPC(string[] playerSpawnOrder, PhotonMessageInfo info) {
        string prefabPath = "Multiplayer/";

        switch (ApplicationManager.Instance.CurrentCarType) {
            case DirtTrackinConstants.CarType.LateModel:
                prefabPath += "LateModel/LateModel";
                break;
            case DirtTrackinConstants.CarType.Modified:
                prefabPath += "Modified/Modified";
                break;
            case DirtTrackinConstants.CarType.StreetStock:
                prefabPath += "StreetStock/StreetStock";
                break;
            default:
                Debug.LogWarning(String.Format("Car type: {0} is not supported.", ApplicationManager.Instance.CurrentCarType));
                break;
        }

        // The spawn point is worked out now from the positions gathered when the track loaded.
        StartCoroutine(SpawnPlayerCar(prefabPath, GetSpawnPoint(playerSpawnOrder)));
        UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.CreatingRaceMessageText.text = "Spawning race cars...";
    }

    #endregion

    #region Player helpers methods

    /// <summary>
    /// True marks the player ready and false removes them from the list; unknown ids are only
    /// logged, and the start check runs again in every case.
    /// </summary>
    public void UpdatePlayersInRoomState(string playerId, bool state) {
        if (PlayersInRoom.ContainsKey(playerId)) {
            if (state) {
                PlayersInRoom[playerId].IsReadyToRace = true;
            }
            else {
                PlayersInRoom.Remove(playerId);
                Debug.Log("PNM.UpdatePlayersInRoomState() - Remove player from list.");
            }
        }
        else {
            Debug.Log(String.Format("PNM.UpdatePlayersInRoomState() - Player: {0} does not exist in current room list.", playerId));
        }

        CheckIfReadyToStartRace();
    }

    /// <summary>
    /// Ids not in the list count as not ready.
    /// </summary>
    public bool IsPlayerReady(string playerId) {
        if (PlayersInRoom.ContainsKey(playerId) && PlayersInRoom[playerId].IsReadyToRace) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the master client starts a race, and only with at least MINIMUM_NUMBER_OF_PLAYERS
    /// entries; if that minimum were 2, a room with one player would return here.
    /// </summary>
    private void CheckIfReadyToStartRace() {
        if (PlayersInRoom.Count < DirtTrackinConstants.MINIMUM_NUMBER_OF_PLAYERS || !PhotonNetwork.isMasterClient) {
            // Non-master clients, and a master still waiting for players, return here; the log is
            // written only while the room is still open.
            if (PhotonNetwork.room == null) {
#pragma warning disable 618
                Debug.LogWarning(String.Format("PNM.UpdatePlayersInRoomState() - Photon Room is null - return"));
#pragma warning restore 618
                return;
            }

            if (PhotonNetwork.room.open) {
#pragma warning disable 618
                Debug.Log(String.Format("PNM.UpdatePlayersInRoomState() - Too early to start race. Player count: {0}. Am I MC: {1}", PlayersInRoom.Count, PhotonNetwork.isMasterClient));
#pragma warning restore 618
            }
            return;
        }

        // One player who is not ready blocks the start; the list includes the master's own
        // profile, added in OnJoinedRoom.
        foreach (var player in PlayersInRoom.Values) {
            if (!player.IsReadyToRace) {
#pragma warning disable 618
                Debug.Log(String.Format("PNM.UpdatePlayersInRoomState() - Too early to start race. Player count: {0}. Not everyone is ready to start race.", PlayersInRoom.Count));
#pragma warning restore 618
                return;
            }
        }

#pragma warning disable 618
        Debug.Log(String.Format("PNM.UpdatePlayersInRoomState() - Sending message to start race now."));
#pragma warning restore 618
        // Closing and hiding the room stops new joins once the race is starting; StartRace then
        // goes to every client, this one included.
        PhotonNetwork.room.open = false;
        PhotonNetwork.room.visible = false;
        SendRPCToStartRace();
    }

    #endregion

    #region Leave room methods
    /// <summary>
    /// Clearing RoomToJoin stops OnJoinedLobby from rejoining this room; nothing happens when not
    /// in a room.
    /// </summary>
    public void LeaveRoom() {
        if (PhotonNetwork.inRoom) {
            ApplicationManager.Instance.RoomToJoin = null;
            Debug.Log("PNM.LeaveRoom() - Leaving room now...");
            PhotonNetwork.LeaveRoom();
        }
    }
    #endregion

    #region IRDS specific methods

    /// <summary>
    /// Needs the track's IRDSPlaceCars object, and without it the client leaves the room.
    /// RaceTrackPositions must be a sibling under the same parent; if it is missing,
    /// _raceTrackPositions is left unchanged.
    /// </summary>
    private void GetIrdsPositionsData() {
        IrdsPlaceCarsInstance = FindObjectOfType<IRDSPlaceCars>();
        if (IrdsPlaceCarsInstance == null) {
            Debug.LogError("PNM.GetIRDSPositionData() - IRDS place cars is null - If this ever happens, leave room.");
            LeaveRoom();
            return;
        }

        Transform trackPositions = IrdsPlaceCarsInstance.transform.parent.FindChild("RaceTrackPositions");
        if (trackPositions == null) {
            Debug.LogError("PNM.GetIrdsPositionsData() - Cannot find RaceTrackPositions");
            return;
        }

        _raceTrackPositions = trackPositions.GetComponentsInChildren<Transform>();
    }


    /// <summary>
    /// Looks up the local PlayerId in the shared order and uses its position, counting from 1
    /// because element 0 of _raceTrackPositions is RaceTrackPositions itself. For example, order
    /// [a, b, c] with local id b gives index 2. Every failure returns this manager's own transform.
    /// </summary>
    private Transform GetSpawnPoint(IEnumerable<string> playerIdsInOrder) {
        int i = 1;
        if (playerIdsInOrder == null) {
            Debug.LogError("GetSpawnPoint() - No player spawn order received.");
            return transform;
        }

        foreach (var newPlayerId in playerIdsInOrder) {
            if (newPlayerId == MyPlayer.Instance.RacerProfileInstance.PlayerId) {
                //We got a match, no need to iterate anymore
                if (_raceTrackPositions == null || i >= _raceTrackPositions.Length) {
                    Debug.LogError(String.Format("GetSpawnPoint() - No race track position available at index: {0}.", i));
                    return transform;
                }

                Transform ourSpawnTransform = _raceTrackPositions[i];
                Debug.Log(String.Format("GetSpawnPoint(): found a match on index: {0} at {1}.", i, ourSpawnTransform.name));
                return ourSpawnTransform;
            }
            i++;
        }

        Debug.LogError(String.Format("GetSpawnPoint() - No spawn point found for id: {0}.", MyPlayer.Instance.RacerProfileInstance.PlayerId));
        return transform;
    }

    #endregion

    #region Photon Monobehaviour methods

    public override void OnConnectedToMaster() {
#pragma warning disable 618
        Debug.Log("PhotonNetworkManager.OnConnectedToMaster");
#pragma warning restore 618
    }

    /// <summary>
    /// Resets the retry flag so a later unexpected disconnect reconnects again.
    /// </summary>
    public override void OnConnectedToPhoton() {
        base.OnConnectedToPhoton();
        _shouldRetryReconnectToPhoton = true;
        UIController.Instance.RefreshConnectionUI();
#pragma warning disable 618
        Debug.Log("PhotonNetworkManager.OnConnectedToPhoton");
#pragma warning restore 618
    }

    /// <summary>
    /// RoomToJoin survives a dropped connection, since only LeaveRoom clears it, so reaching the
    /// lobby again rejoins that room.
    /// </summary>
    public override void OnJoinedLobby() {
        base.OnJoinedLobby();
        if (ApplicationManager.Instance.RoomToJoin == null) {
#pragma warning disable 618
            Debug.Log(String.Format("PhotonNetworkManager.Joined default lobby - {0}. Return", PhotonNetwork.lobby.Name));
#pragma warning restore 618
        }
        else {
#pragma warning disable 618
            Debug.Log(String.Format("PhotonNetworkManager.Joined default lobby - {0}. Connecting to previous room {1}.", PhotonNetwork.lobby.Name, ApplicationManager.Instance.RoomToJoin));
#pragma warning restore 618
            JoinRoom();
        }
    }

    public override void OnCreatedRoom() {
        base.OnCreatedRoom();
#pragma warning disable 618
        Debug.Log(String.Format("PhotonNetworkManager.OnCreatedRoom {0} - Lobby {1} (isDefault?: {2}. Joining created room now.", PhotonNetwork.room.name, PhotonNetwork.lobby, PhotonNetwork.lobby.IsDefault));
#pragma warning restore 618
    }

    /// <summary>
    /// RoomToJoin is updated so a reconnect can rejoin, and PlayersInRoom restarts with only the
    /// local profile before the announcement goes out to the others.
    /// </summary>
    public override void OnJoinedRoom() {
        base.OnJoinedRoom();
#pragma warning disable 618
        Debug.Log(String.Format("PhotonNetworkManager.OnJoinedRoom {0} - Lobby {1} (isDefault?: {2}. Joining created room now.", PhotonNetwork.room.name, PhotonNetwork.lobby, PhotonNetwork.lobby.IsDefault));
#pragma warning restore 618
        ApplicationManager.Instance.RoomToJoin = new RacingRoom(PhotonNetwork.room);

        PlayersInRoom = new Dictionary<string, RacerProfile>() { { MyPlayer.Instance.RacerProfileInstance.PlayerId, MyPlayer.Instance.RacerProfileInstance } };
        _photonViewInstance.RPC("TellOthersIJoinedRoom", PhotonTargets.Others, MyPlayer.Instance.RacerProfileInstance.GetProfileDetails());
#pragma warning disable 618
        Debug.Log(String.Format("PhotonNetworkManager.OnJoinedRoom {0}.", PhotonNetwork.room.name));
#pragma warning restore 618
    }

    public override void OnLeftRoom() {
        base.OnLeftRoom();
        // Lets StartRace load a level again in a later room.
        _isLoadingLevel = false;
#pragma warning disable 618
        Debug.LogWarning(String.Format("PhotonNetworkManager.OnLeftRoom() - In a lobby right now? {0}", PhotonNetwork.insideLobby));
#pragma warning restore 618
    }

    /// <summary>
    /// Logs every code and message element of the failure, then sends the player back to the main
    /// menu.
    /// </summary>
    public override void OnPhotonJoinRoomFailed(object[] codeAndMsg) {
        base.OnPhotonJoinRoomFailed(codeAndMsg);
        Debug.LogWarning("**** Failed joining room ****");
        foreach (var o in codeAndMsg) {
            Debug.LogWarning(String.Format("Reason: {0}", o));
        }
        Debug.LogWarning("**** End failed joining room ****");
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
    }

    /// <summary>
    /// Handles a create failure the same way as a join failure: log each element, then return to
    /// the main menu.
    /// </summary>
    public override void OnPhotonCreateRoomFailed(object[] codeAndMsg) {
        base.OnPhotonCreateRoomFailed(codeAndMsg);
        Debug.LogWarning("**** Failed creating room ****");
        foreach (var o in codeAndMsg) {
            Debug.LogWarning(String.Format("Reason: {0}", o));
        }
        Debug.LogWarning("**** End failed creating room ****");
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
    }

    /// <summary>
    /// Replies only to the newcomer, who then adds this client through TellOthersIJoinedRoom.
    /// </summary>
    public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
        base.OnPhotonPlayerConnected(newPlayer);
#pragma warning disable 618
        Debug.Log(String.Format("Player {0} joined race. Send him profile details.", newPlayer.ID));
#pragma warning restore 618
        _photonViewInstance.RPC("TellOthersIJoinedRoom", newPlayer, MyPlayer.Instance.RacerProfileInstance.GetProfileDetails());
    }

    public override void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) {
        base.OnPhotonCustomRoomPropertiesChanged(propertiesThatChanged);
        //Not applicable. Room properties will never change
    }

    /// <summary>
    /// Matches the leaver by Photon actor number rather than by PlayerId; their IRDS car, if
    /// spawned, is removed from the race before the entry is dropped and the start check reruns.
    /// </summary>
    public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) {
        base.OnPhotonPlayerDisconnected(otherPlayer);
        string playerIdToRemove = string.Empty;
        foreach (KeyValuePair<string, RacerProfile> player in PlayersInRoom) {
            if (player.Value.PhotonId == otherPlayer.ID) {
                playerIdToRemove = player.Key;
                break;
            }
        }

        if (string.IsNullOrEmpty(playerIdToRemove)) {
            Debug.LogError(String.Format("Player {0} left but was not in PlayersInRoom dictionary.", otherPlayer.ID));
        }
        else {
            Debug.Log(String.Format("Player {0} got disconnected - removing now from current list.", PlayersInRoom[playerIdToRemove].PlayerUserName));
            RacerProfile recipientToRemove = PlayersInRoom[playerIdToRemove];
            if (recipientToRemove.IrdsCarControllerAIOpponentInstance != null) {
                IrdsPlaceCarsInstance.RemoveCar(recipientToRemove.IrdsCarControllerAIOpponentInstance);
            }

            PlayersInRoom.Remove(playerIdToRemove);
            CheckIfReadyToStartRace();
        }
    }

    /// <summary>
    /// Reconnecting restarts the whole ResumeConnection wait-and-check cycle.
    /// </summary>
    public override void OnDisconnectedFromPhoton() {
        base.OnDisconnectedFromPhoton();
        UIController.Instance.RefreshConnectionUI();
        if (_shouldRetryReconnectToPhoton) {
            StartCoroutine(ResumeConnection());
#pragma warning disable 618
            Debug.LogError("PhotonNetworkManager.OnDisconnectedFromPhoton - Retrying connection...");
#pragma warning restore 618
        }
        else {
#pragma warning disable 618
            Debug.LogError(String.Format("PNM.OnDisconnectedFromPhoton - Should Retry {0}", _shouldRetryReconnectToPhoton));
#pragma warning restore 618
        }
    }

    /// <summary>
    /// The flag must be cleared before Disconnect so OnDisconnectedFromPhoton sees it and does not
    /// reconnect.
    /// </summary>
    public void DisconnectFromPhoton() {
        _shouldRetryReconnectToPhoton = false;
        PhotonNetwork.Disconnect();
#pragma warning disable 618
        Debug.LogWarning("PhotonNetworkManager.ForcedDisonnection. Will not retry reconnecting.");
#pragma warning restore 618
    }
    #endregion

    #region IRDS Unity specific methods

    /// <summary>
    /// Called from StartRace; the laps come from ApplicationManager.NumberOfLaps, which
    /// JoinRandomRoom sets from the chosen room.
    /// </summary>
    private void SetMultiPlayerIRDSRaceProperties() {
        ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.numberOfAiCars = 0; //Need to set to zero, otherwise race waits for AI Opponents
        ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.alwaysRespawnPlayers = false;
        ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.laps = ApplicationManager.Instance.NumberOfLaps;
    }

    #endregion

    #region Spawn code

    /// <summary>
    /// Yields only on the failure path. Otherwise PhotonNetwork.Instantiate creates the car for the
    /// room in group 0 at the chosen spawn point, the car is kept on MyPlayer.CarInstance, and the
    /// race screen is shown.
    /// </summary>
    private IEnumerator SpawnPlayerCar(string vehicleObjectPath, Transform raceTrackPosition) {
        Debug.Log("Spawning player...");
        if (IrdsPlaceCarsInstance == null) {
            IrdsPlaceCarsInstance = FindObjectOfType<IRDSPlaceCars>();
        }

        if (IrdsPlaceCarsInstance == null) {
            StartCoroutine(WaitAndLeaveRoomCleanly());
            yield break;
        }

        //Need to wait until IRDS is ready. Will ignore spawn command if IRDS is not ready
        Debug.Log("All looks good - spawning player.");
        MyPlayer.Instance.CarInstance = PhotonNetwork.Instantiate(vehicleObjectPath, raceTrackPosition.position, raceTrackPosition.rotation, 0);
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.InRace;
        UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.ShowCreatingRaceUI(false);
    }

    /// <summary>
    /// Polls every half second until the leave completes, shows the failure message for 4 seconds,
    /// then resets the profile, loads the empty scene and returns to the multiplayer options menu.
    /// </summary>
    IEnumerator WaitAndLeaveRoomCleanly() {
        LeaveRoom();
        while (PhotonNetwork.inRoom) {
            yield return new WaitForSeconds(0.5f);
        }

        AutoTextTyper.Instance.ResetText(UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.CreatingRaceMessageText);
        UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.CreatingRaceMessageText.text = "<color=#ff0000>Loading failed.</color>";
        yield return new WaitForSeconds(4f);

        MyPlayer.Instance.RacerProfileInstance.ResetData();   //Reset data so that if player goes back to Singleplayer Prefs, we re-use this running car
        Application.LoadLevel(DirtTrackinConstants.EMPTY_SCENE); //clean scene
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.MultiplayerOptionsMenu;
    }
    #endregion
}
