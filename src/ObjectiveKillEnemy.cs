/*
 * Abstract kill objective in which a derived class supplies enemy. SetActive places the enemy at
 * this objective, listens for its death, and parents the objective under it, so GetCapturePosition
 * follows the enemy. On death the objective removes any BossBehaviour, reparents itself under
 * MissionController, drops the health handler and reports completion. Progress is the share of
 * health lost.
 */
using cymetec.io;
using UnityEngine;

public abstract class ObjectiveKillEnemy : MonoBehaviour, IObjectiveHandler {
    public string ObjectiveName;
    public int objectiveExp;
    public AnimationCurve expCurve;

    public int objectiveRankPoints;
    private Color indicatorColor;
    private HealthHandler _enemyHealthHandler;
    private bool _isActive;

    /// <summary>
    /// Derived classes set this, and SetActive dereferences it, so it must be assigned before
    /// activation.
    /// </summary>
    protected GameObject enemy;
    private bool _enemyKilled;

    void enemyKilled() {
        BossBehaviour behaviour = enemy.GetComponent<BossBehaviour>();
        if (behaviour) {
            Destroy(behaviour);
        }
        _enemyKilled = true;
        // Detaches from the dying enemy, so this object stays under MissionController instead.
        transform.SetParent(MissionController.Instance.gameObject.transform);
        _enemyHealthHandler = null;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool isFailed() {
        return false;
    }

    public string GetName() {
        return ObjectiveName;
    }

    public string GetLocalizedName() {
        return Localizer.text(ObjectiveName);
    }

    public virtual void SetActive() {
        enemy.transform.position = transform.position;
        _enemyHealthHandler = enemy.GetComponent<HealthHandler>();
        _enemyHealthHandler.addOnDeathCallback(enemyKilled);
        _isActive = true;
        transform.SetParent(enemy.transform);
    }

    public bool IsFinished() {
        if (_enemyKilled) {
            return true;
        }
        // Before activation, or after the handler has been cleared, only the _enemyKilled flag can
        // finish the objective.
        if (_isActive && _enemyHealthHandler) {
            return _enemyHealthHandler.isDead();
        }
        return false;
    }

    public bool IsActive() {
        return _isActive;
    }

    public float GetProgress() {
        if (_enemyKilled) {
            return 1;
        }
        if (_enemyHealthHandler == null) {
            return 0;
        }
        // Fraction of health lost: 1 minus the current health over the maximum health.
        return 1 - _enemyHealthHandler.getHealth() / _enemyHealthHandler.getMaxHealth();
    }

    public bool IsTargetedByEnemies() {
        return false;
    }

    public bool HasSpawnPosition() {
        return true;
    }

    public Color GetColor() {
        return indicatorColor;
    }

    public void SetColor(Color color) {
        indicatorColor = color;
    }

    public void DebugFinish() {
        _enemyKilled = true;
        if (_enemyHealthHandler != null) {
            _enemyHealthHandler.setHealth(0);
        }
        MissionController.Instance.ObjectiveCompleted(this, false);
    }

    public bool ShowIndicatorArrow() {
        return true;
    }

    public int GetObjectiveExp() {
        // Base exp plus the curve value at the player's level, rounded; for example, 100 plus a
        // curve value of 12.6 gives 113.
        return objectiveExp + Mathf.RoundToInt(expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
    }
    public int GetObjectiveRankPoints() {
        return objectiveRankPoints;
    }

    public float GetCaptureRange() {
        return 3;
    }

    public Vector3 GetCapturePosition() {
        return transform.position;
    }
}
