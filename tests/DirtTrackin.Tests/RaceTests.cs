// Hot laps, single player, the race-setup leaderboard and the in-race screen, and the race rules they rest on.
using System.Globalization;
using System.Linq;
using BrireZo.DirtTrackin;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test drives the game through a GameRun by the names of its UI objects, and each using block
/// is one run of the game. A later run that is given an earlier run's DataFolder starts from what
/// that earlier run saved.
/// </summary>
public class RaceTests
{
    [Fact]
    public void HotLapsShowsTheFiveBestLapsAndSubmitsTheRecordThatTheRaceSetupLeaderboardShows()
    {
        // folder and bestLap are declared outside the first using block so the second run can read
        // them after the first game has been disposed.
        string folder;
        string bestLap;
        using (var game = new GameRun())
        {
            folder = game.DataFolder;
            game.SignInAsGuest("Speedy");
            game.Click("HotLapsButton");
            RaceSteps.RaceToTheEnd(game);

            // On a fresh data folder there is no earlier record, so the best-ever line shows the
            // no-records text and not a time.
            Assert.Equal("No saved records.", game.Text("BestEverLapTimeText"));
            string[] times = Enumerable.Range(1, 5).Select(i => game.Text("BestLap" + i + "/LapTimeText")).ToArray();
            // Each "12.34s" text is parsed with Seconds and sorted by its number, and the result
            // must equal the shown order, so the rows run fastest first. A plain string sort would
            // not work: it puts "10.1s" before "9.5s".
            Assert.Equal(times.OrderBy(RaceSteps.Seconds), times);
            // The lap numbers are sorted before the comparison because the rows follow the lap
            // times. The check proves that laps 1 to 5 each appear exactly once.
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Enumerable.Range(1, 5).Select(i => game.Text("BestLap" + i + "/LapNumberText")).OrderBy(n => n));
            bestLap = times[0];
            // The leaderboard row is not there at once, so the test polls for up to 5 seconds.
            game.WaitUntil(() => game.IsShown("LeaderboardRow"), 5, "the leaderboard");
            Assert.Equal("1 - Speedy", game.Text("LeaderboardRow/NameText"));
            Assert.Equal(bestLap, game.Text("LeaderboardRow/BestLapText"));
        }

        // The run restarts on the same data folder and does no sign-in step here. The 2-second
        // wait comes before the first click.
        using (var game = new GameRun(folder))
        {
            game.Wait(2);
            game.Click("HotLapsButton");
            game.Click("LeaderboardButton");
            game.WaitUntil(() => game.IsShown("LeaderboardView/LeaderboardList/Content/LeaderboardRow"), 5, "the leaderboard");
            Assert.Equal("Late models - FLOODPLAINS SPEEDWAY Leaderboard", game.Text("LeaderboardTitleText"));
            Assert.Equal("1 - Speedy", game.Text("LeaderboardRow/NameText"));
            // Only the first five characters have to match, so the leaderboard's text may differ
            // from the result screen's after that point.
            Assert.Equal(bestLap.Substring(0, 5), game.Text("LeaderboardRow/BestLapText").Substring(0, 5));
            game.Click("CloseLeaderboardButton");
            game.Click("Modified");
            game.Click("LeaderboardButton");
            // The Modified leaderboard has no rows, so the test waits for the loading image to go
            // away and not for a row. This shows the record is kept per car type.
            game.WaitUntil(() => !game.IsShown("LoadingLeaderboardDataImage"), 5, "the Modified leaderboard");
            Assert.Equal("Modifieds - FLOODPLAINS SPEEDWAY Leaderboard", game.Text("LeaderboardTitleText"));
            Assert.False(game.IsShown("LeaderboardRow"));
            game.Click("CloseLeaderboardButton");
            // Switching back to LateModel makes the second race use the saved Late models record,
            // which the end screen then shows as the best-ever lap.
            game.Click("LateModel");
            RaceSteps.RaceToTheEnd(game);
            Assert.Equal("Best lap time ever: " + bestLap, game.Text("BestEverLapTimeText"));
        }
    }

    [Fact]
    public void SinglePlayerRacesEightAICarsAndListsEveryDriverWithABestLap()
    {
        using (var game = new GameRun())
        {
            game.SignInAsGuest();
            game.Click("SinglePlayerButton");
            // Slider value 0 is the lowest difficulty, which the label names Easy.
            game.Slide("DifficultySlider", 0);
            Assert.Equal("AI: <color=#13FE00>Easy</color>", game.Text("DifficultyText"));
            RaceSteps.RaceToTheEnd(game);

            // Places 1 to 9 are the player and eight AI cars.
            string[] names = Enumerable.Range(1, 9).Select(i => game.Text("Place" + i + "/DriverNameText")).ToArray();
            float[] bestLaps = Enumerable.Range(1, 9).Select(i => RaceSteps.Seconds(game.Text("Place" + i + "/BestLapText"))).ToArray();
            // The player is expected in Place1 with the player tag, and the colour check confirms
            // the end-of-race screen marks that row in the player's colour.
            Assert.Equal("You " + DirtTrackinConstants.PlayerTag, names[0]);
            Assert.Equal(UIController.Instance.EndOfRaceUIInstance.MyPlayerTextColor, game.Find("Place1/DriverNameText").GetComponent<UnityEngine.UI.Text>().color);
            // Empty names are dropped and duplicates are merged, so a count of 8 means eight
            // different AI drivers each took a place.
            Assert.Equal(8, names.Skip(1).Where(name => !string.IsNullOrEmpty(name)).Distinct().Count());
            // GetFastestLap returns PositiveInfinity when no lap counts, as the last test shows,
            // so a 0 or infinite best lap would mean that AI car recorded no lap.
            Assert.All(bestLaps.Skip(1), lap => Assert.True(lap > 0f && !float.IsInfinity(lap), "AI best lap " + lap));
        }
    }

    [Fact]
    public void InRaceShowsCountdownLapsBannerFlagsAndControlsAndRestartsAndGoesHome()
    {
        using (var game = new GameRun())
        {
            game.SignInAsGuest();
            game.Click("HotLapsButton");
            game.Click("ChoseRaceAndTrackButton");
            game.WaitUntil(() => game.IsShown("InRaceBg/LapsText"), 5, "the race");
            Assert.Equal("Lap 1/5", game.Text("LapsText"));
            // The countdown is read just after the race screen appears, so it may already have
            // moved from 4 to 3.
            Assert.Contains(game.Text("CountdownText"), new[] { "4", "3" });
            foreach (string control in new[] { "GasPedal", "BreakPedal", "LeftArrowButton", "RightArrowButton", "CameraButton" })
            {
                Assert.True(game.IsShown(control), control);
            }
            // The arrow controls are the default, so the steering wheel stays hidden.
            // SettingsTests shows the wheel appearing once steering-wheel control is chosen.
            Assert.False(game.IsShown("SteeringWheel"));

            var camera = Object.FindObjectOfType<IRDSCarCamera>();
            Assert.Equal("ExteriorViewN", camera.currentView);
            game.Click("CameraButton");
            Assert.Equal("Roof", camera.currentView);
            game.WaitUntil(() => game.Text("NotificationText").Contains("Get ready..."), 4, "the get-ready banner");

            game.Press("GasPedal");
            game.WaitUntil(() => game.Text("LapsText") == "Lap 2/5", 40, "lap 2");
            // Escape opens the settings panel during the race, and Restart is clicked from there.
            game.Key(KeyCode.Escape);
            game.Click("RestartButton");
            game.WaitUntil(() => game.IsShown("InRaceBg/LapsText") && game.Text("LapsText") == "Lap 1/5", 5, "the restarted race");
            Assert.False(game.IsShown("SettingsPanel"));
            // The flag renderer is captured once and then checked lap by lap, because its texture
            // and its enabled state change as the race goes on.
            MeshRenderer flag = FlagController.Instance.FlagMeshRenderer;
            // In hot laps the player is the only driver, so TotalDriversInRace reaching 1 marks
            // the start. The green flag is shown at that point.
            game.WaitUntil(() => Player.Instance.TotalDriversInRace == 1, 5, "the start");
            Assert.Same(FlagController.Instance.GreenFlag, flag.material.mainTexture);

            game.Press("GasPedal");
            game.WaitUntil(() => game.Text("LapsText") == "Lap 2/5", 40, "lap 2");
            // The flag is hidden during lap 2. It is shown again by lap 4, still green, with the
            // "2 to go" banner.
            Assert.False(flag.enabled);
            game.WaitUntil(() => game.Text("LapsText") == "Lap 4/5", 60, "lap 4");
            Assert.True(flag.enabled);
            Assert.Same(FlagController.Instance.GreenFlag, flag.material.mainTexture);
            game.WaitUntil(() => game.Text("NotificationText").Contains("2 to go!"), 5, "the 2 to go banner");
            game.WaitUntil(() => game.Text("LapsText") == "Lap 5/5", 40, "lap 5");
            // On lap 5 of 5 the flag turns white, and on the end-of-race screen it turns
            // checkered.
            Assert.Same(FlagController.Instance.WhiteFlag, flag.material.mainTexture);
            game.WaitUntil(() => game.Text("NotificationText").Contains("White flag!"), 5, "the white flag banner");
            game.WaitUntil(() => game.IsShown("EndOfRaceBg"), 40, "the end of the race");
            Assert.Same(FlagController.Instance.CheckeredFlag, flag.material.mainTexture);

            game.Click("HomeButton");
            game.Frames(5);
            Assert.True(game.IsShown("HotLapsButton"));
            // The test uses Assert.True with == null rather than Assert.Null because Unity's
            // overloaded == makes a destroyed object compare equal to null.
            Assert.True(Player.Instance == null);
            Assert.Equal(DirtTrackinConstants.EMPTY_SCENE, Application.loadedLevelName);
        }
    }

    [Fact]
    public void RaceSetupSetsTheAILevelIndexPerTrackAndLevelAndClampsTheLaps()
    {
        using (var game = new GameRun())
        {
            game.SignInAsGuest();
            game.Click("SinglePlayerButton");
            IRDSLevelLoadVariables race = ApplicationManager.Instance.IrdsLevelLoadVariablesInstance;

            game.Click("Brownstown");
            game.Slide("DifficultySlider", 2);
            // At Brownstown, difficulty 2 sets both the minimum and the maximum AI level to 14,
            // and difficulty 3 sets both to 52. Because min equals max, every AI car gets that one
            // level.
            Assert.Equal(new[] { 14, 14 }, new[] { race.levelOfAICarsMin, race.levelOfAICarsMax });
            game.Slide("DifficultySlider", 3);
            Assert.Equal(new[] { 52, 52 }, new[] { race.levelOfAICarsMin, race.levelOfAICarsMax });
            Assert.Equal("AI: <color=#FE7526>Insane</color>", game.Text("DifficultyText"));
            game.Slide("DifficultySlider", 1);
            game.Click("FairburySpeedway");
            Assert.Equal(DirtTrackinConstants.RaceTrack.FairburySpeedway, ApplicationManager.Instance.ChosenRaceTrack);
            // At FairburySpeedway with difficulty 1 the minimum is 7, so the level depends on both
            // the track and the difficulty.
            Assert.Equal(2 * 3 + 1, race.levelOfAICarsMin);

            // The laps slider writes straight into race.laps and into the label.
            game.Slide("LapsSlider", 12);
            Assert.Equal(12, race.laps);
            Assert.Equal("<color=#13FE00> 12</color> laps", game.Text("LapsText"));

            // A car type picked in the garage shows on the race setup's toggles the next time.
            game.Key(KeyCode.Escape);
            game.Click("GarageButton");
            game.Click("StreetStockToggleButton");
            game.Click("GarageBackButton");
            game.Click("SinglePlayerButton");
            Assert.Equal(DirtTrackinConstants.CarType.StreetStock, ApplicationManager.Instance.CurrentCarType);
            Assert.True(game.Find("StreetStock").GetComponent<UnityEngine.UI.Toggle>().isOn);
            // SetNumberOfLaps clamps its input: 2 becomes 5 and 250 becomes 100, so the lap count
            // stays between 5 and 100.
            ApplicationManager.Instance.SetNumberOfLaps(2);
            Assert.Equal(5, race.laps);
            ApplicationManager.Instance.SetNumberOfLaps(250);
            Assert.Equal(100, ApplicationManager.Instance.NumberOfLaps);
        }
    }

    [Fact]
    public void PedalsDriveAndArrowsSteerTheCar()
    {
        using (var game = new GameRun())
        {
            game.SignInAsGuest();
            game.Click("HotLapsButton");
            RaceSteps.StartRace(game);
            var car = Player.Instance.GetComponent<CarControl>();
            var body = Player.Instance.GetComponent<Rigidbody>();

            game.Press("GasPedal");
            game.Wait(3);
            // A positive dot product of the velocity with the car's forward vector means the car
            // is moving forward.
            Assert.True(Vector3.Dot(body.velocity, Player.Instance.transform.forward) > 0f, "driving forward");
            game.Release("GasPedal");
            game.Press("BreakPedal");
            game.Frames(1);
            // One frame after the brake is pressed at speed, the gear stays at 1, the motor input
            // drops to 0 and the brake input is full.
            Assert.Equal((1, 0f, 1f), (car.gearInput, car.motorInput, car.brakeInput));
            game.Release("BreakPedal");
            // The gear drops to 0 only once the car has fully stopped. Holding the brake from
            // standstill then selects reverse (-1) and the car moves backwards.
            game.WaitUntil(() => body.velocity.magnitude == 0f, 30, "the car to stop");
            Assert.Equal(0, car.gearInput);
            game.Press("BreakPedal");
            game.Wait(1);
            Assert.Equal(-1, car.gearInput);
            Assert.True(Vector3.Dot(body.velocity, Player.Instance.transform.forward) < 0f, "reversing");
            game.Release("BreakPedal");

            game.Press("RightArrowButton");
            game.Wait(0.5f);
            Assert.True(car.steerInput > 0f, "steer right " + car.steerInput);
            game.Release("RightArrowButton");
            game.Frames(2);
            // After the button is released, the steering returns to exactly 0 within two frames.
            Assert.Equal(0f, car.steerInput);
            game.Press("LeftArrowButton");
            game.Wait(0.5f);
            Assert.True(car.steerInput < 0f, "steer left " + car.steerInput);
        }
    }

    [Fact]
    public void LapRecordsKeepTheFasterLapOnTheDeviceAndOnTheServerWhichHandsItBackAtTheNextStart()
    {
        string folder;
        using (var game = new GameRun())
        {
            folder = game.DataFolder;
            game.SignInAsGuest();
            PlayerDataManager data = PlayerDataManager.Instance;
            // -1 means there is no stored record for the current track and car.
            Assert.Equal(-1f, data.GetRecordForTrackAndCar());
            // UpdateLocalScore returns true only when the time beats the stored one. 30 is stored
            // first, 31 is refused, and 29 replaces 30.
            Assert.True(data.UpdateLocalScore(30f));
            Assert.False(data.UpdateLocalScore(31f));
            Assert.Equal(30f, data.GetRecordForTrackAndCar());
            Assert.True(data.UpdateLocalScore(29f));
            Assert.Equal(29f, data.GetRecordForTrackAndCar());

            // Two server requests are sent for the same track and car, first 42.5 and then 50. The
            // next start holds 42.5, so the slower 50 did not overwrite it.
            data.UpdateLeaderboardDataCloudScriptRequest(DirtTrackinConstants.RaceTrack.Brownstown, DirtTrackinConstants.CarType.Modified, 42.5f);
            data.UpdateLeaderboardDataCloudScriptRequest(DirtTrackinConstants.RaceTrack.Brownstown, DirtTrackinConstants.CarType.Modified, 50f);
            game.Frames(5);
        }

        using (var game = GameRun.Restart(folder))
        {
            // The statistic key is used as it stands and combines the track and car-type names.
            const string record = "Brownstown_Modified_LEADERBOARD_2";
            // The statistics arrive some time after start, so the test polls for up to 2 seconds.
            game.WaitUntil(() => PlayerDataManager.Instance.MyPlayerStatistics.ContainsKey(record), 2, "the stored record");
            Assert.Equal(42.5f, PlayerDataManager.Instance.MyPlayerStatistics[record]);
        }
    }

    [Fact]
    public void LapPicksSkipUnrecordedLapsAndReturnOnlyTheLapsThereAre()
    {
        // Zero and negative times are skipped, so from 0, 27, 26.5 and -1 the fastest lap is 26.5.
        // When every lap is 0 the result is PositiveInfinity.
        Assert.Equal(26.5f, RaceHelpers.GetFastestLap(new[] { 0f, 27f, 26.5f, -1f }));
        Assert.Equal(float.PositiveInfinity, RaceHelpers.GetFastestLap(new[] { 0f, 0f }));

        // Five laps are asked for but only four exist, so four come back. Lap numbers start at 1,
        // and the tied 26-second laps keep their race order, lap 2 before lap 4.
        var best = RaceHelpers.GetBestLaps(5, new[] { 28f, 26f, 27f, 26f });
        Assert.Equal(new[] { 2, 4, 3, 1 }, best.Select(lap => lap.lapNumber));
        Assert.Equal(new[] { 26f, 26f, 27f, 28f }, best.Select(lap => lap.lapTime));
    }
}

/// <summary>Steps shared by the race and settings tests.</summary>
internal static class RaceSteps
{
    /// <summary>From the race-setup screen: starts the race and waits for the green flag.</summary>
    public static void StartRace(GameRun game)
    {
        game.Click("ChoseRaceAndTrackButton");
        game.WaitUntil(() => game.IsShown("InRaceBg/LapsText"), 5, "the race");
        // The race screen appears before the start, so StartRace also waits for a driver to be
        // counted before it returns.
        game.WaitUntil(() => Player.Instance.TotalDriversInRace > 0, 5, "the start");
    }

    /// <summary>From the race-setup screen: races with the gas held until the end-of-race screen.</summary>
    public static void RaceToTheEnd(GameRun game)
    {
        StartRace(game);
        game.Press("GasPedal");
        // The whole race gets up to 200 seconds with the gas held. The 10 extra frames come before
        // the tests read the end-of-race texts.
        game.WaitUntil(() => game.IsShown("EndOfRaceBg"), 5 * 40, "the end of the race");
        game.Frames(10);
    }

    public static float Seconds(string time)
    {
        // TrimEnd removes the trailing "s", and the invariant culture reads "." as the decimal
        // point on any machine locale, so "26.5s" becomes 26.5.
        return float.Parse(time.TrimEnd('s'), CultureInfo.InvariantCulture);
    }
}
