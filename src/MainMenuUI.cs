using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main menu: one button per game mode, plus the garage and the store. Each mode button sets the
/// race mode before opening its screen, because that screen reads the mode.
/// </summary>
public class MainMenuUI : MonoBehaviour
{
    public GameObject MainMenuBg;
    public Button HotLapsButton;
    public Button SinglePlayerButton;
    public Button MultiplayerButton;
    public Button CareerModeButton;
    public Button GarageButton;
    public Button StoreButton;

    private void OnEnable()
    {
        HotLapsButton.onClick.AddListener(OnHotLapsButtonClicked);
        SinglePlayerButton.onClick.AddListener(OnSinglePlayerButtonClicked);
        MultiplayerButton.onClick.AddListener(OnMultiplayerButtonClicked);
        CareerModeButton.onClick.AddListener(OpenCareerModeUI);
        GarageButton.onClick.AddListener(OnGarageButtonClicked);
        StoreButton.onClick.AddListener(OnStoreButtonClicked);
    }

    private void OnDisable()
    {
        HotLapsButton.onClick.RemoveListener(OnHotLapsButtonClicked);
        SinglePlayerButton.onClick.RemoveListener(OnSinglePlayerButtonClicked);
        MultiplayerButton.onClick.RemoveListener(OnMultiplayerButtonClicked);
        CareerModeButton.onClick.RemoveListener(OpenCareerModeUI);
        GarageButton.onClick.RemoveListener(OnGarageButtonClicked);
        StoreButton.onClick.RemoveListener(OnStoreButtonClicked);
    }

    public void ShowMainMenuUI(bool state)
    {
        MainMenuBg.SetActive(state);
    }

    /// <summary>
    /// Also used by the end of race screen to go on to the next career race.
    /// </summary>
    public void OpenCareerModeUI()
    {
        ApplicationManager.Instance.RaceMode = DirtTrackinConstants.RaceMode.CareerMode;
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.CareerModeUI;
    }

    private void OnHotLapsButtonClicked()
    {
        ApplicationManager.Instance.RaceMode = DirtTrackinConstants.RaceMode.HotLaps;
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.HotLapsScreen;
    }

    private void OnSinglePlayerButtonClicked()
    {
        ApplicationManager.Instance.RaceMode = DirtTrackinConstants.RaceMode.SinglePlayer;
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.SinglePlayerScreen;
    }

    private void OnMultiplayerButtonClicked()
    {
        ApplicationManager.Instance.RaceMode = DirtTrackinConstants.RaceMode.MultiPlayer;
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.MultiplayerOptionsMenu;
    }

    private void OnGarageButtonClicked()
    {
        // The garage scene holds its own UI, so every menu screen is hidden.
        Application.LoadLevel(DirtTrackinConstants.CAR_CUSTOMIZATION_SCENE);
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.Garage;
    }

    private void OnStoreButtonClicked()
    {
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.Store;
    }
}
