/*
 * Builds the end-of-race screen for each race mode and keeps the player's lap record and the
 * online leaderboard in step with it. ShowEndOfRace(true) fills the header and the best-ever lap,
 * then turns on the panel for the current race mode. Career races also report their finishing
 * order to CareerModeManager. In multiplayer, a coroutine refreshes the standings every second
 * while the screen shows. The race's fastest lap goes through UpdateFastestLapTime, which either
 * submits a new record or fetches the current leaderboard into a pool of cloned rows.
 * ShowEndOfRace(false) stops the coroutine and hides those rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using BrireZo.DirtTrackin;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class EndOfRaceUI : MonoBehaviour
{
    public Text CarTypeText;
    public Text TrackNameText;
    public Color NormalTextColor;
    public Color MyPlayerTextColor;
    public Text BestEverLapTimeText;
    public Button NextCareerRaceButton;
    public Text LeaderboardTitleText;

    public RectTransform HotLapsEndOfRaceUI;
    public RectTransform MultiPlayerEndOfRaceUI;
    public RectTransform SinglePlayerEndOfRaceUI;
    public RectTransform EndOfRaceBgRectTransform;
    public EndOfRaceCareerUI EndOfRaceCareerUIInstance;
    public Animator CareerModePointsAnimator;
    /// <summary>
    /// Animator bool parameter; it is set true for career races and false for single player races.
    /// </summary>
    private string AnimatePointsKey = "AnimatePoints";

    public Text LoadingLeaderboardDataText;
    public Image LoadingLeaderboardDataImage;
    public LeaderboardDataItem LeaderboardDataItemInstance;

    public Text[] HotLapsBestLapsTexts;

    public Text[] SingePlayerNameTexts;

    public Text[] MultiPlayerNameTexts;
    public Text[] HotLapsLapNumbersTexts;
    public Text[] SingePlayerBestLapTexts;
    public Text[] MultiPlayerBestLapTexts;
    public Text[] MultiPlayerTotalTimeTexts;

    /// <summary>
    /// Holds the last state passed to ShowEndOfRace and is the loop condition of the multiplayer
    /// coroutine.
    /// </summary>
    private bool _isShowing;
    /// <summary>
    /// Set once the record check has led to a leaderboard fetch, so the multiplayer loop stops
    /// sending the player's lap every second.
    /// </summary>
    private bool _hasUpdatedFastestLapTime;
    private Coroutine _updateMultiplayerResultsRoutine;
    /// <summary>
    /// Pool of leaderboard rows made of the template item plus clones; it only grows, and its rows
    /// are reused by hiding and refilling them.
    /// </summary>
    private List<LeaderboardDataItem> _leaderboardDataItems;

    private void Start()
    {
        _leaderboardDataItems = new List<LeaderboardDataItem>();
        _leaderboardDataItems.Add(LeaderboardDataItemInstance);
    }

    private void OnEnable()
    {
        NextCareerRaceButton.onClick.AddListener(ClickedNextCareerRaceButton);
    }

    private void OnDisable()
    {
        NextCareerRaceButton.onClick.RemoveListener(ClickedNextCareerRaceButton);
    }

    private void ClickedNextCareerRaceButton()
    {
        ShowEndOfRace(false);
        UIController.Instance.MainMenuUIInstance.OpenCareerModeUI();
    }

    public void ShowEndOfRace(bool state)
    {
        // A repeated call with the same state returns early, so panels are not refilled and a
        // second multiplayer coroutine is not started.
        if (state == _isShowing)
        {
            return;
        }

        _isShowing = state;
        // All three result panels are turned off first, and the switch below turns on the one for
        // the current mode.
        HotLapsEndOfRaceUI.gameObject.SetActive(false);
        MultiPlayerEndOfRaceUI.gameObject.SetActive(false);
        SinglePlayerEndOfRaceUI.gameObject.SetActive(false);
        EndOfRaceBgRectTransform.gameObject.SetActive(state);

        // The loading image and message are shown when opening and cleared when closing;
        // OnGotLeaderboardSuccess hides them once data arrives.
        ShowLoadingLeaderboardData(state, "Loading leaderboard data...");

        if (state)
        {
            CarTypeText.text = RaceHelpers.BeautifyCarType();
            string trackName = UnityEngine.Application.loadedLevelName;
            TrackNameText.text = RaceHelpers.BeautifyTrackName(trackName);

            // Reads the stored statistic under the track and car leaderboard key, and a missing
            // key or zero both count as no record. For example, 52.3 is shown as "52.300s".
            float bestEverLapTime = 0f;
            if (PlayerDataManager.Instance.MyPlayerStatistics.ContainsKey(RaceHelpers.GetLeaderboardKey()))
            {
                bestEverLapTime = PlayerDataManager.Instance.MyPlayerStatistics[RaceHelpers.GetLeaderboardKey()];
            }

            if (bestEverLapTime > 0)
            {
                BestEverLapTimeText.fontStyle = FontStyle.Normal;
                BestEverLapTimeText.text = string.Format("Best lap time ever: {0}", bestEverLapTime.ToString("00.000s"));
            }
            else
            {
                BestEverLapTimeText.text = "No saved records.";
                BestEverLapTimeText.fontStyle = FontStyle.Italic;
            }

            switch (ApplicationManager.Instance.RaceMode)
            {
                case DirtTrackinConstants.RaceMode.HotLaps:
                    UpdateHotLapsRaceResults();
                    HotLapsEndOfRaceUI.gameObject.SetActive(true);
                    break;

                case DirtTrackinConstants.RaceMode.SinglePlayer:
                case DirtTrackinConstants.RaceMode.CareerMode:
                    UpdateSinglePlayerAndCareerModeRaceResults();
                    SinglePlayerEndOfRaceUI.gameObject.SetActive(true);
                    // The next-race button and the points animation belong to career mode only, so
                    // a single player race hides the button and sets the animator bool to false.
                    NextCareerRaceButton.gameObject.SetActive(ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.CareerMode);
                    CareerModePointsAnimator.SetBool(AnimatePointsKey, ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.CareerMode);
                    break;

                case DirtTrackinConstants.RaceMode.MultiPlayer:
                    DisableMultiplayerGridsContent();
                    // The coroutine loops while _isShowing is true; hiding this screen stops it.
                    _updateMultiplayerResultsRoutine = StartCoroutine(UpdateMultiplayerResults());
                    MultiPlayerEndOfRaceUI.gameObject.SetActive(true);
                    LeaderboardTitleText.text = string.Format("{0} - {1} Leaderboard", RaceHelpers.BeautifyCarType(), RaceHelpers.BeautifyTrackName(ApplicationManager.Instance.ChosenRaceTrack.ToString()));
                    break;
            }
        }
        else
        {
            // Closing resets the record flag so the next race checks its lap again, stops the
            // multiplayer refresh and hides the leaderboard rows.
            _hasUpdatedFastestLapTime = false;
            if (_updateMultiplayerResultsRoutine != null)
            {
                StopCoroutine(_updateMultiplayerResultsRoutine);
            }
            TurnOffLeaderboardItems();
        }
    }

    private void UpdateHotLapsRaceResults()
    {
        // Hot laps takes the first entry of the driver list as the player's car and asks for its
        // five best laps. The first lap returned is treated as the race's fastest and sent for the
        // record check.
        List<IRDSCarControllerAI> allDrivers = BrireZo.DirtTrackin.Player.Instance.AllDriversList;
        float[] lapTimes = allDrivers[0].gameObject.GetComponent<BrireZo.DirtTrackin.Player>().LapTimes;
        List<BestLapItem> bestLaps = RaceHelpers.GetBestLaps(5, lapTimes);
        UpdateFastestLapTime(bestLaps[0].lapTime);

        for (int loop = 0; loop < bestLaps.Count; loop++)
        {
            BestLapItem currentBestLaps = bestLaps[loop];
            HotLapsBestLapsTexts[loop].text = currentBestLaps.lapTime.ToString("00.000s");
            HotLapsLapNumbersTexts[loop].text = currentBestLaps.lapNumber.ToString(CultureInfo.InvariantCulture);
        }
    }

    private void UpdateSinglePlayerAndCareerModeRaceResults()
    {
        List<IRDSCarControllerAI> allDrivers = BrireZo.DirtTrackin.Player.Instance.AllDriversList;
        // In career mode the driver names are passed in AllDriversList order before the rows are
        // filled, so the career results follow that order.
        if (ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.CareerMode)
        {
            Debug.Log("Career mode race - updating race results.");
            List<string> names = new List<string>(allDrivers.Count);
            foreach (var driver in allDrivers)
            {
                names.Add(driver.GetDriverName());
            }

            CareerModeManager.Instance.UpdateResultsForRace(names);
        }

        // One row per driver, in list order. SingePlayerNameTexts and SingePlayerBestLapTexts need
        // at least as many entries as there are drivers.
        for (int loop = 0; loop < allDrivers.Count; loop++)
        {
            string driverName = allDrivers[loop].GetDriverName();
            AICar aiCarController = allDrivers[loop].gameObject.GetComponent<AICar>();
            float[] lapTimes;
            Color textColour = NormalTextColor;
            // A car without an AICar component is treated as the player's; its lap times come from
            // Player and its row gets the highlight colour.
            if (aiCarController != null)
            {
                lapTimes = aiCarController.lapTimes;
            }
            else
            {
                // Player's car.
                lapTimes = allDrivers[loop].gameObject.GetComponent<BrireZo.DirtTrackin.Player>().LapTimes;
                textColour = MyPlayerTextColor;
            }

            SingePlayerNameTexts[loop].text = driverName;
            SingePlayerNameTexts[loop].color = textColour;
            SingePlayerBestLapTexts[loop].color = textColour;
            float bestLap = RaceHelpers.GetFastestLap(lapTimes);
            SingePlayerBestLapTexts[loop].text = bestLap.ToString("00.000s");
        }
    }

    private IEnumerator UpdateMultiplayerResults()
    {
        // Runs until _isShowing turns false. The one-second wait comes before the first read, so
        // the grid stays blank for the first second.
        while (_isShowing)
        {
            yield return new WaitForSeconds(1);
            List<EndOfRaceProfile> sortedPlayersInRoom = PhotonNetworkManager.Instance.MultiPlayerEndOfRaceProfiles;
            int index = 0;
            foreach (EndOfRaceProfile currentRacer in sortedPlayersInRoom)
            {
                // Only racers with a positive total time get a row, so index counts just those
                // racers and numbers them; the third counted racer shows as "3. name".
                if (currentRacer.TotalTimeInSeconds > 0)
                {
                    Color textColor = NormalTextColor;
                    if (currentRacer.PlayerId == MyPlayer.Instance.RacerProfileInstance.PlayerId)
                    {
                        // Update my player's highest lap now. As only after the race does the LapTimes array get updated.
                        if (!_hasUpdatedFastestLapTime)
                        {
                            UpdateFastestLapTime(RaceHelpers.GetFastestLap(BrireZo.DirtTrackin.Player.Instance.LapTimes));
                        }

                        textColor = MyPlayerTextColor;
                    }

                    MultiPlayerNameTexts[index].text = string.Format("{0}. {1}", index + 1, currentRacer.PlayerUserName);
                    MultiPlayerNameTexts[index].color = textColor;
                    MultiPlayerBestLapTexts[index].text = currentRacer.BestLapTime.ToString("00.000s");
                    MultiPlayerBestLapTexts[index].color = textColor;
                    MultiPlayerTotalTimeTexts[index].text = currentRacer.TotalTimeInSeconds.ToString("00.000s");
                    MultiPlayerTotalTimeTexts[index].color = textColor;
                    index++;
                }
            }

            // Blanks every row from index onward, clearing racers counted on an earlier tick but
            // not this one. With three counted racers, rows 3 and up are emptied.
            DisableMultiplayerGridsContent(index);
        }
    }

    /// <summary>
    /// Empties the name, best lap and total time texts from currentIndex to the end of each array;
    /// the default of 0 clears the whole grid.
    /// </summary>
    private void DisableMultiplayerGridsContent(int currentIndex = 0)
    {
        for (int loop = currentIndex; loop < MultiPlayerNameTexts.Length; loop++)
        {
            MultiPlayerNameTexts[loop].text = string.Empty;
        }

        for (int loop = currentIndex; loop < MultiPlayerBestLapTexts.Length; loop++)
        {
            MultiPlayerBestLapTexts[loop].text = string.Empty;
        }

        for (int loop = currentIndex; loop < MultiPlayerTotalTimeTexts.Length; loop++)
        {
            MultiPlayerTotalTimeTexts[loop].text = string.Empty;
        }
    }

    private void UpdateFastestLapTime(float raceBestLapTime)
    {
        Debug.LogWarning(string.Format("EndOfRaceUI.UpdateFastestLapTime() - {0}", raceBestLapTime));
        // A true result from UpdateLocalScore is treated as a new record and sent to the cloud
        // script. Otherwise the current leaderboard is fetched and the flag is set so the lap is
        // not checked again.
        if (PlayerDataManager.Instance.UpdateLocalScore(raceBestLapTime))
        {
            PlayerDataManager.Instance.UpdateLeaderboardDataCloudScriptRequest(ApplicationManager.Instance.ChosenRaceTrack, ApplicationManager.Instance.CurrentCarType, raceBestLapTime);
            // We automatically get the leaderboard data on success.
        }
        else
        {
            GetCurrentLeaderboardData();
            _hasUpdatedFastestLapTime = true;
            Debug.Log(string.Format("EndOfRaceUI.UpdateFastestLapTime() - Won't be updating record as {0} is slower than {1}", raceBestLapTime, PlayerDataManager.Instance.GetRecordForTrackAndCar()));
        }
    }

    private void OnFailedUpdatingLeaderboard(PlayFabError error)
    {
        Debug.LogError(string.Format("Failed updating leaderboard {0}", error.ErrorMessage));
        // The loading area doubles as the error display and stays visible with the failure text.
        ShowLoadingLeaderboardData(true, "Failed updating highest score.");
    }

    public void RefreshLeaderboardData()
    {
        Debug.Log(string.Format("RefreshLeaderboardData."));
        // Setting the flag first keeps the multiplayer loop from sending the lap again once this
        // refresh starts.
        _hasUpdatedFastestLapTime = true;
        GetCurrentLeaderboardData();
    }

    private void GetCurrentLeaderboardData()
    {
        Debug.Log("Getting updated leaderboard data now...");
        PlayerDataManager.Instance.GetLeaderBoardData(ApplicationManager.Instance.ChosenRaceTrack, ApplicationManager.Instance.CurrentCarType, OnGotLeaderboardSuccess, OnFailedGettingLeaderboard);
    }

    private void OnFailedGettingLeaderboard(PlayFabError error)
    {
        Debug.LogError(string.Format("Failed updating leaderboard {0}", error.ErrorMessage));
        ShowLoadingLeaderboardData(true, "Failed getting leaderboard data.");
    }

    private void OnGotLeaderboardSuccess(GetLeaderboardResult getLeaderboardResult)
    {
        List<PlayerLeaderboardEntry> leaderboard = getLeaderboardResult.Leaderboard;
        // Clones the template under the same parent until there is one row per entry. Rows are
        // never removed, so a shorter result just leaves the extra rows hidden.
        while (leaderboard.Count > _leaderboardDataItems.Count)
        {
            LeaderboardDataItem instance = Instantiate(LeaderboardDataItemInstance) as LeaderboardDataItem;
            instance.transform.parent = LeaderboardDataItemInstance.transform.parent;
            _leaderboardDataItems.Add(instance);
        }

        // Hides every row, then turns on and fills only as many as the leaderboard has, numbered
        // from 1 in the order received.
        TurnOffLeaderboardItems();
        int loop = 0;
        foreach (var item in leaderboard)
        {
            _leaderboardDataItems[loop].NameText.text = string.Format("{0} - {1}", loop + 1, item.DisplayName);
            // StatValue holds the lap time as a stored int, which is converted back to a real time
            // before formatting.
            _leaderboardDataItems[loop].BestLapText.text = string.Format("{0:00.000s}", PlayerDataManager.GetRealTimeFromStoredInt(item.StatValue));
            _leaderboardDataItems[loop].gameObject.SetActive(true);
            // Assigning transform.parent keeps the clone's world scale, so its local scale is
            // reset to one to match the template's layout.
            _leaderboardDataItems[loop].transform.localScale = Vector3.one;
            loop++;
        }

        ShowLoadingLeaderboardData(false, string.Empty);
    }

    // Utility functions

    private void ShowLoadingLeaderboardData(bool show, string message)
    {
        // Serves both as the loading state and as the error display; passing false with an empty
        // message clears it.
        LoadingLeaderboardDataImage.gameObject.SetActive(show);
        LoadingLeaderboardDataText.text = message;
    }

    private void TurnOffLeaderboardItems()
    {
        foreach (LeaderboardDataItem item in _leaderboardDataItems)
        {
            item.gameObject.SetActive(false);
        }
    }
}
