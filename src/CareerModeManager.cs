/*
 * Tracks a player's progress through a ladder of nine career series, loaded from PlayFab user data
 * records and saved back through PlayerDataManager. ParseCareerPlayerData must run first, because
 * it builds the per-series score table and the current series and race index that the other
 * methods read. After each race, UpdateResultsForRace adds points and advances the race index. At
 * the twentieth race it promotes the player, marks the career complete or restarts the series,
 * then saves. The getters derive the car type, AI difficulty, track and grid positions from the
 * current series id and its score table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PlayFab;
using PlayFab.ClientModels;

using UnityEngine;

public class CareerModeManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake, so the most recently awoken instance becomes Instance.
	/// </summary>
	private static CareerModeManager _instance;

	#region Public properties and variables

	public static CareerModeManager Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Set to true by CheckIfCompletedCareerMode or by winning the final series; nothing here sets
	/// it back to false.
	/// </summary>
	public bool HasCompletedCareerMode
	{
		get
		{
			return _hasCompletedCareerMode;
		}
		private set
		{
			_hasCompletedCareerMode = value;
		}
	}

	/// <summary>
	/// Maps series ids such as "StreetStock_Easy" to display names; GetSeriesName falls back to the
	/// raw id when a key is absent.
	/// </summary>
	public Dictionary<string, string> SeriesNames;

	#endregion

	#region Private properties and variables

	/// <summary>
	/// Holds the current series id and race index. RaceSeriesIndex is kept as a string and parsed
	/// with int.Parse, so non-numeric text throws FormatException.
	/// </summary>
	public PlayerCareerStatusData PlayerCareerStatusDataInstance;

	/// <summary>
	/// One CareerStageData per series id, keyed in the format GetStageId produces; the current
	/// series is looked up with PlayerCareerStatusDataInstance.SeriesId.
	/// </summary>
	public Dictionary<string, CareerStageData> CareerStagesDataInstance;

	private bool _hasCompletedCareerMode;

	#endregion

	#region Public methods

	private void Awake()
	{
		_instance = this;

		// Keeps this object alive across scene loads, so the career state outlives scene changes.
		DontDestroyOnLoad(gameObject);
	}

	public void ParseCareerPlayerData(Dictionary<string, PlayFab.ClientModels.UserDataRecord> data)
	{
		Debug.Log(string.Format("Found {0} keys in Player data.", data.Count));

		// The table is replaced before it is filled because SeekAndSetDriverDataForEachStage uses
		// Add, which throws on keys left over from an earlier load.
		CareerStagesDataInstance = new Dictionary<string, CareerStageData>();
		
		CheckIfCompletedCareerMode(data);

		SeekAndSetYourCareerStatus(data);

		SeekAndSetDriverDataForEachStage(data);
	}

	/// <summary>
	/// driverPositions is the finishing order with the winner at index 0;
	/// CareerStageData.UpdateResults turns each index into points.
	/// </summary>
	public void UpdateResultsForRace(List<string> driverPositions)
	{
		// If the current series has no entry, one is created on the spot with an empty table, so
		// UpdateResults adds every driver as a new key.
		if (CareerStagesDataInstance.ContainsKey(PlayerCareerStatusDataInstance.SeriesId))
		{
			CareerStageData currentCareerData = CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId];
            
			currentCareerData.UpdateResults(driverPositions);
			currentCareerData.SeriesId = PlayerCareerStatusDataInstance.SeriesId;
            
			Debug.Log(string.Format("UpdateResultsForRace{0} CurrentStageData updating results.", currentCareerData.SeriesId));
			
            CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId].ToString();
		}
		else
		{
			Debug.Log("==> CurrentStageData is null - creating new instance.");
			
			CareerStageData temp = new CareerStageData();
			temp.SeriesId = PlayerCareerStatusDataInstance.SeriesId;
			
			CareerStagesDataInstance.Add(PlayerCareerStatusDataInstance.SeriesId, temp);
			CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId].UpdateResults(driverPositions);

			CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId].ToString();
		}

		// Update and save player data for this series
        int raceIndex = int.Parse(PlayerCareerStatusDataInstance.RaceSeriesIndex);
        Debug.Log("Current race index: " + raceIndex);

        // Race indices run from 0 to 19, so a series has twenty races. For example, index 7
        // becomes 8, while index 19 ends the series instead of advancing.
        if (raceIndex < 19)
        {
            raceIndex++;

            PlayerCareerStatusDataInstance.RaceSeriesIndex = string.Format("{0}", raceIndex);

            Debug.Log("2. Current race index: " + raceIndex);
        }
        else
        {
            Debug.Log(string.Format("You reached end of current career series. You finished at: {0}", GetMyGridPosition()));

            // Grid position 0 means the highest total score in this series.
            if (GetMyGridPosition() == 0)
            {
                Debug.Log("You placed first at END OF THE SERIES. Congrats.");

				// Winning LateModel_Hard completes the career; it is the last series in
				// GetNextSeriesId's order and has no successor.
				if (PlayerCareerStatusDataInstance.SeriesId == GetStageId(DirtTrackinConstants.CarType.LateModel, DirtTrackinConstants.AIDifficultyLevel.Hard))
				{
					Debug.Log("You completed career mode - unlock cool thing here....");

					HasCompletedCareerMode = true;
					PlayerDataManager.Instance.SetCompletedCareerMode();

					UIController.Instance.EndOfRaceUIInstance.EndOfRaceCareerUIInstance.ShowUltimateUnlock();
				}
				else
				{
					Debug.Log(string.Format("You completed series {0} - move onto next one", PlayerCareerStatusDataInstance.SeriesId));

					// On promotion the race index goes back to 0, the series moves up one step,
					// and the new series' table is re-initialised so everyone starts from zero
					// points.
					PlayerCareerStatusDataInstance.RaceSeriesIndex = "0";
					PlayerCareerStatusDataInstance.SeriesId = GetNextSeriesId();

					Debug.Log(string.Format("Your next series is {0}", PlayerCareerStatusDataInstance.SeriesId));

					// The next series key must already be in the table, which
					// ParseCareerPlayerData ensures by creating all nine; otherwise the indexer
					// throws KeyNotFoundException.
					CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId].InitSeries(PlayerCareerStatusDataInstance.SeriesId);

					UIController.Instance.EndOfRaceUIInstance.EndOfRaceCareerUIInstance.ShowYouUnlockedNextSeries();
				}
            }
            else
            {
                Debug.LogWarning(string.Format("You finished all 20 races but didn't place first. You placed {0}. Try again.", GetMyGridPosition()));

                // Failing a series keeps the same series id but restarts at race 0, with every
                // driver from the last race reset to zero points.
                PlayerCareerStatusDataInstance.RaceSeriesIndex = "0";
                
                CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId].ResetScoreData(driverPositions);

                UIController.Instance.EndOfRaceUIInstance.EndOfRaceCareerUIInstance.ShowYouFailedThisSeries();
            }
        }

		// Saves the status together with whichever series is current now, so after a promotion the
		// freshly initialised next series is written rather than the one just finished.
		PlayerDataManager.Instance.SavePlayerData(PlayerCareerStatusDataInstance, CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId]);
	}

    /// <summary>
    /// Passing null makes both seek methods use their defaults: StreetStock_Easy at race 0, with
    /// all nine series freshly initialised. The defaults are then saved, and the completion flag is
    /// left untouched.
    /// </summary>
    public void ResetCareerModeData()
    {
		CareerStagesDataInstance = new Dictionary<string, CareerStageData>();

        SeekAndSetYourCareerStatus(null);

        SeekAndSetDriverDataForEachStage(null);

        PlayerDataManager.Instance.SavePlayerData(PlayerCareerStatusDataInstance, CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId]);
    }

    public string GetSeriesName(string seriesId)
    {
        if (SeriesNames.ContainsKey(seriesId))
        {
            return SeriesNames[seriesId];
        }
        else
        {
            Debug.LogError(string.Format("No Series name found for series id: {0}", seriesId));
            
            return seriesId;
        }
    }

    /// <summary>
    /// Matches substrings of the series id in a fixed order: LateModel, then Modified, then
    /// StreetStock. An id that matches none logs an error and yields StreetStock.
    /// </summary>
    public DirtTrackinConstants.CarType GetCurrentCarType()
    {
        if (PlayerCareerStatusDataInstance.SeriesId.Contains(DirtTrackinConstants.LATE_MODEL))
        {
            return DirtTrackinConstants.CarType.LateModel;
        }

		if (PlayerCareerStatusDataInstance.SeriesId.Contains(DirtTrackinConstants.MODIFIED))
        {
            return DirtTrackinConstants.CarType.Modified;
        }

		if (PlayerCareerStatusDataInstance.SeriesId.Contains(DirtTrackinConstants.STREETSTOCK))
        {
            return DirtTrackinConstants.CarType.StreetStock;
        }

		Debug.LogError("No Car type found for series id " + PlayerCareerStatusDataInstance.SeriesId + ". Returning SS.");

		return DirtTrackinConstants.CarType.StreetStock;
    }

	/// <summary>
	/// Uses the same substring approach for the difficulty part; for example, "Modified_Medium"
	/// yields Medium. Unknown ids fall back to Easy.
	/// </summary>
	public DirtTrackinConstants.AIDifficultyLevel GetCurrentAIDifficulty()
    {
		if (PlayerCareerStatusDataInstance.SeriesId.Contains("Easy"))
        {
            return DirtTrackinConstants.AIDifficultyLevel.Easy;
        }

		if (PlayerCareerStatusDataInstance.SeriesId.Contains("Medium"))
        {
            return DirtTrackinConstants.AIDifficultyLevel.Medium;
        }

		if (PlayerCareerStatusDataInstance.SeriesId.Contains("Hard"))
        {
            return DirtTrackinConstants.AIDifficultyLevel.Hard;
        }

		Debug.LogError("No AI difficulty type found for series id " + PlayerCareerStatusDataInstance.SeriesId + ". Returning Easy.");

        return DirtTrackinConstants.AIDifficultyLevel.Easy;
    }

    /// <summary>
    /// Takes the race index modulo 10, so races 0 to 9 and 10 to 19 use the same track sequence.
    /// For example, index 13 gives track value 3.
    /// </summary>
    public DirtTrackinConstants.RaceTrack GetCurrentRaceTrack()
    {
        int current = int.Parse(PlayerCareerStatusDataInstance.RaceSeriesIndex) % 10;

        return (DirtTrackinConstants.RaceTrack) current;
    }

    /// <summary>
    /// Sorts the current series by descending score. OrderByDescending is stable, so tied drivers
    /// keep their dictionary enumeration order, and a gridPosition at or beyond the driver count
    /// throws from ElementAt.
    /// </summary>
    public string GetDriverNameOnGridPosition(int gridPosition)
    {
        IOrderedEnumerable<KeyValuePair<string, int>> sortedData = CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId].DriverNameAndScore.OrderByDescending(pair => pair.Value);

        return sortedData.ElementAt(gridPosition).Key;
    }

    /// <summary>
    /// Walks the same descending order and returns the zero-based index of the first key that
    /// contains the player tag. For example, scores 30, 25 (player) and 20 give 1. If no key
    /// matches, it returns the driver count, one past the last place.
    /// </summary>
    public int GetMyGridPosition()
    {
        IOrderedEnumerable<KeyValuePair<string, int>> sortedData = CareerStagesDataInstance[PlayerCareerStatusDataInstance.SeriesId].DriverNameAndScore.OrderByDescending(pair => pair.Value);

        int position = 0;
        foreach (KeyValuePair<string, int> p in sortedData)
        {
            if (p.Key.Contains(DirtTrackinConstants.PlayerTag))
            {
                Debug.Log(string.Format("Player tag found. Will place player in position {0}",
                                        position));

                return position;
            }

            position++;
        }

        Debug.LogError(string.Format("Player tag not found while looking in database. Will place player in position {0}",
                                     position));

        return position;
    }
	#endregion

	#region Private methods

	/// <summary>
	/// Only checks whether the completion key is present, not its value; if the key is absent, the
	/// flag keeps its current value.
	/// </summary>
	private void CheckIfCompletedCareerMode(Dictionary<string, PlayFab.ClientModels.UserDataRecord> data)
    {
        if (data.ContainsKey(DirtTrackinConstants.CompletedCareerMode))
        {
            HasCompletedCareerMode = true;

			Debug.Log(string.Format("CheckIfCompletedCareerMode data found. - Unlock car customisation feature."));
        }
        else
        {
			Debug.Log(string.Format("CheckIfCompletedCareerMode data not found. - Car customisation feature should be locked."));
        }
    }

	/// <summary>
	/// A stored status is deserialized from the record's JSON value. With null data or a missing
	/// key, the player starts at StreetStock_Easy, race 0.
	/// </summary>
	private void SeekAndSetYourCareerStatus(Dictionary<string, PlayFab.ClientModels.UserDataRecord> data)
	{
		if (data != null && data.ContainsKey(DirtTrackinConstants.CareerStatusDataKey))
		{
			PlayerCareerStatusDataInstance = PlayerCareerStatusData.DeserializeFromJson(data[DirtTrackinConstants.CareerStatusDataKey].Value);

			Debug.Log(string.Format("PlayerCareerStatusData data found - {0}", PlayerCareerStatusDataInstance.ToString()));
		}
		else
		{
			PlayerCareerStatusDataInstance = new PlayerCareerStatusData();
            PlayerCareerStatusDataInstance.RaceSeriesIndex = "0";
            PlayerCareerStatusDataInstance.SeriesId = GetStageId(DirtTrackinConstants.CarType.StreetStock, DirtTrackinConstants.AIDifficultyLevel.Easy);

            Debug.LogWarning(string.Format("PlayerCareerStatusData data not found - setting defaults: {0}", PlayerCareerStatusDataInstance.ToString()));
		}
	}

    private void SeekAndSetDriverDataForEachStage(Dictionary<string, PlayFab.ClientModels.UserDataRecord> data)
    {
        // Builds all nine series by casting the integers 0 to 2 to each enum and passing them
        // through GetStageId to form the keys.
        for (int carTypeEnum = 0; carTypeEnum < 3; carTypeEnum++)
        {
			for (int aiDiffEnum = 0; aiDiffEnum < 3; aiDiffEnum++)
	        {
                string seriesKey = GetStageId((DirtTrackinConstants.CarType) carTypeEnum, (DirtTrackinConstants.AIDifficultyLevel) aiDiffEnum);
                
				// Stored entries are added under the SeriesId inside their JSON, not under
				// seriesKey. Series with no stored data get a fresh InitSeries table holding the
				// player and that series' roster at zero.
				if (data != null && data.ContainsKey(seriesKey))
	            {
	                Debug.Log(string.Format("Found data for stage: {0}.", seriesKey));
	
	                CareerStageData tempData = CareerStageData.DeserializeFromJson(data[seriesKey].Value);
	
	                Debug.Log(string.Format("CareerStageData {0} - {1}", seriesKey, tempData.ToString()));
	
	                CareerStagesDataInstance.Add(tempData.SeriesId, tempData);
	            }
	            else
                {
                    CareerStageData startSeriesData = new CareerStageData();
                    startSeriesData.InitSeries(seriesKey);

                    CareerStagesDataInstance.Add(seriesKey, startSeriesData);
                }
	        }   
        }
	}

	/// <summary>
	/// Joins the two enum names with an underscore; for example, Modified and Hard give
	/// "Modified_Hard". CareerStageData.GetDriversForSeries matches these exact strings.
	/// </summary>
	private string GetStageId(DirtTrackinConstants.CarType carType, DirtTrackinConstants.AIDifficultyLevel aiDifficulty)
    {
        return string.Format("{0}_{1}", carType, aiDifficulty);
    }

    /// <summary>
    /// Steps from Easy to Medium to Hard within a car type, then moves from Hard to the next car
    /// type's Easy: StreetStock, then Modified, then LateModel. LateModel_Hard has no successor and
    /// yields an empty string, which UpdateResultsForRace avoids by handling that series before
    /// calling here.
    /// </summary>
    private string GetNextSeriesId()
    {
        DirtTrackinConstants.CarType carType = GetCurrentCarType();
        DirtTrackinConstants.AIDifficultyLevel aiDifficulty = GetCurrentAIDifficulty();

		switch(aiDifficulty)
        {
            case DirtTrackinConstants.AIDifficultyLevel.Easy:
                    return GetStageId(carType, DirtTrackinConstants.AIDifficultyLevel.Medium);

            case DirtTrackinConstants.AIDifficultyLevel.Medium:
                    return GetStageId(carType, DirtTrackinConstants.AIDifficultyLevel.Hard);

            case DirtTrackinConstants.AIDifficultyLevel.Hard:
                switch (carType)
                {
                    case DirtTrackinConstants.CarType.StreetStock:
                            return GetStageId(DirtTrackinConstants.CarType.Modified, DirtTrackinConstants.AIDifficultyLevel.Easy);

                    case DirtTrackinConstants.CarType.Modified:
                            return GetStageId(DirtTrackinConstants.CarType.LateModel, DirtTrackinConstants.AIDifficultyLevel.Easy);

                    default:
                    Debug.LogError(string.Format("Should never get here. Car Type: {0}. Difficulty: {1}",
                                                 carType,
                                                 aiDifficulty));

                    return string.Empty;
                }
            
            default:
                Debug.LogError(string.Format("Should never get here. Car Type: {0}. Difficulty: {1}",
                                             carType,
                                             aiDifficulty));
                
                return string.Empty;
        }
    }

	#endregion
}
