/*
 * Drives the running game through its UI to check the store: the listed prices, that an unpaid
 * purchase leaves a track locked behind the store popup, and that bought tracks stay owned. Each
 * test starts a signed-in game run, clicks objects by name, waits, and reads text or visibility by
 * object path. Where a test expects ownership, it records the purchase with GoogleIAB before
 * clicking the buy button.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static DirtTrackinConstants;

/// <summary>Store: prices, unpaid purchases, the locked-track popup and bought tracks.</summary>
public class StoreTests
{
    /// <summary>
    /// Prices reads labels in this order, so in the expected arrays the second entry is the Sniper
    /// Speedway item and the last is the all-tracks pack.
    /// </summary>
    private static readonly string[] Items =
    {
        "PurchaseTheClipTrackItem", "PurchaseSniperSpeedwayTrackItem", "PurchaseSlideJobTrackItem", "PurchaseCushinPushinTrackItem", "PurchaseAllTracksItem",
    };

    [Fact]
    public void StoreShowsPricesAndAnUnpaidPurchaseLeavesTheTrackLockedBehindThePopup()
    {
        using (var game = GameRun.StartSignedIn("Speedy"))
        {
            game.Click("StoreButton");
            game.Wait(1);
            Assert.Equal("Sniper Speedway", game.Text("PurchaseSniperSpeedwayTrackItemText"));
            Assert.Equal(new[] { "$0.99", "$0.99", "$0.99", "$0.99", "$2.99" }, Prices(game));
            // No purchase is recorded here, so the price stays "$0.99" after the click instead of
            // turning to "Owned".
            game.Click("PurchaseSniperSpeedwayTrackButton");
            game.Wait(1);
            Assert.Equal("$0.99", game.Text("PurchaseSniperSpeedwayTrackItem/PriceText"));

            game.Click("HomeButton");
            game.Click("HotLapsButton");
            Assert.True(game.IsShown("SniperSpeedway/LockImage"));
            game.Click("SniperSpeedway");
            Assert.True(game.IsShown("StorePopup"));
            game.Click("ClosePopupButton");
            // Starting with the still-locked track selected ends in the bootstrap scene, with the
            // popup shown again.
            game.Click("ChoseRaceAndTrackButton");
            game.Wait(1);
            Assert.Equal(BOOTSTRAP_SCENE, Application.loadedLevelName);
            Assert.True(game.IsShown("StorePopup"));
            game.Click("OpenStoreButton");
            Assert.True(game.IsShown("StoreBackground"));
            Assert.False(game.IsShown("StorePopup"));
        }
    }

    [Fact]
    public void ABoughtTrackIsOwnedAndStaysUnlockedAfterARestart()
    {
        // Kept outside the first run so the restarted game loads the same saved data.
        string folder;
        using (var game = GameRun.StartSignedIn("Speedy"))
        {
            folder = game.DataFolder;
            GoogleIAB.RecordPurchaseForTest("sniperspeedway");
            game.Click("StoreButton");
            game.Click("PurchaseSniperSpeedwayTrackButton");
            game.Wait(1);
            Assert.Equal(new[] { "$0.99", "Owned", "$0.99", "$0.99", "$2.99" }, Prices(game));
        }

        using (var game = GameRun.Restart(folder))
        {
            game.Click("HotLapsButton");
            Assert.False(game.IsShown("SniperSpeedway/LockImage"));
            Assert.True(game.IsShown("TheClip/LockImage"));
            game.Click("SniperSpeedway");
            Assert.False(game.IsShown("StorePopup"));
            game.Click("ChoseRaceAndTrackButton");
            game.WaitUntil(() => Application.loadedLevelName == "SniperSpeedway", 10, "the bought track");
        }
    }

    [Fact]
    public void OnlyTheFourPaidTracksAreLockedAndTheTrackPackUnlocksThemAll()
    {
        using (var game = GameRun.StartSignedIn("Speedy"))
        {
            RaceTrack[] paid = { RaceTrack.TheClip, RaceTrack.SniperSpeedway, RaceTrack.CushionPushinRaceway, RaceTrack.SlideJobCity };
            RaceTrack[] tracks = Enum.GetValues<RaceTrack>();
            // Every non-paid track already counts as purchased. Both Where calls keep the enum
            // order, so the two sequences compare element by element.
            Assert.Equal(tracks.Where(t => !paid.Contains(t)), tracks.Where(StoreManagerBase.HasPurchasedTrack));

            GoogleIAB.RecordPurchaseForTest("clip_sniper_slide_cushin_pack");
            game.Click("StoreButton");
            game.Click("PurchaseAllTracksButton");
            game.Wait(1);
            // The single pack purchase unlocks every track and marks all five store items, the
            // pack included, as "Owned".
            Assert.All(tracks, t => Assert.True(StoreManagerBase.HasPurchasedTrack(t)));
            Assert.All(Prices(game), price => Assert.Equal("Owned", price));
        }
    }

    private static string[] Prices(GameRun game)
    {
        // Each item's price is read from its child object named "PriceText".
        return Items.Select(item => game.Text(item + "/PriceText")).ToArray();
    }
}
