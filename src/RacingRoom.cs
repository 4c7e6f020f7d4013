/*
 * Wraps a Photon RoomInfo for the lobby list: it copies the open state, player counts and custom
 * properties, and gets the track, car type and index by parsing the room name, which FullRoomName
 * rebuilds in the same track_cartype_index form.
 */
using System;
using ExitGames.Client.Photon;
using BrireZo.DirtTrackin;

public class RacingRoom {
    public bool IsOpen;
    public int TotalPlayerCount;
    public int MaxPlayersInRoom;
    public int RaceIndex;
    public DateTime DiscoveredDateTime = DateTime.MinValue;
    public DirtTrackinConstants.CarType RaceType;
    public DirtTrackinConstants.RaceTrack RaceTrackName;

    public Hashtable CustomRoomProperties {
        get; private set;
    }

    public string FullRoomName {
        get { return string.Format("{0}_{1}_{2}", RaceTrackName, RaceType, RaceIndex); }
    }

    public RacingRoom(RoomInfo photonRoomInfo) {
        IsOpen = photonRoomInfo.open;
        MaxPlayersInRoom = photonRoomInfo.maxPlayers;
        TotalPlayerCount = photonRoomInfo.playerCount;
        CustomRoomProperties = photonRoomInfo.customProperties;

        // For a name such as T_Modified_2, part 0 is the track, part 1 the car type (both matched
        // without regard to case) and part 2 the index; a name with fewer parts or unknown values
        // throws.
        string[] splittedName = photonRoomInfo.name.Split('_');
        RaceTrackName = (DirtTrackinConstants.RaceTrack)Enum.Parse(typeof(DirtTrackinConstants.RaceTrack), splittedName[0], true);
        RaceType = (DirtTrackinConstants.CarType)Enum.Parse(typeof(DirtTrackinConstants.CarType), splittedName[1], true);
        RaceIndex = int.Parse(splittedName[2]);
    }

    public override string ToString() {
        return string.Format("{0} - {1} - {2} - {3} -  {4}/{5}. IsOpen: {6}.", FullRoomName, RaceTrackName, RaceType, RaceIndex, TotalPlayerCount, MaxPlayersInRoom, IsOpen);
    }
}
