/*
 * Builds names for new race rooms and reads the lap count of a room to join, using the room list
 * and the chosen track and car held by other managers.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class MultiPlayerHelpers : MonoBehaviour
{
    private static int GetNextRoomIndex()
    {
        int maxIndex = 0;
        foreach (RacingRoom room in PhotonNetworkManager.Instance.CurrentRoomList)
        {
            if (room.RaceTrackName == ApplicationManager.Instance.ChosenRaceTrack)
                maxIndex = Mathf.Max(room.RaceIndex, maxIndex);
        }

        // Random.Range with ints excludes the upper bound, so this adds 1 to 4. With listed
        // indices 3 and 7 for this track the result is 8 to 11, and with no matching rooms it is 1
        // to 4.
        int returnValue = maxIndex + Random.Range(1, 5);
        Debug.Log(string.Format("MultiplayerHelpers.GetNextRoomIndex() - Max for {0} is: {1}. Returning: {2}.", ApplicationManager.Instance.ChosenRaceTrack, maxIndex, returnValue));
        return returnValue;
    }

    public static string GetRaceRoomName()
    {
        // Gives track_carType_index; the index scan matches rooms by track only.
        return string.Format("{0}_{1}_{2}", ApplicationManager.Instance.ChosenRaceTrack, ApplicationManager.Instance.CurrentCarType, GetNextRoomIndex());
    }

    public static int GetNumberOfLaps(RacingRoom roomToJoin)
    {
        if (roomToJoin.CustomRoomProperties.ContainsKey(DirtTrackinConstants.NUMBER_OF_LAPS_KEY))
        {
            // The stored value is cast straight to int.
            return (int)roomToJoin.CustomRoomProperties[DirtTrackinConstants.NUMBER_OF_LAPS_KEY];
        }

        return DirtTrackinConstants.DEFAULT_NUMBER_OF_LAPS;
    }
}
