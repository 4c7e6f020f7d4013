using PlayFab;
using PlayFab.Json;

using UnityEngine;

/// <summary>
/// Instances of this class will hold the overall status data for the player.
/// </summary>
public class PlayerCareerStatusData
{
	#region Public properties and variables

	public string SeriesId;
    public string RaceSeriesIndex;
	
	#endregion

	#region Public methods
	
	/// <summary>
	/// Serializes a PlayerCareerStatusData object to JSON string which is easily stored in PlayFab.
	/// </summary>
	/// <returns>The serialized JSON string.</returns>
	/// <param name="playerCareerStatusData">Status.</param>
	public static string SerializeToJson(PlayerCareerStatusData playerCareerStatusData)
	{
		return PlayFab.Json.JsonWrapper.SerializeObject(playerCareerStatusData, new PlayFabUnityTypesSerializationStrategy());
	}
	
	/// <summary>
	/// Deserializes a JSON string to a PlayerCareerStatusData object.
	/// </summary>
	/// <returns>The deserialized JSON string object.</returns>
	/// <param name="jsonString">Json string.</param>
	public static PlayerCareerStatusData DeserializeFromJson(string jsonString)
	{
		return PlayFab.Json.JsonWrapper.DeserializeObject<PlayerCareerStatusData> (jsonString, new PlayFabUnityTypesSerializationStrategy());
	}
	
	#endregion

	#region Private methods

	public override string ToString()
    {
        return string.Format("Stage Id: {0} - Race index: {1}.", SeriesId, RaceSeriesIndex);
	}

	#endregion
}
