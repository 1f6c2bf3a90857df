using ICSharpCode.SharpZipLib.Core;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerData {

    public const int NUMBER_OF_SKILL_SLOTS = 3;
    public const int NUMBER_OF_PLAYER_WEAPONS = 3;
    public const int NUMBER_OF_FREE_CHESTS = 2;

    //player's name from the profile
    public string playerName = String.Empty;

    //active players choice:
    public WeaponIds activeWeapon;
    public WeaponIds lastActiveWeapon;       //used to handle first gameplay switch between weapons

    //data is serialized to this number
    public int saveDataVersion;

    //time in miliseconds
    public double timestamp;

    //Level progress:
    public long xp;
    public int coins;
    public int crystals;
    public int rankPoints;
    public int usedItems;
    public int totalMissionNo;
    public int totalKills;
    public int totalKillsBosses;
    public int totalDeaths;
    public int totalCoins;
    public int totalCrystals;
    
    //Per planet data:
    public List<SavedLevel<EnemyIds>> killCounts = new List<SavedLevel<EnemyIds>>();

    public List<SavedLevel<string>> tokens = new List<SavedLevel<string>>();

    public List<SavedLevel<string>> skills = new List<SavedLevel<string>>();

    //currently equipped skills:
    public SkillIds[] equippedActiveSkills;

    //Completed levels list (only once)
    //This overrides previously saved completions.
    //Now only completions count, progression was removed.
    public List<byte> completedLevels = new List<byte>();


    //Number of chests that player had opened for free
    public int totalFreeChests;

    //Info for charging free chests
    public List<FreeChestData> freeChests = new List<FreeChestData>();
    public BaseBuilderData baseBuilderData = new BaseBuilderData();

    //Tutorial progress:
    public bool tutorialFirstGameplayCompleted;
    public bool tutorialSecondGameplayCompleted;
    public bool tutorialMedkitGameplayCompleted;
    public bool tutorialAbilityUpgradeCompleted;
    public bool tutorialWeaponUpgradeCompleted;
    public bool tutorialDailyRewardsCompleted;

    //Settings:
    public bool soundEnabled = true;
    public bool musicEnabled = true;
    public ControlsType controlsType = ControlsType.CONTROLS_STICK_ATTACK_BUTTON;

    //Achievements:
    public bool AchievementRookie;
    //4 more achievements...
    public bool AchievementHunter;              //Kill 100 enemies
    public bool AchievementRealPioneer;         //Unlock Planet
    public bool AchievementExplorer;            //Find 10 hidden items
    public bool AchievementPragmatic;           //Use 10 rewarded items
    //Leaderboards:
    public LeaderboardsData leaderboardsData = new LeaderboardsData();
    
    public bool DesertPlanetFinished;
    public bool JunglePlanetFinished;
    public bool ArcticPlanetFinished;

    public DifficultyData difficultyData = new DifficultyData();

    public int lastCinematicSector = 1; // 1 is the default - which is demo version.

    //weapons unlocking status (do not worry, it will be overriden by data saved to file if any)
    public bool WEAPON_PLAYER_DEFAULT_Unlocked;
    public bool WEAPON_PLAYER_FLAMER_Unlocked;
    public bool WEAPON_PLAYER_SHOTGUN_Unlocked;

    public bool WEAPON_PLAYER_HAND_CANNON_Unlocked;
    public bool WEAPON_PLAYER_LASER_GUN_Unlocked;
    public bool WEAPON_PLAYER_TESLA_GUN_Unlocked;

    public bool FirstGooglePlayLoginAsked;
    public bool DoNotAutomaticallyAuthGooglePlay;

    public bool allowedNotifications;


    public PlayerData() {
        this.saveDataVersion = 0;
        // Every skill slot starts out as PLAYER_SKILL_NONE rather than the enum's default value.
        equippedActiveSkills = new SkillIds[NUMBER_OF_SKILL_SLOTS];
        for (int i = 0; i < equippedActiveSkills.Length; i++)
        {
            equippedActiveSkills[i] = SkillIds.PLAYER_SKILL_NONE;
        }
    }
    /// <summary>
    /// Runs only for new player data. It gives the player a random six-digit name such as
    /// PLAYER123456, and it relies on LeaderboardsManager.Instance being available.
    /// </summary>
    public void PostConstruct() {
        LeaderboardsManager.Instance.setLeaderboardsData(this.leaderboardsData);
        this.playerName = "PLAYER" + UnityEngine.Random.Range(100000, 999999);
    }
    public void migrateSaveData() {
        //Here, we can resolve potential issues of improperly saved datas.
        if (saveDataVersion < 0)
        { 
            // there is no save data related to PlayerData - migration is no needed - just save actual version
        }

        // Whatever version was loaded, the data is stamped with the current save version, so a
        // later migration check only sees data that has not yet been migrated.
        saveDataVersion = GameData.Instance.getSaveVersion();
    }

}
