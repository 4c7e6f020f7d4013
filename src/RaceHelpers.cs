/*
 * Stateless helpers for race logic: lap-time statistics, mapping level and scene names to display
 * names and enums, building leaderboard keys, reading Photon custom room properties with logged
 * fallbacks, filtering open public and private rooms, and shuffling player ids. Several helpers
 * read or change shared state through ApplicationManager.Instance, including the chosen track, car
 * type, race mode and wall physics material. The room filters return empty or false when Photon is
 * not connected.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;

/// <summary>
/// One entry returned by GetBestLaps. lapNumber is 1-based: the lap's index in the input array plus
/// one.
/// </summary>
public class BestLapItem
{
    public int lapNumber;
    public float lapTime;
}

public static class RaceHelpers
{
    private const string LEADERBOARD_SUFFIX = "_LEADERBOARD";

    /// <summary>
    /// Skips zero and negative entries as laps not run. For example, [0, 62.1, 58.4] gives 58.4,
    /// and an empty or all-zero array gives positive infinity.
    /// </summary>
    public static float GetFastestLap(float[] laptimes)
    {
        var fastestLap = float.PositiveInfinity;

        foreach (var lap in laptimes)
        {
            if (lap > 0 && lap < fastestLap)
            {
                fastestLap = lap;
            }
        }

        return fastestLap;
    }

    public static float GetTotalTime(float[] lapTimes)
    {
        // Sums every entry, including zero entries for laps not run.
        return lapTimes.Sum();
    }

    /// <summary>
    /// Compares exactly and case-sensitively against each level constant in turn. Unknown names are
    /// logged and returned unchanged.
    /// </summary>
    public static string BeautifyTrackName(string levelName)
    {
        if (levelName.Equals(DirtTrackinConstants.FLOODPLAINS_SPEEDWAY))
        {
            return "FLOODPLAINS SPEEDWAY";
        }

        if (levelName.Equals(DirtTrackinConstants.LUCAS_OIL_TRACK))
        {
            return "LUCAS OIL SPEEDWAY";
        }

        if (levelName.Equals(DirtTrackinConstants.FAIRBURY_SPEEDWAY))
        {
            return "FAIRBURY AMERICAN LEGION SPEEDWAY";
        }

        if (levelName.Equals(DirtTrackinConstants.DIRT_TRACKIN_MOTORPLEX))
        {
            return "DIRT TRACKIN' MOTORPLEX";
        }

        if (levelName.Equals(DirtTrackinConstants.BROWNSTOWN_SPEEDWAY))
        {
            return "BROWNSTOWN SPEEDWAY";
        }

        if (levelName.Equals(DirtTrackinConstants.KENTUCKY_LAKE_SPEEDWAY))
        {
            return "KENTUCKY LAKE MOTOR SPEEDWAY";
        }

        if (levelName.Equals(DirtTrackinConstants.USA_RACEWAY))
        {
            return "USA RACEWAY";
        }

        if (levelName.Equals(DirtTrackinConstants.ATOMIC_SPEEDWAY))
        {
            return "Atomic Speedway";
        }

        if (levelName.Equals(DirtTrackinConstants.ELBOWS_UP))
        {
            return "Elbows Up";
        }

        if (levelName.Equals(DirtTrackinConstants.PORTSMOUTH_RACEWAY))
        {
            return "Portsmouth Raceway";
        }

		if (levelName.Equals(DirtTrackinConstants.GATEWAY_DIRT_NATIONALS))
		{
			return "Gateway Dirt Nationals";
		}

		if (levelName.Equals(DirtTrackinConstants.THE_CLIP))
		{
			return "The Clip";
		}

		if (levelName.Equals(DirtTrackinConstants.SNIPER_SPEEDWAY))
		{
			return "Sniper Speedway";
		}

		if (levelName.Equals(DirtTrackinConstants.CUSHION_PUSHIN_RACEWAY))
		{
			return "Cushin' Pushin Raceway";
		}

		if (levelName.Equals(DirtTrackinConstants.SLIDE_JOB_CITY))
		{
			return "Slide Job City";
		}

		if (levelName.Equals(DirtTrackinConstants.DOWN_UNDER_SPEEDWAY))
		{
			return "Down Under Speedway";
		}

        // Theres no match so log it out and then just return the input value.
        UnityEngine.Debug.LogWarning(string.Format("RaceHelpers.BeautifyTrackName() - No nice name found for {0}.", levelName));

        return levelName;
    }

    /// <summary>
    /// Uses repeated selection: each of count passes finds the smallest remaining time, records it,
    /// then overwrites it in the caller's array with infinity so later passes skip it. Example:
    /// [61.2, 59.8, 60.5] with count 2 gives lap 2 at 59.8, then lap 3 at 60.5, leaving the array
    /// as [61.2, infinity, infinity]. Unlike GetFastestLap, zero entries are not skipped.
    /// </summary>
    public static System.Collections.Generic.List<BestLapItem> GetBestLaps(int count, float[] lapTimes)
    {
        var result = new System.Collections.Generic.List<BestLapItem>(count);

        for (var i = 0; i < count; i++)
        {
            var timeToReplace = float.PositiveInfinity;
            var indexOfSmallest = -1;

            for (var j = 0; j < lapTimes.Count(); j++)
            {
                if (lapTimes[j] < timeToReplace)
                {
                    timeToReplace = lapTimes[j];
                    indexOfSmallest = j;
                }
            }

            // Sometimes the data fed in is invalid so wrong.. It's the result of having mismatched 
            // lap time arrays if the race data is invalid...
            if (indexOfSmallest < 0)
            {
                // Reached when count exceeds the array length or the remaining entries are
                // infinity or NaN. That pass adds nothing, so the result holds fewer than count
                // items.
                UnityEngine.Debug.Log(string.Format("Asking for {0} laps from {1}", count, lapTimes.Length));
                UnityEngine.Debug.LogError(string.Format("Current smallest lap time index is incorrect => {0}", indexOfSmallest));
            }
            else
            {
                result.Add(new BestLapItem()
                {
                    lapNumber = indexOfSmallest + 1,
                    lapTime = lapTimes[indexOfSmallest]
                });

                // This write changes the caller's array; pass a copy if the original times are
                // still needed.
                lapTimes[indexOfSmallest] = float.PositiveInfinity;
            }
        }

        return result;
    }

    /// <summary>
    /// Checks case-sensitive substrings in order, so the first match wins. Names matching none fall
    /// back to LateModel with a warning.
    /// </summary>
    public static DirtTrackinConstants.CarType GetCarTypeNameFromString(string name)
    {
        if (name.Contains("Late"))
        {
            return DirtTrackinConstants.CarType.LateModel;
        }

        if (name.Contains("Modified"))
        {
            return DirtTrackinConstants.CarType.Modified;
        }

        if (name.Contains("Street"))
        {
            return DirtTrackinConstants.CarType.StreetStock;
        }

        UnityEngine.Debug.LogWarning(string.Format(
            "DirtTrackinConstants.GetCarTypeNameFromString() - Returning Late model as no valid type found for {0}.", name));
        return DirtTrackinConstants.CarType.LateModel;
    }

    /// <summary>
    /// Order matters because the first contained substring wins. Every check is case-sensitive
    /// except the final one, and unmatched names fall back to FloodplainsSpeedway.
    /// </summary>
    public static DirtTrackinConstants.RaceTrack GetTrackNameFromString(string name)
    {
        if (name.Contains("DirtTrackin"))
        {
            return DirtTrackinConstants.RaceTrack.DirtTrackinMotorplex;
        }

        if (name.Contains("Lucas"))
        {
            return DirtTrackinConstants.RaceTrack.LucasOilSpeedway;
        }

        if (name.Contains("Fairbury"))
        {
            return DirtTrackinConstants.RaceTrack.FairburySpeedway;
        }

        if (name.Contains("Floodplains"))
        {
            return DirtTrackinConstants.RaceTrack.FloodplainsSpeedway;
        }

        if (name.Contains("Brownstown"))
        {
            return DirtTrackinConstants.RaceTrack.Brownstown;
        }

        if (name.Contains("KentuckyLake"))
        {
            return DirtTrackinConstants.RaceTrack.KentuckyLakeSpeedway;
        }

        if (name.Contains("USARaceway"))
        {
            return DirtTrackinConstants.RaceTrack.USARaceway;
        }

        if (name.Contains("AtomicSpeedway"))
        {
            return DirtTrackinConstants.RaceTrack.AtomicSpeedway;
        }

        if (name.Contains("ElbowsUp"))
        {
            return DirtTrackinConstants.RaceTrack.ElbowsUp;
        }

        if (name.Contains("Portsmouth"))
        {
            return DirtTrackinConstants.RaceTrack.Portsmouth;
        }

		if (name.Contains("Gateway"))
		{
			return DirtTrackinConstants.RaceTrack.GatewayDirtNationals;
		}

		if (name.Contains("TheClip"))
		{
			return DirtTrackinConstants.RaceTrack.TheClip;
		}

		if (name.Contains("SniperSpeedway"))
		{
			return DirtTrackinConstants.RaceTrack.SniperSpeedway;
		}

		if (name.Contains("CushionPushinRaceway"))
		{
			return DirtTrackinConstants.RaceTrack.CushionPushinRaceway;
		}

		if (name.Contains("SlideJobCity"))
		{
			return DirtTrackinConstants.RaceTrack.SlideJobCity;
		}

		if (name.IndexOf("DownunderSpeedway", StringComparison.OrdinalIgnoreCase) >= 0)
		{
			return DirtTrackinConstants.RaceTrack.DownUnderSpeedway;
		}

        UnityEngine.Debug.LogWarning(string.Format(
            "DirtTrackinConstants.GetTrackNameFromString() - Returning Floodplains as no valid type found for {0}.", name));
        return DirtTrackinConstants.RaceTrack.FloodplainsSpeedway;
    }

    public static void SetWallFriction()
    {
        // Single-player uses 0.85 dynamic and 0.95 static friction; multiplayer overwrites both
        // with 1. Every collider that references this material sees the change.
        ApplicationManager.Instance.WallPhysicsMaterial.dynamicFriction = 0.85f;
        ApplicationManager.Instance.WallPhysicsMaterial.staticFriction = 0.95f;

        if (ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.MultiPlayer)
        {
            ApplicationManager.Instance.WallPhysicsMaterial.dynamicFriction = 1f;
            ApplicationManager.Instance.WallPhysicsMaterial.staticFriction = 1f;
        }

        UnityEngine.Debug.Log(string.Format("Updated wall friction. Dynamic: {0}. Static: {1}.",
             ApplicationManager.Instance.WallPhysicsMaterial.dynamicFriction,
             ApplicationManager.Instance.WallPhysicsMaterial.staticFriction));
    }


    /// <summary>
    /// Returns null for any car type not listed.
    /// </summary>
    public static string BeautifyCarType()
    {
        switch (ApplicationManager.Instance.CurrentCarType)
        {
            case (DirtTrackinConstants.CarType.LateModel):
                return "Late models";
            case (DirtTrackinConstants.CarType.Modified):
                return "Modifieds";
            case (DirtTrackinConstants.CarType.StreetStock):
                return "Street stock";
        }

        return null;
    }

    public static void SetCollisionPhysics()
    {
        // Passing true ignores contacts between two Car-layer objects, so cars pass through each
        // other in multiplayer. Any other race mode passes false and restores those contacts.
        var carLayer = UnityEngine.LayerMask.NameToLayer("Car");

        // Ignore car to car collisions when in multiplayer.
        UnityEngine.Physics.IgnoreLayerCollision(carLayer, carLayer, ApplicationManager.Instance.RaceMode == DirtTrackinConstants.RaceMode.MultiPlayer);
    }

    public static string GetStatisticName(DirtTrackinConstants.RaceTrack raceTrackName,
        DirtTrackinConstants.CarType carType)
    {
        // Example: track Brownstown with car type LateModel gives
        // "Brownstown_LateModel_LEADERBOARD_2", using the enum member names.
        return string.Format("{0}_{1}{2}_2", raceTrackName, carType, LEADERBOARD_SUFFIX);
    }

    public static string GetLeaderboardKey()
    {
        return GetStatisticName(ApplicationManager.Instance.ChosenRaceTrack,
            ApplicationManager.Instance.CurrentCarType);
    }

    public static bool IsPrivateRace(Hashtable customRoomProperties)
    {
        // A room counts as private only when both the track id key and the password key are
        // present.
        return customRoomProperties.ContainsKey(DirtTrackinConstants.TRACK_ID) && customRoomProperties.ContainsKey(DirtTrackinConstants.PASSWORD_KEY);
    }

    public static DirtTrackinConstants.RaceTrack GetRaceTrackNameFromCustomData(Hashtable customRoomProperties)
    {
        if (customRoomProperties.ContainsKey(DirtTrackinConstants.TRACK_ID))
        {
            // The stored value must be a boxed int; any other numeric type fails the unboxing
            // cast. The same applies to the car and lap readers below.
            return (DirtTrackinConstants.RaceTrack)(int)customRoomProperties[DirtTrackinConstants.TRACK_ID];
        }

        UnityEngine.Debug.LogError("RaceHelpers.GetRaceTrackNameFromCustomData() - Missing data.");
        // A missing key falls back to the locally chosen track.
        return ApplicationManager.Instance.ChosenRaceTrack;
    }

    public static DirtTrackinConstants.CarType GetCarTypeFromCustomData(Hashtable customRoomProperties)
    {
        if (customRoomProperties.ContainsKey(DirtTrackinConstants.CAR_CATEGORY))
        {
            return (DirtTrackinConstants.CarType)(int)customRoomProperties[DirtTrackinConstants.CAR_CATEGORY];
        }

        UnityEngine.Debug.LogError("RaceHelpers.GetCarTypeFromCustomData() - Missing data.");

        return ApplicationManager.Instance.CurrentCarType;
    }

    public static int GetNumberOfLapsFromCustomData(Hashtable customRoomProperties)
    {
        if (customRoomProperties.ContainsKey(DirtTrackinConstants.NUMBER_OF_LAPS_KEY))
        {
            return (int)customRoomProperties[DirtTrackinConstants.NUMBER_OF_LAPS_KEY];
        }

        UnityEngine.Debug.LogError("RaceHelpers.GetNumberOfLapsFromCustomData() - Missing data.");

        return DirtTrackinConstants.DEFAULT_NUMBER_OF_LAPS_MULTIPLAYER;
    }

    public static string GetTrackPinFromCustomData(Hashtable customRoomProperties)
    {
        if (customRoomProperties.ContainsKey(DirtTrackinConstants.PASSWORD_KEY))
        {
            return (string)customRoomProperties[DirtTrackinConstants.PASSWORD_KEY];
        }

        UnityEngine.Debug.LogError("RaceHelpers.GetTrackPinFromCustomData() - Missing data.");

        // Fallback pin used when the room has no password key.
        return "0000";
    }

    public static string GetFancyTracknameFromCustomData(Hashtable customRoomProperties)
    {
        if (customRoomProperties.ContainsKey(DirtTrackinConstants.TRACK_FRIENDLY_NAME_KEY))
        {
            return (string)customRoomProperties[DirtTrackinConstants.TRACK_FRIENDLY_NAME_KEY];
        }

        UnityEngine.Debug.LogError("RaceHelpers.GetFancyTracknameFromCustomData() - Missing data.");

        return string.Empty;
    }

    public static bool AreThereAnyOpenPublicRaces(System.Collections.Generic.List<RacingRoom> currentRoomList, bool ownedOnly = false)
    {
        if (!PhotonNetwork.connected)
        {
            return false;
        }

        // A disconnected client reports no races, even if the passed list holds rooms.
        return GetAllOpenPublicRaces(currentRoomList, ownedOnly).Count > 0;
    }

    public static bool AreThereAnyOpenPrivateRaces(System.Collections.Generic.List<RacingRoom> currentRoomList)
    {
        if (!PhotonNetwork.connected)
        {
            return false;
        }

        return currentRoomList.Any(racingRoom => racingRoom.IsOpen && IsPrivateRace(racingRoom.CustomRoomProperties));
    }

    public static System.Collections.Generic.List<RacingRoom> GetAllOpenPublicRaces(System.Collections.Generic.List<RacingRoom> currentRoomList, bool ownedOnly = false)
    {
        var racesFound = new System.Collections.Generic.List<RacingRoom>();

        if (!PhotonNetwork.connected)
        {
            return racesFound;
        }

        foreach (var racingRoom in currentRoomList)
        {
            var isTrackOwned = true;

            if (ownedOnly)
            {
                // With ownedOnly set, rooms for tracks the player hasn't bought are dropped.
                isTrackOwned = StoreManagerBase.HasPurchasedTrack(racingRoom.RaceTrackName);
            }

            if (racingRoom.IsOpen && !IsPrivateRace(racingRoom.CustomRoomProperties) && isTrackOwned)
            {
                racesFound.Add(racingRoom);
            }
        }

        return racesFound;
    }

    public static System.Collections.Generic.List<RacingRoom> GetAllOpenPrivateRaces(System.Collections.Generic.List<RacingRoom> currentRoomList)
    {
        var racesFound = new System.Collections.Generic.List<RacingRoom>();

        if (!PhotonNetwork.connected)
        {
            return racesFound;
        }

        racesFound.AddRange(currentRoomList.Where(racingRoom => racingRoom.IsOpen && IsPrivateRace(racingRoom.CustomRoomProperties)));

        return racesFound;
    }

    public static string[] RandomisePlayerIds(System.Collections.Generic.Dictionary<string, RacerProfile> playersInRace)
    {
        // Shuffles a new array of the dictionary's keys, so the dictionary itself is untouched.
        return ShuffleArray(playersInRace.Keys.ToArray());
    }

    private static string[] ShuffleArray(string[] texts)
    {
        for (var i = 0; i < texts.Length; i++)
        {
            var tmp = texts[i];
            // The integer Random.Range excludes its upper bound, so r runs from i to the last
            // index. Each position therefore receives a random pick from the entries not yet
            // placed, in place.
            var r = UnityEngine.Random.Range(i, texts.Length);
            texts[i] = texts[r];
            texts[r] = tmp;
        }
        return texts;
    }
}
