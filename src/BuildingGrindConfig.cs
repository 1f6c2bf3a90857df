using System;

/// <summary>
/// What a building grinds at a level: AmountPerTime of its resource every TimeUnitsAmount of
/// TimeUnit.
/// </summary>
[Serializable]
public class BuildingGrindConfig
{
    public int Level;
    public TimeUnit TimeUnit;
    public int TimeUnitsAmount;
    public float AmountPerTime;
}
