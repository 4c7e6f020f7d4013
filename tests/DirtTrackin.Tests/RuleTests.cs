// The naming, room-data and profile rules that offline and online races rest on.
using System;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;
using static DirtTrackinConstants;

/// <summary>
/// Most of these tests call RaceHelpers, the colour extensions and RacerProfile directly. Only the
/// profile round trip runs while a game is up.
/// </summary>
public class RuleTests
{
    [Fact]
    public void EveryTrackSceneAndCarTypeNameMapsBackAndUnknownNamesFallBack()
    {
        foreach (RaceTrack track in Enum.GetValues(typeof(RaceTrack)))
        {
            // Every track's ToString name parses back to the same track.
            Assert.Equal(track, RaceHelpers.GetTrackNameFromString(track.ToString()));
            // BeautifyTrackName changes every enum name, yet it leaves an unknown name as it is,
            // as the last check shows.
            Assert.NotEqual(track.ToString(), RaceHelpers.BeautifyTrackName(track.ToString()));
        }
        foreach (CarType car in Enum.GetValues(typeof(CarType)))
        {
            Assert.Equal(car, RaceHelpers.GetCarTypeNameFromString(car.ToString()));
        }

        // A name that differs only in the case of one letter still maps to DownUnderSpeedway. An
        // unknown track falls back to FloodplainsSpeedway and an unknown car type to LateModel.
        Assert.Equal(RaceTrack.DownUnderSpeedway, RaceHelpers.GetTrackNameFromString("DownunderSpeedway"));
        Assert.Equal(RaceTrack.FloodplainsSpeedway, RaceHelpers.GetTrackNameFromString("Nowhere"));
        Assert.Equal("Nowhere", RaceHelpers.BeautifyTrackName("Nowhere"));
        Assert.Equal(CarType.LateModel, RaceHelpers.GetCarTypeNameFromString("Truck"));
    }

    [Fact]
    public void OnlyARoomWithATrackAndAPinIsPrivateAndRoomsMissingDataGetTheDefaults()
    {
        // A PIN alone does not make a room private. The room counts as private only once TRACK_ID
        // is added as well.
        var pinOnly = new Hashtable { { PASSWORD_KEY, "4321" } };
        Assert.False(RaceHelpers.IsPrivateRace(pinOnly));
        pinOnly.Add(TRACK_ID, (int)RaceTrack.Brownstown);
        Assert.True(RaceHelpers.IsPrivateRace(pinOnly));

        // Room data with no keys gives the defaults: 12 laps, PIN "0000" and an empty track name.
        var empty = new Hashtable();
        Assert.Equal((12, "0000", string.Empty), (RaceHelpers.GetNumberOfLapsFromCustomData(empty),
            RaceHelpers.GetTrackPinFromCustomData(empty), RaceHelpers.GetFancyTracknameFromCustomData(empty)));
    }

    [Fact]
    public void HexColoursDropTheAlphaAndReadLowerCaseDigitsAsOpaque()
    {
        // ToHexString writes upper-case digits and drops the alpha. 1 gives FF, 0.2 × 255 = 51
        // gives 33, and 0 gives 00.
        Assert.Equal("#FF3300", new Color(1f, 0.2f, 0f, 0.25f).ToHexString());
        // FromHexString accepts lower-case digits, and a six-digit code yields alpha 255.
        Assert.Equal((Color)new Color32(0, 150, 255, 255), "#0096ff".FromHexString());
    }

    [Fact]
    public void AProfileSentAsAnObjectArrayKeepsEverySlotAndAShortArrayCarriesOnlyTheCarSkins()
    {
        using (new GameRun())
        {
            var profile = new RacerProfile
            {
                PlayerId = "id-1", PlayerUserName = "Speedy", PlayerImageUrl = "http://pictures/1", IsReadyToRace = true,
                LateModelMaterialIndex = 1, ModifiedsMaterialIndex = 2, StreetStockMaterialIndex = 3, HasCustomSkin = true,
                CustomisationCarNumber = "73", FontNameChosen = "ultra", LMCareerCustomisationSkin = LMCareerCustomisationSkins.Skin3,
                CustomisationCarNumberColor = Color.white, CustomisationCarOutlineNumberColor = Color.yellow,
                CustomisationCarBodyColor = Color.red, CustomisationCarSkirtColor = Color.green, CustomisationCarWheelCoverColor = Color.black,
            };
            // GetProfileDetails flattens the profile into an object array, and the constructor
            // reads each slot back in the same order, colours included.
            object[] sent = profile.GetProfileDetails();
            var received = new RacerProfile(sent);
            Assert.Equal(("id-1", "Speedy", "http://pictures/1", true), (received.PlayerId, received.PlayerUserName, received.PlayerImageUrl, received.IsReadyToRace));
            Assert.Equal((1, 2, 3, true, "73", "ultra", LMCareerCustomisationSkins.Skin3), (received.LateModelMaterialIndex, received.ModifiedsMaterialIndex,
                received.StreetStockMaterialIndex, received.HasCustomSkin, received.CustomisationCarNumber, received.FontNameChosen, received.LMCareerCustomisationSkin));
            Assert.Equal(new[] { Color.white, Color.yellow, Color.red, Color.green, Color.black }, new[] { received.CustomisationCarNumberColor,
                received.CustomisationCarOutlineNumberColor, received.CustomisationCarBodyColor, received.CustomisationCarSkirtColor, received.CustomisationCarWheelCoverColor });

            // The first seven slots hold the id, name, image, ready flag and the three material
            // indexes. A seven-slot array rebuilds just those, leaving HasCustomSkin false and the
            // car number null.
            var carOnly = new RacerProfile(sent.Take(7).ToArray());
            Assert.Equal(sent.Take(7), carOnly.GetProfileDetails().Take(7));
            Assert.False(carOnly.HasCustomSkin);
            Assert.Null(carOnly.CustomisationCarNumber);
        }
    }
}
