/*
 * Builds the garage scene's objects in code and links their components. Build makes the
 * CarCustomizationUI and the three car roots, gives each root a body through CarPrefabs.Body and
 * keeps that body's material on the garage, then lays out the driver-choice controls under one
 * panel. CareerCustomization then builds the career panel from the garage and the late model's
 * LateModelCustomization, and Build stores it back on the garage, so each UI refers to the other.
 * The object names given here are what a console command finds a control by.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static SceneParts;

/// <summary>
/// CarCustomization, the garage: the three car models, the driver choice (CarCustomizationUI) and
/// the late model's career customisation (CareerCarCustomizationUI). CarCustomizationUI wakes
/// first, as the late model's LateModelCustomization tells the garage by its instance, and
/// CareerCarCustomizationUI wakes last, as it may paint the late model at once.
/// </summary>
internal static class GarageScene
{
    /// <summary>
    /// Each font is made once, when the class is first used, and is shared by its eleven number
    /// buttons.
    /// </summary>
    private static readonly Font UltraFont = new Font("Ultra");
    private static readonly Font SportsWorldFont = new Font("SportsWorld-Regular");

    /// <summary>
    /// These arrays run in parallel: swatch i takes SwatchNames[i] and SwatchColors[i], so "Orange"
    /// gets (1, 0.5, 0). The loop counts SwatchNames, so the colour array must be at least as long.
    /// </summary>
    private static readonly string[] SwatchNames = { "White", "Black", "Red", "Orange", "Yellow", "Green", "Blue", "Purple", "Grey" };
    private static readonly Color[] SwatchColors =
    {
        Color.white, Color.black, Color.red, new Color(1f, 0.5f, 0f), Color.yellow, Color.green, new Color(0f, 0.59f, 1f), new Color(0.5f, 0f, 0.8f), new Color(0.5f, 0.5f, 0.5f)
    };

    public static void Build()
    {
        CarCustomizationUI garage = Ui<CarCustomizationUI>(null, "GarageUI");
        garage.LateModelGameObject = Node(null, "LateModelCar");
        garage.ModifiedGameObject = Node(null, "ModifiedCar");
        garage.StreetStockGameObject = Node(null, "StreetStockCar");
        CarPrefabs.Body(garage.LateModelGameObject, DirtTrackinConstants.CarType.LateModel);
        // This is read right after the late model's body is made. If CarPrefabs.Body left no
        // LateModelCustomization on that root, lateModel would be null and the next line would
        // fail.
        LateModelCustomization lateModel = garage.LateModelGameObject.GetComponent<LateModelCustomization>();
        garage.PlayerLateModelMaterial = lateModel.BodyMaterial;
        // The other two cars keep the sharedMaterial of the renderer that Body returns, the
        // material those cars draw with rather than a per-renderer instance.
        garage.PlayerModifiedMaterial = CarPrefabs.Body(garage.ModifiedGameObject, DirtTrackinConstants.CarType.Modified).sharedMaterial;
        garage.PlayerStreetStockMaterial = CarPrefabs.Body(garage.StreetStockGameObject, DirtTrackinConstants.CarType.StreetStock).sharedMaterial;
        garage.UnlitTextureShader = Shader.Find("Unlit/Texture");

        // DefaultUIParentGo is the panel's object, and all the driver-choice controls below are
        // made under it.
        garage.DefaultUIParentGo = UiNode(garage.transform, "DriverChoice").gameObject;
        Transform choice = garage.DefaultUIParentGo.transform;
        ToggleGroup carTypes = Group(choice, "CarTypeToggles");
        // Late model is the only car toggle given true, and it is the car whose customisation
        // drives the career panel.
        garage.LateModelCarToggleButton = ToggleNode(carTypes.transform, "LateModelCarToggleButton", "Late model", carTypes, true);
        garage.ModifiedCarToggleButton = ToggleNode(carTypes.transform, "ModifiedCarToggleButton", "Modified", carTypes);
        garage.StreetStockToggleButton = ToggleNode(carTypes.transform, "StreetStockToggleButton", "Street stock", carTypes);
        garage.PreviousDriverButton = ButtonNode(choice, "PreviousDriverButton", "Previous driver");
        garage.DriverNameText = Label(choice, "DriverNameText");
        garage.NextDriverButton = ButtonNode(choice, "NextDriverButton", "Next driver");
        garage.BackButton = ButtonNode(choice, "GarageBackButton", "Back");

        // The career panel is built last, once lateModel is known. Storing it here completes the
        // two-way link begun in CareerCustomization.
        garage.CareerCarCustomizationUIInstance = CareerCustomization(garage, lateModel);
    }

    /// <summary>
    /// The late model's customisation: the menu of what to change, the strips of skins, numbers and
    /// colour swatches, and the car part a swatch paints. A clicked item tells what it applies: a
    /// skin button its LMCustomSkinItem, a number button its label and font, a swatch its colour.
    /// </summary>
    private static CareerCarCustomizationUI CareerCustomization(CarCustomizationUI garage, LateModelCustomization lateModel)
    {
        CareerCarCustomizationUI career = Ui<CareerCarCustomizationUI>(null, "CareerCustomizationUI");
        // The garage and late model are assigned before any part of the panel is made.
        career.CarCustomizationUIInstance = garage;
        career.LateModelCustomizationInstance = lateModel;
        career.ParentGo = UiNode(career.transform, "CareerCustomizationPanel").gameObject;
        Transform panel = career.ParentGo.transform;
        career.TitleText = Label(panel, "TitleText");
        // The locked-skin notice passes false, unlike the title above it.
        career.LockedSkinText = Label(panel, "LockedSkinText", "Finish career mode to unlock this skin.", false);

        career.LHSParentGo = UiNode(panel, "CustomisationMenu").gameObject;
        ToggleGroup menu = Group(career.LHSParentGo.transform, "CustomisationMenuToggles");
        // Four menu toggles share one group, and Driver is the one given true.
        career.DriverChoiceToggleButton = ToggleNode(menu.transform, "DriverChoiceToggleButton", "Driver", menu, true);
        career.SkinChoiceToggleButton = ToggleNode(menu.transform, "SkinChoiceToggleButton", "Skin", menu);
        career.NumberChoiceToggleButton = ToggleNode(menu.transform, "NumberChoiceToggleButton", "Number", menu);
        career.ColorChoiceToggleButton = ToggleNode(menu.transform, "ColorChoiceToggleButton", "Colours", menu);

        career.SkinOptionsScrollRect = ListNode(panel, "SkinOptions", false);
        // One button per skin value, named and labelled with the enum name; Enum.GetValues lists
        // values in numeric order. Names starting with "Special" get LMCustomSpecialSkinItem
        // instead of LMCustomSkinItem, and either way LmSkin records the value.
        foreach (DirtTrackinConstants.LMCareerCustomisationSkins skin in System.Enum.GetValues(typeof(DirtTrackinConstants.LMCareerCustomisationSkins)))
        {
            Button skinButton = ButtonNode(career.SkinOptionsScrollRect.content, skin.ToString(), skin.ToString());
            bool special = skin.ToString().StartsWith("Special");
            LMCustomSkinItem item = special ? skinButton.gameObject.AddComponent<LMCustomSpecialSkinItem>() : skinButton.gameObject.AddComponent<LMCustomSkinItem>();
            item.LmSkin = skin;
        }

        career.NumberOptionsScrollRect = ListNode(panel, "NumberOptions", false);
        // Two sets of eleven: Ultra0 to Ultra9 plus UltraBlank, then the same for SportsWorld, 22
        // buttons in all.
        NumberButtons(career.NumberOptionsScrollRect.content, "Ultra", UltraFont);
        NumberButtons(career.NumberOptionsScrollRect.content, "SportsWorld", SportsWorldFont);

        career.ColorOptionsScrollRect = ListNode(panel, "ColorOptions", false);
        for (int i = 0; i < SwatchNames.Length; i++)
        {
            // Swatch buttons are named "Color" plus the swatch name, e.g. "ColorGrey", and their
            // Image is tinted with the matching colour.
            ButtonNode(career.ColorOptionsScrollRect.content, "Color" + SwatchNames[i], SwatchNames[i]).GetComponent<Image>().color = SwatchColors[i];
        }

        // The part menu passes false; within its group Body is the part given true.
        career.RHSParentGo = UiNode(panel, "ColorPartMenu", false).gameObject;
        ToggleGroup parts = Group(career.RHSParentGo.transform, "ColorPartToggles");
        career.ColorBodyChoiceToggleButton = ToggleNode(parts.transform, "ColorBodyChoiceToggleButton", "Body", parts, true);
        career.ColorSkirtChoiceToggleButton = ToggleNode(parts.transform, "ColorSkirtChoiceToggleButton", "Skirt", parts);
        career.ColorWheelCoverChoiceToggleButton = ToggleNode(parts.transform, "ColorWheelCoverChoiceToggleButton", "Wheel covers", parts);
        career.ColorNumberChoiceToggleButton = ToggleNode(parts.transform, "ColorNumberChoiceToggleButton", "Number", parts);
        career.ColorNumberOutlineChoiceToggleButton = ToggleNode(parts.transform, "ColorNumberOutlineChoiceToggleButton", "Number outline", parts);
        return career;
    }

    /// <summary>Digit buttons 0 to 9 and a blank ("_") in one font, named after the font.</summary>
    private static void NumberButtons(Transform strip, string fontName, Font font)
    {
        // Digits come from Enumerable.Range(0, 10), so "0" to "9", with "_" appended last. The "_"
        // button is named with "Blank", e.g. "UltraBlank", but keeps "_" as its label. Only the
        // caption's font and the name prefix differ between the two sets.
        foreach (string digit in Enumerable.Range(0, 10).Select(d => d.ToString()).Concat(new[] { "_" }))
        {
            Button number = ButtonNode(strip, fontName + (digit == "_" ? "Blank" : digit), digit);
            Caption(number).font = font;
        }
    }
}
