/*
 * Holds one racer's identity, race choices and car customisation, and converts them between three
 * forms. The array constructor and GetProfileDetails exchange a 16-slot object array in a fixed
 * order, with colours carried as hex strings. LoadDataFromPrefs and SaveDataInPrefs map the same
 * fields to PlayerPrefs keys. Loading also pushes track, car type, laps, volume and AI difficulty
 * into ApplicationManager and may start an auto-login. Setting the name on the profile held by
 * MyPlayer refreshes the shown display name, and ResetData clears race-join state kept on other
 * managers.
 */
using UnityEngine;


public class RacerProfile
{
    /// <summary>
    /// Each key is this prefix joined to a name with "_", so the stored name key is
    /// "CarProfile__PlayerUserName", with two underscores. Changing any of these key strings leaves
    /// values saved under the old key unread.
    /// </summary>
    private const string CAR_PROFILE_STRING = "CarProfile_";
    private const string PLAYER_USERNAME_STRING = "PlayerUserName";
    private const string LAST_LOGGED_IN_MODE_STRING = "LastLoggedInMethod";
    private const string LAST_CONTROLS_USED_STRING = "LastConstrolsUsed";
    private const string TRACK_SELECTION_INDEX_INT = "TrackSelectionIndex";
    private const string CAR_SELECTION_INDEX_INT = "CarSelectionIndex";
    private const string LM_MATERIAL_INDEX_INT ="LateModelMaterialIndex";
    private const string MOD_MATERIAL_INDEX_INT = "ModifiedsMaterialIndex";
    private const string SS_MATERIAL_INDEX_INT = "StreetStockMaterialIndex";

    private const string HAS_CUSTOM_SKIN_KEY = "HAS_CUSTOM_SKIN_KEY";
    private const string LM_CUSTOM_SKIN_INDEX_KEY = "LM_CUSTOM_SKIN_INDEX_KEY";

    private const string CUSTOMISATION_NUMBER_KEY = "CUSTOMISATION_NUMBER_KEY";
    private const string CUSTOMISATION_FONT_KEY = "CUSTOMISATION_FONT_KEY";
    private const string CUSTOMISATION_BODY_COLOR_KEY = "CUSTOMISATION_BODY_COLOR_KEY";
    private const string CUSTOMISATION_SKIRT_COLOR_KEY = "CUSTOMISATION_SKIRT_COLOR_KEY";
    private const string CUSTOMISATION_WHEEL_COLOR_KEY = "CUSTOMISATION_WHEEL_COLOR_KEY";
    private const string CUSTOMISATION_NUMBER_COLOR_KEY = "CUSTOMISATION_NUMBER_COLOR_KEY";
    private const string CUSTOMISATION_NUMBER_OUTLINE_COLOR_KEY = "CUSTOMISATION_NUMBER_OUTLINE_COLOR_KEY";

    /// <summary>
    /// Starts empty, and the setter refuses empty values, so the name stays empty only until a
    /// non-empty value is first set.
    /// </summary>
    private string _playerUserName = string.Empty;

    /// <summary>
    /// Set by OpponentCarController.SetProfileForPlayerId to that car's AI controller. It is kept
    /// neither in the network array nor in prefs.
    /// </summary>
    public IRDSCarControllerAI IrdsCarControllerAIOpponentInstance;

    // COLOR CUSTOMISATION VALUES
    public Color CustomisationCarNumberColor;
    public Color CustomisationCarOutlineNumberColor;
    public string FontNameChosen;
    public Color CustomisationCarBodyColor;
    public Color CustomisationCarSkirtColor;
    public Color CustomisationCarWheelCoverColor;
    /// <summary>
    /// Carried as its int value in both the network array and prefs.
    /// </summary>
    public DirtTrackinConstants.LMCareerCustomisationSkins LMCareerCustomisationSkin;

    /// <summary>
    /// Rebuilds a profile from an array laid out exactly as GetProfileDetails produces it. The
    /// (bool) and (int) casts unbox, so slots 3 to 7 and slot 15 must hold exactly those boxed
    /// types. Slots 0 to 2 must be non-null for ToString.
    /// </summary>
    public RacerProfile(object[] data)
    {
       
        PlayerId = data[0].ToString();
        // Goes through the PlayerUserName setter, so an empty name is logged and ignored and this
        // profile keeps its empty default.
        PlayerUserName = data[1].ToString();
        PlayerImageUrl = data[2].ToString();
        IsReadyToRace = (bool)data[3];
        LateModelMaterialIndex = (int)data[4];
        ModifiedsMaterialIndex = (int)data[5];
        StreetStockMaterialIndex = (int)data[6];

        // Optional customisation
        if (data.Length > 7)
        {
            // Slots 7 to 15 are read only when the array is longer than 7. Colours arrive as hex
            // strings and are parsed back with HexColorUtil.
            HasCustomSkin = (bool)data[7];
            CustomisationCarNumber = data[8].ToString();
            CustomisationCarNumberColor = HexColorUtil.FromHexString(data[9].ToString());
            CustomisationCarOutlineNumberColor = HexColorUtil.FromHexString(data[10].ToString());
            FontNameChosen = data[11].ToString();
            CustomisationCarBodyColor = HexColorUtil.FromHexString(data[12].ToString());
            CustomisationCarSkirtColor = HexColorUtil.FromHexString(data[13].ToString());
            CustomisationCarWheelCoverColor = HexColorUtil.FromHexString(data[14].ToString());
            LMCareerCustomisationSkin = (DirtTrackinConstants.LMCareerCustomisationSkins)((int)data[15]);
        }

        else
        {
            // Shorter arrays leave customisation at default values: false, null strings,
            // default(Color) and skin member 0.
            Debug.LogError("LM Customisation data unavailable. Data length is: " + data.Length);
        }        
    }

    /// <summary>
    /// Leaves every property at its default until prefs are loaded or properties are set.
    /// </summary>
    public RacerProfile()
    {
        
    }



    /// <summary>
    /// Saved to prefs as an int and cast back to the enum on load.
    /// </summary>
    public DirtTrackinConstants.ControlsType LastControlsType { get; set; }

    public DirtTrackinConstants.LastLoggedInMode LastLoggedInModeType { get; set; }

    public string PlayerId { get; set; }

    public string PlayerUserName
    {
        get
        {
            return _playerUserName;
        }

        set
        {
            // Null or empty values are rejected with a warning, and the previous name is kept.
            if (string.IsNullOrEmpty(value))
            {
                Debug.LogWarning("RacerProfile - Cannot set empty player user name.");
            }

            else
            {
                _playerUserName = value;

                // Reference comparison, so only the profile held by MyPlayer triggers the
                // display-name update.
                if (MyPlayer.Instance.RacerProfileInstance == this)
                {
                    PlayerDataManager.Instance.UpdateUserDisplayName();
                }

                Debug.Log(string.Format("Setting Player name to: {0} on RacerProfile {1}.", _playerUserName, this));
            }
            
        }
    }

    /// <summary>
    /// Travels in slot 2 of the network array and is not saved to prefs.
    /// </summary>
    public string PlayerImageUrl { get; set; }

    public bool IsReadyToRace { get; set; }

    /// <summary>
    /// Saved as an int and cast to RaceTrack when loaded and logged.
    /// </summary>
    public int TrackSelectionIndex { get; set; }

    /// <summary>
    /// Saved as an int and cast to CarType when loaded and logged.
    /// </summary>
    public int CarSelectionIndex { get; set; }

    public int LateModelMaterialIndex { get; set; }

    public int ModifiedsMaterialIndex { get; set; }

    public int StreetStockMaterialIndex { get; set; }
    public bool HasCustomSkin { get; set; }

    public string CustomisationCarNumber { get; set; }

    /// <summary>
    /// Kept neither in the network array nor in prefs.
    /// </summary>
    public int PhotonId { get; set; }

    /// <summary>
    /// Kept neither in the network array nor in prefs.
    /// </summary>
    public Texture PlayerImage { get; set; }

    public object[] GetProfileDetails()
    {
        // Fills all 16 slots, so a receiver using the array constructor takes its customisation
        // branch.
        object[] details = new object[16];
        details[0] = PlayerId;
        details[1] = PlayerUserName;
        details[2] = PlayerImageUrl;
        details[3] = IsReadyToRace;
        details[4] = LateModelMaterialIndex;
        details[5] = ModifiedsMaterialIndex;
        details[6] = StreetStockMaterialIndex;
        details[7] = HasCustomSkin;
        details[8] = CustomisationCarNumber;
        details[9] = HexColorUtil.ToHexString(CustomisationCarNumberColor);
        details[10] = HexColorUtil.ToHexString(CustomisationCarOutlineNumberColor);
        details[11] = FontNameChosen;
        details[12] = HexColorUtil.ToHexString(CustomisationCarBodyColor);
        details[13] = HexColorUtil.ToHexString(CustomisationCarSkirtColor);
        details[14] = HexColorUtil.ToHexString(CustomisationCarWheelCoverColor);
        details[15] = (int)LMCareerCustomisationSkin;
        return details;
    }

    public void SetDefaultPlayerName()
    {
        // Takes up to the first 10 characters of the device identifier. Mathf.Min stops Substring
        // from reading past a shorter id, so a 6-character id is used whole.
        PlayerUserName = SystemInfo.deviceUniqueIdentifier.Substring(0, Mathf.Min(10, SystemInfo.deviceUniqueIdentifier.Length));
    }

    /// <summary>
    /// Reads each saved value, using a default for every missing key. It then pushes track, car,
    /// lap count, volume and difficulty into ApplicationManager.
    /// </summary>
    public void LoadDataFromPrefs()
    {
        // A missing key yields string.Empty, which the setter ignores, so the current name
        // survives.
        PlayerUserName = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, PLAYER_USERNAME_STRING)) ? PlayerPrefs.GetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, PLAYER_USERNAME_STRING)) : string.Empty;
        TrackSelectionIndex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, TRACK_SELECTION_INDEX_INT)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, TRACK_SELECTION_INDEX_INT)) : 0;
        CarSelectionIndex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, CAR_SELECTION_INDEX_INT)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, CAR_SELECTION_INDEX_INT)) : 0;
        LateModelMaterialIndex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, LM_MATERIAL_INDEX_INT)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, LM_MATERIAL_INDEX_INT)) : 0;
        ModifiedsMaterialIndex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, MOD_MATERIAL_INDEX_INT)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, MOD_MATERIAL_INDEX_INT)) : 0;
        StreetStockMaterialIndex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, SS_MATERIAL_INDEX_INT)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, SS_MATERIAL_INDEX_INT)) : 0;
        // Stored ints are cast straight to enums, and a missing key gives member 0.
        LastLoggedInModeType = (DirtTrackinConstants.LastLoggedInMode)(PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, LAST_LOGGED_IN_MODE_STRING)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, LAST_LOGGED_IN_MODE_STRING)) : 0);
        LastControlsType = (DirtTrackinConstants.ControlsType)(PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, LAST_CONTROLS_USED_STRING)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, LAST_CONTROLS_USED_STRING)) : 0);
        // These three use global keys without the profile prefix and live only in locals passed to
        // ApplicationManager below. Their defaults are 1, 5 and 1.
        int preferredVolumeChoice = PlayerPrefs.HasKey(DirtTrackinConstants.PREFERRED_VOLUME_CHOICE) ? PlayerPrefs.GetInt(DirtTrackinConstants.PREFERRED_VOLUME_CHOICE, 1) : 1;
        int preferedLapCount = PlayerPrefs.HasKey(DirtTrackinConstants.PREFERRED_LAP_COUNT) ? PlayerPrefs.GetInt(DirtTrackinConstants.PREFERRED_LAP_COUNT, 5) : 5;
        int preferedDifficultyLevel = PlayerPrefs.HasKey(DirtTrackinConstants.PREFERRED_AI_DIFFICULTY) ? PlayerPrefs.GetInt(DirtTrackinConstants.PREFERRED_AI_DIFFICULTY, 1) : 1;

        // Auto-login is triggered here, before the customisation fields and ApplicationManager
        // settings below are loaded.
        if (LastLoggedInModeType != DirtTrackinConstants.LastLoggedInMode.None)
        {
            UIController.Instance.AutoLogin();
        }
        // CUSTOMISATION DATA

        // has skin
        int hasCustomSkinkeyValue = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, HAS_CUSTOM_SKIN_KEY)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, HAS_CUSTOM_SKIN_KEY)) : 0 ;
        // Bools are stored as ints, and only exactly 1 reads as true.
        HasCustomSkin = hasCustomSkinkeyValue == 1;

        // skin index
        int skinIndex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, LM_CUSTOM_SKIN_INDEX_KEY)) ? PlayerPrefs.GetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, LM_CUSTOM_SKIN_INDEX_KEY)) : 0;
        LMCareerCustomisationSkin = (DirtTrackinConstants.LMCareerCustomisationSkins)(skinIndex);

        // Number
        CustomisationCarNumber = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_KEY)) ? PlayerPrefs.GetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_KEY)) : string.Empty;
        // Font and colours fall back to fixed values when unset. Colours are stored as hex strings
        // and parsed with HexColorUtil.
        FontNameChosen = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_FONT_KEY)) ? PlayerPrefs.GetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_FONT_KEY)) : "ultra";
        string bodyColorHex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_BODY_COLOR_KEY)) ? PlayerPrefs.GetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_BODY_COLOR_KEY)) : "#ffffff";
        CustomisationCarBodyColor = HexColorUtil.FromHexString(bodyColorHex);
        string skirtColorHex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_SKIRT_COLOR_KEY)) ? PlayerPrefs.GetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_SKIRT_COLOR_KEY)) : "#0096ff";
        CustomisationCarSkirtColor = HexColorUtil.FromHexString(skirtColorHex);
        string wheelColorHex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_WHEEL_COLOR_KEY)) ? PlayerPrefs.GetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_WHEEL_COLOR_KEY)) : "#ff0000";
        CustomisationCarWheelCoverColor = HexColorUtil.FromHexString(wheelColorHex);
        string numberColorHex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_COLOR_KEY)) ? PlayerPrefs.GetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_COLOR_KEY)) : "#0096ff";
        CustomisationCarNumberColor = HexColorUtil.FromHexString(numberColorHex);
        string numberOutlineColorHex = PlayerPrefs.HasKey(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_OUTLINE_COLOR_KEY)) ? PlayerPrefs.GetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_OUTLINE_COLOR_KEY)) : "#0b00a2";
        CustomisationCarOutlineNumberColor = HexColorUtil.FromHexString(numberOutlineColorHex);



        // The car type set here is what OpponentCarController checks before initialising LateModel
        // visuals.
        ApplicationManager.Instance.ChosenRaceTrack = (DirtTrackinConstants.RaceTrack)(TrackSelectionIndex);
        ApplicationManager.Instance.CurrentCarType = (DirtTrackinConstants.CarType)CarSelectionIndex;
        ApplicationManager.Instance.SetNumberOfLaps(preferedLapCount);
        // Any nonzero stored choice means volume on.
        ApplicationManager.Instance.VolumeState = preferredVolumeChoice != 0;
        ApplicationManager.Instance.SetAIDifficulty((DirtTrackinConstants.AIDifficultyLevel)preferedDifficultyLevel);
        Debug.Log(string.Format("RacerProfile.LoadDataFromPrefs() - {0} ", this));
    }

    /// <summary>
    /// Writes the profile fields under the same prefixed keys LoadDataFromPrefs reads, plus the
    /// global volume key. Lap count and difficulty are only read, never written, by this class.
    /// </summary>
    public void SaveDataInPrefs()
    {

        PlayerPrefs.SetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, PLAYER_USERNAME_STRING), PlayerUserName);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, TRACK_SELECTION_INDEX_INT), TrackSelectionIndex);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, CAR_SELECTION_INDEX_INT), CarSelectionIndex);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, LM_MATERIAL_INDEX_INT), LateModelMaterialIndex);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, MOD_MATERIAL_INDEX_INT), ModifiedsMaterialIndex);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, SS_MATERIAL_INDEX_INT), StreetStockMaterialIndex);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, LAST_CONTROLS_USED_STRING), (int)LastControlsType);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, LAST_LOGGED_IN_MODE_STRING), (int)LastLoggedInModeType);

        // CUSTOMISATION SETTINGS
        PlayerPrefs.SetInt(string.Format("{0}_{1}",  CAR_PROFILE_STRING, HAS_CUSTOM_SKIN_KEY), HasCustomSkin ? 1 : 0);
        PlayerPrefs.SetInt(string.Format("{0}_{1}", CAR_PROFILE_STRING, LM_CUSTOM_SKIN_INDEX_KEY), ((int)LMCareerCustomisationSkin));
        PlayerPrefs.SetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_KEY), CustomisationCarNumber);
        PlayerPrefs.SetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_FONT_KEY), FontNameChosen);
        PlayerPrefs.SetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_BODY_COLOR_KEY), HexColorUtil.ToHexString(CustomisationCarBodyColor));
        PlayerPrefs.SetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_SKIRT_COLOR_KEY), HexColorUtil.ToHexString(CustomisationCarSkirtColor));
        PlayerPrefs.SetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_WHEEL_COLOR_KEY), HexColorUtil.ToHexString(CustomisationCarWheelCoverColor));
        PlayerPrefs.SetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_COLOR_KEY), HexColorUtil.ToHexString(CustomisationCarNumberColor));
        PlayerPrefs.SetString(string.Format("{0}_{1}", CAR_PROFILE_STRING, CUSTOMISATION_NUMBER_OUTLINE_COLOR_KEY), HexColorUtil.ToHexString(CustomisationCarOutlineNumberColor));

        int volumeChoiceInt = ApplicationManager.Instance.VolumeState ? 1 : 0;
        PlayerPrefs.SetInt(DirtTrackinConstants.PREFERRED_VOLUME_CHOICE, volumeChoiceInt);
        // Flushes the pending writes to disk.
        PlayerPrefs.Save();
        Debug.Log(string.Format("RacerProfile.SaveDataInPrefs() - {0}", this));

    }

    /// <summary>
    /// Text used by the load, save and name-setter log lines. Track and car indices are shown as
    /// enum member names.
    /// </summary>
    public override string ToString()
    {
        return string.Format("Name: {0} - LM Mat: {1} - Mod Mat: {2} - SS Mat: {3} - \n LastLoggedInMode: {4} - Last controls: {5}.\n LastTrackType: {6} - Car Type: {7}.\n HasCustomSkin: {8}. CarNumber: {9}. CarNumberFont {10}. \n BodyColor {11}. SkirtColor {12}. \n NumberColor {13}. NumberOutlineColor {14}. \n WheelCoverColor {15}. Skin index: {16}",
            PlayerUserName, LateModelMaterialIndex, ModifiedsMaterialIndex, StreetStockMaterialIndex, LastLoggedInModeType, LastControlsType, (DirtTrackinConstants.RaceTrack)TrackSelectionIndex, (DirtTrackinConstants.CarType)CarSelectionIndex, HasCustomSkin,
            CustomisationCarNumber, FontNameChosen, CustomisationCarBodyColor, CustomisationCarSkirtColor, CustomisationCarNumberColor, CustomisationCarOutlineNumberColor, CustomisationCarWheelCoverColor, LMCareerCustomisationSkin);
    }

    /// <summary>
    /// Clears readiness on this profile and resets the room, private-race and PIN flags, which live
    /// on the shared managers rather than here.
    /// </summary>
    public void ResetData()
    {
        IsReadyToRace = false;
        ApplicationManager.Instance.RoomToJoin = null;
        ApplicationManager.Instance.IsPrivateRace = false;
        UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.PinOK = false;
    }
}
