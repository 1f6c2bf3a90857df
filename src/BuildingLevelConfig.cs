using System;

/// <summary>
/// Player level needed to build a building's level; 0 means none.
/// </summary>
[Serializable]
public class BuildingLevelConfig
{
    public int Level;
    public int MinimumPlayerLevel;
}
