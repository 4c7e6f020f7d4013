using System;
using UnityEngine;

/// <summary>
/// The game's scenes and prefabs, as builders registered with the engine under the names the code
/// loads: BootstrapScene, EmptyScene, the garage, one scene per race track and the car prefabs.
/// </summary>
public static class GameScenes
{
    public static void Register()
    {
        Engine.RegisterScene(DirtTrackinConstants.BOOTSTRAP_SCENE, BootstrapScene.Build);
        Engine.RegisterScene(DirtTrackinConstants.EMPTY_SCENE, () => { });
        Engine.RegisterScene(DirtTrackinConstants.CAR_CUSTOMIZATION_SCENE, GarageScene.Build);
        foreach (DirtTrackinConstants.RaceTrack track in Enum.GetValues(typeof(DirtTrackinConstants.RaceTrack)))
        {
            Engine.RegisterScene(track.ToString(), TrackScene.Build);
        }

        CarPrefabs.Register();
    }
}
