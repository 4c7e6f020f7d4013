/*
 * Edits a private race's name and password, seeded from and saved back to ApplicationManager.
 * OnEnable hooks the OK button and fills both fields. While shown, Update rechecks the input every
 * frame and enables OK only when it passes. Clicking OK hides the panel and stores both values.
 */
using UnityEngine;
using UnityEngine.UI;
using Crosstales.BadWord;

public class PrivateRacesUI : MonoBehaviour
{
    private bool _isShown = false;
    private Text _okButtonText;

    public Image BgImage;
    public Button OKButton;
    public Text InappropriateNameText;
    public InputField RaceNameInputField;
    public InputField RacePasswordInputField;

    private void OnEnable()
    {
        OKButton.onClick.AddListener(OnOKButtonClick);
        _okButtonText = OKButton.GetComponentInChildren<Text>();

        RaceNameInputField.text = ApplicationManager.Instance.PrivateRaceName;
        RacePasswordInputField.text = ApplicationManager.Instance.PrivateRacePassword;
    }

    // Update is called once per frame
    private void Update()
    {
        // Validation runs only between Show(true) and Show(false); a hidden panel keeps whatever
        // button state it last had.
        if (_isShown)
        {
            bool hasInappropriateWord = BadWordManager.Contains(RaceNameInputField.text);

            // All three must hold. For example, name "Track" with password "123" fails on length
            // 3, so OK stays disabled.
            bool isOptionValid = !string.IsNullOrEmpty(RaceNameInputField.text) &&
                                  RacePasswordInputField.text.Length == 4 &&
                                  !hasInappropriateWord;

            InappropriateNameText.gameObject.SetActive(hasInappropriateWord);
            RaceNameInputField.textComponent.color = hasInappropriateWord ? Color.red : Color.black;

            OKButton.interactable = isOptionValid;

            _okButtonText.color = isOptionValid ? DirtTrackinConstants.EnabledButtonBlueColor : DirtTrackinConstants.DisabledButtonBlueColor;
        }
    }

    void OnDisable()
    {
        OKButton.onClick.RemoveListener(OnOKButtonClick);
    }

    public void Show(bool state)
    {
        _isShown = state;
        BgImage.gameObject.SetActive(state);
    }

    void OnOKButtonClick()
    {
        // Hiding first stops Update's checks. The values stored are the ones that passed
        // validation on the last frame, since OK is clickable only then.
        Show(false);

        ApplicationManager.Instance.PrivateRaceName = RaceNameInputField.text;
        ApplicationManager.Instance.PrivateRacePassword = RacePasswordInputField.text;
    }
}
