using UnityEngine;

/// <summary>
/// Shared constants and enums. Enum integer values are saved to prefs and used in arithmetic, so
/// append new members instead of reordering them.
/// </summary>
public class DirtTrackinConstants
{
    // game version number
    public static string VersionNumber = "4.2.29";
    public const string IOS_VERSION_KEY = "IOS_VERSION";
    public const string ANDROID_VERSION_KEY = "ANDROID_VERSION";
	
	public const int NUMBER_OF_AI_CARS = 8;
	/// <summary>
	/// Upper bound of AudioListener.volume when sound is on.
	/// </summary>
	public const float MAX_VOLUME = .6f;
	public const float MIN_SPEED = .2f;
	public const float MAX_STEERING_ANGLE = 110f;
	/// <summary>
	/// For example, 10 m/s gives 36 km/h.
	/// </summary>
	public const float METRES_PER_SEC_TO_KPH_MULTIPLIER = 3.6f;
    /// <summary>
    /// For example, 10 m/s gives 22.36 mph.
    /// </summary>
    public const float METRES_PER_SEC_TO_MPH_MULTIPLIER = 2.236f;
    public const int REVERSE_GEAR = -1;
	public const int NEUTRAL_GEAR = 0;
	public const int FORWARD_GEAR = 1;
	/// <summary>
	/// Lies within the 5 to 100 clamp applied in SetNumberOfLaps.
	/// </summary>
	public const int DEFAULT_NUMBER_OF_LAPS = 15;
    /// <summary>
    /// SetNumberOfLaps clamps the lap count between these two.
    /// </summary>
    public const int MINIMUM_NUMBER_OF_LAPS = 5;
    public const int MAXIMUM_NUMBER_OF_LAPS = 100;
    public const int TIMER_TO_START_SINGLE_PLAYER_GAME = 4;
    
    public enum ButtonStateOption
    {
        Ok,
        Cancel
    }

    // User Device Controls type
    public enum ControlsType { ArrowDirection, Tilt, Steering};

    #region Tilt
    // STRING for Context of Sensitivity of Tilt
    public const string TILT_CONTROLS = "TiltControls";

    // Min value for Tilt sensitivity
    public const float TILT_SENSITIVITY_MIN_VALUE = .1f;

    // Max value for Tilt sensitivity
    public const float TILT_SENSITIVITY_MAX_VALUE = 3f;

    // Amount of increment
    public const float TILT_SENSITIVITY_INCREMENT_VALUE = .1f;

    // String call from PlayerPrefs to Recover Tilt sensitivity value
    public const string PREFERRED_TILT_SENSITIVITY = "TiltControlsSensitivity";
    #endregion

    #region Steering
    // STRING for Steering Context of Sensitivity of Steering
    public const string STEERING_CONTROLS = "SteeringControls";

    // Min value for Steering sensitivity
    public const float STEERING_SENSITIVITY_MIN_VALUE = .1f;

    // Max value for Steering sensitivity
    public const float STEERING_SENSITIVITY_MAX_VALUE = 3f;

    // Amount of Steering increment
    public const float STEERING_SENSITIVITY_INCREMENT_VALUE = .1f;

    // String call from PlayerPrefs to Recover Sensitivity of Steering value
    public const string PREFERRED_STEERING_SENSITIVITY = "SteeringControlsSensitivity";
    #endregion


    #region Keys
    // STRING FOR Context of Sensitivity for Arrow Key from the designer
    public const string ARROW_KEYS_CONTROLS = "ArrowKeysControls";

    // DEFAULT VALUE - Min value for arrow key Sensitivity
    public const float ARROW_KEYS_SENSITIVITY_MIN_VALUE = .5f;

    // DEFAULT VALUE - Max value for arrow key sensitivity
    public const float ARROW_KEYS_SENSITIVITY_MAX_VALUE = 3f;

    // DEFAULT VALUE - Amount of increment for arrow keys
    public const float ARROW_KEYS_SENSITIVITY_INCREMENT_VALUE = .1f;

    // String call from PlayerPrefs to Recover Sensitivity of arrows value
    public const string PREFERRED_ARROW_KEYS_SENSITIVITY = "ArrowKeysSensitivity";
    #endregion

    // string for camera choice in single player
    public const string PREFERRED_CAMERA_CHOICE = "PreferredCameraChoice";

    // string for saving volume choice
    public const string PREFERRED_VOLUME_CHOICE = "PreferredVolumeChoice";

    // string for saving preferred lap count choice
    public const string PREFERRED_LAP_COUNT = "PreferredLapCount";

    // string for saving preferred AI Difficulty
    public const string PREFERRED_AI_DIFFICULTY = "PreferredAIDifficulty";

    // string to store preferred input controls
    public const string PREFERRED_INPUT_CONTROLS = "PreferredInputControls";

    // string to store preferred recording state
    public const string PREFERRED_RECORDING_STATE = "PreferredRecordingState";
   
    /// <summary>
    /// Easy through Hard are added directly to the track index times 3, so there must be exactly
    /// three of them before Insane, which has its own formula.
    /// </summary>
    public enum AIDifficultyLevel { Easy, Medium, Hard, Insane};
    
    public enum RaceMode { HotLaps, SinglePlayer, MultiPlayer, CareerMode };

    /// <summary>
    /// The names are matched as substrings of IRDS car folder names, so they must stay contained in
    /// those folder names.
    /// </summary>
    public enum CarType { LateModel, Modified, StreetStock };

	// list of Scene names..
    public const string EMPTY_SCENE = "EmptyScene";
    public const string BOOTSTRAP_SCENE = "BootstrapScene";
    public const string CAR_CUSTOMIZATION_SCENE = "CarCustomization";

    // Game Race Track names

    public const string ELBOWS_UP = "ElbowsUp";
    public const string USA_RACEWAY = "USARaceway";
    public const string PORTSMOUTH_RACEWAY = "Portsmouth";
    public const string BROWNSTOWN_SPEEDWAY = "Brownstown";
    public const string ATOMIC_SPEEDWAY = "AtomicSpeedway";
    public const string LUCAS_OIL_TRACK = "LucasOilSpeedway";
    public const string FAIRBURY_SPEEDWAY = "FairburySpeedway";
    public const string FLOODPLAINS_SPEEDWAY = "FloodplainsSpeedway";
    public const string DIRT_TRACKIN_MOTORPLEX = "DirtTrackinMotorplex";
    public const string KENTUCKY_LAKE_SPEEDWAY = "KentuckyLakeSpeedway";
    public const string GATEWAY_DIRT_NATIONALS = "GatewayDirtNationals";

    // free tracks
    public const string THE_CLIP = "TheClip";

    // bought Tracks
    public const string SNIPER_SPEEDWAY = "SniperSpeedway";
    public const string CUSHION_PUSHIN_RACEWAY = "CushionPushinRaceway";
    public const string SLIDE_JOB_CITY = "SlideJobCity";
    public const string DOWN_UNDER_SPEEDWAY = "DownUnderSpeedway";

    /// <summary>
    /// The ToString value is loaded as a scene name, and the index is saved to prefs and multiplied
    /// into the AI level. Renaming or reordering members breaks scene loads, saved selections and
    /// AI levels.
    /// </summary>
    public enum RaceTrack { FloodplainsSpeedway, LucasOilSpeedway, FairburySpeedway, DirtTrackinMotorplex, Brownstown, KentuckyLakeSpeedway, USARaceway, AtomicSpeedway, ElbowsUp, Portsmouth, GatewayDirtNationals, TheClip, SniperSpeedway, CushionPushinRaceway, SlideJobCity, DownUnderSpeedway };
    public const string BEST_LAP_TIME_EVER_TEXT = "Your Record Lap (All-Time): ";
    public const string BEST_LAP_TIME_EVER_EMPTY = "--:---";

    // Car list
    public const string AI = "AI";
    public const string PLAYER = "Player";

    //Car Types
    public const string LATE_MODEL = "LateModel";
    public const string MODIFIED = "Modified";
    public const string STREETSTOCK = "StreetStock";

    public const string AI_CAR_FOLDER_NAME = "AICars";
    public const string PLAYER_CAR_FOLDER_NAME = "SinglePlayer";

    public const int MINIMUM_NUMBER_OF_PLAYERS = 2;
    /// <summary>
    /// Room size used for multiplayer.
    /// </summary>
    public const int NUMBER_OF_PLAYERS = 8;

    public const int DEFAULT_NUMBER_OF_LAPS_MULTIPLAYER = 12;
    public const int FRIENDLY_NAME_CHARACTERS_LENGTH = 12;

    // EveryPlay

    public enum Metrics { Kmh, Mph };

    public const string EVERYPLAY_DRIVER_NAME = "DriverName";
    public const string EVERYPLAY_BEST_LAP_TIME = "BestLapTime";

    // room custom properties key

    public const string TRACK_ID = "TrackName";
    public const string CAR_CATEGORY = "CarCategory";
    public const string PASSWORD_KEY = "RoomPassword";
    public const string NUMBER_OF_LAPS_KEY = "NumberOfLaps";
    public const string TRACK_FRIENDLY_NAME_KEY = "TrackFriendlyName";

    // Store SKUs

    public enum AppStoreSKUs { TheClipTrack, SlideJobCityTrack, SniperSpeedwayTrack, UnlockFirstFourTracks, CushionPushinRacewayTrack};
    public enum AndroidSKUs { thecliptrack, sniperspeedway, slidejobcity, cushionpushinraceway, clip_sniper_slide_cushin_pack};
	

    /// <summary>
    /// Only None, Guest and Facebook trigger a reconnect on resume.
    /// </summary>
    public enum LastLoggedInMode { None, Guest, Facebook, GameCenter, GooglePlus, Steam };

    public enum SwipeDirection { Up, Down, Right, Left };
    
    #region Career Mode

    public const int RACE_COUNT_IN_SERIES = 20;
    public const string PlayerTag = "(Player)";
    public const int NumberOfLapsPerCareerRace = 15;
    /// <summary>
    /// Used both as the AI car count and alongside CareerModeManager's grid slot.
    /// </summary>
    public const int NUMBER_OF_AI_CARS_IN_CAREER_MODE = 8;

    public const string CareerStatusDataKey = "CareerStatusDataKey";
    public const string CompletedCareerMode = "CompletedCareerModeKey";

    #endregion


    // ON DEMAND FOR LATE MODEL
    public enum LMCareerCustomisationSkins
    {
        Skin1, 
        Skin2, 
        Skin3, 
        Skin4, 
        Skin5, 
        SpecialSkin1, 
        SpecialSkin2, 
        SpecialSkin3
    }

    /// <summary>
    /// RGBA components in the 0 to 1 range, as Unity's Color expects.
    /// </summary>
    public static Color EnabledButtonBlueColor = new Color(
        0f,
        0.64705884f,
        0.99607843f,
        1f);
    public static Color DisabledButtonBlueColor = new Color(
        0.09803922f,
        0.3529412f,
        0.49411765f,
        1f);
}
