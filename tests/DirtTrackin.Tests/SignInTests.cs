// Sign-in (guest, Facebook), the player's name and its rules.
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts the game with no saved data unless it is given a DataFolder from an earlier
/// run.
/// </summary>
public class SignInTests
{
    [Fact]
    public void GuestSignInAsksANewPlayerForANameConnectsAndTheNextStartResumesItOnTheMainMenu()
    {
        string folder;
        using (var game = new GameRun())
        {
            folder = game.DataFolder;
            game.SetName("Speedy");
            game.Click("GuestLoginButton");
            Assert.False(game.IsShown("GuestLoginButton"));
            // "Speedy2" is the name entered in the name popup after the guest button, and it is
            // the name the next start shows.
            game.SetName("Speedy2");
            Assert.False(game.IsShown("NameInputField"));
            Assert.Equal(DirtTrackinConstants.LastLoggedInMode.Guest, MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType);
            // No room server runs here, so the test only checks that a connection was attempted.
            RoomServer.Wait(game, () => RoomServer.TriedToConnect(game), "a connection attempt");
        }
        using (var game = new GameRun(folder))
        {
            // The second start signs in as a guest on its own from the saved mode. The log line
            // shows it found an existing account, there is no name popup, and the main menu is
            // shown.
            game.WaitUntil(() => game.Log.Contains("Android Device Id.. New account: False"), 2, "the automatic guest sign-in");
            RoomServer.Wait(game, () => RoomServer.TriedToConnect(game), "a connection attempt");
            Assert.False(FB.IsLoggedIn);
            Assert.False(game.IsShown("NameInputField"));
            Assert.True(game.IsShown("HotLapsButton"));
            Assert.Equal("V" + DirtTrackinConstants.VersionNumber, game.Text("VersionText"));
            Assert.Equal("Speedy2", game.Text("PlayerUsernameText"));
        }
    }

    [Fact]
    public void FacebookIsTheDefaultSignInAtFirstStartAndConnectsAsTheFacebookUser()
    {
        using (var game = new GameRun())
        {
            // With no saved mode, the first start signs in to Facebook and asks for a name.
            game.WaitUntil(() => FB.IsLoggedIn && game.IsShown("NameInputField"), 2, "the Facebook sign-in and the name popup");
            RoomServer.Wait(game, () => RoomServer.TriedToConnect(game), "a connection attempt");
            // Photon authenticates with the Facebook type and the Facebook user id.
            Assert.Equal(CustomAuthenticationType.Facebook, PhotonNetwork.AuthValues.AuthType);
            Assert.Equal(FB.UserId, PhotonNetwork.AuthValues.UserId);
            Assert.Equal(DirtTrackinConstants.LastLoggedInMode.Facebook, MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType);
            Assert.False(game.IsShown("GuestLoginButton"));

            // Signed out in settings, then back from a pause: the game signs in to Facebook again and saves it as the mode to resume.
            game.SetName("Speedy");
            game.Click("HotLapsButton");
            game.Click("SettingsButton");
            game.Click("FacebookSignOutButton");
            // Pausing and resuming the engine brings the game back from the background, and that
            // return signs in to Facebook again after the sign-out.
            Engine.Pause(true);
            game.Frames(1);
            Engine.Pause(false);
            game.WaitUntil(() => FB.IsLoggedIn, 4, "the Facebook sign-in on resume");
            Assert.Equal(DirtTrackinConstants.LastLoggedInMode.Facebook, MyPlayer.Instance.RacerProfileInstance.LastLoggedInModeType);
        }
    }

    [Fact]
    public void SettingsSignOutOfFacebookDisconnectsAndSignInConnectsAgain()
    {
        // A RoomServer runs here, so the connection can succeed. The game is disposed before the
        // server because the using blocks are nested.
        using (new RoomServer())
        using (var game = new GameRun())
        {
            game.SetName("Speedy");
            game.CloseNews();
            RoomServer.Wait(game, () => PhotonNetwork.connected, "the connection");
            game.Click("HotLapsButton");
            game.Click("SettingsButton");
            // While the player is signed in, settings offer only the sign-out button.
            Assert.False(game.IsShown("FacebookSignInButton"));

            game.Click("FacebookSignOutButton");
            Assert.False(FB.IsLoggedIn);
            RoomServer.Wait(game, () => !PhotonNetwork.connected, "the disconnection");
            // The server keeps running for 6 more units, and the game stays disconnected over that
            // time.
            RoomServer.Run(game, 6);
            Assert.False(PhotonNetwork.connected);
            Assert.False(game.IsShown("FacebookSignOutButton"));

            game.Click("FacebookSignInButton");
            RoomServer.Wait(game, () => FB.IsLoggedIn && PhotonNetwork.connected, "the new connection");
        }
    }

    [Fact]
    public void NameChangedInSettingsIsKeptInPrefsAndOnTheBackend()
    {
        string folder;
        using (var game = new GameRun())
        {
            folder = game.DataFolder;
            game.SetName("Speedy");
            game.WaitForPlayerData();
            game.Click("HotLapsButton");
            game.Click("SettingsButton");
            game.Click("ChangeNameButton");
            // The change-name field opens with the current name, and its close button is active.
            Assert.Equal("Speedy", game.Find("NameInputField").GetComponent<InputField>().text);
            Assert.True(game.Find("CloseUIButton").GetComponent<Button>().interactable);
            game.Type("NameInputField", "Racer99");
            game.Click("SetNameTextButton");
            game.Frames(5);
            Assert.Equal("Racer99", game.Text("PlayerNameText"));
        }
        using (var game = new GameRun(folder))
        {
            Assert.Equal("Racer99", game.Text("PlayerUsernameText"));
            game.WaitUntil(() => FB.IsLoggedIn, 2, "the resumed Facebook session");
            Assert.False(game.IsShown("NameInputField"));
        }
        // With PlayerPrefs wiped, the third start logs an empty name from prefs and then receives
        // "Racer99" from the backend.
        PlayerPrefs.DeleteAll();
        using (var game = new GameRun(folder))
        {
            Assert.Contains("LoadDataFromPrefs() - Name:  - ", game.Log);
            game.WaitUntil(() => MyPlayer.Instance.RacerProfileInstance.PlayerUserName == "Racer99", 2, "the name from the backend");
        }
    }

    [Fact]
    public void NamePopupAcceptsOnlyFourToFifteenCharactersWithoutOffensiveWords()
    {
        using (var game = new GameRun())
        {
            game.WaitUntil(() => game.IsShown("NameInputField"), 2, "the name popup");
            // A valid name has 4 to 15 characters: 3 is refused, 4 and 15 are accepted, and 16 is
            // refused. A name containing a listed offensive word is refused at any length.
            foreach (var (name, valid) in new[]
            {
                ("abc", false), ("abcd", true), ("abcdefghijklmno", true), ("abcdefghijklmnop", false), ("Bollocks1", false)
            })
            {
                game.Type("NameInputField", name);
                // Both set-name buttons are interactable exactly when the typed name is valid.
                Assert.True(valid == game.Find("SetNameButton").GetComponent<Button>().interactable, name);
                Assert.True(valid == game.Find("SetNameTextButton").GetComponent<Button>().interactable, name);
            }
        }
    }
}
