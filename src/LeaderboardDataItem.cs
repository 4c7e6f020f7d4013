using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a leaderboard list; the screens that own it fill the two texts and clone the row as
/// the list grows.
/// </summary>
public class LeaderboardDataItem : MonoBehaviour
{
    public Text NameText;
    public Text BestLapText;
}
