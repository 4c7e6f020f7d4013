/*
 * Holds the race settings chosen in the menus as a persistent singleton: track, car type, mode,
 * laps, AI difficulty and volume. It pushes them into the shared IRDSLevelLoadVariables object
 * found in Awake and into the racer profile saved in prefs. Menu code sets the properties, then
 * LoadLevelToStartRace fixes the lap and driver counts and either loads the track scene by its
 * enum name or hands off to multiplayer room creation. It also handles the back key and app pause
 * and resume, leaving or handing over a Photon room on pause and reconnecting on resume. Awake
 * must run before any setter that touches IrdsLevelLoadVariablesInstance.
 */
using UnityEngine;
using System.Collections;
using BrireZo.DirtTrackin;

public class ApplicationManager : MonoBehaviour
{
    private string _deviceName;
    private string _deviceModel;
    /// <summary>
    /// Backing field for VolumeState, which SetVolumeState writes directly so the property setter
    /// and SetVolumeState do not call each other endlessly.
    /// </summary>
    private bool _currentVolume;
    /// <summary>
    /// Stamped when the app is paused and compared on resume to decide whether to send the player
    /// back to the main menu.
    /// </summary>
    private System.DateTime _timePaused;
    
    public bool IsPaused { get; set; }
    
    public bool IsPrivateRace;
	public string PrivateRaceName = string.Empty;
    public string PrivateRacePassword = string.Empty;
    public RacingRoom RoomToJoin { get; set; }
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject instead.
    /// </summary>
    private static ApplicationManager _instance;
    /// <summary>
    /// Stays 0 until SetNumberOfLaps runs, and after that always lies between
    /// MINIMUM_NUMBER_OF_LAPS and MAXIMUM_NUMBER_OF_LAPS (5 and 100).
    /// </summary>
    public int NumberOfLaps { get; private set; }
    private DirtTrackinConstants.RaceMode _raceMode;
    

    private DirtTrackinConstants.CarType _currentCarType;


    private DirtTrackinConstants.RaceTrack _chosenRaceTrack;

    /// <summary>
    /// The enum name doubles as the scene name in LoadLevelToStartRace, and its integer feeds the
    /// AI level formula in SetAIDifficulty. For example, LucasOilSpeedway is stored as index 1.
    /// </summary>
    public DirtTrackinConstants.RaceTrack ChosenRaceTrack
    {
        get
        {
            return _chosenRaceTrack;
        }
        set
        {
            _chosenRaceTrack = value;
            //save in prefs
            MyPlayer.Instance.RacerProfileInstance.TrackSelectionIndex = (int)value;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
        }
    }
    /// <summary>
    /// Found once in Awake with FindObjectOfType and null if no such object exists then, in which
    /// case the CurrentCarType setter and the Set* methods below throw.
    /// </summary>
    public IRDSLevelLoadVariables IrdsLevelLoadVariablesInstance { get; private set; }
    public DirtTrackinConstants.AIDifficultyLevel AIDifficultyLevel { get; private set; }
    public PhysicMaterial WallPhysicsMaterial;
    
    /// <summary>
    /// The current volume state - True when in on and false when off
    /// </summary>
    public bool VolumeState
    {
        get { return _currentVolume; }
        // Routing through SetVolumeState applies the listener volume, saves the profile and
        // refreshes the settings icon in one step.
        set
        {
            _currentVolume = value;
            SetVolumeState(_currentVolume);
        }
    }


    public string DeviceName
    {
        get { return _deviceName; }
        // Contains is case-sensitive, so "unknown" anywhere in the value blanks it while "Unknown"
        // is kept.
        set { _deviceName = value.Contains("unknown")? string.Empty : value; }
    }

    public string DeviceModel
    {
        get { return _deviceModel; }
        set { _deviceModel = value.Contains("unknown")? string.Empty : value; }
    }

    public DirtTrackinConstants.CarType CurrentCarType
    {
        get { return _currentCarType; }
        set 
        { 
            _currentCarType = value;
            MyPlayer.Instance.RacerProfileInstance.CarSelectionIndex = (int)value;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
            // check for which car type was chosen and enable its folder
            // disable all but the chosen types folder
            foreach (IRDSLevelLoadVariables.IRDSCarsPaths path in IrdsLevelLoadVariablesInstance.preloadedCarsPath)
            {
                // Matching is by substring. Choosing Modified enables every folder whose name
                // includes "Modified" and disables all others, so more than one folder can stay
                // enabled.
                path.enabled = path.folderName.Contains(value.ToString());
            }
        }
    }

    public DirtTrackinConstants.LastLoggedInMode CurrentLoggedInMode;

    public DirtTrackinConstants.RaceMode RaceMode
    {
        get { return _raceMode; }
        set
        {
            // The field is stored before the RaceHelpers calls, so anything they read through
            // RaceMode sees the new mode.
            _raceMode = value;
            // set friction on walls as per gamemode
            RaceHelpers.SetWallFriction();
            // set collision/touching physics settings on cars/walls
            RaceHelpers.SetCollisionPhysics();
        }
    }
    
    public static ApplicationManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null)
        {
            Debug.LogError("Application manager singleton was not null. Destroy new instance.");
            Destroy(gameObject);
        }
        else
        {
            _instance = this;

            // Survives scene loads so the chosen settings carry from menu scenes into the track
            // scene.
            DontDestroyOnLoad(gameObject);

            IrdsLevelLoadVariablesInstance = FindObjectOfType<IRDSLevelLoadVariables>();
        }

        // Sits outside the branch, so it also runs on a duplicate that is about to be destroyed.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }


    public void Update()
    {
        // if android back button is pressed and is not in a level then quit application
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // A null Player.Instance is treated as being in the menus rather than in a race.
            if (Player.Instance == null)
            {
                if (UIController.Instance.CurrentUIScreen == UIController.UIScreen.MainMenu)
                {
                    // Only exit on back when in MainMenu
                    QuitApplication();
                }
                else if (UIController.Instance.CurrentUIScreen == UIController.UIScreen.Garage)
                {
                    // If in garage send to DriverScreen ELSE if not in Garage go to MainMenu
                    CarCustomizationUI.Instance.ChosenDriver();
                }
                else
                {
                    // All other back events go to main menu
                    UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
                }
            }
            else
            {
                // Inside a race, back opens the settings and top HUD instead of leaving the level.
                UIController.Instance.SettingsUIInstance.ShowSettingsUI(true);
                UIController.Instance.TopHUDUIInstance.ShowTopHUD(true, true, true);
            }
        }

    }

    /// <summary>
    /// After two seconds, repeats the login matching CurrentLoggedInMode; GameCenter, GooglePlus
    /// and Steam reach the default case and only log a warning.
    /// </summary>
    IEnumerator WaitAndReconnect()
    {
        yield return new WaitForSeconds(2);
        switch (CurrentLoggedInMode)
        {
            case DirtTrackinConstants.LastLoggedInMode.None:
                Debug.Log(string.Format("Unpaused but was not logged in."));
                break;
            case DirtTrackinConstants.LastLoggedInMode.Guest:
                PlayerDataManager.Instance.LoginWithAndroidDeviceId();
                Debug.Log(string.Format("Unpaused and resuming connection as guest"));
                break;
            case DirtTrackinConstants.LastLoggedInMode.Facebook:
                LoginManager.Instance.LoginToFacebook();
                Debug.Log(string.Format("Unpaused and resuming connection to Facebook"));
                break;
            default:
                Debug.LogWarning(string.Format("No support for connection {0}", CurrentLoggedInMode));
                break;
        }
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and false when it returns.
    /// </summary>
    public void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            _timePaused = System.DateTime.Now;
            Debug.Log("ApplicationManager.PausingGame. Last room name is: " + PhotonNetwork.room);
            
            if (RoomToJoin == null)
            {
                Debug.Log("ApplicationManager.PausingGame. Last photon room name is: " + PhotonNetwork.room);
            }
            else
            {
                // if we are alone in the room, leave it before pausing
                if (PhotonNetwork.room.playerCount <= 1)
                {
                    Debug.Log("ApplicationManager.PausingGame. I am alone in room - Disconnect.");
                    PhotonNetwork.LeaveRoom();
                }
                // if we are master client, hand it over to someone else
                else if (PhotonNetwork.isMasterClient)
                {
                    Debug.Log("ApplicationManager.PausingGame. I was MC - Setting someone else as master client.");
                    // Reached only with two or more players, so otherPlayers has at least one
                    // entry to take over as master client.
                    PhotonNetwork.SetMasterClient(PhotonNetwork.otherPlayers[0]);
                }
                Debug.Log("ApplicationManager.PausingGame. Last room name is: " + RoomToJoin);
            }
        }
        else
        {
            // Started before the elapsed-time check, so the reconnect runs however long the pause
            // lasted.
            StartCoroutine(WaitAndReconnect());

            // If we return to game reasonably quickly, stay on the current screen
            if ((System.DateTime.Now - _timePaused).TotalSeconds > 30)
            {
                RoomToJoin = null;
                UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
            }
        }
    }
    

    public void QuitApplication()
    {
        Application.Quit();
    }

    /// <summary>
    /// With the default -1 or any value of 0 or below, the previous NumberOfLaps is kept; 3 would
    /// be clamped to 5. Track modes load the scene named exactly after ChosenRaceTrack,
    /// asynchronously, while MultiPlayer creates a room instead.
    /// </summary>
    public void LoadLevelToStartRace(int numOfLaps = -1)
    {
        // take care of specific entities in each load
        if (numOfLaps > 0)
        {
            SetNumberOfLaps(numOfLaps);	
        }
        SetNumberOfDrivers();

        switch (RaceMode)
        {
            case DirtTrackinConstants.RaceMode.HotLaps:
            case DirtTrackinConstants.RaceMode.SinglePlayer:
            case DirtTrackinConstants.RaceMode.CareerMode:
                Application.LoadLevelAsync(ChosenRaceTrack.ToString());
                break;
            case DirtTrackinConstants.RaceMode.MultiPlayer:
                UIController.Instance.MultiplayerUIInstance.CreateMultiplayerRaceRoom();
                break;
        }
    }

    /// <summary>
    /// Clamps, copies the result into the level loader and saves it as the device preference, so
    /// 150 becomes 100 everywhere.
    /// </summary>
    public void SetNumberOfLaps(int numberOfLaps = 5)
    {
        NumberOfLaps = numberOfLaps;
        // minimum 5 laps / maximum 100 laps
        NumberOfLaps = Mathf.Clamp(NumberOfLaps, DirtTrackinConstants.MINIMUM_NUMBER_OF_LAPS, DirtTrackinConstants.MAXIMUM_NUMBER_OF_LAPS);
        IrdsLevelLoadVariablesInstance.laps = NumberOfLaps;
        Debug.Log(string.Format("ApplicationManager.SetNumberOfLaps() - Laps #: {0}", NumberOfLaps));
        // save as preferred number of laps for this device
        PlayerPrefs.SetInt(DirtTrackinConstants.PREFERRED_LAP_COUNT, NumberOfLaps);
    }

    /// <summary>
    /// Sets min and max to the same index, so every AI car gets one level. It reads ChosenRaceTrack
    /// at call time, so the track must be chosen first. For example, FairburySpeedway (2) at Hard
    /// (2) gives 2*3+2 = 8, while Insane gives 2+48 = 50.
    /// </summary>
    public void SetAIDifficulty(DirtTrackinConstants.AIDifficultyLevel aiDifficulty)
    {
        AIDifficultyLevel = aiDifficulty;
        if (aiDifficulty == DirtTrackinConstants.AIDifficultyLevel.Insane)
        {
            int difficultyIndex = (int)ChosenRaceTrack + 48;
            IrdsLevelLoadVariablesInstance.levelOfAICarsMin = difficultyIndex;
            IrdsLevelLoadVariablesInstance.levelOfAICarsMax = difficultyIndex;

            //save as preferred AI Difficulty level for this device
            PlayerPrefs.SetInt(DirtTrackinConstants.PREFERRED_AI_DIFFICULTY, (int)AIDifficultyLevel);

            Debug.Log(string.Format("ApplicationManager.SetAIDifficulty() - AI Difficulty index is: {0}",
                                difficultyIndex));
        }
        else
        {
            int difficultyIndex = (int)ChosenRaceTrack * 3 + (int)AIDifficultyLevel;
            IrdsLevelLoadVariablesInstance.levelOfAICarsMin = difficultyIndex;
            IrdsLevelLoadVariablesInstance.levelOfAICarsMax = difficultyIndex;

            //save as preferred AI Difficulty level for this device
            PlayerPrefs.SetInt(DirtTrackinConstants.PREFERRED_AI_DIFFICULTY, (int)AIDifficultyLevel);

            Debug.Log(string.Format("ApplicationManager.SetAIDifficulty() - AI Difficulty index is: {0}",
                                difficultyIndex));
        }
		
    }

    public void SetNumberOfDrivers()
    {
        int numOfDrivers = 0;
        // Reset on every call so a previous career race does not leave cars assigned in other
        // modes.
        IrdsLevelLoadVariablesInstance.assignCarsToAIDrivers = false;
        if (RaceMode == DirtTrackinConstants.RaceMode.SinglePlayer)
        {
            numOfDrivers = DirtTrackinConstants.NUMBER_OF_AI_CARS;
            IrdsLevelLoadVariablesInstance.gridPosNumber = numOfDrivers;
        }
        else if (RaceMode == DirtTrackinConstants.RaceMode.CareerMode)
        {
            IrdsLevelLoadVariablesInstance.assignCarsToAIDrivers = true;
            numOfDrivers = DirtTrackinConstants.NUMBER_OF_AI_CARS_IN_CAREER_MODE;
            IrdsLevelLoadVariablesInstance.gridPosNumber = CareerModeManager.Instance.GetMyGridPosition();
        }
        // HotLaps and MultiPlayer reach this with 0 AI cars and leave gridPosNumber as it was.
        IrdsLevelLoadVariablesInstance.numberOfAiCars = numOfDrivers;

        Debug.Log(string.Format("ApplicationManager.SetNumberOfDrivers() SETTING drivers to {0} in mode: {1}", numOfDrivers, RaceMode));
    }
	
	/// <summary>
	/// Writes the field directly because the VolumeState setter itself calls this method; when on,
	/// the volume is MAX_VOLUME (0.6), otherwise 0.
	/// </summary>
	public void SetVolumeState(bool state)
	{
        _currentVolume = state;
        AudioListener.volume = VolumeState ? DirtTrackinConstants.MAX_VOLUME : 0f;
		MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
		//refresh volume image
		UIController.Instance.SettingsUIInstance.UpdateVolumeImage();
	}
	
	/// <summary>
	/// Toggles the volume state.
	/// </summary>
	public void ToggleVolumeState()
	{
        // Going through the property rather than the field triggers the full apply, save and
        // refresh path.
        VolumeState = !VolumeState;
	}
	
	/// <summary>
	/// Refreshes the time scale. Use when coming back from across a transition (level load)
	/// </summary>
	public void RefreshTimeScale()
	{
        // Time freezes only when paused inside a race; with IsPaused true in the menus, where
        // Player.Instance is null, the scale becomes 1.
        Time.timeScale = IsPaused && Player.Instance != null ? 0f : 1f;
	}
}
