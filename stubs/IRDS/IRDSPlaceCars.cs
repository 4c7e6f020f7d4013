// Stand-in for iRDS's IRDSPlaceCars (puts the player's car and the AI cars on the grid of a track scene; registers online cars).
using UnityEngine;

/// <summary>
/// Grid slot n is child n (zero-based) of the sibling object "RaceTrackPositions". Car prefabs
/// come from the enabled folders of IRDSLevelLoadVariables.preloadedCarsPath: the one whose name
/// holds "SinglePlayer" for the player's car, the one holding "AICars" for the AI cars.
/// </summary>
public class IRDSPlaceCars : MonoBehaviour
{
    // The same words as DirtTrackinConstants.PLAYER_CAR_FOLDER_NAME and AI_CAR_FOLDER_NAME.
    private const string PlayerCarFolderName = "SinglePlayer";
    private const string AICarFolderName = "AICars";

    private static readonly System.Random Random = new System.Random();

    // Start, not Awake, so the settings written before the scene load are read once the scene is whole.
    private void Start()
    {
        IRDSLevelLoadVariables settings = FindObjectOfType<IRDSLevelLoadVariables>();
        if (settings.instantiateCarsManually)
        {
            return;
        }

        Transform slots = transform.parent.Find("RaceTrackPositions");
        GameObject[] playerCars = LoadCars(settings, PlayerCarFolderName);
        GameObject[] aiCars = LoadCars(settings, AICarFolderName);

        PlaceCar(playerCars[0], slots, settings.gridPosNumber).driver = IRDSCarControllerAI.Driver.Player;

        int slot = 0;
        for (int i = 0; i < settings.numberOfAiCars; i++, slot++)
        {
            if (slot == settings.gridPosNumber)
            {
                slot++;
            }

            IRDSCarControllerAI car = PlaceCar(aiCars[i % aiCars.Length], slots, slot);
            car.aiLevel = Random.Next(settings.levelOfAICarsMin, settings.levelOfAICarsMax + 1);
        }
    }

    public void AddNewPlayerCar(IRDSCarControllerAI car, IRDSOtherPlayers otherPlayers, string playerName)
    {
        car.driver = IRDSCarControllerAI.Driver.Player;
        FindObjectOfType<IRDSStatistics>().AddCar(car);
    }

    /// <summary>A remote car is raced by its owner's game; here it is only listed.</summary>
    public void RegisterNewCar(IRDSCarControllerAI car, bool remote)
    {
        car.driver = remote ? IRDSCarControllerAI.Driver.Remote : IRDSCarControllerAI.Driver.AI;
        FindObjectOfType<IRDSStatistics>().AddCar(car);
    }

    public void RemoveCar(IRDSCarControllerAI car)
    {
        FindObjectOfType<IRDSStatistics>().RemoveCar(car);
    }

    private static GameObject[] LoadCars(IRDSLevelLoadVariables settings, string kind)
    {
        foreach (IRDSLevelLoadVariables.IRDSCarsPaths path in settings.preloadedCarsPath)
        {
            if (path.enabled && path.folderName.Contains(kind))
            {
                return Resources.LoadAll<GameObject>(path.folderName);
            }
        }

        return new GameObject[0];
    }

    private static IRDSCarControllerAI PlaceCar(GameObject prefab, Transform slots, int slot)
    {
        Transform point = slots.GetChild(slot);
        GameObject copy = (GameObject) Instantiate(prefab, point.position, point.rotation);
        IRDSCarControllerAI car = copy.GetComponent<IRDSCarControllerAI>();
        car.myGridPosition = slot;
        FindObjectOfType<IRDSStatistics>().AddCar(car);
        return car;
    }
}
