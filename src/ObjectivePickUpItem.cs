/*
 * Timed pickup objective. Once SetActive shows its ObjectiveCircle and pickup model, Update
 * charges a timer while the circle reports activation and drains it while it does not, updating
 * the progress bar and in-game text as it goes. When the timer passes collectTime, it plays the
 * completion effects, disables the collider if configured to, and reports to MissionController.
 * Awake hides all visuals, localizes the texts and shortens collectTime by the faster-completion
 * skill.
 */
using cymetec.io;
using UnityEngine;
using UnityEngine.UI;

public class ObjectivePickUpItem : MonoBehaviour, IObjectiveHandler {
    public GameObject progressBar;
    public Image progressFill;
    /// <summary>
    /// Seconds of charging required; Awake may reduce this, and GetProgress then divides by the
    /// reduced value.
    /// </summary>
    public float collectTime;
    public bool disableColliderWhenCompleted = true;
    public GameObject pickupObject;
    public GameObject warpEffect;

    public string nameText;

    public string progressText;
    public string displayText;
    public int objectiveExp;
    public AnimationCurve expCurve;

    public int objectiveRankPoints;

    private Color indicatorColor;

    private bool _collected;
    private float _currentCollectTime;
    private bool _isActive;
    private ObjectiveCircle _objectiveCircle;
    private IngameTextHandler _ingameText;
    private string _textProgress;
    private string _textDisplay;

    private void Awake() {
        _collected = false;
        progressBar.SetActive(false);
        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        _isActive = false;
        if (GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id) > 0) {
            // The skill value is the fraction of time removed, so 0.25 turns 8 s into 6 s.
            collectTime *= (1 - GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id, 0));
        }
        _objectiveCircle.gameObject.SetActive(false);
        if (pickupObject != null) {
            pickupObject.SetActive(false);
        }
        _ingameText = GetComponent<IngameTextHandler>();
        _textProgress = Localizer.text(progressText);
        _textDisplay = Localizer.text(displayText);

        // Until both tutorial flags are set, the idle prompt is replaced by the enter-circle hint.
        if (!GameData.Instance.tutorialFirstGameplayCompleted || !GameData.Instance.tutorialSecondGameplayCompleted) {
            _textDisplay = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }
    }

    private void Update() {
        // Does nothing before SetActive or after collection, so this path reports completion only
        // once.
        if (_isActive && !_collected) {
            if (_objectiveCircle.isActivated()) {
                // charging
                _currentCollectTime += Time.deltaTime;

                _ingameText.showText(_textProgress, 0);
                progressBar.SetActive(true);
                progressFill.fillAmount = GetProgress();
                if (_currentCollectTime > collectTime) {
                    // complete
                    if (warpEffect != null) {
                        // The warp effect is instantiated as a child and keeps its local offsets
                        // relative to this object.
                        Instantiate(warpEffect, transform, false);

                    }
                    if (pickupObject != null) {
                        pickupObject.SetActive(false);
                    }
                    progressBar.SetActive(false);
                    _ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 2);
                    _objectiveCircle.Shrink(0);
                    _collected = true;
                    if (disableColliderWhenCompleted) {
                        GetComponent<Collider>().enabled = false;
                    }
                    Animator animator = GetComponentInChildren<Animator>();
                    if (animator) {
                        animator.SetBool("isCompleted", true);
                    }
                    // Unlike DebugFinish, this path passes true and also runs the visual
                    // completion steps.
                    MissionController.Instance.ObjectiveCompleted(this, true);
                }
            } else {
                //not charging
                _ingameText.showText(_textDisplay, 0);
                // Progress drains at the same rate it charges, clamped at 0, so leaving the circle
                // loses time gradually instead of resetting it.
                if (_currentCollectTime > 0) {
                    _currentCollectTime -= Time.deltaTime;
                    _currentCollectTime = Mathf.Max(_currentCollectTime, 0);
                    progressFill.fillAmount = GetProgress();
                }
            }
        }
    }

    public string GetName() {
        return nameText;
    }

    public string GetLocalizedName() {
        return Localizer.text(nameText);
    }

    public void SetActive() {
        _objectiveCircle.gameObject.SetActive(true);
        if (pickupObject != null) {
            pickupObject.SetActive(true);
        }
        _isActive = true;
    }

    public bool IsFinished() {
        return _collected;
    }

    public bool IsActive() {
        return _isActive;
    }

    public float GetProgress() {
        if (_collected) {
            return 1;
        }
        // Raw ratio of charged time to collectTime; 3 s out of 6 s gives 0.5.
        return _currentCollectTime / collectTime;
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
        // The circle shows the same indicator color as the objective.
        _objectiveCircle.SetActiveColor(color);
    }

    public void DebugFinish() {
        _collected = true;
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
        return _objectiveCircle.Radius - 1;
    }

    public Vector3 GetCapturePosition() {
        return _objectiveCircle.transform.position;
    }
}
