/*
 * Applies a player's late-model paint job: body, skirt and wheel-cover mask colors, the side
 * number's text, font and colors, and a skin plus mask texture loaded from Resources.
 * InitCarVisuals is the entry point for a whole profile. It first repairs shader, material and
 * side-number references once, then either calls SetColor, SetCarNumber and SetCarSkin or hands
 * off to the garage UI or the Player component. Those three methods are also public for single
 * edits. Awake fixes whether the car sits in the garage, and most setters copy choices into
 * MyPlayer's RacerProfileInstance and save it to prefs only in that case.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using BrireZo.DirtTrackin;
using Object = UnityEngine.Object;

public class LateModelCustomization : MonoBehaviour
{
    [Header("Customisation Properties")]
    public TextMeshProFont UltraSDFFont;
    public TextMeshProFont SportsWorldRegularFont;

    /// <summary>
    /// Shader.Find fills these when they are left unassigned. CustomCarShader is put on every
    /// matching car material before mask colors or skin textures are set.
    /// </summary>
    public Shader CustomCarShader;
    public Shader UnlitTextureShader;

    public TextMeshPro CarNumberRHS;
    public TextMeshPro CarNumberLHS;

    public Material BodyMaterial;
    public Material WheelsMaterial;

    /// <summary>
    /// True when a CarCustomizationUI instance existed at Awake. It gates most writes to the player
    /// profile, but SetColor with saveToPrefs saves regardless.
    /// </summary>
    private bool _isInGarage = false;
    /// <summary>
    /// Each check runs at most once per component instance, so later InitCarVisuals calls skip it.
    /// </summary>
    private bool _hasCheckedSideNumbersReferences = false;
    private bool _hasCheckedShaderAndMaterialReferences = false;

    private void Awake()
    {
        _isInGarage = CarCustomizationUI.Instance != null;
    }
	
    private void CheckShaderAndMaterialReferences()
    {
        Debug.LogWarning(string.Format("=============================== CheckShaderAndMaterialReferences on {0} =============================== ", name));
        if (UnlitTextureShader == null)
        {
            UnlitTextureShader = Shader.Find("Unlit/Texture");
        }

        if (CustomCarShader == null)
        {
            CustomCarShader = Shader.Find("Custom/MaskedShaderV2");
        }

        // Scans every child mesh renderer, swaps any shader whose name contains "ErrorShader" for
        // the unlit texture shader, and logs null materials or missing main textures without
        // stopping.
        var renderers = GetComponentsInChildren<MeshRenderer>();
        foreach (var mr in renderers)
        {
            for (var i = 0; i < mr.materials.Length; i++)
            {
                if(mr.materials[i] == null)
                {
                    Debug.LogError(string.Format("Material at index {0} is null", i));
                    continue;
                }

                if(mr.materials[i].shader.name.Contains("ErrorShader"))
                {
                    mr.materials[i].shader = UnlitTextureShader;
                }

                if (mr.materials[i].mainTexture == null)
                {
                    Debug.LogError(string.Format("Material Main texture at index {0}-{1} is null.", i, mr.materials[i].name));
                }
            }
        }
        // Set even when errors were logged, so the scan is never repeated.
        _hasCheckedShaderAndMaterialReferences = true;
        Debug.LogWarning(string.Format("=============================== END CheckShaderAndMaterialReferences on {0} =============================== ", name));
    }

    private void CheckSideNumberReferences()
    {
        // Searches only when a reference is missing. References that are already assigned are
        // kept.
        if (CarNumberLHS == null || CarNumberRHS == null || CarNumberLHS.gameObject == null || CarNumberRHS.gameObject == null)
        {
            Debug.LogWarning(string.Format("=============================== CheckSideNumberReferences on {0} =============================== ", name));
            Debug.LogWarning(string.Format("LHS or RHS numbers were null so setting them at runtime on {0} ", name));

            // Passing true includes inactive children, since InitCarVisuals hides the numbers when
            // there is no custom skin. If several names contain the same tag, the last one found
            // wins.
            var meshArray = GetComponentsInChildren<TextMeshPro>(true);
            foreach (var mr in meshArray)
            {
                Debug.LogWarning("LHS RHS == > Setting numbers : " + mr.gameObject.name);
                if (mr.gameObject.name.Contains("LHS"))
                {
                    CarNumberLHS = mr;
                    Debug.LogWarning("LHS == > Setting LHS numbers to : " + mr.gameObject.name);

                }
                if (mr.gameObject.name.Contains("RHS"))
                {
                    CarNumberRHS = mr;
                    Debug.LogWarning("RHS == > Setting RHS numbers to : " + mr.gameObject.name);
                }
            }
            Debug.LogWarning(string.Format("=============================== END CheckSideNumberReferences on {0} =============================== ", name));
        }
        // Marked as checked even when no LHS or RHS child was found, so later calls use whatever
        // references are set.
        _hasCheckedSideNumbersReferences = true;
    }

    /// <summary>
    /// With a custom skin, the numbers are shown and colors, number, font and skin are applied from
    /// the profile. Without one, the numbers are hidden and the default material comes from the
    /// garage UI when it exists, else from the Player component on this object.
    /// </summary>
    public void InitCarVisuals(RacerProfile racerProfile)
    {
        Debug.LogWarning(string.Format("Init LM car visuals on {0}. Data: {1}.", name, racerProfile));
        if (!_hasCheckedShaderAndMaterialReferences)
        {
            //Sometimes we lose their values if we destroy scenes changing =/
            CheckShaderAndMaterialReferences();
        }

        if (!_hasCheckedSideNumbersReferences)
        {
            //Sometimes we lose their values if we destroy scenes changing =/
            CheckSideNumberReferences();
        }


        CarNumberRHS.gameObject.SetActive(racerProfile.HasCustomSkin);
        CarNumberLHS.gameObject.SetActive(racerProfile.HasCustomSkin);

        if (racerProfile.HasCustomSkin)
        {
            // SetColor is called without saving. The single save happens after the skin is set,
            // and only in the garage.
            SetColor(CareerCarCustomizationUI.ColorChoice.BodyColor, racerProfile.CustomisationCarBodyColor);
            SetColor(CareerCarCustomizationUI.ColorChoice.SkirtColor, racerProfile.CustomisationCarSkirtColor);
            SetColor(CareerCarCustomizationUI.ColorChoice.NumberColor, racerProfile.CustomisationCarNumberColor);
            SetColor(CareerCarCustomizationUI.ColorChoice.WheelCoverColor, racerProfile.CustomisationCarWheelCoverColor);
            SetColor(CareerCarCustomizationUI.ColorChoice.NumberOutlineColor, racerProfile.CustomisationCarOutlineNumberColor);

            // forceNumberSet stops SetCarNumber from appending a digit. In the garage it still
            // uses the number stored in the player profile rather than this argument.
            SetCarNumber(racerProfile.CustomisationCarNumber, racerProfile.FontNameChosen, true);

            SetCarSkin(racerProfile.LMCareerCustomisationSkin);
            if (_isInGarage)
            {
                MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = true;
                MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
            }
        }
        else if (CarCustomizationUI.Instance != null)
        {
            CarCustomizationUI.Instance.SetMaterialOnModel();
            Debug.LogWarning(string.Format("Player {0} does not have a custom skin so we're setting the appropriate skin", name));
        }
        else
        {
            GetComponent<BrireZo.DirtTrackin.Player>().SetCarMaterial(racerProfile);
            Debug.LogWarning(string.Format("Player {0} does not have a custom skin and we're not in garage.", name));
        }
    }

    
    /// <summary>
    /// Routes body, skirt and wheel-cover choices to material masks and number choices to both text
    /// meshes. In the garage the color is copied into the profile, but it is saved only when
    /// saveToPrefs is true.
    /// </summary>
    public void SetColor(CareerCarCustomizationUI.ColorChoice currentColorChoice, Color selectedColor, bool saveToPrefs = false)
    {
        //Set colours 
        switch (currentColorChoice)
        {
            case CareerCarCustomizationUI.ColorChoice.BodyColor:
                {
                    SetBodyColors(currentColorChoice, selectedColor);
                    break;
                }
            case CareerCarCustomizationUI.ColorChoice.SkirtColor:
                {
                    SetBodyColors(currentColorChoice, selectedColor);
                    break;
                }
            case CareerCarCustomizationUI.ColorChoice.WheelCoverColor:
                {
                    SetBodyColors(currentColorChoice, selectedColor);
                    break;
                }
            case CareerCarCustomizationUI.ColorChoice.NumberColor:
                {
                    // Vertex color is reset to white so it does not tint the face color set next.
                    CarNumberLHS.color = Color.white;
                    CarNumberRHS.color = Color.white;
                    CarNumberRHS.faceColor = selectedColor;
                    CarNumberLHS.faceColor = selectedColor;
                    if (_isInGarage)
                    {
                        MyPlayer.Instance.RacerProfileInstance.CustomisationCarNumberColor = selectedColor;
                    }
                    break;
                }
            case CareerCarCustomizationUI.ColorChoice.NumberOutlineColor:
                {
                    CarNumberRHS.outlineColor = selectedColor;
                    CarNumberLHS.outlineColor = selectedColor;
                    if (_isInGarage)
                    {
                        MyPlayer.Instance.RacerProfileInstance.CustomisationCarOutlineNumberColor = selectedColor;
                    }
                    break;
                }
        }
        //Update prefs
        if (saveToPrefs)
        {
            MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = true;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
        }
    }

    /// <summary>
    /// For each renderer it reads the materials array, changes the matching entries and assigns the
    /// array back so the renderer picks up the change.
    /// </summary>
    private void SetBodyColors(CareerCarCustomizationUI.ColorChoice currentColorChoice, Color selectedColor)
    {
        var renderers = GetComponentsInChildren<MeshRenderer>();
        foreach (var mr in renderers)
        {
            for (var i = 0; i < mr.materials.Length; i++)
            {
                var mat = mr.materials[i];
                var matName = mat.name;
                // Any name containing "PlayerLateModel" passes this test, wheel materials
                // included. Each match gets CustomCarShader, whatever the choice.
                if (matName.Contains("PlayerLateModel") || matName.Contains("PlayerLateModelWheels"))
                {
                    var materials = mr.materials;
                    materials[i].shader = CustomCarShader;
                    switch (currentColorChoice)
                    {
                        case CareerCarCustomizationUI.ColorChoice.BodyColor:
                            // Wheel materials also match here, so the body color lands on their
                            // _BlueMask too.
                            if (matName.Contains("PlayerLateModel"))
                            {
                                materials[i].SetColor("_BlueMask", selectedColor);
                                if (_isInGarage)
                                {
                                    MyPlayer.Instance.RacerProfileInstance.CustomisationCarBodyColor = selectedColor;
                                }
                            }
                            break;
                        case CareerCarCustomizationUI.ColorChoice.SkirtColor:
                            //-----------------------------------------------------------------------------------------------
                            //Body Didn't have Skirt or Wheel mask on actual model
                            //-----------------------------------------------------------------------------------------------
                            if (matName.Contains("PlayerLateModel") && !matName.Contains("Wheels"))
                            {
                                // The skirt color fills both the red and green masks, on body
                                // materials only.
                                materials[i].SetColor("_RedMask", selectedColor);
                                materials[i].SetColor("_GreenMask", selectedColor);
                                if (_isInGarage)
                                {
                                    MyPlayer.Instance.RacerProfileInstance.CustomisationCarSkirtColor = selectedColor;
                                }
                            }
                            break;
                        case CareerCarCustomizationUI.ColorChoice.WheelCoverColor:
                            // The wheel cover color uses the wheels' _RedMask, the same mask name
                            // that body materials use for the skirt.
                            if (matName.Contains("PlayerLateModelWheels"))
                            {
                                materials[i].SetColor("_RedMask", selectedColor);
                                if (_isInGarage)
                                {
                                    MyPlayer.Instance.RacerProfileInstance.CustomisationCarWheelCoverColor = selectedColor;
                                }
                            }
                            break;
                    }
                    mr.materials = materials;
                }
            }
        }
    }

    /// <summary>
    /// Outside the garage the number is shown as given. In the garage the result starts from the
    /// saved profile number. Unless forceNumberSet, it adds the pressed key with '_' turned into a
    /// space: an empty saved number gives just the key, one character gets the key appended, and
    /// two or more keep only the second character before the key, so saved "42" plus "7" gives
    /// "27".
    /// </summary>
    public void SetCarNumber(string number, string font, bool forceNumberSet = false)
    {
        string chosenNumber;
        if (_isInGarage)
        {
            chosenNumber = MyPlayer.Instance.RacerProfileInstance.CustomisationCarNumber;
            if (!forceNumberSet)
            {
                string newNumber = number.Replace('_', ' ');
                if (chosenNumber.Length == 0)
                {
                    chosenNumber = newNumber;
                }
                else if (chosenNumber.Length == 1)
                {
                    chosenNumber = chosenNumber + newNumber;
                }
                else
                {
                    chosenNumber = string.Format("{0}{1}", chosenNumber[1], newNumber);
                }
            }
        }
        else
        {
            chosenNumber = number;
        }

        CarNumberRHS.text = chosenNumber;
        CarNumberLHS.text = chosenNumber;

        // The font is switched only when the requested name differs from the LHS font's name. Any
        // name without "ultra" falls back to the Sports World font.
        string currentNumberFont = CarNumberLHS.font.name;

        if (!currentNumberFont.Equals(font))
        {
            if (font.ToLower().Contains("ultra"))
            {
                CarNumberLHS.font = UltraSDFFont;
                CarNumberRHS.font = UltraSDFFont;
            }
            else
            {
                CarNumberLHS.font = SportsWorldRegularFont;
                CarNumberRHS.font = SportsWorldRegularFont;
            }
        }

        // In the garage, the material of each font asset gets the profile's face and outline
        // colors. The number, the resolved font name and the custom-skin flag are then saved to
        // prefs.
        if (_isInGarage)
        {
            CarNumberLHS.color = Color.white;
            CarNumberRHS.color = Color.white;
            SportsWorldRegularFont.material.SetColor("_FaceColor", MyPlayer.Instance.RacerProfileInstance.CustomisationCarNumberColor);
            SportsWorldRegularFont.material.SetColor("_OutlineColor", MyPlayer.Instance.RacerProfileInstance.CustomisationCarOutlineNumberColor);
            UltraSDFFont.material.SetColor("_FaceColor", MyPlayer.Instance.RacerProfileInstance.CustomisationCarNumberColor);
            UltraSDFFont.material.SetColor("_OutlineColor", MyPlayer.Instance.RacerProfileInstance.CustomisationCarOutlineNumberColor);

            MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = true;
            // Stores the name of the font actually applied, not the requested string.
            MyPlayer.Instance.RacerProfileInstance.FontNameChosen = CarNumberLHS.font.name;
            MyPlayer.Instance.RacerProfileInstance.CustomisationCarNumber = chosenNumber;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
        }
        CarNumberLHS.UpdateFontAsset();
        CarNumberRHS.UpdateFontAsset();
    }

    /// <summary>
    /// Loads "Textures/" plus the skin name, and a mask whose path swaps "Skin" for "Mask" in the
    /// enum name, so a value FooSkin pairs with FooMask.
    /// </summary>
    public void SetCarSkin(DirtTrackinConstants.LMCareerCustomisationSkins skinName)
    {
        Debug.Log(string.Format("Setting car skin to {0} on {1}.", skinName, name));
        var skin = Resources.Load<Texture>("Textures/" + skinName);
        var mask = Resources.Load<Texture>("Textures/" + skinName.ToString().Replace("Skin", "Mask"));

        // If either texture is missing, nothing is changed or saved.
        if (skin == null || mask == null)
        {
            Debug.LogError(string.Format("Failed loading texures. Skin: {0} Mask: {1}", skin == null, mask == null));
            return;
        }

        var renderers = GetComponentsInChildren<MeshRenderer>();
        foreach (var mr in renderers)
        {
            for (var i = 0; i < mr.materials.Length; i++)
            {
                var matName = mr.materials[i].name;
                // Every material whose name contains "PlayerLateModel", wheels included, gets the
                // custom shader, with the skin as _MainTex and the mask as _MaskTex.
                if (matName.Contains("PlayerLateModelWheels") || matName.Contains("PlayerLateModel"))
                {
                    var mat = mr.materials;
                    mat[i].shader = CustomCarShader;
                    mat[i].SetTexture("_MainTex", skin);
                    mat[i].SetTexture("_MaskTex", mask);
                    mr.materials = mat;
                }
            }
        }
        if (_isInGarage)
        {
            MyPlayer.Instance.RacerProfileInstance.LMCareerCustomisationSkin = skinName;
            MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = true;
            MyPlayer.Instance.RacerProfileInstance.SaveDataInPrefs();
        }
        // Lets Unity free textures that are no longer referenced after the swap.
        Resources.UnloadUnusedAssets();
    }
}
