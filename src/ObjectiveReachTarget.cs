/*
 * Return-to-beacon objective. Start caches the player and player-beacon transforms from
 * LevelController, and SetActive allows leaving the beacon and arms the check. Update then
 * finishes the objective once the player comes within 0.5 units of the beacon. Progress stays 0,
 * and no spawn position is offered.
 */
using cymetec.io;
using UnityEngine;

public class ObjectiveReachTarget : MonoBehaviour, IObjectiveHandler {

    public int objectiveExp = 0;
    public AnimationCurve expCurve;
    public int objectiveRankPoints;

    private Color _objectiveColor;
    private bool _isActive;
    private Transform _targetTransform;
    private bool _isFinished;
    private Transform _playerTransform;
    private float _completionDistance;

    /// <summary>
    /// Requires LevelController.Instance, with its player and playerBeacon already set, by the time
    /// Start runs.
    /// </summary>
    protected virtual void Start() {
        _targetTransform = LevelController.Instance.playerBeacon.transform;
        _playerTransform = LevelController.Instance.player.transform;
        _completionDistance = 0.5f;
    }

    protected virtual void Update() {
        // _isFinished limits the completion report to a single call, and the distance is measured
        // to the beacon rather than to this object's position.
        if (_isActive && !_isFinished && Vector3.Distance(_playerTransform.position, _targetTransform.position) < _completionDistance) {
            _isFinished = true;
            MissionController.Instance.ObjectiveCompleted(this, false);
        }
    }

    public string GetName() {
        // Returns the localization key itself, the same key that GetLocalizedName translates.
        return "OBJECTIVE_RETURN_TO_BEACON";
    }

    public string GetLocalizedName() {
        return Localizer.text("OBJECTIVE_RETURN_TO_BEACON");
    }

    public void SetActive() {
        LevelController.Instance.playerBeacon.setAllowLeaving(true);
        _isActive = true;
    }

    public bool IsFinished() {
        return _isFinished;
    }

    public bool IsActive() {
        return _isActive;
    }

    public float GetProgress() {
        return 0;
    }

    public bool IsTargetedByEnemies() {
        return false;
    }

    public bool HasSpawnPosition() {
        return false;
    }

    public Color GetColor() {
        return _objectiveColor;
    }

    public void SetColor(Color color) {
        _objectiveColor = color;
    }

    public void DebugFinish() {
        _isFinished = true;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow() {
        return true;
    }

    public int GetObjectiveExp() {
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }

    public int GetObjectiveRankPoints() {
        return objectiveRankPoints;
    }

    public float GetCaptureRange() {
        return 1;
    }

    public Vector3 GetCapturePosition() {
        return transform.position;
    }
}
