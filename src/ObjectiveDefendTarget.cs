/*
 * Runs a defend objective: the target cannot die until the player first enters the
 * ObjectiveCircle, after which a timer runs to defendTime while an EnemySpawner is active and the
 * target's HealthHandler can be killed. Awake raises the target's max health by difficulty and a
 * passive skill and shortens defendTime by another skill. Update moves through waiting, running,
 * finished and failed states, reporting completion or failure to the mission controller once,
 * guarded by _finishedPlayed. IsTargetedByEnemies is true only while the timer runs and the
 * outcome is still open.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObjectiveDefendTarget : MonoBehaviour, IObjectiveHandler {
    public float defendTime;
    public Image timerProgressFill;
    public Image progressBase;
    public Image healthBase;
    public string displayedText;

    public int objectiveExp;
    public AnimationCurve expCurve;
    public int objectiveRankPoints;

    private float currentDefendTime = 0;
    private bool _isDefendTimerOn = false;
    private Color _indicatorColor;
    private HealthHandler _healthHandler;
    private EnemySpawner _spawner;
    private bool _finishedPlayed = false;
    private Hashtable _scaleArgs;
    private bool _isActive = false;
    private ObjectiveCircle _objectiveCircle;
    private IngameTextHandler _ingameText;
    private string _textDefending;
    private AttackTarget _attackTarget;

    void Awake()
    {
        _isDefendTimerOn = false;
        _healthHandler = GetComponent<HealthHandler>();
        // God mode keeps the target alive before the player has started the defence; Update lifts
        // it when the timer starts.
        _healthHandler.setGodMode(true);
        _attackTarget = GetComponent<AttackTarget>();
        _healthHandler.increaseMaxHealth(GameData.Instance.getDamageDifficultyMultiplier());
        if (GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveObjectiveHealthIncreased.Id) > 0) {
            // With the health skill learned, the skill value plus one is passed, so a value of 0.5
            // passes 1.5.
            _healthHandler.increaseMaxHealth(GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveObjectiveHealthIncreased.Id) + 1);
        }

        if (GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id) > 0) {
            defendTime *= (1f - GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id));
        }

        timerProgressFill.fillAmount = 0;
        _spawner = GetComponent<EnemySpawner>();
        _spawner.setActive(false);
        _scaleArgs = new Hashtable();
        _scaleArgs.Add("easeType", iTween.EaseType.spring);
        _scaleArgs.Add("y", 2.0f);
        _scaleArgs.Add("time", 0.5f);
        _scaleArgs.Add("islocal", true);

        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        _objectiveCircle.gameObject.SetActive(false);
        healthBase.gameObject.SetActive(false);
        progressBase.gameObject.SetActive(false);
        _ingameText = GetComponent<IngameTextHandler>();
        _textDefending = Localizer.text("OBJECTIVE_DEFENDING");
    }
    public bool IsFinished()
    {
        return currentDefendTime >= defendTime;
    }
    public bool isFailed()
    {
        if (!_healthHandler) // when lvl is finished, remove health handler
        {
            return false;
        }
        return _healthHandler.isDead();
    }

    public bool IsTargetedByEnemies()
    {
        return _isDefendTimerOn && !IsFinished() && !isFailed();
    }

    public float GetProgress()
    {
        // Not capped; it reaches 1 when the timer meets defendTime.
        return currentDefendTime / defendTime;
    }

    /// <summary>
    /// Runs 1.5 seconds after the outcome: flattens the progress and health bars with the shared
    /// args, now with y set to 0, and hides the text.
    /// </summary>
    IEnumerator hideProgress()
    {
        yield return new WaitForSeconds(1.5f);
        _scaleArgs["y"] = 0;
        iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
        iTween.ScaleTo(healthBase.gameObject, _scaleArgs);
        _ingameText.hideText();
    }
    void Update()
    {
        // After the finishing frame, which also switches the spawner off below, Update does
        // nothing more.
        if (_isActive && !IsFinished())
        {
            // The timer starts the first time the player enters the circle and keeps running even
            // if the player leaves, since the circle is not checked again.
            if (!_isDefendTimerOn && _objectiveCircle.isActivated())
            {
                _isDefendTimerOn = true;
                _healthHandler.setGodMode(false);
                _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_DEFEND"));
            }
            if (_isDefendTimerOn)
            {
                _ingameText.setText(_textDefending);
                currentDefendTime += Time.deltaTime;
                // With defendTime 30, 12 seconds of defence give a fill of 0.4.
                timerProgressFill.fillAmount = currentDefendTime / defendTime;
            }

            if (IsFinished())
            {
                if (!_finishedPlayed)
                {
                    // Dropping the HealthHandler reference makes isFailed return false from now
                    // on, so a later death cannot fail a finished objective.
                    _healthHandler = null;
                    _finishedPlayed = true;
                    // Lowers the AttackTarget's default priority to 0 once the defence is won.
                    _attackTarget.defaultPriority = 0;
                    timerProgressFill.color = ListConfig<ColorSpecs, ColorIds>.getSpecs(ColorIds.COLOR_COMPLETED).color;
                    _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_COMPLETE"), 2);
                    iTween.ScaleFrom(timerProgressFill.gameObject, _scaleArgs);
                    StartCoroutine(hideProgress());
                    _objectiveCircle.Shrink();
                    Animator anim = GetComponentInChildren<Animator>();
                    if (anim) {
                        anim.SetBool("isCompleted", true);
                    }
                    MissionController.Instance.ObjectiveCompleted(this, true);
                }
            }
            else if (isFailed())
            {
                // The failure text is shown on every failed frame, but the hide and the report
                // happen only once.
                _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_FAILED"), 2);
                if (!_finishedPlayed)
                {
                    _finishedPlayed = true;
                    StartCoroutine(hideProgress());
                    MissionController.Instance.ObjectiveFailed(this);
                }
            }

            
            // Spawning runs only while the timer is on and the objective is not finished.
            if (!IsFinished() && _isDefendTimerOn) {
                _spawner.setActive(true);
            }
            else {
                _spawner.setActive(false);
            }
        }
    }

    public string GetName()
    {
        return displayedText;
    }
    public string GetLocalizedName()
    {
        return Localizer.text(displayedText);
    }
    public void SetActive()
    {
        _isActive = true;
        _objectiveCircle.gameObject.SetActive(true);
        healthBase.gameObject.SetActive(true);
        progressBase.gameObject.SetActive(true);
        _ingameText.showText(Localizer.text(displayedText));
    }
    public bool IsActive()
    {
        return _isActive;
    }
    public bool HasSpawnPosition()
    {
        return true;
    }
    public Color GetColor()
    {
        return _indicatorColor;
    }
    public void SetColor(Color color)
    {
        _indicatorColor = color;
        _objectiveCircle.SetActiveColor(color);
    }
    public void DebugFinish()
    {
        // Because Update skips finished objectives, setting the time to defendTime means the
        // completion effects are not played; only the report is made.
        _isDefendTimerOn = true;
        currentDefendTime = defendTime;
        MissionController.Instance.ObjectiveCompleted(this, false);
    }
    public bool ShowIndicatorArrow()
    {
        return true;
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
        return _objectiveCircle.Radius - 1;
    }
    public Vector3 GetCapturePosition()
    {
        return _objectiveCircle.transform.position;
    }
}
