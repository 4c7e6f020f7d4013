// Online races between the in-process game and the example host, and the room rules they rest on.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Online;

public class OnlineTests
{
    /// <summary>
    /// The in-process game creates a race with a chosen track and car type, and the second player
    /// joins at random. Both see the same racers, with the host marked. One ready player keeps the
    /// game in the bootstrap scene; the race loads only once both are ready.
    /// </summary>
    [Fact]
    public void QuickRaceStartsWhenBothAreReadyAndBothCarsSpawnAfterTheLoadingBar()
    {
        using (var online = new Online("Alice", "Bobby"))
        {
            GameRun game = online.Game;
            SecondPlayer bob = online.Other;
            // The arguments are the track and the car type; the other tests pass fewer or none.
            game.CreateQuickRace("Brownstown", "Modified");

            online.Until(() => bob.Screen().Contains("[button] JoinRandomRaceButton: Join random race"), "the race offered at random");
            bob.Do("click JoinRandomRaceButton");
            // Screen() dumps this game's screen and bob.Screen() the second player's. Both must
            // list two racers before the statuses are compared.
            online.Until(() => Racers(Screen()).Count == 2 && Racers(bob.Screen()).Count == 2, "both players on both connection screens");
            var waiting = new Dictionary<string, string> { { "Alice", "Waiting... Host" }, { "Bobby", "Waiting..." } };
            Assert.Equal(waiting, Racers(Screen()));
            string bobScreen = bob.Screen();
            Assert.Equal(waiting, Racers(bobScreen));
            // The joining player sees the host's settings, including the lap count used later in
            // "Lap 1/12".
            Assert.Contains("TrackNameText: BROWNSTOWN SPEEDWAY\nCarTypeText: Modifieds\nNumOfLapsText: 12 laps.", bobScreen);

            game.Click("StartRaceButton");
            online.Until(() => Racers(bob.Screen())["Alice"] == "Ready Host", "player 1 ready on player 2's screen");
            // Only the host is ready, so no level has loaded yet.
            Assert.Equal(DirtTrackinConstants.BOOTSTRAP_SCENE, Application.loadedLevelName);
            bob.Do("click StartRaceButton");
            online.Until(() => game.IsShown("LoadingFillImage") && game.Find("LoadingFillImage").GetComponent<UnityEngine.UI.Image>().fillAmount > 0f, "the loading bar");
            Assert.Equal("Brownstown", Application.loadedLevelName);
            // The other player's car appears here as the proxy car. This player's car is named
            // from its car type and player name.
            online.Until(() => game.IsShown("Modified_ProxyCar") && bob.Screen().Contains("LapsText: Lap 1/12"), "both cars on the grid");
            Assert.True(game.IsShown("Modified_Alice_PlayerCar"));
            Assert.Equal("Lap 1/12", game.Text("LapsText"));
        }
    }

    /// <summary>
    /// The lobby lists the room as track, car type and player count. The force start button is
    /// shown but disabled for the host until the host is ready, and it never appears for the
    /// joining player.
    /// </summary>
    [Fact]
    public void TheLobbyListsTheOpenRaceAndTheReadyHostCanForceTheStart()
    {
        using (var online = new Online("Alice", "Bobby"))
        {
            GameRun game = online.Game;
            SecondPlayer bob = online.Other;
            game.CreateQuickRace();

            bob.Do("click GoToLobbyButton");
            online.Until(() => bob.Screen().Contains("[button] RoomButton1: FLOODPLAINS SPEEDWAY - LateModel - 1/8 players"), "the race in the lobby");
            bob.Do("click RoomButton1");
            online.Until(() => Racers(Screen()).Count == 2, "player 2 in the room");
            Assert.Contains("[button, disabled] ForceStartRaceButton", Screen());
            Assert.DoesNotContain("ForceStartRaceButton", bob.Screen());

            game.Click("StartRaceButton");
            online.Until(() => Screen().Contains("[button] ForceStartRaceButton"), "force start for the ready host");
            // A force start by the ready host starts loading the track even though the second
            // player never got ready.
            game.Click("ForceStartRaceButton");
            online.Until(() => bob.Screen().Contains("CreatingRaceMessageText"), "player 2 loading the track");
            Assert.Equal("FloodplainsSpeedway", Application.loadedLevelName);
        }
    }

    /// <summary>
    /// The private race can be created only once the name passes the inappropriate-name check and
    /// the PIN has four digits. A wrong PIN leaves the second player outside the room; the right
    /// one lets them in. At the end both players must see identical results.
    /// </summary>
    [Fact]
    public void PrivateRaceNeedsACleanNameAndAPinToJoinAndItsRaceEndsWithTheSharedResults()
    {
        using (var online = new Online("Alice", "Bobby"))
        {
            GameRun game = online.Game;
            SecondPlayer bob = online.Other;
            game.Click("MultiplayerButton");
            game.Click("CreatePrivateRaceButton");
            game.Type("RaceNameInputField", "Piss Race");
            game.Type("RacePasswordInputField", "4321");
            Assert.True(game.IsShown("InappropriateNameText"));
            Assert.Contains("[button, disabled] PrivateRaceOKButton", Screen());
            game.Type("RaceNameInputField", "Friday");
            game.Type("RacePasswordInputField", "432");
            Assert.False(game.IsShown("InappropriateNameText"));
            // A clean name with a three-digit PIN still leaves the OK button disabled.
            Assert.Contains("[button, disabled] PrivateRaceOKButton", Screen());
            game.Type("RacePasswordInputField", "4321");
            game.Click("PrivateRaceOKButton");
            // Sets five laps, which is why both screens later show "Lap 1/5".
            game.Slide("LapsSlider", 5);
            game.Click("ChoseRaceAndTrackButton");

            online.Until(() => bob.Screen().Contains("[button] JoinPrivateRaceButton: Private races lobby"), "the private races lobby offered");
            // A private room is never offered for a random join.
            Assert.Contains("[button, disabled] JoinRandomRaceButton: No races available", bob.Screen());
            bob.Do("click JoinPrivateRaceButton");
            online.Until(() => bob.Screen().Contains("[button] RoomButton1: Friday at FLOODPLAINS SPEEDWAY - LateModel - 1/8 players"), "the private race listed");
            bob.Do("click RoomButton1");
            online.Until(() => bob.Screen().Contains("[input] PinInputField"), "the PIN asked");
            bob.Do("type PinInputField 1234");
            bob.Do("click PinOKButton");
            // Two seconds give the wrong PIN time to be refused. The host must then still list
            // only itself.
            online.Run(2);
            string pinScreen = bob.Screen();
            Assert.Contains("WrongPinText: Wrong PIN.", pinScreen);
            Assert.DoesNotContain("PlayerNameText", pinScreen);
            Assert.Single(Racers(Screen()));

            bob.Do("type PinInputField 4321");
            bob.Do("click PinOKButton");
            online.Until(() => Racers(Screen()).Count == 2, "player 2 in the private race");

            game.Click("StartRaceButton");
            bob.Do("click StartRaceButton");
            online.Until(() => game.IsShown("LateModel_ProxyCar") && bob.Screen().Contains("LapsText: Lap 1/5"), "both cars on the grid");
            game.Press("GasPedal");
            bob.Do("press GasPedal");
            // The second player drives for 145 with the pedal held. This player gets up to 200 to
            // finish and both get up to 120 more to share the results.
            bob.Do("wait 145");
            game.WaitUntil(() => game.IsShown("MultiPlayerResults"), 200, "player 1's finish");
            online.Until(() => Results(Screen()).Count == 2 && Results(bob.Screen()).Count == 2, "both finishers on both screens", 120);
            Assert.Equal(Results(Screen()), Results(bob.Screen()));
        }
    }

    [Fact]
    public void RoomsOnTracksThePlayerHasNotBoughtAreNeitherOfferedAtRandomNorListed()
    {
        using (var online = new Online("Alice", "Bobby"))
        {
            GameRun game = online.Game;
            SecondPlayer bob = online.Other;
            // Records the track as bought for this game only. The second player owns no such
            // purchase, which is why the room is neither offered nor listed for them.
            GoogleIAB.RecordPurchaseForTest("thecliptrack");
            game.Click("StoreButton");
            game.Click("PurchaseTheClipTrackButton");
            game.Wait(1);
            game.Click("HomeButton");
            game.CreateQuickRace("TheClip");
            online.Until(() => Racers(Screen()).Count == 1, "player 1 in the room at The Clip");

            // Six seconds give the lobby time to update before the test checks that the room is
            // still not offered.
            online.Run(6);
            Assert.Contains("[button, disabled] JoinRandomRaceButton: No races available", bob.Screen());
            bob.Do("click GoToLobbyButton");
            Assert.DoesNotContain("RoomButton1", bob.Screen());

            // Leaves the room and creates one on a free track, which the second player must now
            // see listed.
            game.Click("ConnectionCloseButton");
            online.Until(() => PhotonNetwork.insideLobby, "player 1 back in the lobby");
            game.Click("CreateQuickRaceButton");
            game.Click("FloodplainsSpeedway");
            game.Click("ChoseRaceAndTrackButton");
            online.Until(() => bob.Screen().Contains("[button] RoomButton1: FLOODPLAINS SPEEDWAY - LateModel - 1/8 players"), "the race on a free track listed");
        }
    }

    /// <summary>
    /// The second player hosts and this player joins. When the host leaves, this player becomes
    /// host, is now shown the force start button, and the room stays listed with one player.
    /// </summary>
    [Fact]
    public void APlayerWhoLeavesIsDroppedFromTheRoomAndTheHostRolePasses()
    {
        using (var online = new Online("Alice", "Bobby"))
        {
            GameRun game = online.Game;
            SecondPlayer bob = online.Other;
            bob.Do("click CreateQuickRaceButton");
            bob.Do("click ChoseRaceAndTrackButton");
            game.Click("MultiplayerButton");
            online.Until(() => Screen().Contains("[button] JoinRandomRaceButton: Join random race"), "player 2's race offered");
            game.Click("JoinRandomRaceButton");
            online.Until(() => Racers(Screen()).Count == 2, "player 1 in player 2's room");
            Assert.Equal(new Dictionary<string, string> { { "Alice", "Waiting..." }, { "Bobby", "Waiting... Host" } }, Racers(Screen()));
            Assert.False(game.IsShown("ForceStartRaceButton"));

            bob.Do("click ConnectionCloseButton");
            online.Until(() => Racers(Screen()).Count == 1, "player 2 gone from the room");
            // The host mark has moved from the player who left to the one who stayed.
            Assert.Equal(new Dictionary<string, string> { { "Alice", "Waiting... Host" } }, Racers(Screen()));
            Assert.True(game.IsShown("ForceStartRaceButton"));
            bob.Do("click GoToLobbyButton");
            online.Until(() => bob.Screen().Contains("[button] RoomButton1: FLOODPLAINS SPEEDWAY - LateModel - 1/8 players"), "the room with one player left in the lobby");
        }
    }
}
