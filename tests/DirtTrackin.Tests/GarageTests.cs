/*
 * Uses the garage to pick a car type and driver, stepping with buttons, arrow keys and swipes, and
 * then customises the late model. It then restarts on the same data folder and reads the saved
 * RacerProfile. The career is marked complete before that restart, and the second run checks that
 * a locked special skin can now be chosen.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static DirtTrackinConstants;

/// <summary>Garage: car types, the driver choice and the late model's customisation, all kept in the profile.</summary>
public class GarageTests
{
    /// <summary>
    /// Nothing is saved through explicit calls. Every choice made in the first run must show up in
    /// the profile loaded by the second.
    /// </summary>
    [Fact]
    public void GarageChoicesAreSavedToTheProfileAndSpecialSkinsUnlockWithACompletedCareer()
    {
        string folder;
        using (var game = GameRun.StartSignedIn("Speedy"))
        {
            folder = game.DataFolder;
            game.Click("GarageButton");
            Assert.Equal("Elias Grove", game.Text("DriverNameText"));
            game.Click("NextDriverButton");
            Assert.Equal("Fabian Wexley", game.Text("DriverNameText"));
            // An arrow key steps through drivers just like the next and previous buttons.
            game.Key(KeyCode.RightArrow);
            Assert.Equal("Garrett Hollister", game.Text("DriverNameText"));
            // A swipe of -200 pixels steps back one driver; the later swipe of +200 steps forward.
            Swipe(game, -200f);
            Assert.Equal("Fabian Wexley", game.Text("DriverNameText"));

            game.Click("StreetStockToggleButton");
            Assert.Equal(CarType.StreetStock, ApplicationManager.Instance.CurrentCarType);
            game.Click("PreviousDriverButton");
            Assert.Equal("Hollis Ives", game.Text("DriverNameText"));
            game.Click("ModifiedCarToggleButton");
            Assert.Equal(CarType.Modified, ApplicationManager.Instance.CurrentCarType);
            Swipe(game, 200f);
            Assert.Equal("Jasper Kettering", game.Text("DriverNameText"));
            game.Key(KeyCode.LeftArrow);
            game.Key(KeyCode.LeftArrow);
            Assert.Equal("Darcy Fenwick", game.Text("DriverNameText"));

            game.Click("LateModelCarToggleButton");
            Assert.Equal("Choose a car skin", game.Text("TitleText"));
            game.Click("DriverChoiceToggleButton");
            Assert.Equal("Swipe to choose driver", game.Text("TitleText"));
            game.Click("SkinChoiceToggleButton");
            game.Click("Skin3");
            game.Click("SpecialSkin1");
            // Before the career is complete, choosing a special skin shows the lock notice.
            Assert.True(game.IsShown("LockedSkinText"));
            game.Click("NumberChoiceToggleButton");
            Assert.Equal("Choose your car number", game.Text("TitleText"));
            // Number buttons add digits: 7 and then 3 give the car number "73". The font is taken
            // from the last button pressed.
            game.Click("Ultra7");
            game.Click("SportsWorld3");
            game.Click("ColorChoiceToggleButton");
            Assert.Equal("Select a body color", game.Text("TitleText"));
            game.Click("ColorRed");
            // Each colour part is opened with its toggle before a swatch is picked for it.
            Paint(game, "ColorSkirtChoiceToggleButton", "ColorGreen");
            Paint(game, "ColorWheelCoverChoiceToggleButton", "ColorBlack");
            Paint(game, "ColorNumberChoiceToggleButton", "ColorWhite");
            Paint(game, "ColorNumberOutlineChoiceToggleButton", "ColorYellow");
            Assert.Equal("Select a number outline color", game.Text("TitleText"));
            game.Click("GarageBackButton");
            Assert.True(game.IsShown("HotLapsButton"));
            Assert.Equal(EMPTY_SCENE, Application.loadedLevelName);
            // Marks the career complete directly, then runs five frames before the run is
            // disposed.
            PlayerDataManager.Instance.SetCompletedCareerMode();
            game.Frames(5);
        }

        using (var game = GameRun.Restart(folder))
        {
            RacerProfile profile = MyPlayer.Instance.RacerProfileInstance;
            Assert.Equal((1, 7, 19), (profile.LateModelMaterialIndex, profile.StreetStockMaterialIndex, profile.ModifiedsMaterialIndex));
            Assert.True(profile.HasCustomSkin);
            Assert.Equal(LMCareerCustomisationSkins.Skin3, profile.LMCareerCustomisationSkin);
            Assert.Equal(("73", "SportsWorld-Regular SDF"), (profile.CustomisationCarNumber, profile.FontNameChosen));
            // Colours are compared as hex strings, so the test does not depend on exact float
            // equality.
            Assert.Equal(
                new[] { Color.red, Color.green, Color.black, Color.white, Color.yellow }.Select(HexColorUtil.ToHexString),
                new[] { profile.CustomisationCarBodyColor, profile.CustomisationCarSkirtColor, profile.CustomisationCarWheelCoverColor, profile.CustomisationCarNumberColor, profile.CustomisationCarOutlineNumberColor }.Select(HexColorUtil.ToHexString));

            game.Click("GarageButton");
            // With the career complete, the special skin is no longer locked, and choosing it
            // updates the profile at once.
            game.Click("SpecialSkin1");
            Assert.False(game.IsShown("LockedSkinText"));
            Assert.Equal(LMCareerCustomisationSkins.SpecialSkin1, profile.LMCareerCustomisationSkin);
        }
    }

    private static void Paint(GameRun game, string part, string swatch)
    {
        game.Click(part);
        game.Click(swatch);
    }

    /// <summary>A finger moves dx pixels across the screen in one frame.</summary>
    private static void Swipe(GameRun game, float dx)
    {
        // The touch begins in one frame and ends in the next, already displaced by dx, with
        // deltaPosition set to the same amount. Clearing the touches afterwards stops the finger
        // from carrying over into later frames.
        var start = new Vector2(400f, 300f);
        Engine.SetTouches(new Touch { position = start, phase = TouchPhase.Began, tapCount = 1 });
        game.Frames(1);
        Engine.SetTouches(new Touch { position = start + new Vector2(dx, 0f), deltaPosition = new Vector2(dx, 0f), phase = TouchPhase.Ended, tapCount = 1 });
        game.Frames(1);
        Engine.SetTouches();
    }
}
