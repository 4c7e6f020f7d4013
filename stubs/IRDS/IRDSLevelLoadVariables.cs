// Stand-in for iRDS's IRDSLevelLoadVariables (the race settings the game writes before loading a track; kept across scene loads).
using UnityEngine;

/// <summary>
/// Race settings read by IRDSPlaceCars and IRDSCarControllerAI when the track scene starts.
/// It marks its own GameObject DontDestroyOnLoad, so it should sit on a root object.
/// </summary>
public class IRDSLevelLoadVariables : MonoBehaviour
{
    /// <summary>
    /// A Resources folder of car prefabs, e.g. "Cars/LateModel/SinglePlayer". Only enabled
    /// folders are used.
    /// </summary>
    [System.Serializable]
    public class IRDSCarsPaths
    {
        public string folderName;
        public bool enabled;
    }

    public IRDSCarsPaths[] preloadedCarsPath = new IRDSCarsPaths[0];
    public bool preloadCarsEnabled = true;
    public bool instantiateCarsManually;
    public bool assignCarsToAIDrivers;
    public bool alwaysRespawnPlayers;
    public int laps = 5;
    public int numberOfAiCars;
    /// <summary>The player's zero-based grid slot.</summary>
    public int gridPosNumber;
    public int levelOfAICarsMin;
    public int levelOfAICarsMax;
    /// <summary>The driver name of the player's car.</summary>
    public string playerName = "You (Player)";

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
}
