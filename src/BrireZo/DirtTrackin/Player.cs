/*
 * Runs one race car through a race. OnEnable names the car, turns on the input control that
 * matches the saved controls type, and takes one of three paths. A local multiplayer car stamps
 * the start time, registers with the car placer and sends its id to the other players over RPC. A
 * remote multiplayer car strips its input, sound, damage and UI components, makes its rigidbody
 * kinematic and registers as a proxy, waiting in Update if the placer is still null. A single
 * player car applies its visuals. Only the non-proxy paths subscribe to the race start, lap and
 * end events, which track lap times, flags and total race time.
 */
using UnityEngine;
using System.Collections.Generic;

namespace BrireZo.DirtTrackin
{
    public class Player : MonoBehaviour
    {
        /// <summary>
        /// Assigned only through the PlayerId setter, which returns early when the new value equals
        /// this one, so assigning null while it is still null does nothing.
        /// </summary>
        private string _playerId;
        /// <summary>
        /// Keeps the StartTheRace call in Update to a single call.
        /// </summary>
        private bool _isRaceStarted;
        /// <summary>
        /// 1-based lap counter: LapTimes is indexed with it minus one, and after each lap it is
        /// clamped to 1..laps.
        /// </summary>
        private int _currentLapNumber;
        /// <summary>
        /// Set by the local car in multiplayer and by the car in single player; proxy cars return
        /// before they could assign it.
        /// </summary>
        private static Player _instance;
        /// <summary>
        /// UTC moment the race is timed from: set by SetStartTimeNow for the local multiplayer car,
        /// and by the race start event in single player; OnRaceEndEvent subtracts it from the
        /// current time.
        /// </summary>
        private System.DateTime _startRaceDateTime;
        /// <summary>
        /// True when a proxy car is enabled before the network manager has its car placer; Update
        /// polls until the placer exists.
        /// </summary>
        private bool _registerProxyAiCarLater;
        private PhotonView _photonViewInstance;
        /// <summary>
        /// Seconds of frame time summed in Update toward the 2.5 second start delay.
        /// </summary>
        private float _elapsedTimeToStartSinglePlayerRace;
        public int TotalDriversInRace;
        /// <summary>
        /// Copied each frame in Update from the AI controller's racePosition.
        /// </summary>
        public int CurrentRaceStanding ;
        public IRDSStatistics IrdsStatisticsInstance;
        public List<IRDSCarControllerAI> AllDriversList;
        public DirtTrackinConstants.CarType CurrentCarType;
        /// <summary>
        /// Renderers whose car material SetCarMaterial replaces with a copy of the profile's
        /// material.
        /// </summary>
        public MeshRenderer[] RenderersUsingCarMaterial;

        #region Properties

        /// <summary>
        /// Seconds between _startRaceDateTime and the race end event.
        /// </summary>
        public double TotalRaceTime { get; set; }

        /// <summary>
        /// One slot per race lap, allocated when the race starts; slot n-1 holds the elapsed time
        /// read when lap n completes.
        /// </summary>
        public float[] LapTimes { get; private set; }

        /// <summary>
        /// Seconds since the race start or the last completed lap, advanced by Update and zeroed by
        /// the start and lap events.
        /// </summary>
        public float CurrentLapTime { get; private set; }

        public TiltInput TiltInputInstance { get; private set; }

        public CarUIManager CarUIManagerInstance { get; private set; }

        public SteeringInput SteeringInputInstance { get; private set; }

        public IRDSCarControllerAI IrdsCarControllerAiInstance { get; set; }

        public ArrowSteeringInput ArrowSteeringInputInstance { get; private set; }

        public static Player Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Reads the PhotonView cached in Awake, so it can only be used after Awake has run.
        /// </summary>
        public bool IsMine
        {
            get { return _photonViewInstance.isMine; }
        }

        public string PlayerId
        {
            get
            {
                return _playerId;
            }
            // A new id loads that player's opponent profile and, unless the application's car type
            // is LateModel, applies its car visuals; the closing log looks the id up in
            // PlayersInRoom.
            set
            {
                if (string.Equals(_playerId, value))
                {
                    return;
                }

                _playerId = value;

                OpponentCarController opponentCarController = GetComponent<OpponentCarController>();
                opponentCarController.SetProfileForPlayerId(_playerId);

                if (ApplicationManager.Instance.CurrentCarType == DirtTrackinConstants.CarType.LateModel)
                {
                    Debug.Log(string.Format("Player: {0} - Don't do changes on LMs.", name));
                }
                else
                {
                    SetCarVisuals(opponentCarController.RacerProfileInstance);
                }

                Debug.LogWarning(string.Format("Opponent car should update value here....{0}.", PhotonNetworkManager.Instance.PlayersInRoom[_playerId]));
            }
        }

        #endregion

        #region Life Cycle

        /// <summary>
        /// Unity runs Awake before OnEnable on the same object, so the components cached here are
        /// ready when OnEnable uses them.
        /// </summary>
        public void Awake()
        {
            TiltInputInstance = GetComponent<TiltInput>();
            _photonViewInstance = GetComponent<PhotonView>();
            CarUIManagerInstance = GetComponent<CarUIManager>();
            SteeringInputInstance = GetComponent<SteeringInput>();
            IrdsStatisticsInstance = FindObjectOfType<IRDSStatistics>();
            ArrowSteeringInputInstance = GetComponent<ArrowSteeringInput>();
            IrdsCarControllerAiInstance = GetComponent<IRDSCarControllerAI>();

            // restore notification queue
            NotificationManager.Instance.ResetQueue();
        }

        /// <summary>
        /// Queues the get ready notice and shows lap 1 of the level's lap count.
        /// </summary>
        public void Start()
        {
            NotificationManager.Instance.AddMessageToQueue(string.Format(" <color=#00a5fe>Get ready...</color>"));
            UIController.Instance.InRaceInstance.UpdateLapsText(1, ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.laps);
        }

        public void OnEnable()
        {
            // Career mode names the car after its grid position, e.g. grid 3 gives 3_Player; other
            // modes use the car type name. The multiplayer branches then append suffixes.
            name = ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.CareerMode
                ? string.Format("{0}_Player", ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.gridPosNumber)
                : ApplicationManager.Instance.CurrentCarType.ToString();

            // This also runs for proxy cars, before their input components are destroyed below.
            UpdateInputControls();

            // Multiplayer race.
            if (ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.MultiPlayer)
            {
                // my player - need to register myself with Photon.
                if (IsMine)
                {
                    _instance = this;
                    // Stores the start time on the network manager and copies it into
                    // _startRaceDateTime.
                    SetStartTimeNow();

                    // The user name and then _PlayerCar are appended to the base name chosen
                    // above.
                    name = name + "_" + MyPlayer.Instance.RacerProfileInstance.PlayerUserName;
                    name += "_PlayerCar";
                    // Registers the car with the placer under the label Me and marks it as driven
                    // by the player.
                    PhotonNetworkManager.Instance.IrdsPlaceCarsInstance.AddNewPlayerCar(IrdsCarControllerAiInstance, new IRDSOtherPlayers(), "Me");
                    GetComponent<IRDSCarControllInput>().SetCarPilot(true);

                    // notify remotes that I have joined the game.
                    PlayerId = MyPlayer.Instance.RacerProfileInstance.PlayerId;
                    // Assigning PlayerId first applies this player's own visuals. The RPC then
                    // makes each remote copy of this car run SendOpponentMyIdRPC with the same id.
                    _photonViewInstance.RPC("SendOpponentMyIdRPC", PhotonTargets.Others, MyPlayer.Instance.RacerProfileInstance.PlayerId);
                    Debug.Log(string.Format("Player {0} - {1} is mine so sending SendOpponentMyIdRPC RPC.", MyPlayer.Instance.RacerProfileInstance.PlayerId, name));
                }
                else // my opponent
                {
                    name += "_ProxyCar";

                    // destroy proxy cars input controllers.
                    Destroy(TiltInputInstance);
                    Destroy(SteeringInputInstance);
                    Destroy(GetComponent<CarSound>());
                    Destroy(GetComponent<CarDamage>());
                    Destroy(ArrowSteeringInputInstance);
                    Destroy(GetComponent<CarUIManager>());

                    // A kinematic rigidbody with no interpolation is no longer moved by physics on
                    // this client.
                    GetComponent<Rigidbody>().isKinematic = true;
                    GetComponent<Rigidbody>().interpolation = RigidbodyInterpolation.None;


                    // if the irds place cars variable isn't set...
                    if (PhotonNetworkManager.Instance.IrdsPlaceCarsInstance == null)
                    {
                        _registerProxyAiCarLater = true;
                    }
                    else
                    {
                        RegisterProxyCar();
                    }

                    // Returning here skips the event subscriptions at the end of OnEnable, so
                    // proxy cars never handle the race start, lap or end events.
                    return;
                }
            }

            // Single player...
            else
            {
                _instance = this;
                _elapsedTimeToStartSinglePlayerRace = 0;
                _isRaceStarted = false;
                // Single player applies the local profile directly instead of going through the
                // PlayerId setter.
                SetCarVisuals(MyPlayer.Instance.RacerProfileInstance);
            }

            // Matched by the unsubscriptions in OnDisable.
            IrdsCarControllerAiInstance.onRaceEnd += OnRaceEndEvent;
            IrdsCarControllerAiInstance.onRaceStart += OnRaceStartEvent;
            IrdsCarControllerAiInstance.onLapCompleted += OnLapCompletedEvent; // called every time the car complete every lap
        }

        public void Update()
        {
            // Deferred proxy registration: wait each frame until the placer exists, then register
            // once. RegisterProxyCar disables this component, so Update stops running afterwards.
            if (_registerProxyAiCarLater)
            {
                if (PhotonNetworkManager.Instance.IrdsPlaceCarsInstance == null)
                {
                    return;
                }

                _registerProxyAiCarLater = false;
                RegisterProxyCar();
                return;
            }

            CurrentRaceStanding = IrdsCarControllerAiInstance.racePosition;

            // do single player start behaviour.
            _elapsedTimeToStartSinglePlayerRace += Time.deltaTime;
            // Fires on the first frame that takes the sum past 2.5 seconds, around frame 151 at a
            // steady 60 fps.
            if (!_isRaceStarted && _elapsedTimeToStartSinglePlayerRace > 2.5f)
            {
                _isRaceStarted = true;
                IrdsStatisticsInstance.StartTheRace();

                Debug.Log(string.Format("===>>> Starting race now <<<==="));
            }

            CurrentLapTime += Time.deltaTime;
        }

        /// <summary>
        /// Also runs for proxy cars, which never subscribed; for standard C# events, removing a
        /// handler that was never added does nothing.
        /// </summary>
        public void OnDisable()
        {
            IrdsCarControllerAiInstance.onRaceEnd -= OnRaceEndEvent;
            IrdsCarControllerAiInstance.onRaceStart -= OnRaceStartEvent;
            IrdsCarControllerAiInstance.onLapCompleted -= OnLapCompletedEvent; // called every time the car complete every lap

            Debug.Log(string.Format("Player.cs component for id: {0} on {1} is now disabled.", _playerId, name));
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each of the three input components is enabled, with its own flag set, only when the
        /// saved controls type names it. A type that matches none of them leaves all three off.
        /// </summary>
        public void UpdateInputControls()
        {
            ArrowSteeringInputInstance.enabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.ArrowDirection;
            ArrowSteeringInputInstance.ArrowKeysEnabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.ArrowDirection;

            SteeringInputInstance.enabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.Steering;
            SteeringInputInstance.SteeringControlsEnabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.Steering;

            TiltInputInstance.enabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.Tilt;
            TiltInputInstance.TiltControlsEnabled = MyPlayer.Instance.RacerProfileInstance.LastControlsType == DirtTrackinConstants.ControlsType.Tilt;
        }

        #endregion

        #region RPC

        /// <summary>
        /// Runs on each remote copy of a car when the car's owner sends its id; the PlayerId setter
        /// then applies that opponent's profile.
        /// </summary>
        [PunRPC]
        public void SendOpponentMyIdRPC(string opponentId)
        {
            Debug.Log(string.Format("Received SendOpponentMyIdRPC on {0} for opponent id: {1}.", name, opponentId));
            PlayerId = opponentId;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Resets the lap counters and sizes LapTimes from the level's lap count. Multiplayer
        /// closes the room and clears old end-of-race profiles; single player stamps the start time
        /// here, when the race actually starts.
        /// </summary>
        private void OnRaceStartEvent()
        {
            CurrentLapTime = 0;
            _currentLapNumber = 1;
            AllDriversList = IrdsStatisticsInstance.GetAllDriversList();
            TotalDriversInRace = AllDriversList.Count;
            LapTimes = new float[ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.laps];
            Debug.Log(string.Format("You started race at: {0}", _startRaceDateTime));

            if (ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.MultiPlayer)
            {
                PhotonNetwork.room.open = false; // Prevent new players from joining the room.

                // clear out end of race profiles in photon network manager.
                PhotonNetworkManager.Instance.MultiPlayerEndOfRaceProfiles.Clear();
            }
            else
            {
                _startRaceDateTime = System.DateTime.UtcNow; // single player set time when irds says car has recognised GO!
            }

            // Calls ResetData on the local profile each time a race starts.
            MyPlayer.Instance.RacerProfileInstance.ResetData();


            FlagController.Instance.UpdateFlagState(FlagController.FlagState.Green);
        }

        private void OnLapCompletedEvent()
        {
            CurrentLapTime = 0;
            // The controller's elapsed time is stored as this lap's time.
            var currentLapTime = IrdsCarControllerAiInstance.GetEllapsedTime();
            LapTimes[_currentLapNumber - 1] = currentLapTime;
            Debug.Log(string.Format("Lap time index: {0} @ {1} - from {2}", _currentLapNumber - 1, LapTimes[_currentLapNumber - 1], LapTimes.Length));

            _currentLapNumber++;
            // get remaining laps, before the clamp: after the last lap it is -1, so the white flag
            // and its notice are not raised again.
            var remainingLaps = ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.laps - _currentLapNumber;
            _currentLapNumber = Mathf.Clamp(_currentLapNumber, 1, ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.laps);
            UIController.Instance.InRaceInstance.UpdateLapsText(_currentLapNumber, ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.laps);

            // With 5 laps: finishing lap 3 sets the counter to 4, leaving 1 lap, so the green flag
            // shows with 2 to go. Finishing lap 4 leaves 0, so the white flag shows. Finishing lap
            // 5 leaves -1, so no flag is raised, and the clamp keeps the display at 5.
            if (remainingLaps == 0)
            {
                FlagController.Instance.UpdateFlagState(FlagController.FlagState.White);
                NotificationManager.Instance.AddMessageToQueue(string.Format(" <color=#ffffff>White flag!</color>"));
            }
            else if (remainingLaps == 1)
            {
                FlagController.Instance.UpdateFlagState(FlagController.FlagState.Green);
                NotificationManager.Instance.AddMessageToQueue(string.Format("The <color=#3b8c61>green</color> is out!  2 to go!"));
            }
            else
            {
                FlagController.Instance.UpdateFlagState(FlagController.FlagState.None);
            }
        }

        /// <summary>
        /// Total race time is the UTC wall-clock span since _startRaceDateTime, e.g. a span of 3
        /// minutes 30.5 seconds gives 210.5. The screen then switches to the end-of-race view, and
        /// in multiplayer the finish is sent through the network manager.
        /// </summary>
        private void OnRaceEndEvent()
        {
            TotalRaceTime = (System.DateTime.UtcNow - _startRaceDateTime).TotalSeconds;
            UIController.Instance.CurrentUIScreen = UIController.UIScreen.EndOfRace;
            Debug.Log(string.Format("OnRaceEndEvent. Race started at {0}. Race ended at {1} so total race time is: {2} seconds.", _startRaceDateTime, System.DateTime.UtcNow, TotalRaceTime));

            if (ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.MultiPlayer)
            {
                // multiplayer...
                PhotonNetworkManager.Instance.SendFinishedRaceRPC();
            }

            FlagController.Instance.UpdateFlagState(FlagController.FlagState.Checkered);
        }

        #endregion

        /// <summary>
        /// The network manager and this car end up holding the same start time.
        /// </summary>
        private void SetStartTimeNow()
        {
            PhotonNetworkManager.Instance.StartRaceDateTime = System.DateTime.UtcNow;
            _startRaceDateTime = PhotonNetworkManager.Instance.StartRaceDateTime;
            Debug.LogWarning(string.Format("SetStartTimeNow() - Player {0} setting start race time to now {1}.", name, _startRaceDateTime));
        }

        /// <summary>
        /// Hands the car to the placer as a proxy. Setting enabled to false stops Update and
        /// triggers OnDisable.
        /// </summary>
        private void RegisterProxyCar()
        {
            Debug.LogWarning(string.Format("IRDS place cars: {0}.", PhotonNetworkManager.Instance.IrdsPlaceCarsInstance));
            PhotonNetworkManager.Instance.IrdsPlaceCarsInstance.RegisterNewCar(IrdsCarControllerAiInstance, true);
            enabled = false;
        }

        /// <summary>
        /// This check reads this car's own CurrentCarType field, not the application's car type.
        /// LateModel cars get their visuals from LateModelCustomization using the local profile;
        /// all other types get a material swap from the given profile.
        /// </summary>
        private void SetCarVisuals(RacerProfile racerProfile)
        {
            if (CurrentCarType == DirtTrackinConstants.CarType.LateModel)
            {
                GetComponent<LateModelCustomization>().InitCarVisuals(MyPlayer.Instance.RacerProfileInstance);
            }
            else
            {
                SetCarMaterial(racerProfile);
            }
        }

        /// <summary>
        /// Logs an error and stops if the profile has no material. Otherwise it assigns a new
        /// Material built from the asset, so changes to it stay off the shared asset.
        /// </summary>
        public void SetCarMaterial(RacerProfile racerProfile)
        {
            Debug.Log(string.Format("Set car material for {0}", racerProfile));
            Material material = RandomAICars.Instance.GetMaterial(racerProfile);

            if (material == null)
            {
                Debug.LogError(string.Format("No material found for type: {0} on {1}.", ApplicationManager.Instance.CurrentCarType, name));
                return;
            }

            Material adjustedMaterial = new Material(material);

            Debug.Log(string.Format("^^^^SETTING car material on {0} to {1}", racerProfile.PlayerUserName, material.mainTexture.name));

            foreach (MeshRenderer meshRenderer in RenderersUsingCarMaterial)
            {
                // On a renderer with several materials, only the first slot whose name contains
                // Player is replaced. The array is reassigned because Renderer.materials returns a
                // copy. Renderers with a single material get the copy outright.
                if (meshRenderer.materials.Length > 1)
                {
                    for (int i = 0; i < meshRenderer.materials.Length; i++)
                    {
                        Material materialke = meshRenderer.materials[i];

                        if (materialke.name.Contains("Player"))
                        {
                            Material[] materialArray = meshRenderer.materials;
                            materialArray[i] = adjustedMaterial;
                            meshRenderer.materials = materialArray;
                            break;
                        }
                    }
                }
                else
                {
                    meshRenderer.material = adjustedMaterial;
                }
            }
        }
    }
}
