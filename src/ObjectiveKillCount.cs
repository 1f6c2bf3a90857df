/*
 * Counts kills made while this objective is active by adding each frame's change in the session
 * kill total, and reports completion to MissionController once that count reaches killCount. The
 * previous total is recorded every frame, even while inactive, so kills made before activation are
 * not counted.
 */
using UnityEngine;

public class ObjectiveKillCount : MonoBehaviour, IObjectiveHandler
{
    public int killCount;
    public int objectiveExp;
    public AnimationCurve expCurve;
    public int objectiveRankPoints;
    
    private Color _indicatorColor;
    private bool _finishedOverride;
    private bool _isActive;
    private bool _finishConfirmed;

    private int currentKillCount;
    private int previousFrameKillCount;
    
    // Update is called once per frame
    void Update()
    {
        // tracking via delta to avoid issues with the total enemies killed changing outside of this class
        if (_isActive && !_finishConfirmed)
        {
            // Example: session totals of 10 and then 13 add 3.
            var deltaKills =  GameData.Instance.getSessionKillCount() - previousFrameKillCount;
            currentKillCount += deltaKills;
            if (IsFinished())
            {
                // Set once so the completion report is not repeated.
                _finishConfirmed = true;
                MissionController.Instance.ObjectiveCompleted(this, false);
            }
        }

        // Kept outside the guard so the baseline stays current before activation and after
        // completion.
        previousFrameKillCount = GameData.Instance.getSessionKillCount();
    }

    public string GetName()
    {
        return "OBJECTIVE_KILL_X_ENEMIES";
    }

    public string GetLocalizedName()
    {
        string killCountText = Localizer.text("OBJECTIVE_KILL_X_ENEMIES");
        // Replaces the <X> placeholder with the required count.
        killCountText = killCountText.Replace("<X>", killCount.ToString());
        return killCountText;
    }

    public void SetActive()
    {
        _isActive = true;
    }

    public bool IsFinished()
    {
        // The debug override finishes the objective whatever the kill count.
        return _finishedOverride || currentKillCount >= killCount;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    public float GetProgress()
    {
        // Clamped at 1; for example, 7 of 5 kills gives 1.
        return Mathf.Min((float)currentKillCount / (float)killCount, 1f);
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public bool HasSpawnPosition()
    {
        return false;
    }

    public Color GetColor()
    {
        return _indicatorColor;
    }

    public void SetColor(Color color)
    {
        _indicatorColor = color;
    }

    public void DebugFinish()
    {
        _finishedOverride = true;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow()
    {
        return false;
    }

    public int GetObjectiveExp()
    {
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public int GetObjectiveRankPoints()
    {
        return objectiveRankPoints;
    }

    public float GetCaptureRange()
    {
        return 0;
    }

    public Vector3 GetCapturePosition()
    {
        return Vector3.zero;
    }
}
