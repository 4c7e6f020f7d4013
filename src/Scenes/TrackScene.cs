using UnityEngine;
using static SceneParts;

/// <summary>
/// The scene of every race track (named after its RaceTrack value): the grid the cars start on,
/// iRDS's car placing, race statistics and car camera, the main camera, and the flag FlagController
/// finds by the name "greenflag".
/// </summary>
internal static class TrackScene
{
    private const int GridSlots = DirtTrackinConstants.NUMBER_OF_AI_CARS + 1;

    public static void Build()
    {
        // IRDSPlaceCars and PhotonNetworkManager find the grid as the sibling "RaceTrackPositions".
        Transform track = Node(null, Application.loadedLevelName).transform;
        Transform grid = Node(track, "RaceTrackPositions").transform;
        for (int slot = 0; slot < GridSlots; slot++)
        {
            Node(grid, "GridPosition" + (slot + 1)).transform.localPosition = new Vector3(slot % 2 == 0 ? -2f : 2f, 0f, -6f * slot);
        }

        Add<IRDSPlaceCars>(track, "IRDSPlaceCars");
        Add<IRDSStatistics>(null, "IRDSStatistics");

        GameObject mainCamera = Node(null, "MainCamera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<IRDSCarCamera>();
        mainCamera.AddComponent<CameraController>().cameraControl = mainCamera.AddComponent<CameraControl>();

        // The flagman's flag waves between these points.
        MeshRenderer flag = RendererNode(null, "greenflag", Paint("Flag"));
        flag.transform.position = new Vector3(8f, 4f, 0f);
        flag.gameObject.AddComponent<RunSmooth>().targetVector3S = new[]
        {
            new Vector3(8f, 4f, 0f), new Vector3(8.5f, 4.5f, 0f), new Vector3(8f, 4f, 0f), new Vector3(7.5f, 4.5f, 0f)
        };
    }
}
