using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks for the PIN of the private room the player chose; only the right PIN joins the room.
/// </summary>
public class JoinPrivateRacePanel : MonoBehaviour
{
    public GameObject PanelBg;
    public InputField PinInputField;
    public Button OKButton;
    public Button CancelButton;
    public Text WrongPinText;

    private string _pin;

    public bool IsShown { get; private set; }

    private void OnEnable()
    {
        OKButton.onClick.AddListener(OnOKButtonClicked);
        CancelButton.onClick.AddListener(OnCancelButtonClicked);
    }

    private void OnDisable()
    {
        OKButton.onClick.RemoveListener(OnOKButtonClicked);
        CancelButton.onClick.RemoveListener(OnCancelButtonClicked);
    }

    /// <summary>
    /// Shows the panel with an empty field for the room's PIN, or hides it.
    /// </summary>
    public void Show(bool state, string pin)
    {
        IsShown = state;
        _pin = pin;
        PanelBg.SetActive(state);
        PinInputField.text = string.Empty;
        WrongPinText.gameObject.SetActive(false);
    }

    private void OnOKButtonClicked()
    {
        if (PinInputField.text != _pin)
        {
            WrongPinText.text = "Wrong PIN.";
            WrongPinText.gameObject.SetActive(true);
            return;
        }

        // Set before hiding, so the connection panel does not ask again.
        UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.PinOK = true;
        Show(false, null);
        PhotonNetworkManager.Instance.JoinRoom();
    }

    private void OnCancelButtonClicked()
    {
        // Drops the chosen room, so it is not joined later without its PIN.
        MyPlayer.Instance.RacerProfileInstance.ResetData();
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.MultiplayerOptionsMenu;
    }
}
