/*
 * Stores serializable save records for base building slots and for per-sector difficulty tracking.
 * DifficultyData keeps a running average of mission performance within the current sector.
 * RegisterSectorFinished compares that average with the difficulty manager's target band, counts
 * the sector as good or bad, and resets the average for the next sector.
 * GetPerformanceDifficultyModifier turns those counts into a modifier bounded by the level's
 * difficulty curve value.
 */
using System.Collections.Generic;
using UnityEngine;

#region BaseBuilder

/// <summary>
/// Save database related to base for Player.
/// </summary>
[System.Serializable]
public class BaseBuilderData {
    public double PauseStart;
    public double PauseEnd;
    public List<BaseBuilderSlotData> Slots = new List<BaseBuilderSlotData>();
}

[System.Serializable]
public class BaseBuilderSlotData {
    public int Id;
    public int Tier;
    public int Level;
    public BaseSlotType Type;
    public BaseBuildingType BuildingType;
    public BaseSlotState State;
    public BaseSlotState LastState;

    public double BuildTimeEnd;
    public double LastBuildTimeEnd;

    public double GrindTimeStart;
    public bool IsGrinding;
    public double GrindTimeEnd;
    public double GrindPauseTotal;

    public double GrindStartOverride;
    public double GrindEndOverride;

    public float MaxHealth;
    public float CurrentHealth;
}

#endregion

#region Difficulty

[System.Serializable]
public class DifficultyData
{
    public int CurrentSectorIndex;
    public int CurrentSectorMissionAttempts;
    public float CurrentSectorAveragePerformance;

    public int AmountOfGoodSectors;
    public int AmountOfBadSectors;

    public void RegisterSectorFinished()
    {
        var difficultyManager = GameData.Instance.GetDifficultyManager();
        // A performance exactly on either target bound counts as neither a good nor a bad sector.
        if (CurrentSectorAveragePerformance > difficultyManager.PlayerTargetPerformanceMax)
        {
            AmountOfGoodSectors++;
        } else if (CurrentSectorAveragePerformance < difficultyManager.PlayerTargetPerformanceMin)
        {
            AmountOfBadSectors++;
        }
        CurrentSectorMissionAttempts = 0;
        CurrentSectorAveragePerformance = 0f;
        CurrentSectorIndex++;
    }
    public void RegisterPlayerPerformance(float performance)
    {
        CurrentSectorMissionAttempts++;
        // Incremental mean: the attempt count is already incremented, so the old average is
        // weighted by the previous count; e.g. average 0.6 over 2 attempts plus 0.9 gives (1.2 +
        // 0.9) / 3 = 0.7.
        CurrentSectorAveragePerformance =
            (CurrentSectorAveragePerformance * (CurrentSectorMissionAttempts - 1) + performance) /
            CurrentSectorMissionAttempts;
    }
    public float GetPerformanceDifficultyModifier(int level)
    {
        var difficultyManager = GameData.Instance.GetDifficultyManager();

        var performanceModifier = difficultyManager.GoodSectorPerformanceMultiplier * AmountOfGoodSectors - 
                                  difficultyManager.BadSectorPerformanceMultiplier  * AmountOfBadSectors;

        var curveValue = difficultyManager.getDifficultyCurveValue(level);
        // Limits the modifier to half the curve value either way; e.g. a curve value of 2 bounds
        // it to [-1, 1].
        return Mathf.Clamp(performanceModifier, curveValue * -0.5f, curveValue * 0.5f);
    }
}
#endregion
