/*
 * Keeps one career series' points table, mapping each driver name or race tag to a running score.
 * The table is seeded from a fixed roster of eight drivers per series plus the player. InitSeries
 * fills it for a fresh series, UpdateResults adds points from a race's finishing order, and
 * ResetScoreData zeroes it for a retry. Instances are converted to and from JSON so
 * CareerModeManager can store them as PlayFab user data.
 */
using System.Collections.Generic;

using PlayFab;
using PlayFab.Json;

using UnityEngine;

/// <summary>
/// Instances of this class will hold the progress data for each stage of career mode data.
/// </summary>
public class CareerStageData
{
    /// <summary>
    /// Uses the key format from CareerModeManager.GetStageId, for example "LateModel_Easy".
    /// </summary>
    public string SeriesId;

    /// <summary>
    /// Maps each driver name or race tag to accumulated points. It is null on a new instance until
    /// InitSeries, UpdateResults or ResetScoreData creates it.
    /// </summary>
    public Dictionary<string, int> DriverNameAndScore;

	private static Dictionary<string, int> _driverNameAndScore;

    #region Private driver data arrays

    /// <summary>
    /// Each roster holds eight names. Some names repeat across series, and each series keeps its
    /// own table.
    /// </summary>
    private readonly string[] _streetStockEasy = new string[]
    {
        "Alden Brooks",
        "Boyd Castellan",
        "Corin Dalby",
        "Dane Ellery",
        "Emmet Farrow",
        "Flint Garvey",
        "Gideon Hale",
        "Hollis Ives",
    };

    private readonly string[] _streetStockMedium = new string[]
    {
        "Alden Brooks",
        "Boyd Castellan",
        "Corin Dalby",
        "Dane Ellery",
        "Emmet Farrow",
        "Flint Garvey",
        "Gideon Hale",
        "Hollis Ives",
    };

    private readonly string[] _streetStockHard = new string[]
    {
        "Alden Brooks",
        "Boyd Castellan",
        "Corin Dalby",
        "Dane Ellery",
        "Emmet Farrow",
        "Flint Garvey",
        "Gideon Hale",
        "Hollis Ives",
    };

    private readonly string[] _modifiedEasy = new string[]
    {
        "Ivor Jessup Jr",
        "Jasper Kettering",
        "Lyle Marsh",
        "Milo Norcross",
        "Ned Oakley",
        "Orrin Pascoe",
        "Percy Quill",
        "Quentin Rowe",
    };

    private readonly string[] _modifiedMedium = new string[]
    {
        "Rufus Stanton",
        "Silas Thorne",
        "Tobias Upton",
        "Uriah Vance",
        "Vernon Wexley",
        "Wade Yardley",
        "Xavier Zell",
        "Abel Ashford",
    };

    private readonly string[] _modifiedHard = new string[]
    {
        "Vernon Wexley",
        "Barnaby Cole",
        "Wade Yardley",
        "Xavier Zell",
        "Abel Ashford",
        "Cyrus Hotshot Drake",
        "RT Eastwick",
        "Darcy Fenwick",
    };

    private readonly string[] _lateModelEasy = new string[]
    {
        "Elias Grove",
        "Fabian Wexley",
        "Garrett Hollister",
        "Harlan Inskip",
        "Jonah Kimber",
        "Lionel Merritt",
        "Monty Nettleton Jr",
        "Nolan Ogilvie",
    };

    private readonly string[] _lateModelMedium = new string[]
    {
        "Otis Pemberton",
        "Preston Quarry",
        "Reuben Sallow",
        "Sterling Tolliver",
        "Rufus Stanton",
        "Terrence Umber",
        "Vaughn Whitlock",
        "Wallace Yeats",
    };

    private readonly string[] _lateModelHard = new string[]
    {
        "Ambrose Blackwood",
        "Bertram Crane",
        "Clement Dunmore",
        "Desmond Elwood",
        "Everett Fairbanks",
        "Fletcher Grange",
        "Gilbert Harrow",
        "Horace Ingram",
    };

    #endregion

    #region Public methods

    /// <summary>
    /// The position in driverPositions is the finishing place. A list of nine tags earns 10, 8, 7,
    /// 6, 5, 4, 3, 2 and 1 points, and a tenth entry would earn 0. Scores accumulate over the
    /// series' twenty races.
    /// </summary>
    public void UpdateResults(List<string> driverPositions)
    {
        if (DriverNameAndScore == null)
        {
            DriverNameAndScore = new Dictionary<string, int>();
        }

        for (int i = 0; i < driverPositions.Count; i++)
        {
            int points           = GetPointsForPosition(i);
            string driverRaceTag = driverPositions[i];

            // Keys are the tags in driverPositions, so they must match the names the table was
            // built with for existing scores to accumulate.
            if (DriverNameAndScore.ContainsKey(driverRaceTag))
            {
                Debug.Log(string.Format("UpdateResults - Driver {0} match - Current score: {1}", driverRaceTag, DriverNameAndScore[driverRaceTag]));

                DriverNameAndScore[driverPositions[i]] += points;

                Debug.Log(string.Format("UpdateResults - Driver {0} match - Updated score: {1}", driverRaceTag, DriverNameAndScore[driverRaceTag]));
            }
            else
            {
                // An unknown tag starts a new entry with this race's points rather than being
                // dropped.
                DriverNameAndScore.Add(driverRaceTag, points);

                Debug.LogError(string.Format("This should not happen as you should be racing with the same drivers.  Driver {0} - Current score: {1}", driverRaceTag, DriverNameAndScore[driverRaceTag]));
            }
        }
    }

    /// <summary>
    /// Rebuilds the table from scratch with the player's name plus the series' eight drivers,
    /// giving nine entries at zero. The player's name must differ from every roster name, because
    /// Add throws ArgumentException on a duplicate key.
    /// </summary>
    public void InitSeries(string seriesId)
    {
        SeriesId = seriesId;

        if (DriverNameAndScore == null)
        {
            DriverNameAndScore = new Dictionary<string, int>();
        }

        DriverNameAndScore.Clear();

        string[] drivers = GetDriversForSeries(seriesId);

        // The player name comes from ApplicationManager's level load variables, so that instance
        // must exist before this runs.
        DriverNameAndScore.Add(ApplicationManager.Instance.IrdsLevelLoadVariablesInstance.playerName, 0);

        for (int i = 0; i < drivers.Length; i++)
        {
            string name = drivers[i];

            DriverNameAndScore.Add(name, 0);
        }
    }

    /// <summary>
    /// Keeps the entrants from the last race but zeroes their points; a duplicate tag in the list
    /// throws from Add.
    /// </summary>
    public void ResetScoreData(List<string> driverPositions)
    {
        if (DriverNameAndScore == null)
        {
            DriverNameAndScore = new Dictionary<string, int>();
        }
        
        DriverNameAndScore.Clear();

        for (int j = 0; j < driverPositions.Count; j++)
        {
            DriverNameAndScore.Add(driverPositions[j], 0);
        }
    }
	
	/// <summary>
	/// Serializes a CareerStageData object to JSON string which is easily stored in PlayFab.
	/// </summary>
	/// <returns>The serialized JSON string.</returns>
	/// <param name="careerStageData">Career stage data.</param>
	public static string SerializeToJson(CareerStageData careerStageData)
	{
		return PlayFab.Json.JsonWrapper.SerializeObject(careerStageData, new PlayFabUnityTypesSerializationStrategy());
	}
	
    /// <summary>
    /// Deserializes a JSON string to a CareerStageData object.
    /// </summary>
    /// <returns>The deserialized JSON string object.</returns>
    /// <param name="jsonString">Json string.</param>
    public static CareerStageData DeserializeFromJson(string jsonString)
    {
        return PlayFab.Json.JsonWrapper.DeserializeObject<CareerStageData>(jsonString, new PlayFabUnityTypesSerializationStrategy());
    }

	/// <summary>
	/// DriverNameAndScore must be non-null here, or the loop throws NullReferenceException.
	/// </summary>
	public override string ToString()
	{
		string message = string.Format("Series Id: {0}\n", SeriesId);

		foreach (KeyValuePair<string, int> pair in DriverNameAndScore)
		{
			message += string.Format("\n Driver: {0} - Score: {1}.", pair.Key, pair.Value);
		}

		return message;
	}

	#endregion
	
    #region Private methods
    
    /// <summary>
    /// Place 0 scores 10, and places 1 to 8 score 8 down to 1. Any other place, including negative
    /// input, scores 0.
    /// </summary>
    private int GetPointsForPosition(int position)
    {
        int points = 0;

        switch (position)
        {
            case 0:
                points = 10;
                break;

            case 1:
                points = 8;
                break;

            case 2:
                points = 7;
                break;

            case 3:
                points = 6;
                break;

            case 4:
                points = 5;
                break;

            case 5:
                points = 4;
                break;

            case 6:
                points = 3;
                break;

            case 7:
                points = 2;
                break;

            case 8:
                points = 1;
                break;

            default:
                points = 0;
                break;
        }

        return points;
    }

    /// <summary>
    /// The case labels must match GetStageId output exactly; any other id logs an error and falls
    /// back to the StreetStock Easy roster.
    /// </summary>
    private string[] GetDriversForSeries(string seriesId)
    {
        switch (seriesId)
        {
            case "StreetStock_Easy":
                return _streetStockEasy;

            case "StreetStock_Medium":
                return _streetStockMedium;

            case "StreetStock_Hard":
                return _streetStockHard;

            case "Modified_Easy":
                return _modifiedEasy;

            case "Modified_Medium":
                return _modifiedMedium;

            case "Modified_Hard":
                return _modifiedHard;

            case "LateModel_Easy":
                return _lateModelEasy;

            case "LateModel_Medium":
                return _lateModelMedium;

            case "LateModel_Hard":
                return _lateModelHard;

            default:
                    Debug.LogError(string.Format("Failed getting drivers for series {0}", seriesId));

                    return _streetStockEasy;
        }
    }

    #endregion
}
