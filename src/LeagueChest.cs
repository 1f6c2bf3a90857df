using System;

/// <summary>
/// Chests of one kind in a league reward.
/// </summary>
[Serializable]
public class LeagueChest
{
    public Chest chest;
    public int count;
}
