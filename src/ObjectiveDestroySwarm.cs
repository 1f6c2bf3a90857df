/*
 * Runs a destroy-the-nest objective in phases: the player enters the ObjectiveCircle to wake the
 * EnemySpawner, kills every spawned enemy, then stands in the circle for bombPlantingTime to plant
 * a bomb. While enemies remain, the bar follows the spawner's own progress; after the last kill it
 * shows the planting timer. Finishing spawns a bomb at the player, and delayedDestroyAnimation
 * then explodes it, swaps the nest for its collapsed version and reports completion. Update stops
 * once _finishedConfirmed is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ObjectiveDestroySwarm : MonoBehaviour, IObjectiveHandler {
    public float bombPlantingTime = 5;
    public Image timerProgressFill;
    public Image progressBase;
    public GameObject nestPrefab;
    public GameObject nestColapsedPrefab;

    public int objectiveExp;
    public AnimationCurve expCurve;
    public int objectiveRankPoints;

    private GameObject _player;
    private EnemySpawner _spawner;
    private Hashtable _scaleArgs;
    private bool _isActive = false;
    private ObjectiveCircle _objectiveCircle;
    /// <summary>
    /// Set once when the spawner reports all enemies dead; from then on the circle means planting,
    /// not fighting.
    /// </summary>
    private bool _enemiesKilledConfirmed = false;
    private bool _finishedConfirmed = false;
    private float _currentBombPlantingTime = 0;
    private Color _indicatorColor;
    private IngameTextHandler _ingameText;

    private string _textPlant;
    private string _textPlanting;
    private string _textLureEnemies;
    private string _textKillEnemies;

    void Awake()
    {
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
        progressBase.gameObject.SetActive(false);
        // The player is cached in Awake, so the level's player must already exist by then.
        _player = LevelController.Instance.player;
        _ingameText = GetComponent<IngameTextHandler>();
        _textPlant = Localizer.text("OBJECTIVE_PLANT_BOMB");
        _textPlanting = Localizer.text("OBJECTIVE_PLANTING_BOMB");
        _textLureEnemies = Localizer.text("OBJECTIVE_LURE_ENEMIES");
        _textKillEnemies = Localizer.text("OBJECTIVE_KILL_ALL_ENEMIES");

        if (!GameData.Instance.tutorialFirstGameplayCompleted || !GameData.Instance.tutorialSecondGameplayCompleted)
        {
            _textLureEnemies = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
            _textPlant = Localizer.text("OBJECTIVE_ENTER_CIRCLE");
        }
    }
    public bool IsFinished()
    {
        return _finishedConfirmed;
    }
    public bool isFailed()
    {
        return false;
    }

    public bool IsTargetedByEnemies()
    {
        return false;
    }

    public float GetProgress()
    {
        // Always the spawner's progress, even during planting, where Update shows the planting
        // timer instead.
        return _spawner.getProgress();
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
        if (_isActive && !_finishedConfirmed) {
            // Written first every frame, then overwritten by the planting branches once enemies
            // are cleared.
            timerProgressFill.fillAmount = GetProgress();
            if (_spawner.areAllEnemiesKilled() && !_enemiesKilledConfirmed)
            {
                // The bar pops once and planting starts from zero after the last kill.
                _enemiesKilledConfirmed = true;
                iTween.ScaleFrom(timerProgressFill.gameObject, _scaleArgs);
                _currentBombPlantingTime = 0;
            }
            if (_objectiveCircle.isActivated())
            {
                if (!_enemiesKilledConfirmed)
                {
                    _ingameText.showText(_textKillEnemies);
                    // Entering the circle turns the spawner on; leaving does not turn it off
                    // again, so the fight goes on outside.
                    _spawner.setActive(true);
                }
                else
                {
                    _ingameText.showText(_textPlanting);
                    // The fill uses the time from before this frame's increment.
                    timerProgressFill.fillAmount = _currentBombPlantingTime / bombPlantingTime;
                    _currentBombPlantingTime += Time.deltaTime;
                    // Reaching the target sets _finishedConfirmed at once, but the mission
                    // controller is told only 1.5 seconds later in delayedDestroyAnimation.
                    if (_currentBombPlantingTime >= bombPlantingTime)
                    {
                        _finishedConfirmed = true;
                        _objectiveCircle.Shrink();
                        StartCoroutine(delayedDestroyAnimation());
                        // The bomb is parented to this objective and placed at the player's
                        // current position.
                        GameObject bombArm = Instantiate(Resources.Load("Prefabs/LevelPieces/Objectives/bomb"), transform) as GameObject;
                        bombArm.transform.position = _player.transform.position;
                        _ingameText.setText(Localizer.text("OBJECTIVE_DETONATING"));                        
                    }
                }
            }
            else
            {
                if (_enemiesKilledConfirmed) {
                    _ingameText.showText(_textPlant);
                    // Outside the circle after the kill, planting time drains and is clamped at
                    // zero.
                    _currentBombPlantingTime -= Time.deltaTime;
                    _currentBombPlantingTime = Mathf.Max(_currentBombPlantingTime, 0);
                    timerProgressFill.fillAmount = _currentBombPlantingTime / bombPlantingTime;
                }
                else if (!_spawner.isActive()) {
                    _ingameText.showText(_textLureEnemies);
                }
            }
        }
    }
    IEnumerator delayedDestroyAnimation()
    {
        // show bomb arm    
        yield return new WaitForSeconds(1.5f);
        // animate exploding bomb
        GameObject Explosion = Instantiate(Resources.Load("Prefabs/Particles/ScaleableExplosion"), transform) as GameObject;
        // The explosion is centred on this objective, not on the bomb.
        Explosion.transform.localPosition = Vector3.zero;

        nestPrefab.SetActive(false);
        nestColapsedPrefab.SetActive(true);
        MissionController.Instance.ObjectiveCompleted(this, true);
        _ingameText.showText(Localizer.Instance.getLocalizedText("OBJECTIVE_COMPLETE"));
        StartCoroutine(hideProgress());
    }

    public string GetName()
    {
        // The key is fixed, and GetLocalizedName localises the same key.
        return "OBJECTIVE_DESTROY_NEST";
    }
    public string GetLocalizedName()
    {
        return Localizer.text("OBJECTIVE_DESTROY_NEST");
    }
    public void SetActive()
    {
        _isActive = true;
        _objectiveCircle.gameObject.SetActive(true);
        progressBase.gameObject.SetActive(true);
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
        // Reports completion at once and stops spawning, without the bomb, explosion or nest swap.
        _finishedConfirmed = true;
        _spawner.setActive(false);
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
