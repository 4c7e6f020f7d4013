/*
 * Plain data holder for one player's results at the end of a race.
 */
using UnityEngine;

public class EndOfRaceProfile
{
    public string PlayerId;

    public float BestLapTime;

    public string PlayerUserName;

    public double TotalTimeInSeconds;
}
