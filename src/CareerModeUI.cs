/*
 * Drives the career hub screen. Show(true) resets the buttons and fills the week, series, icon and
 * standings from CareerModeManager. The buttons return to the main menu, start the next race, or
 * open a confirm dialog that wipes career progress. Starting a race copies the current car, track,
 * difficulty and lap count into ApplicationManager before loading. After a wipe, a coroutine waits
 * three seconds, closes the dialog and calls Show(true) again, so the screen shows the reset data.
 * Listeners exist only while the component is enabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BrireZo.DirtTrackin;
using UnityEngine;
using UnityEngine.UI;

public class CareerModeUI : MonoBehaviour {

    [Header("Career UI Elements")]
    public GameObject BgGameObject;
    public Button BackButton;
    public Button NextRaceButton;
    public Text NextRaceButtonText;
    public Image NextRaceButtonImage;
    public Text CurrentWeekText;
    public Text CurrentStageText;
    public Text InstructionsText;
    public Color AITextColor;
    public Color PlayerTextColor;
    /// <summary>
    /// One row per standings slot; Show hides any slot beyond the number of drivers in the series.
    /// </summary>
    public CareerModePositionElement[] CareerModePositions;

    [Header("Series images and sprites")]
    public Image SeriesIconImage;
    public Sprite SSEasySprite;
    public Sprite SSMidSprite;
    public Sprite SSHardSprite;
    public Sprite ModsEasySprite;
    public Sprite ModsMidSprite;
    public Sprite ModsHardSprite;
    public Sprite LMEasySprite;
    public Sprite LMMidSprite;
    public Sprite LMHardSprite;

    [Header("Delete Career UI Elements")]
    public GameObject DeleteAllProgressParentBg;
    public Button RestartCareerModeButton;
    public Button DeleteAllCareerModeProgressButton;
    public Button CancelDeleteAllCareerModeProgressButton;

    private void OnEnable()
    {
        BackButton.onClick.AddListener(OnBackButtonClicked);
        NextRaceButton.onClick.AddListener(OnNextRaceButtonClicked);
        RestartCareerModeButton.onClick.AddListener(OnRestartCareerModeButtonClicked);
        DeleteAllCareerModeProgressButton.onClick.AddListener(OnDeleteAllCareerModeProgressButtonClicked);
        CancelDeleteAllCareerModeProgressButton.onClick.AddListener(OnCancelDeleteAllCareerModeProgressButtonClicked);
    }

    private void OnDisable()
    {
        BackButton.onClick.RemoveListener(OnBackButtonClicked);
        NextRaceButton.onClick.RemoveListener(OnNextRaceButtonClicked);
        RestartCareerModeButton.onClick.RemoveListener(OnRestartCareerModeButtonClicked);
        DeleteAllCareerModeProgressButton.onClick.RemoveListener(OnDeleteAllCareerModeProgressButtonClicked);
        CancelDeleteAllCareerModeProgressButton.onClick.RemoveListener(OnCancelDeleteAllCareerModeProgressButtonClicked);
    }

    private void OnBackButtonClicked()
    {
        UIController.Instance.CurrentUIScreen = UIController.UIScreen.MainMenu;
    }

    private void OnNextRaceButtonClicked()
    {
        // Both buttons are locked and the label changed so a second tap cannot start another load;
        // Show(true) is what unlocks them again.
        BackButton.interactable = false;
        NextRaceButton.interactable = false;
        NextRaceButtonText.text = "Loading...";

        // Every race setting is written to ApplicationManager before LoadLevelToStartRace is
        // called, with car, track and difficulty taken from the current career position.
        ApplicationManager.Instance.SetNumberOfLaps(DirtTrackinConstants.NumberOfLapsPerCareerRace);
        ApplicationManager.Instance.CurrentCarType = CareerModeManager.Instance.GetCurrentCarType();
        ApplicationManager.Instance.ChosenRaceTrack = CareerModeManager.Instance.GetCurrentRaceTrack();
        ApplicationManager.Instance.SetAIDifficulty(CareerModeManager.Instance.GetCurrentAIDifficulty());
        Debug.Log(string.Format("Loading next career race. Track: {0}. Car: {1}. Difficulty: {2}. Laps: {3}.", ApplicationManager.Instance.ChosenRaceTrack, ApplicationManager.Instance.CurrentCarType, ApplicationManager.Instance.AIDifficultyLevel, ApplicationManager.Instance.NumberOfLaps));
        ApplicationManager.Instance.LoadLevelToStartRace();
    }

    private void OnRestartCareerModeButtonClicked()
    {
        ShowDeleteAllProgressUI(true);
    }

    private void OnCancelDeleteAllCareerModeProgressButtonClicked()
    {
        ShowDeleteAllProgressUI(false);
    }

    private void OnDeleteAllCareerModeProgressButtonClicked()
    {
        // Progress is reset at once; the coroutine only delays closing the dialog and the refresh.
        CareerModeManager.Instance.ResetCareerModeData();
        StartCoroutine(WaitCloseDialogueAndRefreshUI());
    }

    private IEnumerator WaitCloseDialogueAndRefreshUI()
    {
        // Locking the confirm button during the three-second wait stops repeat resets, and
        // Show(true) re-enables it. If this object is deactivated first, Unity stops the coroutine
        // and the dialog is left as it is.
        DeleteAllCareerModeProgressButton.interactable = false;
        yield return new WaitForSeconds(3);
        ShowDeleteAllProgressUI(false);
        Show(true);
    }

    private void ShowDeleteAllProgressUI(bool state)
    {
        DeleteAllProgressParentBg.gameObject.SetActive(state);
    }

    public void Show(bool state)
    {
        // Hiding only deactivates the background; all of the refresh work below runs only when
        // showing.
        BgGameObject.gameObject.SetActive(state);

        if (state)
        {
            // Undoes the locks set by OnNextRaceButtonClicked and the delete coroutine, so
            // reopening the screen leaves those buttons usable.
            BackButton.interactable = true;
            NextRaceButton.interactable = true;
            NextRaceButtonText.text = "Next Race";
            DeleteAllCareerModeProgressButton.interactable = true;
            NextRaceButtonImage.sprite = UIController.Instance.GetTrackIcon(CareerModeManager.Instance.GetCurrentRaceTrack());
            // RaceSeriesIndex is a zero-based string that is parsed and shifted by one for
            // display, so "2" shows as 3 over RACE_COUNT_IN_SERIES. A non-numeric value throws
            // here.
            CurrentWeekText.text = string.Format("{0}/{1}", (int.Parse(CareerModeManager.Instance.PlayerCareerStatusDataInstance.RaceSeriesIndex) + 1), DirtTrackinConstants.RACE_COUNT_IN_SERIES);
            CurrentStageText.text = string.Format("Series: {0} - {1}", CareerModeManager.Instance.GetSeriesName(CareerModeManager.Instance.PlayerCareerStatusDataInstance.SeriesId), CareerModeManager.Instance.GetCurrentAIDifficulty());
            SeriesIconImage.sprite = GetSpriteForSeriesDifficulty(CareerModeManager.Instance.PlayerCareerStatusDataInstance.SeriesId);

            // Drivers of the current series ordered by points, highest first, so slot 0 holds the
            // leader.
            var orderedDriversNames = (from pair in CareerModeManager.Instance.CareerStagesDataInstance[CareerModeManager.Instance.PlayerCareerStatusDataInstance.SeriesId].DriverNameAndScore orderby pair.Value descending select pair);
            for (int loop = 0; loop < CareerModePositions.Length; loop++)
            {
                try
                {
                    // ElementAt throws once loop passes the last driver. With five drivers and
                    // eight slots, slots 5 to 7 fall into the catch and are hidden, and any other
                    // error in a row hides that row too.
                    KeyValuePair<string, int> driverNameAndScore = orderedDriversNames.ElementAt(loop);
                    // The player's entry is recognised by PlayerTag inside its key. The tag is
                    // stripped from the displayed name and decides the text colour below.
                    string driverName = driverNameAndScore.Key.Replace(DirtTrackinConstants.PlayerTag, string.Empty);
                    
                    if (driverNameAndScore.Key.Contains(DirtTrackinConstants.PlayerTag))
                    {
                        CareerModePositions[loop].DriverNameText.color = PlayerTextColor;
                        CareerModePositions[loop].DriverPointsText.color = PlayerTextColor;
                    }
                    else
                    {
                        CareerModePositions[loop].DriverNameText.color = AITextColor;
                        CareerModePositions[loop].DriverPointsText.color = AITextColor;
                    }

                    CareerModePositions[loop].DriverNameText.text = driverName;
                    CareerModePositions[loop].DriverPointsText.text = string.Format("{0}", driverNameAndScore.Value);
                    CareerModePositions[loop].gameObject.SetActive(true);
                }
                catch { CareerModePositions[loop].gameObject.SetActive(false); }
            }
        }
    }

    /// <summary>
    /// Maps each of the nine series ids, car class by difficulty, to its icon. An unknown id logs
    /// an error and returns SSEasySprite, so the image always gets a sprite.
    /// </summary>
    private Sprite GetSpriteForSeriesDifficulty(string seriesId)
    {
        switch(seriesId)
        {
            case "StreetStock_Easy":
                return SSEasySprite;

            case "StreetStock_Medium":
                return SSMidSprite;

            case "StreetStock_Hard":
                return SSHardSprite;

            case "Modified_Easy":
                return ModsEasySprite;

            case "Modified_Medium":
                return ModsMidSprite;

            case "Modified_Hard":
                return ModsHardSprite;

            case "LateModel_Easy":
                return LMEasySprite;

            case "LateModel_Medium":
                return LMMidSprite;

            case "LateModel_Hard":
                return LMHardSprite;

            default:
                Debug.LogError("No support for series " + seriesId);
                return SSEasySprite;
        }
    }
}
