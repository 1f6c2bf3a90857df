/*
 * Runs a two-phase objective. While active, Update averages the child ShieldDisabler progress,
 * turns the EnemySpawner on at the first progress, and fades the shield material each time the
 * number of unfinished disablers changes. Once none remain, the shield prefab is hidden and the
 * bomb circle appears; time spent in that circle builds up plant time, and leaving it drains that
 * time. When plant time reaches plantBombTime, a bomb spawns at the player and a chain of
 * coroutines explodes the target, reports completion to MissionController, then shrinks the
 * progress bar. Awake must run before SetActive and SetColor, because they use the disablers and
 * circle it finds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///     This objective requires the pioneer to disable shield points
///     and then to destroy the shield generator with the bomb.
/// </summary>
public class ObjectiveDisableShield : MonoBehaviour, IObjectiveHandler
{
    public float captureTimeSeconds;
    public Image questProgress;
    public Image progressBase;
    public GameObject shieldPrefab;
    public float plantBombTime;
    public MeshRenderer shieldMeshRenderer;
    public GameObject objectToDestroy;
    public int objectiveExp;
    public AnimationCurve expCurve;

    public int objectiveRankPoints;
    private EnemySpawner _spawner;
    private bool _spawnerActivated;

    private ObjectiveCircle _objectiveCircle;
    private bool _isActive;

    private bool _shieldDownComplete;
    private bool _objectiveComplete;
    private float _currentPlantBombTime;
    private Material _shieldMaterial;
    private Hashtable _scaleArgs;
    private GameObject _player;
    private Color _indicatorColor;

    private int _prevFrameActiveDisablers;

    private IngameTextHandler _ingameText;
    private string _textPlant;
    private string _textPlanting;

    private ShieldDisabler[] shieldDisablers;

    // Use this for initialization
    private void Awake()
    {
        questProgress.fillAmount = 0;
        // A learned faster-completion skill scales capture time down by its value; for example, a
        // value of 0.2 turns 10 seconds into 8.
        if (GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id) > 0)
        {
            captureTimeSeconds *=
                1 -
                GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveFasterObjectiveCompletion.Id, 0);
        }
        progressBase.gameObject.SetActive(false);
        _ingameText = GetComponent<IngameTextHandler>();
        _textPlant = Localizer.text("OBJECTIVE_PLANT_BOMB");
        _textPlanting = Localizer.text("OBJECTIVE_PLANTING_BOMB");
        // Disablers are collected from the children once; their order decides which one
        // GetCaptureRange and GetCapturePosition point at.
        shieldDisablers = GetComponentsInChildren<ShieldDisabler>();
        _objectiveCircle = GetComponentInChildren<ObjectiveCircle>();
        // The bomb circle stays hidden until every disabler is complete.
        _objectiveCircle.gameObject.SetActive(false);
        // Reading .material gives this renderer its own material instance, so the fading in Update
        // changes only this shield.
        _shieldMaterial = shieldMeshRenderer.material;
        // Starting at the disabler count means the first fade happens only when a disabler
        // completes.
        _prevFrameActiveDisablers = shieldDisablers.Length;
        // Shared with hideProgress, which sets y to 0 to shrink the bar with the same easing.
        _scaleArgs = new Hashtable
        {
            {"easeType", iTween.EaseType.easeInOutCubic},
            {"y", 2f},
            {"time", 0.5f},
            {"islocal", true}
        };
        _player = LevelController.Instance.player;
        _spawner = GetComponent<EnemySpawner>();
        // Enemies stay off until some disabler shows progress.
        _spawner.setActive(false);
        _spawnerActivated = false;
    }

    private IEnumerator hideProgress()
    {
        yield return new WaitForSeconds(1.5f);
        _scaleArgs["y"] = 0;
        iTween.ScaleTo(progressBase.gameObject, _scaleArgs);
        _ingameText.hideText();
    }

    private void Start()
    {
        for (int i = 0; i < shieldDisablers.Length; i++)
        {
            shieldDisablers[i].SetColor(GetColor());
        }
    }

    // Update is called once per frame
    private void Update()
    {
        if (_isActive)
        {
            float wholeProgress = 0;
            // The guard avoids dividing by zero when there are no disablers; the average is used
            // only to start the spawner.
            if (shieldDisablers.Length > 0)
            {
                for (int i = 0; i < shieldDisablers.Length; i++)
                {
                    wholeProgress += shieldDisablers[i].GetProgress();
                }
                wholeProgress /= shieldDisablers.Length;
                // Any progress at all, for example 0.1 on one of four disablers (average 0.025),
                // starts the spawner, and the flag keeps it from being started again.
                if (wholeProgress > 0 && !_spawnerActivated)
                {
                    _spawnerActivated = true;
                    _spawner.setActive(true);
                }
            }

            // Each change in the unfinished count lowers alpha by 0.2 and cuts rim by a quarter;
            // if two disablers complete in the same frame, the step is applied only once.
            if (getNumberOfActiveDisablers() != _prevFrameActiveDisablers)
            {
                Color tmpColor = _shieldMaterial.GetColor("_Color");
                tmpColor.a -= 0.2f;
                float rim_tmp = _shieldMaterial.GetFloat("_Rim");
                rim_tmp *= 0.75f;
                _shieldMaterial.SetColor("_Color", tmpColor);
                _shieldMaterial.SetFloat("_Rim", rim_tmp);
                _prevFrameActiveDisablers = getNumberOfActiveDisablers();
            }
            // Latches once: hides the shield and shows the progress bar and the bomb circle.
            if (isShieldDisabled() && !_shieldDownComplete)
            {
                progressBase.gameObject.SetActive(true);
                _objectiveCircle.gameObject.SetActive(true);
                shieldPrefab.SetActive(false);
                _shieldDownComplete = true;
            }
            if (_shieldDownComplete && !_objectiveComplete)
            {
                if (_objectiveCircle.isActivated())
                {
                    _ingameText.setText(_textPlanting, true);
                    // Time inside the circle counts up; leaving it counts down but never below
                    // zero, so progress decays instead of resetting.
                    _currentPlantBombTime += Time.deltaTime;
                    if (_currentPlantBombTime >= plantBombTime)
                    {
                        _objectiveComplete = true;
                        // Disabling the collider, shrinking the circle and stopping the spawner
                        // end interaction; _objectiveComplete keeps this block from running again.
                        gameObject.GetComponent<CapsuleCollider>().enabled = false;
                        _objectiveCircle.Shrink(0f);
                        _spawner.setActive(false);
                        StartCoroutine(delayedDestroyAnimation());
                        // The bomb is parented to this object but placed at the player's position.
                        GameObject Bomb =
                            Instantiate(Resources.Load("Prefabs/LevelPieces/Objectives/bomb"), transform) as GameObject;
                        Bomb.transform.position = _player.transform.position;
                        _ingameText.setText(Localizer.text("OBJECTIVE_DETONATING"), true);
                    }
                }
                else
                {
                    _ingameText.setText(_textPlant, true);
                    _currentPlantBombTime -= Time.deltaTime;
                    _currentPlantBombTime = Mathf.Max(0, _currentPlantBombTime);
                }

                // For example, 1.5 of 3 seconds fills the bar to 0.5; in the completing frame the
                // value can pass 1.
                questProgress.fillAmount = _currentPlantBombTime/plantBombTime;
            }
        }
    }


    private IEnumerator delayedDestroyAnimation()
    {
        // The 1.5 second wait leaves the bomb in place before the explosion, the deactivation of
        // objectToDestroy and the completion report.
        yield return new WaitForSeconds(1.5f);
        GameObject Explosion =
            Instantiate(Resources.Load("Prefabs/Particles/ScaleableExplosion"), transform) as GameObject;
        Explosion.transform.localPosition = Vector3.zero;
        objectToDestroy.SetActive(false);
        MissionController.Instance.ObjectiveCompleted(this, true);
        _ingameText.showText(Localizer.text("OBJECTIVE_COMPLETE"), 0f);
        StartCoroutine(hideProgress());
    }

    public string GetName()
    {
        return "OBJECTIVE_DESTROY_FACTORY";
    }

    public string GetLocalizedName()
    {
        return Localizer.text("OBJECTIVE_DESTROY_FACTORY");
    }

    public void SetActive()
    {
        for (int i = 0; i < shieldDisablers.Length; i++)
        {
            shieldDisablers[i].SetActive();
        }
        _ingameText.showText(Localizer.text("OBJECTIVE_DISABLE_SHIELD"), 0f);
        _isActive = true;
    }

    public bool IsFinished()
    {
        // Reaches 1 only when every disabler is complete and plant time has filled; with no
        // disablers, plant time alone gives at most 0.25.
        return GetProgress() >= 1f;
    }

    public bool IsActive()
    {
        return _isActive;
    }

    /// <summary>
    /// The disablers make up 75% and planting makes up 25% of progress. Each disabler's share is
    /// divided by the disabler count, so the disablers give their whole 75% when all are done.
    /// </summary>
    public float GetProgress()
    {
        float progress = 0;
        for (int i = 0; i < shieldDisablers.Length; i++)
        {
            progress += shieldDisablers[i].GetProgress()/shieldDisablers.Length;
        }
        progress *= 0.75f;
        // Example: two disablers at 1 and 0.5 give 0.75 × 0.75 = 0.5625; plant time of 1.5 of 3
        // seconds adds 0.125, for a total of 0.6875.
        progress += ((_currentPlantBombTime/plantBombTime)*0.25f);
        return progress;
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
        // Needs the circle found in Awake, so it must be called after Awake.
        _objectiveCircle.SetActiveColor(color);
        for (int i = 0; i < shieldDisablers.Length; i++)
        {
            shieldDisablers[i].SetColor(color);
        }
    }

    private bool isShieldDisabled()
    {
        // Also true when there are no disablers, so the bomb phase starts on the first active
        // frame.
        return getNumberOfActiveDisablers() == 0;
    }

    private int getNumberOfActiveDisablers()
    {
        int activeDisablersCount = 0;
        for (int i = 0; i < shieldDisablers.Length; i++)
        {
            if (!shieldDisablers[i].IsCompleted())
            {
                activeDisablersCount++;
            }
        }
        return activeDisablersCount;
    }

    public void DebugFinish()
    {
        // A large plant time pushes GetProgress past 1, so IsFinished reports done.
        _currentPlantBombTime = 9999f;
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
        // Points the capture at the first unfinished disabler in child order and falls back to the
        // bomb circle; in both cases the radius is reduced by 1.
        for (int i = 0; i < shieldDisablers.Length; i++)
        {
            if (!shieldDisablers[i].IsCompleted())
            {
                return shieldDisablers[i].objectiveCircle.Radius - 1;
            }
        }
        return _objectiveCircle.Radius - 1;
    }

    public Vector3 GetCapturePosition()
    {
        for (int i = 0; i < shieldDisablers.Length; i++)
        {
            if (!shieldDisablers[i].IsCompleted())
            {
                return shieldDisablers[i].objectiveCircle.transform.position;
            }
        }
        return _objectiveCircle.transform.position;
    }
}
