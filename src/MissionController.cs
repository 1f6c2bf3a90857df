/*
 * Runs the current mission's objectives during a level. Start reads the mission from GameData and
 * places each objective's object. It turns dependency pairs into parent lists and activates every
 * objective that has no parents. When a handler reports completion, ObjectiveCompleted frees its
 * color, removes its index from the other parent lists and reruns updateMissionsStatus to unlock
 * the children, then records rewards and analytics. updateMissionsStatus ends the game once every
 * mandatory objective is finished and raises ObjectivesStatusChanged. Start reads
 * ObjectiveGameObject and Handler, so CreateObjective must have run on every objective beforehand.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MissionController : MonoBehaviour
{
    private Mission _currentMission;

    public event Action ObjectivesStatusChanged;
    private static MissionController _instance;

    public List<Color> MandatoryObjectivesColors;
    public Color OptionalObjectivesColor;
    public Color BossObjectiveColor;

    /// <summary>
    /// Maps each mandatory color to whether it is free to assign; true means free.
    /// </summary>
    private Dictionary<Color, bool> availableObjectiveColors;

    public GameObject ObjectivesTracker;

    public GameObject BossHealthUI;
    public Image BossHealthBar;

    /// <summary>
    /// Looked up in the scene on first use and cached; returns null if no MissionController exists.
    /// </summary>
    public static MissionController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<MissionController>();
            }
            return _instance;
        }
    }

    protected virtual void Start()
    {
        _currentMission = GameData.Instance.GetCurrentMission();
        availableObjectiveColors = new Dictionary<Color, bool>();
        for (int i = 0; i < MandatoryObjectivesColors.Count; i++)
        {
            availableObjectiveColors.Add(MandatoryObjectivesColors[i], true);
        }

        Vector3 beaconLocation = LevelController.Instance.playerBeacon.transform.position;
        // Objectives without a spawn position are placed at the beacon's x and z with y set to 0.
        beaconLocation.y = 0;

        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            GameObject currentObjective = _currentMission.Objectives[i].ObjectiveGameObject;
            if (_currentMission.Objectives[i].Handler.HasSpawnPosition())
                currentObjective.transform.position = LevelController.Instance.FindSpawnPosition(SpawnType.SPAWN_OBJECTIVE);
            else
                currentObjective.transform.position = beaconLocation;
        }

        //Get references of children depending on parents
        for (int i = 0; i < _currentMission.ObjectivesDependencies.Count; i++)
        {
            // The child stays inactive until every parent index has been removed from its list.
            int ParentIndex = _currentMission.ObjectivesDependencies[i].ParentIndex;
            int ChildIndex = _currentMission.ObjectivesDependencies[i].ChildIndex;

            _currentMission.Objectives[ChildIndex].ParentObjectives.Add(ParentIndex);
        }

        //Initialize objectives availability
        updateMissionsStatus();

        Pathfinder.Instance.init();

        // Check for boss level
        int sessionLevel = GameData.Instance.getSessionLevel();
        bool levelIsBoss = GameData.Instance.isBossLevel(sessionLevel);

        if (levelIsBoss)
        {
            BossHealthUI.SetActive(true);
            // The name is seeded with sessionLevel + 1, so each boss level always gets the same
            // name.
            BossHealthUI.GetComponentInChildren<Text>().text = GetBossName(sessionLevel + 1);
            this.ObjectivesTracker.SetActive(false);
        }
        else
        {
            BossHealthUI.SetActive(false);
            this.ObjectivesTracker.SetActive(true);
        }
    }

    /// <summary>
    /// Finds the objective by handler reference; returns -1 if the handler isn't in the mission.
    /// </summary>
    private int getObjectiveSettingsIndex(IObjectiveHandler objectiveHandler)
    {
        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            if (_currentMission.Objectives[i].Handler == objectiveHandler)
            {
                return i;
            }
        }

        return -1;
    }


    public static string GetBossName(int level)
    {
        // Range with int bounds excludes the maximum, so both indices fall in 0..29.
        int aux = 29;
        // Reseeding Unity's global random makes the pair depend only on level, and it also resets
        // the sequence for every other caller.
        UnityEngine.Random.InitState(level);

        int nickIndex = UnityEngine.Random.Range(0, aux + 1);
        int characteristicIndex = UnityEngine.Random.Range(0, aux + 1);


        string characteristic = Localizer.text("BOSS_NAME_CHARACTERISTIC_" + characteristicIndex);
        string nick = Localizer.text("BOSS_NAME_NICK_" + nickIndex);

        // The characteristic text is a format string; the nick fills its {0} placeholder.
        string result = string.Format(characteristic, nick);
        return result;
    }

    /// <summary>
    /// Returns the first active, unfinished objective in list order, or null if there is none.
    /// </summary>
    public GameObject getCurrentObjectiveGameObject()
    {

        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            if (_currentMission.Objectives[i].Handler.IsActive() &&
                !_currentMission.Objectives[i].Handler.IsFinished())
            {
                return _currentMission.Objectives[i].ObjectiveGameObject;
            }
        }

        return null;
    }

    public GameObject getCurrentObjectiveGameObjectIncludeOptionals()
    {
        // A copy is made so that removing the beacon objective leaves the mission's list
        // unchanged.
        List<Objective> Objectives = new List<Objective>(_currentMission.Objectives);
        Objective beaconObjective = null;

        for (int i = 0; i < Objectives.Count; i++)
        {
            // The return-to-beacon objective is set aside, so it is returned only when no other
            // active, unfinished objective with a spawn position exists.
            if (Objectives[i].Handler.GetName().Equals("OBJECTIVE_RETURN_TO_BEACON"))
            {
                beaconObjective = Objectives[i];
                Objectives.RemoveAt(i);
                break;
            }
        }

        for (int i = 0; i < Objectives.Count; i++)
        {
            if (Objectives[i].Handler.IsActive() &&
                !Objectives[i].Handler.IsFinished() &&
                Objectives[i].Handler.HasSpawnPosition())
            {
                return Objectives[i].ObjectiveGameObject;
            }
        }

        return beaconObjective.ObjectiveGameObject;
    }

    /// <summary>
    /// Averages the progress of the active, unfinished objectives. Example: 0.2 and 0.6 give 0.4;
    /// with none it returns 0.
    /// </summary>
    public float getCurrentObjectiveProgress()
    {
        float progress = 0;
        int count = 0;
        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            if (_currentMission.Objectives[i].Handler.IsActive() &&
                !_currentMission.Objectives[i].Handler.IsFinished())
            {
                progress += _currentMission.Objectives[i].Handler.GetProgress();
                count++;
            }
        }

        if (count > 0)
            return progress / count;

        return 0;
    }

    public string getCurrentObjectiveName()
    {
        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            if (_currentMission.Objectives[i].Handler.IsActive() &&
            !_currentMission.Objectives[i].Handler.IsFinished())
            {
                return _currentMission.Objectives[i].Handler.GetName();
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// Called after a completion, so that objectives waiting on this index can reach an empty
    /// parent list.
    /// </summary>
    private void removeCompletedDependencies(int completedObjectiveIndex)
    {
        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            List<int> Dependencies = _currentMission.Objectives[i].ParentObjectives;

            if (Dependencies.Contains(completedObjectiveIndex))
            {
                Dependencies.Remove(completedObjectiveIndex);
            }
        }
    }


    [UsedImplicitly]
    public void ObjectiveCompleted(IObjectiveHandler objectiveHandler, bool spawnCoins = false)
    {
        // Only palette colors go back into the pool; optional and boss colors aren't tracked.
        if (availableObjectiveColors.ContainsKey(objectiveHandler.GetColor()))
        {
            availableObjectiveColors[objectiveHandler.GetColor()] = true;
        }

        int objectiveSettingsIndex = getObjectiveSettingsIndex(objectiveHandler);

        // Dependencies are removed before the status update, so this objective's children activate
        // in the same call; if it was the last mandatory objective, endGame is triggered there.
        removeCompletedDependencies(objectiveSettingsIndex);
        updateMissionsStatus();

        bool isOptional = _currentMission.Objectives[objectiveSettingsIndex].IsOptional;

        SWRVE.EventBuilder mainObjEnd = new SWRVE.EventBuilder();
        mainObjEnd.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        mainObjEnd.AddParam("objective name", _currentMission.Objectives[objectiveSettingsIndex].Handler.GetName());
        mainObjEnd.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        if (_currentMission.Objectives[objectiveSettingsIndex].Handler.GetName().Contains("OBJECTIVE_KILL_BOSS"))
        {
            GameData.Instance.TotalKillsBosses++;
            // The else-if lets one kill unlock at most one achievement: Rookie at exactly 1 boss
            // kill, Hunter at exactly 3.
            if (!GameData.Instance.AchievementRookieUnlocked && (GameData.Instance.TotalKillsBosses == 1))
            {
                GameData.Instance.AchievementRookieUnlocked = true;
                SocialManager.Instance.UnlockAchievement("YOUR_ROOKIE_ACHIEVEMENT_ID");
            }
            else if (!GameData.Instance.AchievementHunterUnlocked && (GameData.Instance.TotalKillsBosses == 3))
            {
                GameData.Instance.AchievementHunterUnlocked = true;
                SocialManager.Instance.UnlockAchievement("YOUR_HUNTER_ACHIEVEMENT_ID");
            }
        }

        GameData.Instance.savePlayerData();
        // The cast requires the handler to be a MonoBehaviour; coins are sourced as optional or
        // mission rewards according to the objective.
        if (spawnCoins)
            MissionController.spawnCoins(((MonoBehaviour)objectiveHandler).gameObject, isOptional ? CoinsSources.OPTIONAL_MISSION : CoinsSources.MISSION);


        var exp = objectiveHandler.GetObjectiveExp();
        var rank = objectiveHandler.GetObjectiveRankPoints();

        if (isOptional)
        {
            SWRVE.SendEvent("mission.objSecondary", mainObjEnd);
            SWRVE.SendUserAttributes();
            // A 1-based position among the optional objectives, passed to recordObjectiveComplete.
            int optinalNum = getOptionalNum(objectiveHandler);
            // The rank tween plays only when recordObjectiveComplete returns true and rank is
            // positive.
            if (GameData.Instance.recordObjectiveComplete(true, exp, rank, optinalNum) && rank > 0)
            {
                LevelController.Instance.tweenRank(rank);
            }
            GameObject objectiveGamObject = _currentMission.Objectives[objectiveSettingsIndex].ObjectiveGameObject;
            LevelController.Instance.tweenTicket(objectiveGamObject.transform.position);
        }
        else
        {
            // The main-objective event is sent after 0.5 seconds of real time, so a paused time
            // scale doesn't hold it back.
            StartCoroutine(SendDataToSWRVE(mainObjEnd));
            if (GameData.Instance.recordObjectiveComplete(false, exp, rank) && rank > 0)
            {
                LevelController.Instance.tweenRank(rank);
            }
        }
        AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_OBJECTIVE_COMPLETE);

        // The popup is skipped once every mandatory objective is done, since the game-end sequence
        // has already started.
        if (!AreAllMandatoryObjectivesCompleted())
        {
            SpawnObjectivePopupComplete(objectiveHandler);
        }

        EnemySpawner enemySpawner = LevelController.Instance.GetComponent<EnemySpawner>();
        if (enemySpawner)
        {
            int sessionLevel = GameData.Instance.getSessionLevel();
            // The pause length comes from a curve evaluated at the session level.
            enemySpawner.pauseSpawner(GameData.Instance.spawnerPauseDurationCurve.Evaluate(sessionLevel));
        }
    }

    /// <summary>
    /// Counts optional objectives up to and including the handler. Example: with [mandatory,
    /// optional, mandatory, optional] and the handler in the last slot, it returns 2. If the
    /// handler isn't found, it returns the total optional count.
    /// </summary>
    private int getOptionalNum(IObjectiveHandler objectiveHandler)
    {
        int count = 0;
        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            if (_currentMission.Objectives[i].IsOptional)
            {
                count++;
                if (_currentMission.Objectives[i].Handler == objectiveHandler)
                    break;
            }
        }
        return count;
    }

    /// <summary>
    /// Reuses a popup tagged ObjectivePopup or loads a new one. Any exception is logged, so
    /// ObjectiveCompleted still goes on to pause the spawner.
    /// </summary>
    private void SpawnObjectivePopupComplete(IObjectiveHandler objectiveHandler)
    {
        try
        {
            GameObject objectivePopup = GameObject.FindGameObjectWithTag("ObjectivePopup");
            int objectiveSettingsIndex = getObjectiveSettingsIndex(objectiveHandler);

            if (objectivePopup == null)
            {
                objectivePopup = Instantiate(Resources.Load("Prefabs/UI/PopupObjectiveComplete", typeof(GameObject))) as GameObject;
            }


            objectivePopup.transform.parent = GameObject.FindGameObjectWithTag("UICanvas").transform;
            // Assigning parent keeps the world transform, so local scale and position are set
            // again relative to the canvas.
            objectivePopup.transform.localScale = new Vector3(1, 1, 1);
            objectivePopup.transform.localPosition = new Vector3(0, -250, 0);

            objectivePopup.GetComponent<ObjectivePopup>().objectiveName.text =
                _currentMission.Objectives[objectiveSettingsIndex].Handler.GetLocalizedName();

            // Removed after 4 seconds of scaled time, so a paused game keeps the popup up.
            StartCoroutine(DestroyPopup(objectivePopup));

        }
        catch (Exception e)
        {
            Debug.LogError("Spawn ObjectivePopup ERROR: " + e);
        }
    }

    private System.Collections.IEnumerator DestroyPopup(GameObject objectToDestroy)
    {
        yield return new WaitForSeconds(4);
        Destroy(objectToDestroy);
    }

    private System.Collections.IEnumerator SendDataToSWRVE(SWRVE.EventBuilder eventParams)
    {
        yield return new WaitForSecondsRealtime(0.5f);
        SWRVE.SendEvent("mission.objMainEnd", eventParams);
        SWRVE.SendUserAttributes();
    }

    [UsedImplicitly]
    public void ObjectiveFailed(IObjectiveHandler objectiveHandler)
    {

        AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_OBJECTIVE_FAILED);


        // The failure text is shown, the player is disabled and the game ends before listeners are
        // told of the change.
        LevelController.Instance.player.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_OBJ_FAILED"));

        LevelController.Instance.player.GetComponent<PlayerController>().disablePlayer();

        LevelController.Instance.endGame(2);
        if (ObjectivesStatusChanged != null)
        {
            ObjectivesStatusChanged();
        }
    }

    /// <summary>
    /// True when no mandatory objective is unfinished; a mission without mandatory objectives
    /// counts as complete.
    /// </summary>
    public bool AreAllMandatoryObjectivesCompleted()
    {

        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            if (!_currentMission.Objectives[i].IsOptional &&
                !_currentMission.Objectives[i].Handler.IsFinished())
            {
                return false;
            }
        }
        return true;
    }

    public IObjectiveHandler[] getOptionalObjectives()
    {
        List<IObjectiveHandler> retval = new List<IObjectiveHandler>();

        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            if (_currentMission.Objectives[i].IsOptional)
            {
                retval.Add(_currentMission.Objectives[i].Handler);
            }
        }

        return retval.ToArray();
    }


    /// <summary>
    /// Activates every objective that is neither finished nor active and has an empty parent list,
    /// so it runs safely after each change. Objectives that are already active keep their color.
    /// </summary>
    private void updateMissionsStatus()
    {
        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            if (!_currentMission.Objectives[i].Handler.IsFinished() &&
                !_currentMission.Objectives[i].Handler.IsActive() &&
                _currentMission.Objectives[i].ParentObjectives.Count == 0)
            {
                int sessionLevel = GameData.Instance.getSessionLevel();
                bool levelIsBoss = GameData.Instance.isBossLevel(sessionLevel);

                // Optional objectives get the optional color, the first objective on a boss level
                // gets the boss color, and every other objective takes the first free palette
                // color.
                if (_currentMission.Objectives[i].IsOptional)
                {
                    _currentMission.Objectives[i].Handler.SetColor(OptionalObjectivesColor);
                }
                else if (i == 0 && levelIsBoss)
                {
                    _currentMission.Objectives[i].Handler.SetColor(BossObjectiveColor);
                }
                else
                {
                    Color objectiveColor = getObjectiveColor();
                    // When the palette is used up, the fallback color becomes a new key here;
                    // getObjectiveColor reads only palette colors, so that key never changes
                    // selection.
                    availableObjectiveColors[objectiveColor] = false;

                    _currentMission.Objectives[i].Handler.SetColor(objectiveColor);
                }
                _currentMission.Objectives[i].Handler.SetActive();

                if (!_currentMission.Objectives[i].IsOptional)
                {
                    SWRVE.EventBuilder mainObjStart = new SWRVE.EventBuilder();
                    mainObjStart.AddParam("objName", _currentMission.Objectives[i].Handler.GetName());
                    mainObjStart.AddParam("missionId", GameData.Instance.getTotalMissionNo());
                    SWRVE.SendEvent("mission.objMainStart", mainObjStart);
                }
            }
        }

        // Runs after activation, so the game ends on the same call that finishes the last
        // mandatory objective.
        if (AreAllMandatoryObjectivesCompleted())
        {
            LevelController.Instance.AllObjectivesCompleted();
            LevelController.Instance.endGame(0.5f);
        }

        if (ObjectivesStatusChanged != null)
        {
            ObjectivesStatusChanged();
        }
    }

    /// <summary>
    /// Returns the first free palette color in list order, or the optional color when all are
    /// taken.
    /// </summary>
    private Color getObjectiveColor()
    {
        for (int i = 0; i < MandatoryObjectivesColors.Count; i++)
        {
            if (availableObjectiveColors[MandatoryObjectivesColors[i]])
            {
                return MandatoryObjectivesColors[i];
            }
        }
        //All mandatory objectives exhausted
        return OptionalObjectivesColor;
    }


    protected virtual void OnDestroy()
    {
        // Dropping subscribers stops listeners from being invoked on a destroyed controller.
        ObjectivesStatusChanged = null;
    }

    [UsedImplicitly]
    public void CompleteObjectives()
    {
        for (int i = 0; i < _currentMission.Objectives.Count; i++)
        {
            // Finishes every objective through its handler's DebugFinish, including optional ones.
            _currentMission.Objectives[i].Handler.DebugFinish();
        }
    }

    /// <summary>
    /// objectiveObject only hosts a temporary CollectibleSource; the coins spawn at the player's
    /// position plus one unit up, under the player's parent.
    /// </summary>
    public static void spawnCoins(GameObject objectiveObject, CoinsSources coinSource)
    {
        CollectibleSource collectibleCoins = objectiveObject.AddComponent<CollectibleSource>();
        float rewardMultiplier = 1f + GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveMoreObjectiveCoins.Id);
        // Example: a skill value of 0.2 gives a multiplier of 1.2, so counts run from 11 (10.8
        // rounded) to 14 (14.4 rounded).
        collectibleCoins.minSpawnCount = Mathf.RoundToInt(9 * rewardMultiplier);
        collectibleCoins.maxSpawnCount = Mathf.RoundToInt(12 * rewardMultiplier);
        collectibleCoins.dropChance = 1;

        collectibleCoins.collectablePrefab = (GameObject)Resources.Load("Prefabs/coin_3d");
        collectibleCoins.coinSource = coinSource;
        collectibleCoins.spawnCollectibles(
            LevelController.Instance.player.transform.parent,
            LevelController.Instance.player.transform.position + Vector3.up);
        Destroy(collectibleCoins);
    }
}
