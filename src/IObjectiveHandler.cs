using UnityEngine;

/// <summary>
/// A mission objective, as MissionController, LevelGenerator and the objective indicators see it.
/// </summary>
public interface IObjectiveHandler
{
    string GetName();
    string GetLocalizedName();

    void SetActive();
    bool IsActive();
    bool IsFinished();
    float GetProgress();
    void DebugFinish();

    bool HasSpawnPosition();
    bool IsTargetedByEnemies();
    bool ShowIndicatorArrow();

    Color GetColor();
    void SetColor(Color color);

    int GetObjectiveExp();
    int GetObjectiveRankPoints();
}
