using System;
using System.Linq;
using TMPro;
using UnityEngine;
using static SceneParts;

/// <summary>
/// The car prefabs, one set per car type, under the Resources paths the game and the race stand-in
/// load: the player's car in "Cars/&lt;type&gt;/SinglePlayer" and "Multiplayer/&lt;type&gt;", the AI
/// car in "Cars/&lt;type&gt;/AICars".
/// </summary>
internal static class CarPrefabs
{
    private static readonly DirtTrackinConstants.CarType[] CarTypes = (DirtTrackinConstants.CarType[])Enum.GetValues(typeof(DirtTrackinConstants.CarType));

    public static void Register()
    {
        foreach (DirtTrackinConstants.CarType carType in CarTypes)
        {
            Engine.RegisterPrefab(Folder(carType, DirtTrackinConstants.PLAYER_CAR_FOLDER_NAME) + "/" + carType, () => PlayerCar(carType, false));
            Engine.RegisterPrefab(Folder(carType, DirtTrackinConstants.AI_CAR_FOLDER_NAME) + "/" + carType + DirtTrackinConstants.AI, () => AIDriverCar(carType));
            Engine.RegisterPrefab(string.Format("Multiplayer/{0}/{0}", carType), () => PlayerCar(carType, true));
        }
    }

    /// <summary>The player and AI car folders of every car type, for IRDSLevelLoadVariables.</summary>
    public static IRDSLevelLoadVariables.IRDSCarsPaths[] PreloadedCarsPaths()
    {
        return CarTypes
            .SelectMany(carType => new[] { DirtTrackinConstants.PLAYER_CAR_FOLDER_NAME, DirtTrackinConstants.AI_CAR_FOLDER_NAME }.Select(kind => Folder(carType, kind)))
            .Select(folder => new IRDSLevelLoadVariables.IRDSCarsPaths { folderName = folder })
            .ToArray();
    }

    private static string Folder(DirtTrackinConstants.CarType carType, string kind)
    {
        return string.Format("Cars/{0}/{1}", carType, kind);
    }

    /// <summary>
    /// The player's car: Edy's car and iRDS's AI and input, the three steering inputs of which Player
    /// keeps the chosen one on, the camera switch, and for online races the Photon smoothing and the
    /// name plate a rival's car shows. The online car also carries ProxyCarInput, the input of a
    /// remote car, ahead of the local inputs so that these write the car's controls last.
    /// </summary>
    private static GameObject PlayerCar(DirtTrackinConstants.CarType carType, bool online)
    {
        GameObject car = new GameObject(carType.ToString());
        car.AddComponent<Rigidbody>();
        car.AddComponent<CarControl>();
        car.AddComponent<CarSound>();
        car.AddComponent<CarDamage>();
        car.AddComponent<IRDSCarControllerAI>();
        car.AddComponent<IRDSCarControllInput>();
        car.AddComponent<PhotonView>();
        if (online)
        {
            car.AddComponent<ProxyCarInput>();
        }

        car.AddComponent<TiltInput>();
        car.AddComponent<SteeringInput>();
        car.AddComponent<ArrowSteeringInput>();
        car.AddComponent<CarUIManager>();
        MeshRenderer body = Body(car, carType);

        BrireZo.DirtTrackin.Player player = car.AddComponent<BrireZo.DirtTrackin.Player>();
        player.CurrentCarType = carType;
        player.RenderersUsingCarMaterial = new[] { body };

        car.AddComponent<CarSmoothing>();
        Add<TextMesh>(car.transform, "NamePlate");
        car.AddComponent<OpponentCarController>();

        Transform wheels = car.transform.Find("Wheels");
        foreach (string wheel in new[] { "WheelFL", "WheelFR", "WheelRL", "WheelRR" })
        {
            Add<IRDSWheel>(wheels, wheel);
        }

        car.AddComponent<WheelSlideController>();
        return car;
    }

    /// <summary>An AI car: PickRandomCarMaterial gives it its driver's paint and name.</summary>
    private static GameObject AIDriverCar(DirtTrackinConstants.CarType carType)
    {
        GameObject car = new GameObject(carType + DirtTrackinConstants.AI);
        car.AddComponent<IRDSCarControllerAI>();
        car.AddComponent<AICar>();
        car.AddComponent<PickRandomCarMaterial>().renderersToUseMaterial = new[] { RendererNode(car.transform, "Body", Paint(DirtTrackinConstants.PLAYER + carType)) };
        return car;
    }

    /// <summary>
    /// The painted parts of a car (of the race or of the garage): the body with the car type's
    /// "Player" paint and the wheels; a late model also gets LateModelCustomization with its
    /// paints, shaders, number fonts and the side numbers it finds by "LHS" and "RHS".
    /// </summary>
    public static MeshRenderer Body(GameObject car, DirtTrackinConstants.CarType carType)
    {
        MeshRenderer body = RendererNode(car.transform, "Body", Paint(DirtTrackinConstants.PLAYER + carType));
        MeshRenderer wheels = RendererNode(car.transform, "Wheels", Paint(carType == DirtTrackinConstants.CarType.LateModel ? "PlayerLateModelWheels" : "Wheels"));
        if (carType == DirtTrackinConstants.CarType.LateModel)
        {
            LateModelCustomization customization = car.AddComponent<LateModelCustomization>();
            customization.BodyMaterial = body.sharedMaterial;
            customization.WheelsMaterial = wheels.sharedMaterial;
            customization.CustomCarShader = Shader.Find("Custom/MaskedShaderV2");
            customization.UnlitTextureShader = Shader.Find("Unlit/Texture");
            customization.UltraSDFFont = new TextMeshProFont { name = "Ultra SDF" };
            customization.SportsWorldRegularFont = new TextMeshProFont { name = "SportsWorld-Regular SDF" };
            customization.CarNumberLHS = Add<TextMeshPro>(car.transform, "CarNumberLHS");
            customization.CarNumberRHS = Add<TextMeshPro>(car.transform, "CarNumberRHS");
            customization.CarNumberLHS.font = customization.UltraSDFFont;
            customization.CarNumberRHS.font = customization.UltraSDFFont;
        }

        return body;
    }
}
