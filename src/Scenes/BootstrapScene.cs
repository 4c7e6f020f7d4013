using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using static SceneParts;

/// <summary>
/// BootstrapScene: the managers and the whole UI, which live on across scene loads. Awake and OnEnable
/// run in creation order, so the objects come in the order they need: the managers MyPlayer's Awake
/// uses (level load variables, ApplicationManager, login and data managers, UIController), then
/// MyPlayer, which loads the profile and resumes the login, then the screens, whose OnEnable reads the
/// loaded laps and difficulty.
/// </summary>
internal static class BootstrapScene
{
    public static void Build()
    {
        IRDSLevelLoadVariables levelLoadVariables = Add<IRDSLevelLoadVariables>(null, "IRDSLevelLoadVariables");
        levelLoadVariables.preloadedCarsPath = CarPrefabs.PreloadedCarsPaths();
        levelLoadVariables.playerName = "You " + DirtTrackinConstants.PlayerTag;

        Add<ApplicationManager>(null, "ApplicationManager").WallPhysicsMaterial = new PhysicMaterial("Wall");

        GameObject internetTester = Node(null, "InternetTester");
        internetTester.AddComponent<InternetReachabilityVerifier>();
        internetTester.AddComponent<InternetTester>();

        // Before the track toggles, whose PurchasableTrack reads the purchases it loads.
        Add<StoreManagerAndroid>(null, "StoreManagerAndroid");

        GameObject photonNetworkManager = Node(null, "PhotonNetworkManager");
        photonNetworkManager.AddComponent<PhotonView>().viewID = 1;
        photonNetworkManager.AddComponent<PhotonNetworkManager>();

        Add<LoginManager>(null, "LoginManager");
        Add<PlayerDataManager>(null, "PlayerDataManager");
        Add<CareerModeManager>(null, "CareerModeManager");

        NotificationManager notificationManager = Add<NotificationManager>(null, "NotificationManager");
        notificationManager.ParentCanvasGroup = Ui<CanvasGroup>(notificationManager.transform, "NotificationBanner");
        notificationManager.MessageTextUI = Label(notificationManager.ParentCanvasGroup.transform, "NotificationText");

        // FlagController looks for each scene's "greenflag" once its renderer is gone; it starts with
        // this scene's own flag, which the first scene load takes away.
        Add<FlagController>(null, "FlagController").FlagMeshRenderer = RendererNode(null, "greenflag", Paint("Flag"));

        RandomAICars randomAICars = Add<RandomAICars>(null, "RandomAICars");
        randomAICars.lateModelCarMaterials = DriverPaints(DirtTrackinConstants.CarType.LateModel);
        randomAICars.modifiedCarMaterials = DriverPaints(DirtTrackinConstants.CarType.Modified);
        randomAICars.streestockCarMaterials = DriverPaints(DirtTrackinConstants.CarType.StreetStock);

        Add<AutoTextTyper>(null, "AutoTextTyper");
        Add<SwipeManager>(null, "SwipeManager");
        Add<DebugUIManager>(null, "DebugUIManager");
        Add<DisableAndroidNavigationUI>(null, "DisableAndroidNavigationUI");

        GameObject fpsCounter = Node(null, "FPSCounter");
        fpsCounter.AddComponent<HUDFPS>();
        fpsCounter.AddComponent<DontDestroy>();

        // A debug tool of the first scene: it goes with the first scene load.
        Add<DeletePlayerPrefs>(null, "DeletePlayerPrefs");

        UIController uiController = Ui<UIController>(null, "UIController");
        Add<MyPlayer>(null, "MyPlayer");
        MenuScreens.Build(uiController);
        Add<EventSystem>(uiController.transform, "EventSystem");
    }

    /// <summary>
    /// One paint per driver of the career rosters of the car type, named after the driver: an AI
    /// car takes the paint and the name of its driver. The rosters are private to CareerStageData,
    /// so they are read through its own lookup by series id.
    /// </summary>
    private static Material[] DriverPaints(DirtTrackinConstants.CarType carType)
    {
        MethodInfo driversForSeries = typeof(CareerStageData).GetMethod("GetDriversForSeries", BindingFlags.Instance | BindingFlags.NonPublic);
        CareerStageData stageData = new CareerStageData();
        return Enumerable.Range(0, 3)
            .SelectMany(difficulty => (string[])driversForSeries.Invoke(stageData, new object[] { string.Format("{0}_{1}", carType, (DirtTrackinConstants.AIDifficultyLevel)difficulty) }))
            .Distinct()
            .Select(Paint)
            .ToArray();
    }
}
