/*
 * Serializable data edited in the inspector: reward tiers and simulated-opponent profiles per
 * league, plus a ScriptableObject asset holding the league start hour and the list of leagues.
 */
using UnityEngine;

[System.Serializable]
public class LeagueReward
{
    /// <summary>
    /// Tiers are read in order, each covering the next placesAwarded ranks.
    /// </summary>
    public int placesAwarded;
    public bool promoteToNextLeague;
    public int coins;
    public LeagueChest[] chests;
}

[System.Serializable]
public class LeagueGhostProfile
{
    public float profileWeight;
    public float playingHoursFrom;
    public float playingHoursTo;
    public int numberOfSessions;
    [Tooltip("Session Interval in Minutes")]
    public float sessionIntervalMin;
    [Tooltip("Session Interval in Minutes")]
    public float sessionIntervalMax;
    public int sessionScoreMin;
    public int sessionScoreMax;
    public int scoreAligment;
}

[CreateAssetMenu(fileName = "LeaderboardsConfig", menuName = "Config/LeaderboardsConfig")]
public class LeaderboardsConfig : ScriptableObject {


    public float leagueStartHour;
    public League[] leagues;
   
}
