/*
 * Runs a car customization screen with four modes (driver, skin, number and color) and, inside
 * color mode, five car parts to color. OnEnable wires the mode toggles, color-part toggles and
 * option buttons, and OnDisable unwires them. Toggle handlers set the two current-choice
 * properties, and each setter calls RefreshMenus. RefreshMenus shows the panel for the current
 * mode, sets the profile's custom-skin flag and redraws the car from the player's profile. Option
 * buttons find the clicked object through the event system and pass the chosen skin, number text
 * and font, or color on to the car customization object. Clicking a locked special skin plays a
 * short rising, fading text instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CareerCarCustomizationUI : MonoBehaviour 
{
    /// <summary>
    /// Top-level modes; for each value, RefreshMenus decides which option panel and driver arrows
    /// are visible and whether the profile uses a custom skin.
    /// </summary>
    public enum CustomizationChoice
    {
        DriverSelection = 0,
        SkinSelection = 1,
        NumberSelection = 2,
        ColorSelection = 3
    }

    /// <summary>
    /// Car part that a color button applies to; the current value is passed unchanged to SetColor.
    /// </summary>
    public enum ColorChoice
    {
        BodyColor = 0,
        SkirtColor = 1,
        WheelCoverColor = 2,
        NumberColor = 3,
        NumberOutlineColor = 4
    }

    public Text TitleText = null;

    public Text LockedSkinText = null;

    public GameObject ParentGo = null;

    /// <summary>
    /// End color of the locked-skin text fade; the text moves from white toward this color, and the
    /// default clear makes it fade out completely.
    /// </summary>
    public Color LockedSkinTextFadeColor = Color.clear;

    public CarCustomizationUI CarCustomizationUIInstance = null;

    public LateModelCustomization LateModelCustomizationInstance = null;

    [Header("LHS Menu Options")]
    public GameObject LHSParentGo = null;

    public Toggle DriverChoiceToggleButton = null;

    public Toggle SkinChoiceToggleButton = null;

    public Toggle ColorChoiceToggleButton = null;

    public Toggle NumberChoiceToggleButton = null;

    [Header("Bottom Scroll Rects")]

    public ScrollRect SkinOptionsScrollRect = null;

    public ScrollRect ColorOptionsScrollRect = null;

    public ScrollRect NumberOptionsScrollRect = null;

    [Header("RHS Color Menu Options")]
    public GameObject RHSParentGo = null;

    public Toggle ColorBodyChoiceToggleButton = null;

    public Toggle ColorSkirtChoiceToggleButton = null;

    public Toggle ColorWheelCoverChoiceToggleButton = null;

    public Toggle ColorNumberChoiceToggleButton = null;

    public Toggle ColorNumberOutlineChoiceToggleButton = null;

    /// <summary>
    /// Handle of the last locked-skin animation, kept so that a new click can stop a run that is
    /// still playing.
    /// </summary>
    private Coroutine _animateLockedSkinTextRoutine = null;

    private ColorChoice _currentColorChoice = ColorChoice.BodyColor;

    private CustomizationChoice _currentCustomizationChoice = CustomizationChoice.DriverSelection;

    /// <summary>
    /// The setter refreshes the menus and redraws the car even when the new value equals the old
    /// one.
    /// </summary>
    public ColorChoice CurrentColorChoice
    {
        get 
        { 
            return _currentColorChoice; 
        }

        set
        {
            _currentColorChoice = value;
            RefreshMenus();
        }
    }

    public CustomizationChoice CurrentCustomizationChoice
    {
        get 
        { 
            return _currentCustomizationChoice; 
        }

        set
        {
            _currentCustomizationChoice = value;
            RefreshMenus();
        }
    }
    
    /// <summary>
    /// Awake runs before OnEnable adds the toggle listeners, so setting isOn here raises no
    /// handler; the skin handler is therefore called directly to enter skin mode for a profile that
    /// already has a custom skin.
    /// </summary>
    private void Awake()
    {
        if (MyPlayer.Instance.RacerProfileInstance.HasCustomSkin)
        {
            SkinChoiceToggleButton.isOn = true;
            DriverChoiceToggleButton.isOn = false;
            OnSkinMenuChoiceValueChanged(true);
        }
    }

    private void OnEnable()
    {
        // Each time the component is enabled, the locked-skin text is hidden and all three option
        // lists scroll back to their start.
        LockedSkinText.gameObject.SetActive(false);

        SkinOptionsScrollRect.horizontalNormalizedPosition = 0;
        ColorOptionsScrollRect.horizontalNormalizedPosition = 0;
        NumberOptionsScrollRect.horizontalNormalizedPosition = 0;

        DriverChoiceToggleButton.onValueChanged.AddListener(OnDriverMenuChoiceValueChanged);
        SkinChoiceToggleButton.onValueChanged.AddListener(OnSkinMenuChoiceValueChanged);
        ColorChoiceToggleButton.onValueChanged.AddListener(OnColorMenuChoiceValueChanged);
        NumberChoiceToggleButton.onValueChanged.AddListener(OnNumberMenuChoiceValueChanged);

        ColorBodyChoiceToggleButton.onValueChanged.AddListener(OnColorBodyChoiceToggleButton);
        ColorSkirtChoiceToggleButton.onValueChanged.AddListener(OnColorSkirtChoiceToggleButton);
        ColorWheelCoverChoiceToggleButton.onValueChanged.AddListener(OnColorWheelCoverChoiceToggleButton);
        ColorNumberChoiceToggleButton.onValueChanged.AddListener(OnColorNumberChoiceToggleButton);
        ColorNumberOutlineChoiceToggleButton.onValueChanged.AddListener(OnColorNumberOutlineChoiceToggleButton);

        // Passing true also collects buttons on inactive children, so entries that are hidden now
        // still get a listener; OnDisable removes listeners with the same query, so enabling again
        // does not add them twice.
        Button[] skinButtonChildren = SkinOptionsScrollRect.content.GetComponentsInChildren<Button>(true);

        foreach(Button skinButton in skinButtonChildren)
        {
            skinButton.onClick.AddListener(OnSkinItemSelected);
        }

        Button[] numberButtonChildren = NumberOptionsScrollRect.content.GetComponentsInChildren<Button>(true);

        foreach(Button numberButton in numberButtonChildren)
        {
            numberButton.onClick.AddListener(OnNumberItemSelected);
        }

        Button[] colorButtonChildren = ColorOptionsScrollRect.content.GetComponentsInChildren<Button>(true);

        foreach (Button colorButton in colorButtonChildren)
        {
            colorButton.onClick.AddListener(OnColorButtonClick);
        }
    }

    private void OnDisable()
    {
        DriverChoiceToggleButton.onValueChanged.RemoveListener(OnDriverMenuChoiceValueChanged);
        SkinChoiceToggleButton.onValueChanged.RemoveListener(OnSkinMenuChoiceValueChanged);
        ColorChoiceToggleButton.onValueChanged.RemoveListener(OnColorMenuChoiceValueChanged);
        NumberChoiceToggleButton.onValueChanged.RemoveListener(OnNumberMenuChoiceValueChanged);

        ColorBodyChoiceToggleButton.onValueChanged.RemoveListener(OnColorBodyChoiceToggleButton);
        ColorSkirtChoiceToggleButton.onValueChanged.RemoveListener(OnColorSkirtChoiceToggleButton);
        ColorWheelCoverChoiceToggleButton.onValueChanged.RemoveListener(OnColorWheelCoverChoiceToggleButton);
        ColorNumberChoiceToggleButton.onValueChanged.RemoveListener(OnColorNumberChoiceToggleButton);
        ColorNumberOutlineChoiceToggleButton.onValueChanged.RemoveListener(OnColorNumberOutlineChoiceToggleButton);

        Button[] skinButtonChildren = SkinOptionsScrollRect.content.GetComponentsInChildren<Button>(true);

        foreach (Button skinButton in skinButtonChildren)
        {
            skinButton.onClick.RemoveListener(OnSkinItemSelected);
        }

        Button[] numberButtonChildren = NumberOptionsScrollRect.content.GetComponentsInChildren<Button>(true);

        foreach (Button numberButton in numberButtonChildren)
        {
            numberButton.onClick.RemoveListener(OnNumberItemSelected);
        }

        Button[] colorButtonChildren = ColorOptionsScrollRect.content.GetComponentsInChildren<Button>(true);

        foreach (Button colorButton in colorButtonChildren)
        {
            colorButton.onClick.RemoveListener(OnColorButtonClick);
        }
    }

    /// <summary>
    /// Shows or hides the whole screen; showing it always starts in skin mode with the body color
    /// selected.
    /// </summary>
    public void Show(bool state)
    {
        ParentGo.SetActive(state);

        if (state)
        {
            // The backing field is set directly to avoid a redundant refresh; the setter on the
            // next line refreshes with both values reset, and the skin toggle follows it.
            _currentColorChoice = ColorChoice.BodyColor;
            CurrentCustomizationChoice = CustomizationChoice.SkinSelection;
            // Setting a toggle to the value it already has raises no event; otherwise the skin
            // handler runs, sets skin mode again (a second refresh) and clears the driver name.
            SkinChoiceToggleButton.isOn = true;
        }
    }

    /// <summary>
    /// Hides every option panel first, so only the panel for the current mode is visible
    /// afterwards. Driver mode clears the custom-skin flag and the other modes set it, so the
    /// profile passed to InitCarVisuals at the end matches the chosen mode. Color mode writes no
    /// title; the color-part handlers set it.
    /// </summary>
    private void RefreshMenus()
    {
        HideMenus();
        
        switch (CurrentCustomizationChoice)
        {
            case CustomizationChoice.DriverSelection:

                TitleText.text = "Swipe to choose driver";
                MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = false;

                // Show driver selection buttons
                CarCustomizationUIInstance.NextDriverButton.gameObject.SetActive(true);
                CarCustomizationUIInstance.PreviousDriverButton.gameObject.SetActive(true);
                break;

            case CustomizationChoice.SkinSelection:

                TitleText.text = "Choose a car skin";
                SkinOptionsScrollRect.gameObject.SetActive(true);
                MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = true;

                // Hide driver selection buttons
                CarCustomizationUIInstance.NextDriverButton.gameObject.SetActive(false);
                CarCustomizationUIInstance.PreviousDriverButton.gameObject.SetActive(false);
                break;

            case CustomizationChoice.NumberSelection:

                TitleText.text = "Choose your car number";
                NumberOptionsScrollRect.gameObject.SetActive(true);
                MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = true;

                // Hide driver selection buttons
                CarCustomizationUIInstance.NextDriverButton.gameObject.SetActive(false);
                CarCustomizationUIInstance.PreviousDriverButton.gameObject.SetActive(false);
                break;

            case CustomizationChoice.ColorSelection:

                RHSParentGo.SetActive(true);
                ColorOptionsScrollRect.gameObject.SetActive(true);
                MyPlayer.Instance.RacerProfileInstance.HasCustomSkin = true;

                // Hide driver selection buttons
                CarCustomizationUIInstance.NextDriverButton.gameObject.SetActive(false);
                CarCustomizationUIInstance.PreviousDriverButton.gameObject.SetActive(false);
                break;
        }

        // Called for every mode once the flag is set, so the preview car is redrawn on each menu
        // change.
        LateModelCustomizationInstance.InitCarVisuals(MyPlayer.Instance.RacerProfileInstance);
    }
    
    /// <summary>
    /// The driver arrow buttons are left alone here, because each case in RefreshMenus sets them
    /// itself.
    /// </summary>
    private void HideMenus()
    {
        // All notable menu options:
        RHSParentGo.SetActive(false);
        SkinOptionsScrollRect.gameObject.SetActive(false);
        ColorOptionsScrollRect.gameObject.SetActive(false);
        NumberOptionsScrollRect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the locked-skin text up from y 0 to y 20 and fades it from white to the fade color,
    /// then hides it.
    /// </summary>
    private IEnumerator AnimateLockedSkinText()
    {
        // StartCoroutine runs this code up to the first yield before the caller stores the new
        // handle, so at this point the field still holds the previous run, and that run is the one
        // stopped.
        if (_animateLockedSkinTextRoutine != null)
        {
            StopCoroutine(_animateLockedSkinTextRoutine);
        }

        LockedSkinText.gameObject.SetActive(true);

        float animDuration = 1f;
        float delay = 0.05f;

        float elapsedTime = 0;

        while (elapsedTime < animDuration)
        {
            // Each step adds the delay to the elapsed time, so with 1 s and 0.05 s delta goes
            // 0.05, 0.10 … up to about 1.0 over roughly 20 steps. Both Lerp calls clamp delta, so
            // if float error pushes it past 1 the values stay at y 20 and the fade color.
            elapsedTime += delay;

            float delta = elapsedTime / animDuration;

            float yPos = Mathf.Lerp(0f, 20f, delta);
            LockedSkinText.GetComponent<RectTransform>().localPosition = new Vector3(0f, yPos);
            LockedSkinText.color = Color.Lerp(Color.white, LockedSkinTextFadeColor, delta);

            yield return new WaitForSeconds(delay);
        }

        LockedSkinText.gameObject.SetActive(false);
    }

    /// <summary>
    /// The shared click listener receives no argument, so the clicked button is read from the event
    /// system's selected object. A special skin item stays locked, and shows the animation, until
    /// career mode is completed; otherwise the item's LmSkin is applied.
    /// </summary>
    private void OnSkinItemSelected()
    {
        GameObject obj = EventSystem.current.currentSelectedGameObject;

        LMCustomSpecialSkinItem specialSkinItem = obj.GetComponent<LMCustomSpecialSkinItem>();

        if (specialSkinItem != null && !CareerModeManager.Instance.HasCompletedCareerMode)
        {
            _animateLockedSkinTextRoutine = StartCoroutine(AnimateLockedSkinText());
            return;
        }

        LMCustomSkinItem skinItem = obj.GetComponent<LMCustomSkinItem>();

        Debug.Log(string.Format("Skin name: {0} - Skin Index {1}.", obj.name, skinItem.LmSkin));

        LateModelCustomizationInstance.SetCarSkin(skinItem.LmSkin);
    }

    private void OnNumberItemSelected()
    {
        // Uses the first Text under the clicked button: its string becomes the car number, and its
        // font name is passed along, so the number takes the font of the button label.
        Text text = EventSystem.current.currentSelectedGameObject.GetComponentInChildren<Text>();

        Debug.Log(string.Format("Number: {0}. Font: {1}.", text.text, text.font.name));

        LateModelCustomizationInstance.SetCarNumber(text.text, text.font.name, false);
    }

    private void OnColorButtonClick()
    {
        GameObject obj = EventSystem.current.currentSelectedGameObject;

        // The color is read from the tint of the button's image, so the swatch that was clicked is
        // the color applied, and it goes to the part named by CurrentColorChoice.
        Color color = obj.GetComponent<Button>().image.color;

        Debug.Log(string.Format("Color: {0}", obj.name));

        LateModelCustomizationInstance.SetColor(CurrentColorChoice, color, true);
    }

    private void OnDriverMenuChoiceValueChanged(bool state)
    {
        if (state) // Only run this code on event once
        {
            CurrentCustomizationChoice = CustomizationChoice.DriverSelection;
        }
    }

    /// <summary>
    /// Besides switching to skin mode, this clears the driver name; choosing driver mode does not
    /// refill the name here.
    /// </summary>
    private void OnSkinMenuChoiceValueChanged(bool state)
    {
        if (state) // Only run this code on event once
        {
            CurrentCustomizationChoice = CustomizationChoice.SkinSelection;

            CarCustomizationUIInstance.DriverNameText.text = string.Empty;
        }
    }

    private void OnColorMenuChoiceValueChanged(bool state)
    {
        if (state) // Only run this code on event once
        {
            // We use this to disable driver name text
            CarCustomizationUIInstance.DriverNameText.text = string.Empty;

            CurrentCustomizationChoice = CustomizationChoice.ColorSelection;

            // Reinitialize the toggle buttons for the best UI experience.
            OnColorBodyChoiceToggleButton(CurrentColorChoice == ColorChoice.BodyColor);
            OnColorSkirtChoiceToggleButton(CurrentColorChoice == ColorChoice.SkirtColor);
            OnColorWheelCoverChoiceToggleButton(CurrentColorChoice == ColorChoice.WheelCoverColor);
            OnColorNumberChoiceToggleButton(CurrentColorChoice == ColorChoice.NumberColor);
            OnColorNumberOutlineChoiceToggleButton(CurrentColorChoice == ColorChoice.NumberOutlineColor);
        }
    }

    private void OnNumberMenuChoiceValueChanged(bool state)
    {
        if (state) // Only run this code on event once
        {
            // We use this to disable driver name text
            CarCustomizationUIInstance.DriverNameText.text = string.Empty;

            CurrentCustomizationChoice = CustomizationChoice.NumberSelection;
        }
    }

    /// <summary>
    /// Each color-part handler sets the title and then the part; the title stays, because
    /// RefreshMenus writes no title while in color mode.
    /// </summary>
    private void OnColorBodyChoiceToggleButton(bool state)
    {
        if (state) // Only run this code on event once
        {
            TitleText.text = "Select a body color";
            CurrentColorChoice = ColorChoice.BodyColor;
        }
    }

    private void OnColorSkirtChoiceToggleButton(bool state)
    {
        if (state) // Only run this code on event once
        {
            TitleText.text = "Select a skirt color";
            CurrentColorChoice = ColorChoice.SkirtColor;
        }
    }

    private void OnColorWheelCoverChoiceToggleButton(bool state)
    {
        if (state) // Only run this code on event once
        {
            TitleText.text = "Select a wheel cover color";
            CurrentColorChoice = ColorChoice.WheelCoverColor;
        }
    }

    private void OnColorNumberChoiceToggleButton(bool state)
    {
        if (state) // Only run this code on event once
        {
            TitleText.text = "Select a number color";
            CurrentColorChoice = ColorChoice.NumberColor;
        }
    }

    private void OnColorNumberOutlineChoiceToggleButton(bool state)
    {
        if (state) // Only run this code on event once
        {
            TitleText.text = "Select a number outline color";
            CurrentColorChoice = ColorChoice.NumberOutlineColor;
        }
    }
}
