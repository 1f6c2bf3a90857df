/*
 * Runs a capture-area objective: the player fills a progress bar by standing in the
 * ObjectiveCircle, and an EnemySpawner is active only during those moments. Progress is
 * _activeTime divided by a skill-adjusted capture time, and IsFinished is derived from it rather
 * than stored, so anything that pushes _activeTime to the target ends the objective. Update plays
 * the completion sequence once, guarded by _finishedPlayed: it reports to the mission controller,
 * raises onObjectiveCompleted, disables listed colliders, flags an Animator and later hides the
 * capture object. Update does nothing until SetActive has been called.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObjectiveCaptureArea : MonoBehaviour, IObjectiveHandler {
    public delegate void objCompletedDel();
    /// <summary>
    /// Raised after the mission controller has been told of completion; it is only invoked when
    /// something has subscribed.
    /// </summary>
    public event objCompletedDel onObjectiveCompleted;

    public float captureTimeSeconds;
    public Image questProgress;
    public Image progressBase;
    public GameObject captureGameObject;
    public string ObjectiveName;
    public string captureText;
    public string capturingText;
    public Collider[] collidersDisabledOnComplete;
    /// <summary>
    /// When false, leaving the circle freezes progress instead of draining it.
    /// </summary>
    public bool decreaseProgressWhenLeavingCaptureArea = true;

    public int objectiveExp;
    public AnimationCurve expCurve;
    public int objectiveRankPoints;

    private float _activeTime;
    private float _captureTimeAdjusted;
    private EnemySpawner _spawner;
    private bool _finishedPlayed = false;
    private ObjectiveCircle _objectiveCircle;
    private bool _isActive = false;
    private Color _indicatorColor;
    /// <summary>
    /// One tween argument table shared by the completion pop and the later hide; hideProgress
    /// overwrites its "y" entry with 0, so the pop must already have used the value 2.
    /// </summary>
    private Hashtable _scaleArgs;
    private IngameTextHandler _ingameText;

    private string _textCapture;
    private string _textCapturing;

    void Awake()
    {
        // The skill cuts the time by its value as a fraction: 20 seconds with a value of 0.25
        // becomes 15 seconds.
        _captureTimeAdjusted = captureTimeSeconds;
        string skill = GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id;
        if (GameData.Instance.getSkillLevel(skill) > 0) {
            _captureTimeAdjusted *= (1f - GameData.Instance.getSkillValue(skill));
        }

        questProgress.fillAmount = 0;
        _spawner = GetComponent<EnemySpawner>();
        _spawner.setActive(false);
        _finishedPlayed = false;
        _scaleArgs = new Hashtable();
        _scaleArgs.Add("easeType", iTween.EaseType.spring);
        _scaleArgs.Add("y", 2.0f);
        _scaleArgs.Add("time", 0.5f);
        _scaleArgs.Add("islocal", true);

        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        _objectiveCircle.gameObject.SetActive(false);
        progressBase.gameObject.SetActive(false);
        _ingameText = GetComponent<IngameTextHandler>();
        _textCapture = Localizer.text(captureText);
        _textCapturing = Localizer.text(capturingText);

        if (!GameData.Instance.tutorialFirstGameplayCompleted || !GameData.Instance.tutorialSecondGameplayCompleted)
        {
            _textCapture = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }
    }
    IEnumerator hideProgress()
    {
        yield return new WaitForSeconds(1.5f);
        _scaleArgs["y"] = 0;
        iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
        _ingameText.hideText();
    }
    void Update()
    {
        if (_isActive)
        {
            // IsFinished is rechecked each frame, but _finishedPlayed lets the completion sequence
            // run only on the first finished frame.
            if (IsFinished())
            {
                if (!_finishedPlayed)
                {
                    _finishedPlayed = true;
                    _ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 2);
                    questProgress.color = ListConfig<ColorSpecs, ColorIds>.getSpecs(ColorIds.COLOR_COMPLETED).color;
                    iTween.ScaleFrom(questProgress.gameObject, _scaleArgs);
                    StartCoroutine(hideProgress());
                    _objectiveCircle.Shrink();
                    MissionController.Instance.ObjectiveCompleted(this, true);
                    if (onObjectiveCompleted != null) {
                        onObjectiveCompleted();
                    }
                    for (int i = 0; i < collidersDisabledOnComplete.Length; i++) {
                        collidersDisabledOnComplete[i].enabled = false;
                    }
                    Animator anim = GetComponentInChildren<Animator>();
                    if (anim) {
                        anim.SetBool("isCompleted", true);
                    }
                    if (captureGameObject)
                    {
                        StartCoroutine(delayedDestroy());
                    }
                }
            }
            else
            {
                if (_objectiveCircle.isActivated())
                {
                    _activeTime += Time.deltaTime;
                    // On the frame the time reaches the target the spawner is switched off here,
                    // and the completion sequence follows on the next frame.
                    if (IsFinished()) {
                        _spawner.setActive(false);
                    }
                    else {
                        _spawner.setActive(true);
                    }
                    _ingameText.setText(_textCapturing);
                }
                else
                {
                    _ingameText.setText(_textCapture);
                    _spawner.setActive(false);
                    // Leaving the circle always stops spawning; drained time is clamped at zero,
                    // so progress never goes negative.
                    if (decreaseProgressWhenLeavingCaptureArea) {
                        _activeTime -= Time.deltaTime;
                    }
                    if (_activeTime < 0)
                    {
                        _activeTime = 0;
                    }
                }
                questProgress.fillAmount = GetProgress();
            }
        }
    }

    /// <summary>
    /// The capture object is hidden three seconds after completion rather than at once.
    /// </summary>
    IEnumerator delayedDestroy()
    {
        yield return new WaitForSeconds(3f);
        captureGameObject.SetActive(false);
    }

    public GameObject getGameObject()
    {
        return gameObject;
    }
    public string GetName()
    {
        return ObjectiveName;
    }
    public string GetLocalizedName()
    {
        return Localizer.text(ObjectiveName);
    }
    public void SetActive()
    {
        progressBase.gameObject.SetActive(true);
        _objectiveCircle.gameObject.SetActive(true);
        _isActive = true;
        _ingameText.showText(_textCapture);
    }
    public bool IsFinished()
    {
        return GetProgress() >= 1;
    }
    public bool IsActive()
    {
        return _isActive;
    }
    /// <summary>
    /// With a 15-second adjusted time, 6 seconds inside gives 0.4; the value is not capped at 1.
    /// </summary>
    public float GetProgress()
    {
        return _activeTime / _captureTimeAdjusted;
    }
    public bool IsTargetedByEnemies()
    {
        return false;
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
        // Setting the time one second past the target makes GetProgress exceed 1, so IsFinished
        // reports true immediately.
        _activeTime = _captureTimeAdjusted + 1;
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
        // The capture range is one unit smaller than the circle's radius.
        return _objectiveCircle.Radius - 1;
    }
    public Vector3 GetCapturePosition()
    {
        return _objectiveCircle.transform.position;
    }
}
