/*
 * Tests career mode. They play one race through the real UI and otherwise call FinishRace, which
 * hands CareerModeManager a finishing order directly. Standings flattens the shown rows into one
 * comparable string. Restarting GameRun on the same data folder proves that points, the current
 * week, the completed career and deleted progress are stored.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static DirtTrackinConstants;

/// <summary>Career: the standings screen, a career race, saving, the end of a series and restarting the career.</summary>
public class CareerTests
{
    /// <summary>
    /// One race won through the UI gives points, the week advances, and the results survive a
    /// restart. After that, deleting all progress must reset the career both at once and after a
    /// further restart.
    /// </summary>
    [Fact]
    public void CareerRaceAddsPointsThatSurviveARestartUntilTheCareerIsRestarted()
    {
        string folder;
        using (var game = GameRun.StartSignedIn("Speedy"))
        {
            folder = game.DataFolder;
            // The multiplayer menu switches the level loader to manual cars; the career switches it back.
            game.Click("MultiplayerButton");
            game.Click("HomeButton");
            game.Click("CareerModeButton");
            Assert.Equal("Series: Street Stock Novice - Easy", game.Text("CurrentStageText"));
            Assert.Equal("1/20", game.Text("CurrentWeekText"));
            Assert.Equal("StreetStock_Easy", Image("SeriesIconImage").sprite.name);
            // All points are zero, and the player's row is listed first.
            Assert.StartsWith("You 0, Alden Brooks 0, Boyd Castellan 0", Standings(game));
            Assert.Equal(Color.yellow, GameObject.Find("Standing1/DriverNameText").GetComponent<UnityEngine.UI.Text>().color);

            game.Click("NextRaceButton");
            ApplicationManager app = ApplicationManager.Instance;
            // The career chooses the race settings: lap count, car type, track and AI difficulty
            // all come from week one of the first series.
            Assert.Equal((15, CarType.StreetStock, RaceTrack.FloodplainsSpeedway, AIDifficultyLevel.Easy),
                (app.NumberOfLaps, app.CurrentCarType, app.ChosenRaceTrack, app.AIDifficultyLevel));
            game.WaitUntil(() => game.IsShown("GasPedal"), 30, "the race");
            Assert.Equal("FloodplainsSpeedway", Application.loadedLevelName);
            // The race is driven by holding the gas pedal only, with up to 600 allowed for it to
            // end.
            game.Press("GasPedal");
            game.WaitUntil(() => game.IsShown("NextCareerRaceButton"), 600, "the end of the race");
            game.Click("NextCareerRaceButton");
            Assert.Equal("2/20", game.Text("CurrentWeekText"));
            // A win gives 10 points. The other eight drivers get 8 down to 1 in finishing order,
            // so nine rows are shown in all.
            Assert.Equal("You 10, Alden Brooks 8, Boyd Castellan 7, Corin Dalby 6, Dane Ellery 5, Emmet Farrow 4, Flint Garvey 3, Gideon Hale 2, Hollis Ives 1",
                Standings(game));
        }

        using (var game = GameRun.Restart(folder))
        {
            game.Click("CareerModeButton");
            Assert.Equal("2/20", game.Text("CurrentWeekText"));
            Assert.StartsWith("You 10, Alden Brooks 8", Standings(game));
            game.Click("RestartCareerModeButton");
            game.Click("DeleteAllCareerModeProgressButton");
            // The delete panel takes about three seconds to close; the week and points are checked
            // after it has gone.
            game.Wait(3.5f);
            Assert.False(game.IsShown("DeleteAllProgressBg"));
            Assert.Equal("1/20", game.Text("CurrentWeekText"));
            Assert.StartsWith("You 0, Alden Brooks 0", Standings(game));
        }

        // A third run confirms that the deletion itself was stored.
        using (var game = GameRun.Restart(folder))
        {
            game.Click("CareerModeButton");
            Assert.Equal("1/20", game.Text("CurrentWeekText"));
            Assert.StartsWith("You 0, Alden Brooks 0", Standings(game));
        }
    }

    /// <summary>
    /// Winning all 20 races of each series moves the career through nine series in a fixed order.
    /// The last one ends with the career-complete message instead of the series-won one, and the
    /// completed flag survives a restart.
    /// </summary>
    [Fact]
    public void WinningEachSeriesLeadsThroughAllNineAndLateModelHardCompletesTheCareer()
    {
        string folder;
        var series = new List<string>();
        using (var game = GameRun.StartSignedIn("Speedy"))
        {
            folder = game.DataFolder;
            for (int s = 0; s < 9; s++)
            {
                // Records the series id before any of its races, so the list shows the order in
                // which the series were entered.
                series.Add(CareerModeManager.Instance.PlayerCareerStatusDataInstance.SeriesId);
                for (int race = 0; race < 20; race++)
                {
                    FinishRace(0);
                }

                Assert.Equal(s < 8 ? "You've finished first - well done." : "Career mode complete!", game.Text("Message1Text"));
                game.Click("EndOfSeriesCloseButton");
                // Only after the first series does the test open the career screen, to check that
                // the next series starts at week 1 with zero points.
                if (s == 0)
                {
                    game.Click("CareerModeButton");
                    Assert.Equal("Series: Street Stock Regional - Medium", game.Text("CurrentStageText"));
                    Assert.Equal("1/20", game.Text("CurrentWeekText"));
                    Assert.Equal("StreetStock_Medium", Image("SeriesIconImage").sprite.name);
                    Assert.StartsWith("You 0, Alden Brooks 0", Standings(game));
                    game.Click("CareerBackButton");
                }
            }

            Assert.Equal(new[]
            {
                "StreetStock_Easy", "StreetStock_Medium", "StreetStock_Hard", "Modified_Easy", "Modified_Medium",
                "Modified_Hard", "LateModel_Easy", "LateModel_Medium", "LateModel_Hard",
            }, series);
            Assert.True(CareerModeManager.Instance.HasCompletedCareerMode);
        }

        using (var game = GameRun.Restart(folder))
        {
            Assert.True(CareerModeManager.Instance.HasCompletedCareerMode);
        }
    }

    /// <summary>
    /// Nineteen second places give the leader 19 × 10 = 190 points, the player 19 × 8 = 152 and
    /// third place 19 × 7 = 133. Losing the 20th race as well must restart the same series from
    /// week 1 with zero points.
    /// </summary>
    [Fact]
    public void SecondPlaceAfterTwentyRacesRestartsTheSameSeries()
    {
        using (var game = GameRun.StartSignedIn("Speedy"))
        {
            for (int race = 0; race < 19; race++)
            {
                FinishRace(1);
            }

            game.Click("CareerModeButton");
            Assert.Equal("20/20", game.Text("CurrentWeekText"));
            Assert.StartsWith("Alden Brooks 190, You 152, Boyd Castellan 133", Standings(game));
            // Grid positions count from 0, so 1 means second on the grid, behind the points leader
            // at 0.
            Assert.Equal(1, CareerModeManager.Instance.GetMyGridPosition());
            Assert.Equal("Alden Brooks", CareerModeManager.Instance.GetDriverNameOnGridPosition(0));
            game.Click("CareerBackButton");

            FinishRace(1);
            Assert.Equal("You need to finish in first place to go to the next phase!", game.Text("Message1Text"));
            game.Click("EndOfSeriesCloseButton");
            game.Click("CareerModeButton");
            Assert.Equal("Series: Street Stock Novice - Easy", game.Text("CurrentStageText"));
            Assert.Equal("1/20", game.Text("CurrentWeekText"));
            // The points are reset, but the rows keep the last standings order, with the former
            // leader above the player.
            Assert.StartsWith("Alden Brooks 0, You 0, Boyd Castellan 0", Standings(game));
        }
    }

    /// <summary>
    /// The track is read before each of 20 races. It must run through the first ten RaceTrack
    /// values in order, then through them again.
    /// </summary>
    [Fact]
    public void CareerTracksCycleEveryTenRaces()
    {
        using (var game = GameRun.StartSignedIn("Speedy"))
        {
            var tracks = new List<RaceTrack>();
            for (int race = 0; race < 20; race++)
            {
                tracks.Add(CareerModeManager.Instance.GetCurrentRaceTrack());
                FinishRace(0);
            }

            // Casts the integers 0 to 9 to RaceTrack, so the enum's first ten values in order.
            IEnumerable<RaceTrack> ten = Enumerable.Range(0, 10).Select(i => (RaceTrack)i);
            Assert.Equal(ten.Concat(ten), tracks);
        }
    }

    /// <summary>Ends a race of the current series, as the end-of-race screen does, with the player at place (0 = first) and the others in standings order.</summary>
    private static void FinishRace(int place)
    {
        // Takes the series' score table, drops the player's own entry (any name holding PlayerTag)
        // and inserts the player at place. The other drivers keep the table's order, so with place
        // 1 every race goes to the same leader, as the 190 points above show.
        CareerModeManager career = CareerModeManager.Instance;
        List<string> drivers = career.CareerStagesDataInstance[career.PlayerCareerStatusDataInstance.SeriesId].DriverNameAndScore.Keys
            .Where(name => !name.Contains(PlayerTag)).ToList();
        drivers.Insert(place, ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.playerName);
        career.UpdateResultsForRace(drivers);
    }

    /// <summary>The standings rows shown, as "name points" joined by ", ".</summary>
    private static string Standings(GameRun game)
    {
        // One row per AI car plus one for the player, numbered from 1. Only the names are trimmed
        // before each name is joined to its points.
        return string.Join(", ", Enumerable.Range(1, NUMBER_OF_AI_CARS_IN_CAREER_MODE + 1)
            .Select(i => game.Text("Standing" + i + "/DriverNameText").Trim() + " " + game.Text("Standing" + i + "/DriverPointsText")));
    }

    /// <summary>
    /// Finds the first scene object with this name and returns its UI Image.
    /// </summary>
    private static UnityEngine.UI.Image Image(string name)
    {
        return GameObject.Find(name).GetComponent<UnityEngine.UI.Image>();
    }
}
