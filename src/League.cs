using System;
using UnityEngine;

/// <summary>
/// One league of the local leaderboards: its look, how long a tournament lasts, the ghost rivals'
/// profiles and the rewards by place.
/// </summary>
[Serializable]
public class League
{
    [Tooltip("Localization key")]
    public string name;
    public Sprite icon;
    public Sprite iconSmall;
    public float durationInDays;
    public LeagueGhostProfile[] profiles;
    public LeagueReward[] rewards;
}
