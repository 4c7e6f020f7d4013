// The app around the races: update check, back key, pause and resume, news, debug overlay, animated parts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AppTests
{
    /// <summary>
    /// Each case rewrites the title data file under the test's base directory so that it holds one
    /// platform version key. It then starts a fresh game run and signs in as a guest. The finally
    /// block writes the saved text back even when an assertion throws, so later runs read the
    /// unchanged file.
    /// </summary>
    [Fact]
    public void AppUpdateRequiredShowsOnlyWhenTheServersVersionIsNewerAndItsButtonOpensTheStore()
    {
        string titleData = Path.Combine(AppContext.BaseDirectory, "PlayFab", "TitleData.json");
        string saved = File.ReadAllText(titleData);
        // Each call starts again from the saved text, not from the previous rewrite.
        // ANDROID_VERSION is always removed before key is set, so when key is "IOS_VERSION" the
        // file has no Android version at all.
        void SetServerVersion(string version, string key = "ANDROID_VERSION")
        {
            var data = JsonSerializer.Deserialize<Dictionary<string, string>>(saved);
            data.Remove("ANDROID_VERSION");
            data[key] = version;
            File.WriteAllText(titleData, JsonSerializer.Serialize(data));
        }
        try
        {
            // Server versions whose parts differ in length from the app's 4.2.29: one older, one newer.
            SetServerVersion("4.2.1");
            // A one-second wait gives the sign-in time to finish before the test checks that the
            // update screen stayed hidden.
            using (var game = new GameRun())
            {
                game.SignInAsGuest();
                game.Wait(1f);
                Assert.False(game.IsShown("AppUpdateRequiredBg"));
            }

            // "4.3.0" is newer than 4.2.29 in its second part. The update screen must appear, and
            // it must cover the main menu, whose HotLapsButton stays hidden.
            SetServerVersion("4.3.0");
            using (var game = new GameRun())
            {
                game.SignInAsGuest();
                game.WaitUntil(() => game.IsShown("AppUpdateRequiredBg"), 2, "the update screen");
                Assert.False(game.IsShown("HotLapsButton"));
                game.Click("DownloadButton");
                // Only the store link prefix is checked, in the run's log of engine calls; the
                // package id after it is not asserted.
                Assert.Contains("[open url] market://details?id=", game.Log);
            }

            // Only the iOS version on the server: this device is no iPhone, so nothing is compared.
            SetServerVersion("9.0.0", "IOS_VERSION");
            using (var game = new GameRun())
            {
                game.SignInAsGuest();
                game.Wait(1f);
                Assert.False(game.IsShown("AppUpdateRequiredBg"));
                // The rewritten file swaps the Android key for the iOS key. The check expects one
                // series name fewer than the saved file has entries, so the run still loaded the
                // career series from this title data.
                Assert.Equal(JsonSerializer.Deserialize<Dictionary<string, string>>(saved).Count - 1, CareerModeManager.Instance.SeriesNames.Count);
            }
        }
        finally
        {
            // Writes the original text back, so an assertion that fails midway cannot leave a
            // rewritten version in place for other tests.
            File.WriteAllText(titleData, saved);
        }
    }

    /// <summary>
    /// Escape has two levels. From a submenu it returns to the main menu and must not quit; a
    /// second press on the main menu sets Engine.QuitRequested.
    /// </summary>
    [Fact]
    public void BackGoesToTheMainMenuAndQuitsFromThere()
    {
        using (var game = new GameRun())
        {
            game.Click("SinglePlayerButton");
            game.Key(KeyCode.Escape);
            Assert.Equal(UIController.UIScreen.MainMenu, UIController.Instance.CurrentUIScreen);
            Assert.True(game.IsShown("HotLapsButton"));
            // The quit flag is checked between the presses, so the first Escape is proven to have
            // only navigated.
            Assert.False(Engine.QuitRequested);
            game.Key(KeyCode.Escape);
            Assert.True(Engine.QuitRequested);
        }
    }

    [Fact]
    public void BackInTheGarageLeavesTheGarageSceneForTheMainMenu()
    {
        using (var game = new GameRun())
        {
            game.Click("GarageButton");
            game.WaitUntil(() => game.IsShown("GarageBackButton"), 1, "the garage");
            game.Key(KeyCode.Escape);
            // Two frames let the level change finish before the test reads
            // Application.loadedLevelName.
            game.Frames(2);
            // The garage runs in a scene of its own, while the main menu runs in the empty scene.
            // Leaving the garage must therefore load that scene again.
            Assert.Equal(DirtTrackinConstants.EMPTY_SCENE, Application.loadedLevelName);
            Assert.False(game.IsShown("GarageBackButton"));
            Assert.True(game.IsShown("HotLapsButton"));
            Assert.False(Engine.QuitRequested);
        }
    }

    /// <summary>
    /// A one-frame pause followed by a resume must sign the player in again. The screen chosen
    /// before the pause must stay in place, with its race button still shown.
    /// </summary>
    [Fact]
    public void ResumingAfterAShortPauseSignsInAgainAndStaysOnTheScreen()
    {
        using (var game = new GameRun())
        {
            game.SignInAsGuest();
            game.Click("HotLapsButton");
            Engine.Pause(true);
            game.Frames(1);
            Engine.Pause(false);
            game.Wait(2.5f);
            Assert.Contains("Unpaused and resuming connection as guest", game.Log);
            // Counts matching log lines: one login at sign-in and one after resuming. A missing or
            // an extra login fails the test.
            Assert.Equal(2, game.Log.Split('\n').Count(line => line.Contains("Success logging in to PF with Android Device Id")));
            Assert.Equal(UIController.UIScreen.HotLapsScreen, UIController.Instance.CurrentUIScreen);
            Assert.True(game.IsShown("ChoseRaceAndTrackButton"));
        }
    }

    /// <summary>
    /// The in-process game creates the room and the second player joins it. Pausing as host hands
    /// the host role to the other player. Once that player leaves and this one is host alone,
    /// pausing again leaves the room.
    /// </summary>
    [Fact]
    public void PausingInARoomHandsTheHostRoleOnAndLeavesTheRoomWhenAlone()
    {
        using (var online = new Online("Alice", "Bobby"))
        {
            GameRun game = online.Game;
            SecondPlayer bob = online.Other;
            game.CreateQuickRace();
            online.Until(() => bob.Screen().Contains("[button] JoinRandomRaceButton"), "player 1's race offered");
            bob.Do("click JoinRandomRaceButton");
            // Room state is read straight from the static PhotonNetwork, which reflects the
            // in-process game only.
            online.Until(() => PhotonNetwork.inRoom && PhotonNetwork.room.playerCount == 2, "player 2 in the room");
            Engine.Pause(true);
            // Racers maps names to the status text on a screen dump, and " Host" at the end marks
            // the host. The "" default keeps the lookup from throwing until the second player's
            // name is listed.
            online.Until(() => Online.Racers(bob.Screen()).GetValueOrDefault("Bobby", "").EndsWith(" Host"), "player 2 the host");
            Assert.Contains("I was MC - Setting someone else as master client.", game.Log);
            Engine.Pause(false);
            bob.Do("click ConnectionCloseButton");
            online.Until(() => PhotonNetwork.isMasterClient && PhotonNetwork.room.playerCount == 1, "player 1 alone in the room");
            Engine.Pause(true);
            online.Until(() => !PhotonNetwork.inRoom, "leaving the room");
        }
    }

    /// <summary>
    /// The news panel shows on the first run of a data folder. A second run on the same folder must
    /// not show it, so closing the panel has to be stored with the player's data.
    /// </summary>
    [Fact]
    public void NewsShowsOncePerDeviceAndCloseHidesIt()
    {
        string folder;
        using (var game = new GameRun())
        {
            folder = game.DataFolder;
            Assert.True(game.IsShown("NewsBg"));
            game.Click("NewsCloseButton");
            Assert.False(game.IsShown("NewsBg"));
        }
        // Passing the folder back reuses the stored data instead of starting from an empty one.
        using (var game = new GameRun(folder))
        {
            Assert.False(game.IsShown("NewsBg"));
        }
    }

    /// <summary>
    /// F12 opens the overlay, whose first label is the ping. Outside a room it has no "Hide broken
    /// race" button. Deleting the player prefs must make the news show again on the next run of the
    /// same folder.
    /// </summary>
    [Fact]
    public void DebugOverlayTogglesWithF12AndDeletesThePlayerPrefs()
    {
        string folder;
        using (var game = new GameRun())
        {
            folder = game.DataFolder;
            // Closing the news first stores the seen mark. The reappearance after the prefs are
            // deleted then proves the prefs were really cleared.
            game.CloseNews();
            game.Key(KeyCode.F12);
            Assert.StartsWith("Ping: ", Engine.GuiLabels[0]);
            Assert.Contains("[button] Delete Player Prefs", Engine.GuiLabels);
            Assert.DoesNotContain("[button] Hide broken race", Engine.GuiLabels);
            Engine.ClickGuiButton("Delete Player Prefs");
            // One frame lets the button click take effect before the second F12 closes the
            // overlay.
            game.Frames(1);
            game.Key(KeyCode.F12);
            Assert.DoesNotContain("[button] Delete Player Prefs", Engine.GuiLabels);
        }
        using (var game = new GameRun(folder))
        {
            Assert.True(game.IsShown("NewsBg"));
        }
    }

    /// <summary>
    /// Touch positions are in screen pixels from the bottom left, so x 1250 with y 20 and y 700
    /// stand for the two right corners. Each touch set is held across waits to test the gesture's
    /// conditions one at a time.
    /// </summary>
    [Fact]
    public void DebugOverlayOpensOnlyForFourFingersHeldWithTwoInTheRightCorners()
    {
        var bottomRight = new Touch { position = new Vector2(1250, 20) };
        var topRight = new Touch { position = new Vector2(1250, 700) };
        var middle = new Touch { position = new Vector2(600, 300) };
        var left = new Touch { position = new Vector2(20, 20) };
        using (var game = new GameRun())
        {
            // Four fingers, but only one of them in a right corner: after a second the overlay is
            // still closed.
            Engine.SetTouches(bottomRight, middle, middle, left);
            game.Wait(1);
            Assert.DoesNotContain("[button] Delete Player Prefs", Engine.GuiLabels);
            // Both right corners are held, but with three fingers only.
            Engine.SetTouches(bottomRight, topRight, middle);
            game.Wait(1);
            Assert.DoesNotContain("[button] Delete Player Prefs", Engine.GuiLabels);
            // With the full gesture, the overlay is still closed at 0.3 s and open at 0.5 s. The
            // hold time it needs lies between the two.
            Engine.SetTouches(bottomRight, topRight, middle, left);
            game.Wait(0.3f);
            Assert.DoesNotContain("[button] Delete Player Prefs", Engine.GuiLabels);
            game.Wait(0.2f);
            Assert.Contains("[button] Delete Player Prefs", Engine.GuiLabels);
            // Releases every finger, so the remaining frames of the run see no touches.
            Engine.SetTouches();
        }
    }

    /// <summary>
    /// The room server is created before the game run and disposed after it, so the game has a
    /// server to connect to throughout.
    /// </summary>
    [Fact]
    public void DebugOverlayInARoomShowsTheRoomAndItsPlayersAndHidesABrokenRace()
    {
        using (new RoomServer())
        using (var game = new GameRun())
        {
            game.SignInAsGuest("Speedy");
            CreateQuickRaceRoom(game);
            game.Key(KeyCode.F12);
            string room = PhotonNetwork.room.name;
            Assert.Contains("I am game host (MC)", Engine.GuiLabels);
            // "1/8" is one player in a room of at most eight.
            Assert.Contains("Room: " + room + " 1/8", Engine.GuiLabels);
            // Only the start and end of the player label are checked: the name with a dash, then a
            // dash and the room name. The text between them is left open.
            Assert.Contains(Engine.GuiLabels, label => label.StartsWith("Player in room: Speedy-") && label.EndsWith("-" + room));
            // The button must both close the room and hide it from listings; one frame lets it
            // apply.
            Engine.ClickGuiButton("Hide broken race");
            game.Frames(1);
            Assert.False(PhotonNetwork.room.open);
            Assert.False(PhotonNetwork.room.visible);
        }
    }

    /// <summary>
    /// The first run has no room server, so the connection screen keeps waiting and animating. The
    /// second run reaches a room, checks that the ready button fades, leaves, rejoins and gets
    /// ready.
    /// </summary>
    [Fact]
    public void ConnectionScreenAnimatesItsWaitBarAndMessageWhileWaitingForARoomAndItsReadyButtonOnceInIt()
    {
        using (var game = new GameRun())
        {
            game.Click("MultiplayerButton");
            game.Click("CreateQuickRaceButton");
            game.Click("ChoseRaceAndTrackButton");
            Assert.True(game.IsShown("PleaseWait"));
            Scrollbar bar = game.Find("PleaseWaitScrollbar").GetComponent<Scrollbar>();
            Text message = UIController.Instance.MultiplayerUIInstance.RaceConnectionPanelUI.CreatingRaceMessageText;
            string typed = message.text;
            float start = bar.value;

            game.Wait(0.5f);
            // A gain of 0.3 to 0.5 in half a second is a fill rate of 0.6 to 1 per second.
            Assert.InRange(bar.value - start, 0.3f, 0.5f);
            // Typed text only grows: the later text starts with the earlier one and is longer.
            Assert.StartsWith(typed, message.text);
            Assert.NotEqual(typed, message.text);
            // The bar starts over once its value drops below the value first read.
            game.WaitUntil(() => bar.value < start, 2, "the wait bar to start over");
            game.Wait(2);
            // Given enough time, the message is typed out in full and names the default track.
            Assert.Equal("Please hold - loading FLOODPLAINS SPEEDWAY...", message.text);
            // Without a room there is nothing to get ready for, so the ready button stays hidden.
            Assert.False(game.IsShown("StartRaceButton"));
        }

        using (new RoomServer())
        using (var game = new GameRun())
        {
            CreateQuickRaceRoom(game);
            game.Frames(1);
            Image ready = game.Find("StartRaceButton").GetComponent<Image>();
            game.Wait(0.5f);
            // Half a second in, the button's alpha is somewhere in the middle of its fade.
            Assert.InRange(ready.color.a, 0.2f, 0.8f);
            game.WaitUntil(() => ready.color.a > 0.9f, 2, "the ready button to fade in again");

            game.Click("ConnectionCloseButton");
            // Closing the connection screen leaves the room. The next race can only be created
            // once the game is back in the lobby.
            RoomServer.Wait(game, () => PhotonNetwork.insideLobby, "the lobby again");
            game.Click("CreateQuickRaceButton");
            Engine.Click(game.Find("ChoseRaceAndTrackButton"));
            // After the click the close button shows at once. The ready button waits until the
            // room is joined again.
            Assert.True(game.IsShown("ConnectionCloseButton"));
            Assert.False(game.IsShown("StartRaceButton"));
            RoomServer.Wait(game, () => PhotonNetwork.inRoom, "the room again");
            game.Frames(1);
            game.Click("StartRaceButton");
            game.WaitUntil(() => game.IsShown("IsReadyToRaceText") && game.Text("IsReadyToRaceText") == "Ready", 2, "the player ready");
        }
    }

    /// <summary>
    /// A typing run is stopped partway, reset, and given new text. After three seconds only the new
    /// text may remain. A fade-out that does not loop must stop at MinAlpha instead of going below
    /// it or starting over.
    /// </summary>
    [Fact]
    public void TypingStartedAgainAfterAResetTypesOnlyTheNewTextAndAFadeThatDoesNotLoopEndsAtItsLowestAlpha()
    {
        using (var game = new GameRun())
        {
            Text typed = new GameObject("Typed").AddComponent<Text>();
            AutoTextTyper.Instance.SetText(typed, "Please hold - loading FLOODPLAINS SPEEDWAY...");
            game.Wait(0.3f);
            AutoTextTyper.Instance.ResetText(typed);
            AutoTextTyper.Instance.SetText(typed, "Waiting for players...");
            game.Wait(3);
            Assert.Equal("Waiting for players...", typed.text);

            Image image = new GameObject("Faded").AddComponent<Image>();
            // The settings are assigned right after AddComponent, within the same frame, before
            // any wait lets the component update.
            FadeInOut fade = image.gameObject.AddComponent<FadeInOut>();
            (fade.Loop, fade.FadeTypeMode, fade.MinAlpha) = (false, FadeInOut.FadeType.FadeOut, 0.2f);
            game.Wait(0.5f);
            Assert.InRange(image.color.a, 0.3f, 0.9f);
            game.Wait(1.5f);
            // Compared to three decimal places: the fade has ended exactly at MinAlpha.
            Assert.Equal(0.2f, image.color.a, 3);
        }
    }

    /// <summary>
    /// Both room tests use this. The lobby must be reached before a race can be created, and the
    /// helper returns only once the game is inside the new room.
    /// </summary>
    private static void CreateQuickRaceRoom(GameRun game)
    {
        RoomServer.Wait(game, () => PhotonNetwork.insideLobby, "the lobby");
        game.CreateQuickRace();
        RoomServer.Wait(game, () => PhotonNetwork.inRoom, "the room");
    }
}
