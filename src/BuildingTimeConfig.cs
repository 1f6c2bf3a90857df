using System;

/// <summary>
/// Time that building a level takes: TimeUnitsAmount of TimeUnit (BaseController.TimeUnitToSeconds
/// gives it in seconds).
/// </summary>
[Serializable]
public class BuildingTimeConfig
{
    public int Level;
    public TimeUnit TimeUnit;
    public int TimeUnitsAmount;
}
