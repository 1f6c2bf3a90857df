/*
 * Keeps the player's saved progress and the counters of the current level run in one MonoBehaviour
 * that survives scene loads, and turns inspector tuning values into level-dependent difficulty
 * numbers. Awake loads the save file, or creates and writes a fresh one, and makes the first
 * instance the one reached through Instance. During play, record, add and spend calls change
 * either the session data or the player data; many of them rewrite the whole save file at once.
 * setSessionDataForLevel must run before a level so the active level, mission and map size are
 * set. sessionStarted then zeroes the run counters and starts the clock that getSessionLength
 * reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

/**
 * Stores game data that is required during lifetime of the app
 */
public class GameData : MonoBehaviour {
    /// <summary>
    /// When true, Awake hides the surviving instance from the hierarchy.
    /// </summary>
    public bool hideInHierarchy = true;
    /// <summary>
    /// Returned unchanged by getSaveVersion.
    /// </summary>
    public const int SAVE_VERSION = 0;
    /// <summary>
    /// Appended to Application.persistentDataPath by getSavePath, so the leading slash acts as the
    /// path separator.
    /// </summary>
    private const string _savePath = "/data.sav";
    /// <summary>
    /// Holds the whole persistent state; every save or cloud export serializes this single object
    /// with BinaryFormatter.
    /// </summary>
    private PlayerData _playerData;
    /// <summary>
    /// Holds the per-run state; clearSessionData and setSessionDataForLevel reset it, and only this
    /// field is reset, not the player data.
    /// </summary>
    private SessionData _sessionData = new SessionData();
    private NamesFetcher _namesFetcher;
    /// <summary>
    /// Points to the GameObject of the first instance that ran Awake; later instances see it set
    /// and destroy themselves.
    /// </summary>
    static GameObject instance = null;

    [Header("Galaxy Configuration")]
    public GalaxyConfig GalaxyConfigPrefab;

    [Header("Game Configuration")]
    [SerializeField] private int _xpToLevelUp;
    /// <summary>
    /// With _xpLostPerSecond this defines the linear time bonus in getXpForTime.
    /// </summary>
    [SerializeField] [Tooltip("How much XP would player gain if it took 0 seconds to finish the level")] private int _xpStartingValue;
    [SerializeField] private float _xpLostPerSecond;
    [SerializeField] private int _itemBoxCost;
    [SerializeField] [Range(0.0f, 1.0f)] private float _unlockRestModifier;
    /// <summary>
    /// getRequiredXpToLevel uses A and B as the coefficients of a quadratic curve, and
    /// getPlayerLevel inverts the same curve, so the two fields must be changed together.
    /// </summary>
    [SerializeField] private int _xpToLevelValueA = 700;
    [SerializeField] private int _xpToLevelValueB = -1800;
    [SerializeField] private int _allowedPreviousLevels;


    [Header("Leaderboards Configuration")]
    public TextAsset leaderboardsNamesFile;
    [SerializeField] public LeaderboardsConfig leaderboardsConfig;
    [SerializeField] public Sprite[] leaderboardsRankIcons;

    [Header("Difficulty Configuration")]
    [SerializeField] [Tooltip("Map size in the first level")] private Vector2 _startingMapSize;
    [SerializeField] [Tooltip("Map size when difficulty is maxed")] private Vector2 _maxMapSize;
    [SerializeField] private Vector2 _bossMapSize;
    [SerializeField] [Tooltip("What is the max interval reduction")] [Range(0f, 1f)] private float _maxIntervalReduction;
    [Range(0f, 5f)]
    [SerializeField, Tooltip("What is the max objective duration increase")] private float _maxDurationIncrease;
    [SerializeField, Tooltip("What is the max increase for group size")] private int _maxGroupSizeIncrease;
    [SerializeField, Tooltip("How many enemies there can be in the first level. Limit can be exceeded, only prevents spawns.")] private int _baseEnemyLimit;
    [SerializeField, Tooltip("How many enemies there can be in a level at most. Limit can be exceeded, only prevents spawns.")] private int _maxEnemyLimit;
    [SerializeField, Tooltip("Large and small enemies are limited separately, what percentage of the limit is for large enemies")] private float _baseLargeEnemyPercentageOfLimit;
    [SerializeField] private float _maxLargeEnemyPercentageOfLimit;
    /// <summary>
    /// getDifficultyModifier divides the level by this value, so difficulty grows linearly and
    /// stops growing at this level.
    /// </summary>
    [SerializeField, Tooltip("At which level should we reach maximum values for all difficulty related values.")] private int _difficultyMaxedAtLevel;
    [SerializeField, Tooltip("Currently only used for shadow checks, not actual shadow direction.")] private Vector3 _lightDirectionForShadows;

    [SerializeField] private Campaign _campaign;

    [SerializeField] private PioneerSkills _pioneerSkills;

    [Tooltip("Maximum number of enemies spawned at once")] [SerializeField] public AnimationCurve enemiesLimitCurve;
    [Tooltip("Number of small enemies spawned in one wave")] [SerializeField] public AnimationCurve smallEnemiesPerWaveCurve;
    [Tooltip("Number of large enemies spawned in one wave")] [SerializeField] public AnimationCurve largeEnemiesPerWaveCurve;
    [Tooltip("Number of small enemies spawned close to the large one")] [SerializeField] public AnimationCurve smallEnemiesPerGroupCurve;
    [Tooltip("Time interval between waves")] [SerializeField] public AnimationCurve waveIntervalCurve;
    [Tooltip("Specify the pause duration of EnemySpawner. Spawner will be paused each time when player completes the objective.")] [SerializeField] public AnimationCurve spawnerPauseDurationCurve;

    [Header("Generated examples (read-only)")]
    [SerializeField] private DifficultyExample[] _examples;
    private DifficultyManager _difficultyManager;
    
    [Header("Debug")]
    public bool DEBUG_ResetEverySession;
    /// <summary>
    /// Debug switch set by unlockAllActiveSkills; it is not serialized or saved, so it only lasts
    /// for the current app run.
    /// </summary>
    private bool _unlockAllActiveSkills;
    /// <summary>
    /// Filled from a remote resource by SetTournamentsResourceFromSWRVE; it stays false until that
    /// call.
    /// </summary>
    private bool _endOfTournamentAvaible;

    public static GameData Instance
    {
        // Returns null before the first Awake and after the surviving object is destroyed, so
        // callers early in startup must expect null.
        get
        {
            if (instance)
            {
                return instance.GetComponent<GameData>();
            }

            return null;
        }
    }

    /// <summary>
    /// Raised by setPlayerName only when the name actually changes.
    /// </summary>
    public event Action<string> PlayerNameChanged;
    /// <summary>
    /// Raised by addXp when the computed level differs before and after the change.
    /// </summary>
    public event Action PlayerLevelChanged;

    /// <summary>
    /// Screens are kept as a stack: setRootWindowOnStack clears it and adds the first entry, and
    /// later screens are pushed and popped on top.
    /// </summary>
    Stack<GameObject> currentWindowStack;

    // ------------------------------------------------------------------------
    // INIT
    // ------------------------------------------------------------------------
    void Awake()
    {
        // Only the first instance does setup; any duplicate that a scene reload brings in goes to
        // the else branch and destroys itself.
        if (!instance)
        {
            // Registers a console command so completeTutorial can be triggered from the console.
            // It is registered once, by the surviving instance.
            ConsoleCommandManager.RegisterConsoleCommand("skiptut", completeTutorial, "Completes tutorial");

            currentWindowStack = new Stack<GameObject>();

            Application.targetFrameRate = 60;

            instance = gameObject;

            DontDestroyOnLoad(gameObject);

            if (hideInHierarchy)
            {
                gameObject.hideFlags = HideFlags.HideInHierarchy;
            }

            // Session data is reset before any level is chosen, so getters read defaults until
            // setSessionDataForLevel runs.
            _sessionData.reset();

            // DEBUG_ResetEverySession skips loading. The else branch then writes fresh data over
            // any existing file.
            if (File.Exists(getSavePath()) && !DEBUG_ResetEverySession)
            {
                BinaryFormatter bf = new BinaryFormatter();
                using (FileStream file = File.Open(getSavePath(), FileMode.Open))
                {
                    try
                    {
                        _playerData = (PlayerData)bf.Deserialize(file);

                        // The loaded leaderboards data is handed to LeaderboardsManager before
                        // migrateSaveData runs, so the manager gets the data as it was stored.
                        LeaderboardsManager.Instance.setLeaderboardsData(_playerData.leaderboardsData);

                        _playerData.migrateSaveData();
                    }
                    catch (SerializationException)
                    {
                        // A file that cannot be deserialized is replaced in memory by fresh data.
                        // The broken file stays on disk until the next savePlayerData overwrites
                        // it.
                        _playerData = new PlayerData();
                        _playerData.PostConstruct();
                    }
                }

            }
            else
            {
                _playerData = new PlayerData();
                _playerData.PostConstruct();
                // Writes the new save at once, so the file exists on every later start.
                savePlayerData();
            }

            _namesFetcher = new NamesFetcher(leaderboardsNamesFile);

            _difficultyManager = GetComponent<DifficultyManager>();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Serializes the player data into a Base64 string stored under the single key "data". The
    /// timestamp is set first, so the exported copy carries the export time; that timestamp also
    /// stays in memory.
    /// </summary>
    public Dictionary<string, string> getPlayerDataAsDictionary()
    {
        Dictionary<string, string> playerCloudDataDict = new Dictionary<string, string>();

        using (var stream = new MemoryStream())
        {
            BinaryFormatter formatter = new BinaryFormatter();

            _playerData.timestamp = Utils.getSystemTimestamp();

            formatter.Serialize(stream, _playerData);
            string result = System.Convert.ToBase64String(stream.ToArray());

            playerCloudDataDict.Add("data", result);
        }

        return playerCloudDataDict;
    }

    /// <summary>
    /// Merges cloud entries into the local list by id. For a shared id the larger value wins, and
    /// cloud-only ids are appended. Example: local {a:3}, cloud {a:5, b:2} gives local {a:5, b:2}.
    /// </summary>
    private void mergeLists<T>(List<SavedLevel<T>> localList, List<SavedLevel<T>> cloudList)
    {
        for (int i=0; i<cloudList.Count; i++)
        {
            SavedLevel<T> level = getPlayerLevelItem<T>(localList, cloudList[i].id);

            if (level != null)
            {
                level.value = Mathf.Max(level.value, cloudList[i].value);
            }
            else
            {
                addPlayerLevelItem<T>(localList, cloudList[i].id, cloudList[i].value);
            }
        }
    }

    /// <summary>
    /// Does nothing when the list is null, so a missing list is never created here.
    /// </summary>
    private void addPlayerLevelItem<T>(List<SavedLevel<T>> list, T id, int value)
    {
        SavedLevel<T> savedLevel = new SavedLevel<T>();
        savedLevel.id = id;
        savedLevel.value = value;

        if (list != null)
        {
            list.Add(savedLevel);
        }
    }

    /// <summary>
    /// Linear scan that returns the first entry whose id Equals the given id, or null when there is
    /// no match or the list is null.
    /// </summary>
    private SavedLevel<T> getPlayerLevelItem<T>(List<SavedLevel<T>> list, T id)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].id.Equals(id))
                {
                    return list[i];
                }
            }

            return null;
        }

        return null;
    }

    /// <summary>
    /// Same scan as getPlayerLevelItem, but returns the value. A missing id and a null list both
    /// read as 0, so callers cannot tell them apart from a stored 0.
    /// </summary>
    private int getPlayerLevelItemValue<T>(List<SavedLevel<T>> list, T id)
    {
        if (list != null)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].id.Equals(id))
                {
                    return list[i].value;
                }
            }

            return 0;
        }

        return 0;
    }

    /// <summary>
    /// Adds to an existing entry or creates one whose starting value is the amount. A negative
    /// amount therefore creates a negative entry for an unknown id.
    /// </summary>
    private void increasePlayerLevelItemValue<T>(List<SavedLevel<T>> list, T id, int amount)
    {
        SavedLevel<T> item = getPlayerLevelItem(list, id);

        if (item != null)
        {
            item.value += amount;
        }
        else
        {
            addPlayerLevelItem(list, id, amount);
        }
    }

    public void SetTournamentsResourceFromSWRVE()
    {
        // Reads the flag from the remote resource, with false as the default when it is
        // unavailable.
        _endOfTournamentAvaible = SWRVE.GetResourceAttribute<bool>("Tournaments", "EndOfTournaments", false);
    }

    public bool isEndOfTournamentAvaible()
    {
        return _endOfTournamentAvaible;
    }
    /// <summary>
    /// Deletes the file and resets memory. No new file is written here; one appears with the next
    /// savePlayerData call.
    /// </summary>
    public void resetPlayerProgress()
    {
        if(File.Exists(getSavePath()))
        {
            File.Delete(getSavePath());
        }

        _playerData = new PlayerData();
        _playerData.PostConstruct();
    }

    /// <summary>
    /// File.Create truncates any existing file, so each save replaces the whole file with the
    /// current player data. The timestamp is refreshed on every save.
    /// </summary>
    public void savePlayerData()
    {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(getSavePath());

        _playerData.timestamp = Utils.getSystemTimestamp();
       
        bf.Serialize(file, _playerData);
        file.Close();
    }

    public Vector3 getLightDirectionForShadows()
    {
        return _lightDirectionForShadows;
    }

    /// <summary>
    /// Both limits share one total that is interpolated from base to max by the difficulty
    /// modifier; the large share is also interpolated, and the small share is the rest. Example:
    /// base 10, max 30, modifier 0.5 gives a total of 20; base share 0.25 and max share 0.75 give
    /// 0.5, so 10 large and 10 small. The int casts truncate.
    /// </summary>
    public int getEnemyCountLimit(int level, bool largeEnemies)
    {
        float largeEnemyPercentageOfLimit = _baseLargeEnemyPercentageOfLimit + (_maxLargeEnemyPercentageOfLimit - _baseLargeEnemyPercentageOfLimit) * getDifficultyModifier(level);

        if (largeEnemies)
        {
            return (int)((_baseEnemyLimit + (getDifficultyModifier(level) * (_maxEnemyLimit - _baseEnemyLimit))) * largeEnemyPercentageOfLimit);
        }
        else
        {
            return (int)((_baseEnemyLimit + (getDifficultyModifier(level) * (_maxEnemyLimit - _baseEnemyLimit))) * (1 - largeEnemyPercentageOfLimit));
        }
    }

    public int getAllowedPreviousLevels()
    {
        return _allowedPreviousLevels;
    }

    public string getPlayerName()
    {
        return _playerData.playerName;
    }

    public void setPlayerName(string newPlayerName)
    {
        // An unchanged name returns early, so listeners are not notified.
        if (_playerData.playerName.Equals(newPlayerName))
        {
            return;
        }

        _playerData.playerName = newPlayerName;

        if (PlayerNameChanged != null)
        {
            PlayerNameChanged(newPlayerName);
        }
    }

    public int getEnemyKillCount(EnemyIds id)
    {
        return getPlayerLevelItemValue(_playerData.killCounts, id);
    }

    /// <summary>
    /// Resolved on each call, so it follows Application.persistentDataPath.
    /// </summary>
    private string getSavePath()
    {
        return Application.persistentDataPath + _savePath;
    }
	
	public int getSaveVersion()
    {
        return SAVE_VERSION;
    }

    /// <summary>
    /// Clears the static reference only when the surviving object is destroyed. Destroyed
    /// duplicates leave it untouched.
    /// </summary>
    void OnDestroy()
    {
        if (instance == gameObject)
        {
            instance = null;
        }
    }

    public int getItemBoxCost()
    {
        return _itemBoxCost;
    }

    public float getUnlockRestModifier()
    {
      return _unlockRestModifier;
    }

    public LevelEndState getReturningFromLevelState()
    {
        return _sessionData.levelReturnState;
    }

    // ------------------------------------------------------------------------
    // Tutorial
    // ------------------------------------------------------------------------
    public bool tutorialFirstGameplayCompleted
    {
        get { return _playerData.tutorialFirstGameplayCompleted; }
        set { _playerData.tutorialFirstGameplayCompleted = value; }
    }

    public bool tutorialSecondGameplayCompleted
    {
        get { return _playerData.tutorialSecondGameplayCompleted; }
        set { _playerData.tutorialSecondGameplayCompleted = value; }
    }

    public bool tutorialMedkitGameplayCompleted
    {
        get { return _playerData.tutorialMedkitGameplayCompleted; }
        set { _playerData.tutorialMedkitGameplayCompleted = value; }
    }

    public bool tutorialAbilityUpgradeCompleted
    {
        get { return _playerData.tutorialAbilityUpgradeCompleted; }
        set { _playerData.tutorialAbilityUpgradeCompleted = value; }
    }

    public bool tutorialWeaponUpgradeCompleted
    {
        get { return _playerData.tutorialWeaponUpgradeCompleted; }
        set { _playerData.tutorialWeaponUpgradeCompleted = value; }
    }

    public bool tutorialDailyRewardsCompleted
    {
        get { return _playerData.tutorialDailyRewardsCompleted; }
        set { _playerData.tutorialDailyRewardsCompleted = value; }
    }

    /// <summary>
    /// True only when all six tutorial flags are set.
    /// </summary>
    public bool isTutorialCompleted()
    {
        return 
            tutorialAbilityUpgradeCompleted && 
            tutorialWeaponUpgradeCompleted && 
            tutorialFirstGameplayCompleted &&
            tutorialMedkitGameplayCompleted &&
            tutorialSecondGameplayCompleted &&
            tutorialDailyRewardsCompleted;
    }

    /// <summary>
    /// Sets all six flags and equips the health pack in slot 2. setActiveSkill already saves, and
    /// the final save stores the flags as well.
    /// </summary>
    public void completeTutorial()
    {
        tutorialAbilityUpgradeCompleted = true;
        tutorialWeaponUpgradeCompleted = true;
        tutorialFirstGameplayCompleted = true;
        tutorialSecondGameplayCompleted = true;
        tutorialMedkitGameplayCompleted = true;
        tutorialDailyRewardsCompleted = true;
        GameData.Instance.setActiveSkill(2, SkillIds.PLAYER_SKILL_HEALTH_PACK);
        savePlayerData();
    }



    // weapon upgrades 
    public bool WEAPON_PLAYER_DEFAULT_Unlocked
    {
        get { return _playerData.WEAPON_PLAYER_DEFAULT_Unlocked; }
        set { _playerData.WEAPON_PLAYER_DEFAULT_Unlocked = value; }
    }

    public bool WEAPON_PLAYER_FLAMER_Unlocked
    {
        get { return _playerData.WEAPON_PLAYER_FLAMER_Unlocked; }
        set { _playerData.WEAPON_PLAYER_FLAMER_Unlocked = value; }
    }

    public bool WEAPON_PLAYER_HAND_CANNON_Unlocked
    {
        get { return _playerData.WEAPON_PLAYER_HAND_CANNON_Unlocked; }
        set { _playerData.WEAPON_PLAYER_HAND_CANNON_Unlocked = value; }
    }

    public bool WEAPON_PLAYER_LASER_GUN_Unlocked
    {
        get { return _playerData.WEAPON_PLAYER_LASER_GUN_Unlocked; }
        set { _playerData.WEAPON_PLAYER_LASER_GUN_Unlocked = value; }
    }

    public bool WEAPON_PLAYER_SHOTGUN_Unlocked
    {
        get { return _playerData.WEAPON_PLAYER_SHOTGUN_Unlocked; }
        set { _playerData.WEAPON_PLAYER_SHOTGUN_Unlocked = value; }
    }

    public bool WEAPON_PLAYER_TESLA_GUN_Unlocked
    {
        get { return _playerData.WEAPON_PLAYER_TESLA_GUN_Unlocked; }
        set { _playerData.WEAPON_PLAYER_TESLA_GUN_Unlocked = value; }
    }

    /// <summary>
    /// True only when all six weapon flags are set.
    /// </summary>
    public bool AllTypeOfWeaponsUnlocked()
    {
       return  WEAPON_PLAYER_TESLA_GUN_Unlocked &&
               WEAPON_PLAYER_SHOTGUN_Unlocked &&
               WEAPON_PLAYER_LASER_GUN_Unlocked &&
               WEAPON_PLAYER_HAND_CANNON_Unlocked &&
               WEAPON_PLAYER_FLAMER_Unlocked &&
               WEAPON_PLAYER_DEFAULT_Unlocked;
    }

    // ACHIEVEMENTS
    public bool AchievementRookieUnlocked
    {
        get { return _playerData.AchievementRookie; }
        set { _playerData.AchievementRookie = value;  }
    }

    public bool AchievementHunterUnlocked
    {
        get { return _playerData.AchievementHunter; }
        set { _playerData.AchievementHunter = value; }
    }

    public bool AchievementRealPioneerUnlocked
    {
        get { return _playerData.AchievementRealPioneer; }
        set { _playerData.AchievementRealPioneer = value; }
    }

    public bool AchievementExplorerUnlocked
    {
        get { return _playerData.AchievementExplorer; }
        set { _playerData.AchievementExplorer = value; }
    }

    public bool AchievementPragmaticUnlocked
    {
        get { return _playerData.AchievementPragmatic; }
        set { _playerData.AchievementPragmatic = value; }
    }
    
    public int TotalKillsBosses
    {
        get { return _playerData.totalKillsBosses; }
        set { _playerData.totalKillsBosses = value; }
    }

    public bool DesertPlanetFinished
    {
        get { return _playerData.DesertPlanetFinished; }
        set { _playerData.DesertPlanetFinished = value; }
    }

    public bool JunglePlanetFinished
    {
        get { return _playerData.JunglePlanetFinished; }
        set { _playerData.JunglePlanetFinished = value; }
    }

    public bool ArcticPlanetFinished
    {
        get { return _playerData.ArcticPlanetFinished; }
        set { _playerData.ArcticPlanetFinished = value; }
    }

    /// <summary>
    /// True only when all three planet flags are set.
    /// </summary>
    public bool AllTypeOfPlanetFinished()
    {
        return DesertPlanetFinished && JunglePlanetFinished && ArcticPlanetFinished;
    }

    public bool GetFirstGooglePlayLoginAsked()
    {
        return _playerData.FirstGooglePlayLoginAsked;
    }

    public void SetFirstGooglePlayLoginAsked(bool arg)
    {
        _playerData.FirstGooglePlayLoginAsked = arg;
    }

    public bool GetDoNotAutomaticallyAuthGooglePlay()
    {
        return _playerData.DoNotAutomaticallyAuthGooglePlay;
    }

    public void SetDoNotAutomaticallyAuthGooglePlay(bool arg)
    {
        _playerData.DoNotAutomaticallyAuthGooglePlay = arg;
    }

    /// <summary>
    /// Returns level divided by _difficultyMaxedAtLevel as a float, capped at 1 from above.
    /// Example: maxed at 20, level 10 gives 0.5, and level 30 gives 1.
    /// </summary>
    float getDifficultyModifier(int level)
    {
        float progress = ((float)level / (float)_difficultyMaxedAtLevel);

        progress = Mathf.Min(1, progress);

        return progress;
    }

    /// <summary>
    /// Truncates toward zero. Example: modifier 0.5 and a max increase of 3 give 1.5, so the result
    /// is 1.
    /// </summary>
    public int getGroupSizeIncrease(int level)
    {
        return (int)(getDifficultyModifier(level) * _maxGroupSizeIncrease);
    }

    public int getCoins()
    {
        return _playerData.coins;
    }

    public int getCrystals()
    {
        return _playerData.crystals;
    }

    /// <summary>
    /// Creates and stores an empty object when the loaded data has none, so callers always get a
    /// non-null instance.
    /// </summary>
    public BaseBuilderData GetBaseBuilderData()
    {
        return _playerData.baseBuilderData ?? (_playerData.baseBuilderData = new BaseBuilderData()); 
    }

    /// <summary>
    /// Creates and stores an empty list when the loaded data has none.
    /// </summary>
    public List<FreeChestData> GetFreeChests() 
    {
        return _playerData.freeChests ?? (_playerData.freeChests = new List<FreeChestData>());
    }

    public bool IsFreeChestAvailable() 
    {
        // A chest counts as available when it is unopened and its remaining time is zero or less.
        return GetFreeChests().Any(fc => !fc.isOpened && fc.GetRemainingTime() <= 0);
    }

    /// <summary>
    /// Returns 0 when there is no unopened chest. Otherwise a later chest replaces the current
    /// result when its time is smaller, or when the current result is zero or less. Example:
    /// unopened chests at 30 and 10 seconds give 30, then 10.
    /// </summary>
    public int GetClosestFreeChestInSeconds()
    {
        int closest = 0;
        foreach (FreeChestData fc in GetFreeChests())
        {
            double time = fc.GetRemainingTime();
            if (!fc.isOpened)
            {
                if (time < closest || closest <= 0)
                {
                    closest = (int)time;
                }
            }
            
        }
        return closest;
    }

    public int GetTotalFreeChests()
    {
        return _playerData.totalFreeChests;
    }

    public void IncreaseTotalFreeChests()
    {
        _playerData.totalFreeChests++;
    }

    public void ResetTotalFreeChests()
    {
        _playerData.totalFreeChests = 0;
    }

    public SkillIds[] getActiveSkills()
    {
        return _playerData.equippedActiveSkills;
    }

    /// <summary>
    /// Writes directly into the equipped-skills array by slot index and saves at once.
    /// </summary>
    public void setActiveSkill(int index, SkillIds id)
    {
        _playerData.equippedActiveSkills[index] = id;
        savePlayerData();
    }

    /// <summary>
    /// Stores whatever value it is given; nothing here compares it with the previous value.
    /// </summary>
    public void setLowestHealthPercentage(float currentHealth)
    {
        _sessionData.lowestPlayerHealthPercentage = currentHealth;
    }

    public float getLowestHealthPercentage()
    {
        return _sessionData.lowestPlayerHealthPercentage;
    }

    /// <summary>
    /// Stored in finalPlayerHealthPercentage, outside the session data, so clearSessionData does
    /// not reset it.
    /// </summary>
    public void SetPlayerHealthAtTheEndOfMission(float fianlHeakth)
    {
        finalPlayerHealthPercentage = fianlHeakth;
    }

    public float GetPlayerHealthPercentage()
    {
        return finalPlayerHealthPercentage;
    }

    public WeaponSpecs getActiveWeapon()
    {
        // Turns the stored weapon id into its specs through ListConfig.
        return ListConfig<WeaponSpecs, WeaponIds>.getSpecs(_playerData.activeWeapon);
    }

    public void setActiveWeapon(WeaponIds curActiveWeapon)
    {
        _playerData.activeWeapon = curActiveWeapon; 
    }

    public void setLastActiveWeapon(WeaponIds lastActiveWeapon)
    {
        _playerData.lastActiveWeapon = lastActiveWeapon;
        savePlayerData();
    }
    
    public WeaponSpecs getLastActiveWeapon()
    {
        return ListConfig<WeaponSpecs, WeaponIds>.getSpecs(_playerData.lastActiveWeapon);
    }

    /// <summary>
    /// Notifies AudioManager after both flags change, then saves.
    /// </summary>
    public void setSoundOptions(bool sound, bool music)
    {
        _playerData.soundEnabled = sound;
        _playerData.musicEnabled = music;
        AudioManager.Instance.settingsChanged();
        savePlayerData();
    }

    public bool isSoundEnabled()
    {
        return _playerData.soundEnabled;
    }

    public bool isMusicEnabled()
    {
        return _playerData.musicEnabled;
    }

    public ControlsType getControlsType()
    {
        return _playerData.controlsType;
    }

    /// <summary>
    /// Saves first, then relayouts the in-game action panel if an object with that name exists in
    /// the loaded scene.
    /// </summary>
    public void setControlsType(ControlsType controlsType)
    {
        _playerData.controlsType = controlsType;
        savePlayerData();

        GameObject obj = GameObject.Find("IngameActionPanel");
        if (obj)
        {
            obj.GetComponent<IngameActionPanel>().updateLayout();
        }
    }

    /// <summary>
    /// ENEMY_NONE is ignored. For other ids the object must be non-null, because its components are
    /// read.
    /// </summary>
    public void recordKill(EnemyIds id, GameObject enemyObject)
    {
        if (id != EnemyIds.ENEMY_NONE)
        {
            EliteEnemyHandler eliteEnemyHandler = enemyObject.GetComponent<EliteEnemyHandler>();
            BossAI bossAI = enemyObject.GetComponent<BossAI>();

            // Enemies with an EliteEnemyHandler or a BossAI give no XP here; only plain enemies
            // add base XP plus their curve value at the player's level, rounded.
            if (eliteEnemyHandler == null && bossAI == null)
            {
                _sessionData.enemyXpAmount += ListConfig<EnemySpecs, EnemyIds>.getSpecs(id).xp +
                    Mathf.RoundToInt(ListConfig<EnemySpecs, EnemyIds>.getSpecs(id).expCurve.Evaluate(GameData.Instance.getPlayerLevel()));
            }

            // Kill counters go up for every non-none enemy, elites and bosses included.
            _sessionData.enemyKillCount++;
            _playerData.totalKills++;

            increasePlayerLevelItemValue(_playerData.killCounts, id, 1);
        }
    }

    /// <summary>
    /// Rewards are kept only the first time. Mandatory rewards count while the level is not yet
    /// completed, and optional ones while that objective's bit is not set. Returns whether anything
    /// was added, and adds nothing on a replay.
    /// </summary>
    public bool recordObjectiveComplete(bool isOptional, int exp = 0, int rankPoints = 0, int optionalNum = 1)
    {
        if (!isOptional && !isLevelCompleted(_sessionData.activeLevel))
        {
            _sessionData.mandatoryObjectivesXpAmount += exp;
            _sessionData.mandatoryObjectivesRankAmount += rankPoints;
            return true;
        }
        else if(isOptional && !isOptionalOnlevelCompleted(_sessionData.activeLevel, optionalNum))
        {
            _sessionData.optionalObjectivesXpAmount += exp;
            _sessionData.optionalObjectivesRankAmount += rankPoints;
            return true;
        }
        return false;
    }

	public void overrideMapSize(Vector2 size)
    {
        _sessionData.mapSize = size;
    }
    
    public void countAttackButtonUse()
    {
        _sessionData.attackButtonUse++;
    }

    public int getAttackButtonUse()
    {
        return _sessionData.attackButtonUse;
    }

    public void recordCollectible(int coins, CoinsSources coinSource)
    {
        if (coinSource == CoinsSources.SOURCE_MANDATORY_OBJECTIVE)
        {
            _sessionData.mandatoryObjectivesCoinsAmount += coins;
        }
        else if (coinSource == CoinsSources.SOURCE_BONUS_OBJECTIVE)
        {
            _sessionData.optionalObjectivesCoinsAmount += coins;
        }
        else if (coinSource == CoinsSources.SOURCE_ENEMY)
        {
            _sessionData.enemyCoinsAmount += coins;
        }
    }

    /// <summary>
    /// Sets the start time read by getSessionLength and clears the counters, then reports four
    /// skill slots. Slots beyond the equipped array keep the PLAYER_SKILL_NONE name.
    /// </summary>
    public void sessionStarted()
    {
        _sessionData.startTimestamp = UnityEngine.Time.time;
        _sessionData.clearCounts();

        string[] skillNames = new string[4];
        for (int i = 0; i < 4; i++)
        {
            skillNames[i] = SkillIds.PLAYER_SKILL_NONE.ToString();
        }

        for (int i = 0; i < _playerData.equippedActiveSkills.Length; i++)
        {
            skillNames[i] = _playerData.equippedActiveSkills[i].ToString();
        }

        Singleton<AnalyticsManager>.Instance.report("ITEMS_USED", new object[] { _sessionData.activeLevel, skillNames[0], skillNames[1], skillNames[2], skillNames[3] });
    }

    /// <summary>
    /// Changes only the active level number; mission, planet and map size stay as they were.
    /// </summary>
    public void hackSetLevel(int level)
    {
        _sessionData.activeLevel = level;
    }

    public BossFightConfig getBossFightConfigForSystem(int systemIndex)
    {
        return _campaign.GetBossFightConfigForSystem(systemIndex);
    }

    public BossFightConfig getBossFightConfigForMission(int missionIndex)
    {
        return _campaign.GetBossFightConfigForMission(missionIndex);
    }

    /// <summary>
    /// Uses the session level as the mission index.
    /// </summary>
    public BossFightConfig getBossFightConfig()
    {
        return getBossFightConfigForMission(getSessionLevel());
    }

    /// <summary>
    /// With saveToFile false the new count exists only in memory until some later save. The
    /// analytics event is sent either way.
    /// </summary>
    public void addTokens(string name, int count = 1, bool saveToFile = true)
    {
        increasePlayerLevelItemValue(_playerData.tokens, name, count);

        if (saveToFile)
        {
            savePlayerData();
        }

        Singleton<AnalyticsManager>.Instance.report("EVENT_GAINED", new object[] { name });
    }

    public int getTokenCount(string name)
    {
        return getPlayerLevelItemValue(_playerData.tokens, name);
    }

    /// <summary>
    /// Returns the common price list for every name; the name argument does not affect the result.
    /// </summary>
    public PriceListSpecs getPriceListForToken(string name)
    {
        return ListConfig<PriceListSpecs, PriceListIds>.getSpecs(PriceListIds.LIST_PRICE_COMMON);
    }

    /// <summary>
    /// Returns the first level whose token requirement is not yet met, or the list length when all
    /// are met. Example: thresholds 1, 3, 6 and a count of 4 give 2.
    /// </summary>
    public int getAllowedItemLevel(string name)
    {
        PriceListSpecs list = Instance.getPriceListForToken(name);
        int count = getTokenCount(name);

        for (int i = 0; i < list.requiredTokens.Length; i++)
        {
            if (count < list.getRequiredTokensAtLevel(i))
            {
                return i;
            }
        }

        return list.requiredTokens.Length;
    }

    /// <summary>
    /// IndexOf returns -1 when the mission is not in the campaign.
    /// </summary>
    public int getLevelOfMission(Mission mission)
    {
        int level = _campaign.Missions.IndexOf(mission);

        return level;
    }

    /// <summary>
    /// Adds the rank points of every objective, optional ones included, using the IObjectiveHandler
    /// found in each main prefab.
    /// </summary>
    public int getTotalPointsFromLevel(int level)
    {
        Mission mission = _campaign.GetMission(level);

        int totalPoints = 0;

        for (int i = 0; i < mission.Objectives.Count; i++)
        {
            totalPoints += mission.Objectives[i].MainPrefab.GetComponentInChildren<IObjectiveHandler>().GetObjectiveRankPoints();
        }

        return totalPoints;
    }

    /// <summary>
    /// An uncompleted level always scores 0. Otherwise mandatory objectives always count, and
    /// optional ones count only when their bit is set.
    /// </summary>
    public int getPlayerPointsFromLevel(int level)
    {
        if (!Instance.isLevelCompleted(level))
        {
            return 0;
        }

        Mission mission = _campaign.GetMission(level);

        int playerPoints = 0;
        // Optional objectives are numbered from 1 in mission order, matching the bit numbers used
        // by setOptionalOnlevelAsCompleted.
        int optionalNum = 1;
        for (int i = 0; i < mission.Objectives.Count; i++)
        {
            if (mission.Objectives[i].IsOptional)
            {
                if (Instance.isOptionalOnlevelCompleted(level, optionalNum++))
                {
                    playerPoints += mission.Objectives[i].MainPrefab.GetComponentInChildren<IObjectiveHandler>().GetObjectiveRankPoints();
                }
            }
            else
            {
                playerPoints += mission.Objectives[i].MainPrefab.GetComponentInChildren<IObjectiveHandler>().GetObjectiveRankPoints();
            }
        }

        return playerPoints;
    }

    /// <summary>
    /// Seeding with the level number makes later UnityEngine.Random calls produce the same sequence
    /// for the same level.
    /// </summary>
    public void setSessionDataForLevel(int level, PlanetIds planet)
    {
        UnityEngine.Random.InitState(level);

        // Runs before the fields below are set, because it resets the whole session and empties
        // the ListConfig pools.
        clearSessionData();

        _sessionData.activeLevel = level;
        _sessionData.activePlanet = planet;
        // Defaults to failed, so a level left without levelCompleted or exitToMenu reads as
        // failed.
        _sessionData.levelReturnState = LevelEndState.STATE_FAILED;
        _sessionData.mission = _campaign.GetMission(level);

        if (isBossLevel(level))
        {
            _sessionData.mapSize = new Vector2(_bossMapSize.x, _bossMapSize.y);
        }
        else
        {
            // The level is multiplied by 6, so the map reaches max size six times sooner than
            // other difficulty values. Example: maxed at 30, level 5 gives 30/30, which is already
            // 1.
            float mapSizeX = _startingMapSize.x + (_maxMapSize.x - _startingMapSize.x) * getDifficultyModifier(level * 6);
            float mapSizeY = _startingMapSize.y + (_maxMapSize.y - _startingMapSize.y) * getDifficultyModifier(level * 6);

            // A mission map size with both components positive replaces the interpolated size.
            if (_sessionData.mission.mapSize.x > 0 && _sessionData.mission.mapSize.y > 0)
            {
                mapSizeX = _sessionData.mission.mapSize.x;
                mapSizeY = _sessionData.mission.mapSize.y;
            }

            _sessionData.mapSize = new Vector2((int)mapSizeX, (int)mapSizeY);
        }
    }

    /// <summary>
    /// The league starts first, then the session is set up, then two skills are equipped (each call
    /// saves), and the scene change comes last.
    /// </summary>
    public void startFirstLevel()
    {
        LeaderboardsManager.Instance.startLeague(0);

        setSessionDataForLevel(0, PlanetIds.PLANET_DESERT);
        setActiveSkill(0, SkillIds.PLAYER_SKILL_GRENADE);
        setActiveSkill(1, SkillIds.PLAYER_SKILL_TURRET_BASIC);

        TransitionManager.Instance.transitionTo("Game");
    }

    public bool isBossLevel(int level)
    {
        return _campaign.IsBossMission(level);
    }

    public Vector2 getSessionMapSize()
    {
        return _sessionData.mapSize;
    }

    /// <summary>
    /// Slot indexes outside 0 to 2 still count toward the saved total but not toward any session
    /// counter.
    /// </summary>
    public void recordItemUsed(int skillIndex)
    {
        _playerData.usedItems++;

        switch (skillIndex)
        {
            case 0: _sessionData.skillIndex0ButtomUse++; break;
            case 1: _sessionData.skillIndex1ButtomUse++; break;
            case 2: _sessionData.skillIndex2ButtomUse++; break;
        }
    }

    public int getItemUsed(int skillIndex)
    {
        switch (skillIndex)
        {
            case 0: return _sessionData.skillIndex0ButtomUse;
            case 1: return _sessionData.skillIndex1ButtomUse;
            case 2: return _sessionData.skillIndex2ButtomUse;
            default: return 0;
        }
    }

    public void recordDeath()
    {
        _playerData.totalDeaths++;
    }

    public int getTotalDeaths()
    {
        return _playerData.totalDeaths;
    }

    /// <summary>
    /// Example: modifier 0.5 and a max reduction of 0.5 give 0.75.
    /// </summary>
    public float getRemainingIntervalModifier(int level)
    {
        return 1f - (getDifficultyModifier(level) * _maxIntervalReduction);
    }

    public float getObjectiveDurationModifier(int level)
    {
        return 1f + (getDifficultyModifier(level) * _maxDurationIncrease);
    }
    
    /// <summary>
    /// With unchecked int arithmetic, a positive amount that would wrap past int.MaxValue makes the
    /// sum smaller than the current balance; that case returns without any change.
    /// </summary>
    public void addCoins(int coins)
    {
        if (coins > 0 && _playerData.coins + coins < _playerData.coins)
        {
            return;
        }

        _playerData.coins += coins;
        // Negative amounts lower the balance but are not added to totalCoins or reported. The
        // session count takes both signs.
        if (coins > 0)
        {
            _playerData.totalCoins += coins;
            Singleton<AnalyticsManager>.Instance.report("EVENT_GAINED", new object[] { coins });
        }
        _sessionData.collectedCoinCount += coins;
        savePlayerData();
    }

    public void spendCoins(int coinsToSpend)
    {
        _playerData.coins -= coinsToSpend;
        savePlayerData();
    }

    /// <summary>
    /// totalCoins only grows, so the difference covers coins removed by spendCoins and by negative
    /// addCoins calls.
    /// </summary>
    public int getSpendCoins()
    {
        return _playerData.totalCoins - _playerData.coins;
    }

    public void spendCrystals(int crystalsToSpend)
    {
        _playerData.crystals -= crystalsToSpend;
        savePlayerData();
    }

    public int getSpendCrystals()
    {
        return _playerData.totalCrystals - _playerData.crystals;
    }

    public void resetCrystals()
    {
        _playerData.crystals = 0;
        _playerData.totalCrystals = 0;
        _sessionData.collectedCrystalCount = 0;
        savePlayerData();
    }

    /// <summary>
    /// Same wrap check and total handling as addCoins, but no analytics event is sent.
    /// </summary>
    public void addCrystals(int crystals)
    {
        if (crystals > 0 && _playerData.crystals + crystals < _playerData.crystals)
        {
            return;
        }

        _playerData.crystals += crystals;
        if (crystals > 0)
        {
            _playerData.totalCrystals += crystals;
        }
        _sessionData.collectedCrystalCount += crystals;
        savePlayerData();
    }

    public void addXp(int xp)
    {
        int oldLevel = getPlayerLevel();
        _playerData.xp += xp;
        int newLevel = getPlayerLevel();

        // Also fires when negative XP lowers the level.
        if (newLevel != oldLevel && PlayerLevelChanged != null)
        {
            PlayerLevelChanged();
        }

        savePlayerData();
    }

    /// <summary>
    /// Adds the same points to leaderboard 0 before saving.
    /// </summary>
    public void addRankPoints(int rankPoints)
    {
        _playerData.rankPoints += rankPoints;
        LeaderboardsManager.Instance.addScore(0, rankPoints);
        savePlayerData();
    }

    public int getPlayerRankPoints()
    {
        return _playerData.rankPoints;
    }

    public int getTotalCollectedCoins()
    {
        return _playerData.totalCoins;
    }

    public float getPlayerLevelModifier()
    {
        return 1;
    }

    /// <summary>
    /// The formula is level² × A + B, and negative results become 0. Example with A 700 and B
    /// -1800: level 1 gives -1100, so 0; level 2 gives 1000; level 3 gives 4500.
    /// </summary>
    public int getRequiredXpToLevel(int level)
    {
        int exp = level * level * _xpToLevelValueA + _xpToLevelValueB;
        return Mathf.Clamp(exp, 0, int.MaxValue);
    }

    public int getRemainingXpToLevelUp()
    {
        // The target is the next level's threshold, and the stored long XP is cast to int before
        // subtracting.
        return getRequiredXpToLevel(getPlayerLevel() + 1) - (int)_playerData.xp;
    }

    /// <summary>
    /// Gives the fraction of the way from the current level's threshold to the next. Example with
    /// the defaults: 1500 XP is level 2, between 1000 and 4500, so 1 - 3000/3500 is about 0.14.
    /// </summary>
    public float getPlayerLevelProgress(long xp)
    {
        int lvl = getPlayerLevel(xp);

        int start = getRequiredXpToLevel(lvl);
        int end = getRequiredXpToLevel(lvl + 1);

        return 1 - ((float)(end - xp) / (end - start));
    }

    public long getPlayerXp()
    {
        return _playerData.xp;
    }

    public int getPlayerLevel()
    {
        return getPlayerLevel(_playerData.xp);
    }

    /// <summary>
    /// The division is between long and int values, so it truncates before the square root. Example
    /// with the defaults: 0 XP gives 1800/700 = 2, and floor(√2) is level 1; 1000 XP gives 2800/700
    /// = 4, which is level 2.
    /// </summary>
    public int getPlayerLevel(long xp)
    {
        return Mathf.FloorToInt(Mathf.Sqrt((xp - _xpToLevelValueB) / _xpToLevelValueA));
    }

    public void unlockAllActiveSkills()
    {
        _unlockAllActiveSkills = true;
    }

    /// <summary>
    /// Unknown specs mean locked. Otherwise the skill unlocks at its levelLock or through the debug
    /// flag.
    /// </summary>
    public bool isActiveSkillUnlocked(SkillIds skillId)
    {
        SkillSpecs specs = ListConfig<SkillSpecs, SkillIds>.getSpecs(skillId);
        return specs != null ? (getPlayerLevel() >= specs.levelLock) || _unlockAllActiveSkills : false;
    }

    public int getSkillLevel(string skillId)
    {
        return getPlayerLevelItemValue(_playerData.skills, skillId);
    }

    public PioneerSkills getSkills()
    {
        return _pioneerSkills;
    }

	public void increaseSkillLevel(string skillId, int addedLevelsAmount = 1)
    {
        increasePlayerLevelItemValue(_playerData.skills, skillId, addedLevelsAmount);
        savePlayerData();
    }

    /// <summary>
    /// A null upgrade type falls back to the default. levelOffset lets callers read the value a few
    /// levels from the saved one, and an unknown skillId makes the dictionary lookup throw
    /// KeyNotFoundException.
    /// </summary>
    public float getSkillValue(string skillId, int levelOffset = 0, SkillUpgradeType upgradeType = null)
    {
        if (upgradeType == null)
        {
            upgradeType = _pioneerSkills.DefaultUpgrade;
        }

        Skill skill = _pioneerSkills.SkillsDictionary[skillId];

        return skill.GetSkillValue(upgradeType, getSkillLevel(skillId) + levelOffset);
    }

    /// <summary>
    /// Reads the value at the skill's Levels count, whatever level the player owns.
    /// </summary>
    public float getSkillMaxValue(string skillId, SkillUpgradeType upgradeType = null)
    {
        if (upgradeType == null)
        {
            upgradeType = _pioneerSkills.DefaultUpgrade;
        }

        Skill skill = _pioneerSkills.SkillsDictionary[skillId];

        return skill.GetSkillValue(upgradeType, skill.Levels);
    }

    /// <summary>
    /// Returns the index of the last non-zero entry, or -1 when there is none. An entry with only
    /// optional bits set also counts.
    /// </summary>
    public int getHighestCompletedLevel()
    {
        return _playerData.completedLevels.FindLastIndex(x => { return x > 0; });
    }

    public int getUsedItemsCount()
    {
        return _playerData.usedItems;
    }

    public int getTotalKillCount()
    {
        return _playerData.totalKills;
    }

    public int getTotalMissionNo()
    {
        return _playerData.totalMissionNo;
    }

    public void setTotalMissionNo()
    {
        _playerData.totalMissionNo++;
        savePlayerData();
    }

    public int getSessionLevel()
    {
        return _sessionData.activeLevel;
    }

    public PlanetIds getSessionPlanet()
    {
        return _sessionData.activePlanet;
    }

    /// <summary>
    /// Measured from the start time set by sessionStarted, in UnityEngine.Time.time seconds.
    /// </summary>
    public float getSessionLength()
    {
        return UnityEngine.Time.time - _sessionData.startTimestamp;
    }

    public int getSessionKillCount()
    {
        return _sessionData.enemyKillCount;
    }

    /// <summary>
    /// The spawn counter lives in session data, so each session reset zeroes it.
    /// </summary>
    public void IncreaseEnemySpawnCount()
    {
        _sessionData.enemySpawnCount++;
    }

    public void DecreaseEnemySpawnCount()
    {
        _sessionData.enemySpawnCount--;
    }

    public int GetSessionEnemySpawnCount()
    {
        return _sessionData.enemySpawnCount;
    }

    public int getSessionCoinCount()
    {
        return _sessionData.collectedCoinCount;
    }

    public int getSessionCrystalCount()
    {
        return _sessionData.collectedCrystalCount;
    }

    /// <summary>
    /// Runs shorter than 10 seconds give 0. Longer runs lose XP linearly and never go below 0.
    /// Example: start value 1000 and 5 lost per second give 700 at 60 seconds.
    /// </summary>
    public int getXpForTime(float time)
    {
        if (time < 10)
        {
            return 0;
        }

        int xp = ((int)(_xpStartingValue - (time * _xpLostPerSecond)));

        if (xp < 0)
        {
            return 0;
        }

        return xp;
    }

    public int getSessionEnemyRank()
    {
        return _sessionData.enemyRankAmount;
    }

    public int getSessionEnemyXp()
    {
        return _sessionData.enemyXpAmount;
    }

    public int getSessionEnemyCoins()
    {
        return _sessionData.enemyCoinsAmount;
    }

    public int getSessionMandatoryObjectivesRank()
    {
        return _sessionData.mandatoryObjectivesRankAmount;
    }

    public int getSessionMandatoryObjectivesXp()
    {
        return _sessionData.mandatoryObjectivesXpAmount;
    }

    public int getSessionMandatoryObjectivesCoins()
    {
        return _sessionData.mandatoryObjectivesCoinsAmount;
    }

    public int getSessionOptionalObjectivesRank()
    {
        return _sessionData.optionalObjectivesRankAmount;
    }

    public int getSessionOptionalObjectivesXp()
    {
        return _sessionData.optionalObjectivesXpAmount;
    }

    public int getSessionOptionalObjectivesCoins()
    {
        return _sessionData.optionalObjectivesCoinsAmount;
    }

    /// <summary>
    /// The session level is 0-based, so 1 is added before both curve lookups. Example: curve 0.2
    /// plus performance 0.1, with multiplier 2, gives 1.6.
    /// </summary>
    public float getDamageDifficultyMultiplier()
    {
        int currentLevel = getSessionLevel() + 1;
        var difficulty = _difficultyManager.getDifficultyCurveValue(currentLevel) + Instance.GetDifficultyData().GetPerformanceDifficultyModifier(currentLevel);
        return 1f + (difficulty * _difficultyManager.DamageCurveMultiplier);
    }

    public float getHealthDifficultyMultiplier()
    {
        int currentLevel = getSessionLevel() + 1;
        var difficulty = _difficultyManager.getDifficultyCurveValue(currentLevel) + Instance.GetDifficultyData().GetPerformanceDifficultyModifier(currentLevel);
        return 1f + (difficulty * _difficultyManager.HealthCurveMultiplier);
    }

    public Mission GetCurrentMission()
    {
        return _sessionData.mission;
    }

    public void levelCompleted()
    {
        _sessionData.levelReturnState = LevelEndState.STATE_SUCCESS;
        savePlayerData();
    }

    /// <summary>
    /// Values below 1 are read as 1.
    /// </summary>
    public int GetLastCinematicSector()
    {
        return Mathf.Max(_playerData.lastCinematicSector, 1);
    }

    public void SetLastCinematicSector(int sectorIndex)
    {
        _playerData.lastCinematicSector = sectorIndex;
    }

    /// <summary>
    /// Marks levels 0 through count - 1 and saves once at the end.
    /// </summary>
    public void setCompletedLevels(int count)
    {
        for (int i = 0; i < count; i++)
        {
            setLevelAsCompleted(i);
        }
        savePlayerData();
    }

    /// <summary>
    /// Besides resetting the session, this empties the enemy, weapon, pool and skill ListConfig
    /// pools.
    /// </summary>
    public void clearSessionData()
    {
        _sessionData.reset();

        ListConfig<EnemySpecs, EnemyIds>.clearPools();
        ListConfig<WeaponSpecs, WeaponIds>.clearPools();
        ListConfig<PoolSpecs, PoolIds>.clearPools();
        ListConfig<SkillSpecs, SkillIds>.clearPools();
    }

    public int isSkillActive(SkillIds id)
    {
        for (int i = 0; i < _playerData.equippedActiveSkills.Length; i++)
        {
            if (_playerData.equippedActiveSkills[i] == id)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Levels beyond the list read as not completed. Any set bit counts, optional bits included.
    /// </summary>
    public bool isLevelCompleted(int level)
    {
        if (_playerData.completedLevels.Count <= level)
        {
            return false;
        }

        return _playerData.completedLevels[level] > 0;
    }

    /// <summary>
    /// Pads the list with zeros up to the level, then sets bit 0, which marks the mandatory
    /// completion.
    /// </summary>
    public void setLevelAsCompleted(int level)
    {
        while (level >= _playerData.completedLevels.Count)
        {
            _playerData.completedLevels.Add(0);
        }

        _playerData.completedLevels[level] |= 0x01;
    }

    /// <summary>
    /// Checks bit objectiveNum. Example: entry 5 (binary 101) has bit 0 and optional objective 2
    /// set.
    /// </summary>
    public bool isOptionalOnlevelCompleted(int level, int objectiveNum = 1)
    {

        if (_playerData.completedLevels.Count <= level)
        {
            return false;
        }
        return ((_playerData.completedLevels[level] & (1 << objectiveNum)) == (1 << objectiveNum));
    }

    /// <summary>
    /// Pads like setLevelAsCompleted and sets bit objectiveNum without touching the other bits.
    /// </summary>
    public void setOptionalOnlevelAsCompleted(int level, int objectiveNum = 1)
    {
        while (level >= _playerData.completedLevels.Count)
        {
            _playerData.completedLevels.Add(0);
        }
        

        _playerData.completedLevels[level] |= (byte)(1 << objectiveNum);
    }

    /// <summary>
    /// Empties the stack before pushing, so the given window becomes the only entry.
    /// </summary>
    public void setRootWindowOnStack(GameObject go)
    {
        while (currentWindowStack.Count > 0)
        {
            currentWindowStack.Pop();
        }
        currentWindowStack.Push(go);
    }

    public void pushWindowOnStack(GameObject go)
    {
        currentWindowStack.Push(go);
    }

    /// <summary>
    /// Stack.Pop throws InvalidOperationException when the stack is empty.
    /// </summary>
    public void popLastWindowFromStack()
    {
        currentWindowStack.Pop();
    }

    /// <summary>
    /// Stack.Peek throws on an empty stack, so a root window must be set before this is called.
    /// </summary>
    public string getCurrentScreenName()
    {
        return currentWindowStack.Peek().ToString();
    }

    public void setAndroidBackButtonAction(Action action)
    {
        _androidBackButtonAction = action;
    }

    /// <summary>
    /// Installs a no-op, so executeAndroidBackButtonAction still returns true and the press is
    /// treated as handled.
    /// </summary>
    public void disableAndroidBackButton()
    {
        setAndroidBackButtonAction(() => { });
    }

    /// <summary>
    /// Returns false only while no action has been set.
    /// </summary>
    public bool executeAndroidBackButtonAction()
    {
        if (_androidBackButtonAction != null)
        {
            _androidBackButtonAction();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The cancelled state is set before the transition, so the menu scene can read it through
    /// getReturningFromLevelState.
    /// </summary>
    public void exitToMenu()
    {
        _sessionData.levelReturnState = LevelEndState.STATE_CANCELLED;
        TransitionManager.Instance.transitionTo("MainMenu");
    }

    /// <summary>
    /// Unity calls this in the editor when inspector values change. It evaluates every curve at
    /// level minus 1, so curve time 0 is level 1, and any null curve gives 0.
    /// </summary>
    void OnValidate() 
    {
        int[] levels = new int[] { 1, 2, 3, 5, 7, 10, 15, 20 };

        _examples = new DifficultyExample[levels.Length];

        for (int i = 0; i < levels.Length; i++)
        {
            DifficultyExample example = new DifficultyExample();
            int index = levels[i] - 1;

            example.level = "LEVEL" + levels[i];
            example.enemiesLimit = enemiesLimitCurve != null ? (int)enemiesLimitCurve.Evaluate(index) : 0;
            example.smallEnemiesPerWave = smallEnemiesPerWaveCurve != null ? (int)smallEnemiesPerWaveCurve.Evaluate(index) : 0;
            example.largeEnemiesPerWave = largeEnemiesPerWaveCurve != null ? (int)largeEnemiesPerWaveCurve.Evaluate(index) : 0;
            example.smallEnemiesPerGroup = smallEnemiesPerGroupCurve != null ? (int)smallEnemiesPerGroupCurve.Evaluate(index) : 0;
            example.waveInterval = waveIntervalCurve != null ? (float)waveIntervalCurve.Evaluate(index) : 0;
            example.spawnerPauseDuration = spawnerPauseDurationCurve != null ? (float)spawnerPauseDurationCurve.Evaluate(index) : 0;

            _examples[i] = example;
        }
    }

    public List<string> getLeaderboardsNames()
    {
        return _namesFetcher.getList();
    }

    /// <summary>
    /// Rank 1 gets icon 0. Each reward tier then takes the next icon over a running place range.
    /// Example: tiers of 3 and 5 places give icon 1 to ranks 2–3 and icon 2 to ranks 4–8; lower
    /// ranks and invalid leagues get null.
    /// </summary>
    public Sprite getLeaderboardsRankIcon(int playerdId)
    {
        int leagueIndex = LeaderboardsManager.Instance.getPlayerLeague();

        if (leagueIndex < 0 || leagueIndex >= leaderboardsConfig.leagues.Length)
        {
            return null;
        }        

        int playerRank = LeaderboardsManager.Instance.getPlayerRank(playerdId);

        if (playerRank == 1)
        {
            return leaderboardsRankIcons[0];
        }

        int lowerPlaceBound = 1; // first place gets icon from 0 index
        // The loop also stops when the icons run out, so tiers with no icon fall through to null.
        for (int i = 0; i < leaderboardsConfig.leagues[leagueIndex].rewards.Length && i+1 < leaderboardsRankIcons.Length; i++)
        {
            lowerPlaceBound += leaderboardsConfig.leagues[leagueIndex].rewards[i].placesAwarded;
            if (lowerPlaceBound > playerRank)
            {
                return leaderboardsRankIcons[i + 1];
            }
        }

        return null;
    }

    /// <summary>
    /// Caches the handler of the object named "TopBar". Unity's overloaded null check makes a
    /// destroyed cached handler count as null, so it is looked up again, and nothing happens when
    /// no such object exists.
    /// </summary>
    public void setTopBarUpgradedXp(long upgradedXpValue)
    {
        if (_topBar == null)
        {
            GameObject _topBarObj = GameObject.Find("TopBar");
            if (_topBarObj != null)
            {
                _topBar = _topBarObj.GetComponent<TopBarHandler>();
            }
        }

        if (_topBar)
        {
            _topBar.setUpgradedXpValue(upgradedXpValue);
        }
    }

    /// <summary>
    /// Kept outside the session data, so only SetPlayerHealthAtTheEndOfMission changes it.
    /// </summary>
    public float finalPlayerHealthPercentage { get; set; }

    private TopBarHandler _topBar;
    private Action _androidBackButtonAction;

    public bool allowedNotifications
    {
        get { return _playerData.allowedNotifications; }
        set { _playerData.allowedNotifications = value; }
    }

    /// <summary>
    /// Returns the stored instance directly, so callers change the saved difficulty data in place.
    /// </summary>
    public DifficultyData GetDifficultyData()
    {
        return _playerData.difficultyData;
    }

    public DifficultyManager GetDifficultyManager()
    {
        return _difficultyManager;
    }
}
