/*
 * Hosts a persistent developer console that registers named cheat and debug commands with
 * ConsoleCommandManager and binds each one to a handler here. Awake keeps the first instance alive
 * across scene loads and registers the commands when it becomes the instance. Later copies destroy
 * themselves. Most handlers parse their text argument through getIntFromArgs or getBoolFromArgs,
 * then act on GameData, the LevelController, the player, or scene objects looked up by name.
 * Public fields hold the god, cooldown and reload flags and the damage override. Private fields
 * keep the cameras and animations touched by an off command so the matching on command can restore
 * them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConsoleManager : MonoBehaviour
{
	/// <summary>
	/// Holds the GameObject rather than the component; the Instance getter fetches the
	/// ConsoleManager component from it on each access and returns null while no instance is
	/// registered.
	/// </summary>
	private static GameObject _instance = null;

	public static ConsoleManager Instance {
		get { 
			if(_instance != null) {
				return _instance.GetComponent<ConsoleManager>();
			}
			return null;
		}
	}

	/// <summary>
	/// Player god mode state; the god command updates it even when no Player object is found, and
	/// the field keeps the value.
	/// </summary>
	public bool godMode = false;
	
	/// <summary>
	/// Starts true, unlike the other flags, so the first rgod call with no argument switches robot
	/// god mode off.
	/// </summary>
	public bool godModeRobo = true;

	/// <summary>
	/// Toggled or set by the cooldown command, which then asks the LevelController to rebuild
	/// player skills.
	/// </summary>
	public bool cooldownCheat = false;

	/// <summary>
	/// Toggled or set by the reload command, which does nothing else.
	/// </summary>
	public bool reloadCheat = false;

	/// <summary>
	/// Starts at -1; the dmg command replaces it with its parsed argument, or with 0 when the
	/// argument is not a number.
	/// </summary>
	public int playerWeaponDamage = -1;

	/// <summary>
	/// Camera last switched off by turnOffCamera; turnOnCamera re-enables this one first, because
	/// GameObject.Find does not return inactive objects.
	/// </summary>
	private Camera cameraToTurnedOn;

	private MeshRenderer[] objectsOnTheScreen;

	private SkinnedMeshRenderer[] skinnedObjectsOnTheScreen;

    /// <summary>
    /// Animation components captured by turnOffAnimations so turnOnAnimations can re-enable the
    /// same set.
    /// </summary>
    private Animation[] animationsOfAllObjects;

	/// <summary>
	/// Binds each console name to a handler; handlers that take no argument are registered as a
	/// plain Action, the rest as Action&lt;string&gt;.
	/// </summary>
	void registerConsoleCommands() {
		ConsoleCommandManager.RegisterConsoleCommand("addCoins", new Action<string>(addCoinsCmd), "Adds [X] coins to player profile call: addCoins [X]");

        ConsoleCommandManager.RegisterConsoleCommand("addXp", new Action<string>(addXpCmd), "Adds [X] xp to player profile call: addXp [X]");
		 
		ConsoleCommandManager.RegisterConsoleCommand("god", new Action<string>(godModeCmd), "enable/disable god mode");

        ConsoleCommandManager.RegisterConsoleCommand("rgod", new Action<string>(roboGodModeCmd), "enable/disable god mode for robo buddy");

		ConsoleCommandManager.RegisterConsoleCommand("cooldown", new Action<string>(cooldownCmd), "enable/disable skills cooldowns");

		ConsoleCommandManager.RegisterConsoleCommand("reload", new Action<string>(reloadCmd), "enable/disable reload cooldown");

		ConsoleCommandManager.RegisterConsoleCommand("svnRev", new Action(getSVNRevisionCmd), "Displays svn revision of current build");

		ConsoleCommandManager.RegisterConsoleCommand("unLvl", new Action<string>(unlockLevelsCmd), "Unlock [X] next levels");

		ConsoleCommandManager.RegisterConsoleCommand("keys", new Action<string>(addKeysCmd), "Adds [X] keys");

		ConsoleCommandManager.RegisterConsoleCommand("tokens", new Action<string>(addTokensCmd), "Adds [X] tokens of every type");

		ConsoleCommandManager.RegisterConsoleCommand("rTokens", new Action<string>(addRandTokensCmd), "Adds 0-6 (random amount) of tokens of every type");

		ConsoleCommandManager.RegisterConsoleCommand("dmg", new Action<string>(setDamageCmd), "Sets player weapon damage to [X]");

		ConsoleCommandManager.RegisterConsoleCommand("resetProfile", new Action<string>(resetProfileCmd), "Restart player profile");
		
		ConsoleCommandManager.RegisterConsoleCommand("killPlayer", new Action<string>(killPlayerCmd), "Set player HP to 0");
		
		ConsoleCommandManager.RegisterConsoleCommand("logSpawners", new Action<string>(logSpawnersCmd), "Display information about all Enemies Spawners");

		ConsoleCommandManager.RegisterConsoleCommand("push", new Action<string>(sendExamplePushCmd), "Sends example push notification after 15s");

		ConsoleCommandManager.RegisterConsoleCommand("unlockSkills", new Action<string>(unlockActiveSkillsCmd), "Unlocks active skills");

	 	ConsoleCommandManager.RegisterConsoleCommand("addScore", new Action<string>(addScoreCmd), "Adds [X] Leaderboard points"); 

		ConsoleCommandManager.RegisterConsoleCommand("endSeason", new Action<string>(endSeasonCmd), "Ends the Leaderboard season in [X] seconds");

		ConsoleCommandManager.RegisterConsoleCommand("turnOffCamera", new Action<string>(turnOffCameraCmd), "Turn Off selected camera");

		ConsoleCommandManager.RegisterConsoleCommand("turnOnCamera", new Action<string>(turnOnCameraCmd), "Turn On selected camera");

		ConsoleCommandManager.RegisterConsoleCommand("setLowQuality", new Action<string>(setLowQualityCmd), "Set Low Quality");

		ConsoleCommandManager.RegisterConsoleCommand("setHighQuality", new Action<string>(setHighQualityCmd), "Set High Quality");

		ConsoleCommandManager.RegisterConsoleCommand("setUnlitMaterial", new Action<string>(setUnlitMaterialCmd), "Set Unlit Material on all objects");

		ConsoleCommandManager.RegisterConsoleCommand("turnOffAnimations", new Action<string>(turnOffAnimationsCmd), "Turn Off all animations");

		ConsoleCommandManager.RegisterConsoleCommand("turnOnAnimations", new Action<string>(turnOnAnimationsCmd), "Turn On all animations");

		ConsoleCommandManager.RegisterConsoleCommand("setLowResolution", new Action(setLowResolution), "Set Low Resolution");

		ConsoleCommandManager.RegisterConsoleCommand("unlockAchievement", new Action<string>(unlockAchievementCmd), "Unlock selected achievement");

		ConsoleCommandManager.RegisterConsoleCommand("createSector", new Action<string>(createSector), "Creates sector of given number. Example create sector 23");

		ConsoleCommandManager.RegisterConsoleCommand("unlockgalaxy", new Action(unlockGalaxy), "Unlocks all visible elements of galaxy menu");

		ConsoleCommandManager.RegisterConsoleCommand("openBaseBuilding", new Action(openBaseBuilding), "Open Base Building Level");

        ConsoleCommandManager.RegisterConsoleCommand("crash", new Action<string>(causeApplicationCrash), "Attepts to crash application on mobile devices");
	}

	void Awake()
	{
		// The first instance survives scene loads and registers the commands; any later copy
		// destroys its own GameObject.
		if (_instance == null) {
			_instance = gameObject;
			DontDestroyOnLoad(_instance);
			registerConsoleCommands();
		}
		else {
			Destroy(gameObject);
		}
	}

	void OnDestroy() {
		// Clears the static reference only when the registered instance itself goes away, so a
		// destroyed duplicate does not unregister the survivor.
		if (_instance == gameObject) {
			_instance = null;
		}
	}

	/// <summary>
	/// An empty argument toggles the flag. Otherwise any value that parses to a positive integer
	/// sets true and anything else sets false: "1" gives true, while "0" or "on" gives false
	/// because TryParse leaves 0 on failure.
	/// </summary>
	public static void getBoolFromArgs(string args, ref bool boolRef) {
		if(args.Length > 0) {
			int intVal;
			int.TryParse(args, out intVal);
			boolRef = intVal > 0 ? true : false;
		}
		else {
			boolRef = !boolRef;
		}
	}
 
	/// <summary>
	/// Returns 0 for text that is not a valid integer, so commands given a bad argument behave as
	/// if given 0.
	/// </summary>
	public static int getIntFromArgs(string args)
	{
		int ret = 0;
		int.TryParse(args, out ret);
		return ret;
	}

	private void addCoinsCmd(string args) {
		GameData.Instance.addCoins(getIntFromArgs(args));
	}
	
	private void addXpCmd(string args) {
		GameData.Instance.addXp(getIntFromArgs(args));
	}

	private void godModeCmd(string args) {
		getBoolFromArgs(args, ref godMode);
		// The flag changes even if no active object named Player exists; only the health handler
		// update is skipped.
		GameObject player = GameObject.Find("Player");
		if (player) {
			player.GetComponent<HealthHandler>().setGodMode(godMode);
		}
	}

    private void roboGodModeCmd(string args)
    {
        getBoolFromArgs(args, ref godModeRobo);
        // Unity appends "(Clone)" to the name of an instantiated prefab copy, so this finds a
        // spawned RobotFriend1 instance.
        GameObject roboBuddy = GameObject.Find("RobotFriend1(Clone)");
        if (roboBuddy)
        {
            roboBuddy.GetComponent<HealthHandler>().setGodMode(godModeRobo);
        }
    }

	private void cooldownCmd(string args) {
		getBoolFromArgs(args, ref cooldownCheat);
		// After the flag changes, the scene's LevelController, if present, rebuilds the player's
		// skills.
		GameObject levelController = GameObject.Find("LevelController");
		if (levelController) {
			levelController.GetComponent<LevelController>().populatePlayerSkills();
		}
	}
	
	private void reloadCmd(string args) {
		getBoolFromArgs(args, ref reloadCheat);
	}

	private void getSVNRevisionCmd() {
		UnityEngine.Debug.Log("Current SVN revision: " + SVNRevision.GetRevision());
	}

	private void unlockLevelsCmd(string args) {
		int letsUnlock = getIntFromArgs(args);

		// Zero, negative or non-numeric arguments do nothing. With highest completed level 4 and X
		// = 2, completed levels becomes 4 + 2 + 1 = 7, and MainMenu is then reloaded.
		if (letsUnlock > 0) {
			GameData.Instance.setCompletedLevels(GameData.Instance.getHighestCompletedLevel() + letsUnlock + 1);
			SceneManager.LoadScene("MainMenu");
		}
	}
	
	private void addKeysCmd(string args) {
		GameObject levelControllerObject = GameObject.Find("LevelController");
		// Keys are the LevelController's ticket count, so this only works in a scene that has one;
		// the parsed amount is added to the current count.
		if (levelControllerObject == null) {
			return;
		}
		LevelController levelController = levelControllerObject.GetComponent<LevelController>();
		if (levelController) {
			levelController.setTicketCount(levelController.getTicketCount() + getIntFromArgs(args));
		}
	}

	private void addTokensCmd(string args) {
		int letsAdd = getIntFromArgs(args);

		// Only positive amounts proceed.
		if (letsAdd <= 0) {
			return;
		}

		Dictionary<string, Skill> skills = GameData.Instance.getSkills().SkillsDictionary;

		//active skills
		foreach (KeyValuePair<string, Skill> entry in skills) {
			// Skills above the player's level are skipped. Each eligible skill gets the lesser of
			// X and the tokens still needed for its next upgrade: X = 10 with 8 required and 5
			// owned adds 3.
			if (GameData.Instance.getPlayerLevel() >= entry.Value.LevelRequirement) {
				PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(entry.Value.UpgradePrices);
				int requiredTokens = specs.getRequiredTokensAtLevel(entry.Value.Levels);
				int tokens = GameData.Instance.getTokenCount(entry.Value.Id);
				int letsCheat = Mathf.Min(letsAdd, (requiredTokens - tokens));
				GameData.Instance.addTokens(entry.Key, letsCheat, false);
			}
		}

		// Player data is saved once, after every skill has been updated.
		GameData.Instance.savePlayerData();
	}

	private void addRandTokensCmd(string args) {
		
		Dictionary<string, Skill> skills = GameData.Instance.getSkills().SkillsDictionary;

		//active skills
		foreach (KeyValuePair<string, Skill> entry in skills) {
			if (GameData.Instance.getPlayerLevel() >= entry.Value.LevelRequirement) {
				PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(entry.Value.UpgradePrices);
				int requiredTokens = specs.getRequiredTokensAtLevel(entry.Value.Levels);
				int tokens = GameData.Instance.getTokenCount(entry.Value.Id);
				// Random.Range with integer bounds excludes the upper one, so the random amount is
				// 0 to 4 before it is capped by the tokens still needed.
				int letsCheat = Mathf.Min(UnityEngine.Random.Range(0, 5), (requiredTokens - tokens));
				GameData.Instance.addTokens(entry.Key, letsCheat, false);
			}
		}

		GameData.Instance.savePlayerData();
	}

	private void setDamageCmd(string args) {
		GameObject player = GameObject.Find("Player");
		if (player == null) {
			return;
		}
		// With an argument, stores the override and re-equips the active weapon; with none, only
		// logs the current weapon's damage range.
		if(args.Length > 0) {
			playerWeaponDamage = getIntFromArgs(args);

			// reload active weapon with updated damage
			player.GetComponent<PlayerShootingHandler>().equipWeapon(GameData.Instance.getActiveWeapon());
		}
		else {
			WeaponSpecs specs = player.GetComponent<PlayerShootingHandler>().getSpecs();
			UnityEngine.Debug.Log("Player minDamage=" + specs.minDamage + " maxDamage=" + specs.maxDamage);
		}
	}

	private void resetProfileCmd(string args)
	{
		GameData.Instance.resetPlayerProgress();
		SceneManager.LoadScene("MainMenu");
	}
	
	private void logSpawnersCmd(string args) {

		// Defaults to the current session level; an argument overrides it, and a non-numeric one
		// gives level 0.
		int level = GameData.Instance.getSessionLevel();

		if(args.Length > 0) 
			level = getIntFromArgs(args);

		// Only active EnemySpawner objects are returned.
		EnemySpawner[] spawners = (EnemySpawner[])UnityEngine.Object.FindObjectsOfType(typeof(EnemySpawner));
		foreach (EnemySpawner spawner  in spawners) {
			spawner.logSpawnerSettings(level);
		}
	}

	private void sendExamplePushCmd(string args) {
		// Schedules a local notification 15 seconds from now; the argument is ignored.
		PushNotificationsManager.ScheduleLocalNotification(TimeSpan.FromSeconds(Mathf.RoundToInt(15f)), "Outer Pioneer", "This is a test notification");
	}

	private void killPlayerCmd(string args) {
		GameObject player = GameObject.Find("Player");
		
		if (player == null) {
			return;
		}
		
		PlayerHealthHandler playerHealthHandler = player.GetComponent<PlayerHealthHandler>();
		// Deals the handler's own fatalDamage through the normal hit path rather than setting
		// health directly.
		playerHealthHandler.getHit(new Vector3(0, 0, 1f), playerHealthHandler.fatalDamage, DamageType.TYPE_DEFAULT);

	}

	private void turnOffCameraCmd(string args) {

		try
		{
			Camera cameraToTurnedOff;
			// The values 1 to 4 pick a camera by object name, and anything else falls back to
			// Camera.main. A missing object makes Find return null and the GetComponent call
			// throw, which the catch logs.
			switch (args)
			{
				case "1":
                    cameraToTurnedOff = GameObject.Find("Main Camera").GetComponent<Camera>();
				break;
				case "2":
					cameraToTurnedOff = GameObject.Find("UICamera").GetComponent<Camera>();
				break;
				case "3":
                    cameraToTurnedOff = GameObject.Find("IngameUICamera").GetComponent<Camera>();
				break;
				case "4":
					//Raytest Pass Camera
                    cameraToTurnedOff = GameObject.Find("ShadowPass").GetComponent<Camera>();
				break;
				default:
					cameraToTurnedOff = Camera.main;
				break;
			}

			// Remembered before deactivation so turnOnCamera can reach it again.
			cameraToTurnedOn = cameraToTurnedOff;
			cameraToTurnedOff.gameObject.SetActive(false);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Console Command ERROR - no camera on scene: " + e);
		}

		
	}

	private void turnOnCameraCmd(string args) {

		try
		{
			switch (args)
			{
				// For 1 to 4, the remembered camera, if any, is used regardless of the number, and
				// the named lookup runs only when nothing was remembered. The default case uses
				// Camera.main, which is null while the main camera is deactivated, so that path
				// ends in the logged error.
				case "1":
					if(cameraToTurnedOn == null)
					{
						cameraToTurnedOn = GameObject.Find("Main Camera").GetComponent<Camera>();
					}
				break;
				case "2":
					if(cameraToTurnedOn == null)
					{
						cameraToTurnedOn = GameObject.Find("UICamera").GetComponent<Camera>();
					}
				break;
				case "3":
					if(cameraToTurnedOn == null)
					{
						cameraToTurnedOn = GameObject.Find("IngameUICamera").GetComponent<Camera>();
					}
				break;
				case "4":
					//Raytest Pass Camera
					if(cameraToTurnedOn == null)
					{
						cameraToTurnedOn = GameObject.Find("ShadowPass").GetComponent<Camera>();
					}
				break;
				default:
					cameraToTurnedOn = Camera.main;
				break;
			}

			cameraToTurnedOn.gameObject.SetActive(true);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Console Command ERROR - no camera on scene: " + e);
		}

		
	}

	private void setLowQualityCmd(string args) {
		QualityManager.SetQualitySettings(0);
	}

	private void setHighQualityCmd(string args) {
		QualityManager.SetQualitySettings(2);
	}

	private void setUnlitMaterialCmd(string args) {
		//unlit texture shader material
		Shader unlit_shader = Shader.Find("Unlit/Texture");

		// Only active renderers are found. Reading .material gives each renderer its own material
		// instance before the shader is swapped, so shared material assets are left as they were.
		objectsOnTheScreen = UnityEngine.Object.FindObjectsOfType(typeof(MeshRenderer)) as MeshRenderer[];

		skinnedObjectsOnTheScreen = UnityEngine.Object.FindObjectsOfType(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer[];

		foreach (var objects in objectsOnTheScreen) 
		{	
			objects.material.shader = unlit_shader; 
		}

		foreach (var skinnedObjects in skinnedObjectsOnTheScreen) 
		{
			skinnedObjects.material.shader = unlit_shader;
		}
	}

	private void turnOffAnimationsCmd(string args) {
		// Only components on active objects are found; the array is kept for turnOnAnimations.
		animationsOfAllObjects = UnityEngine.Object.FindObjectsOfType(typeof(Animation)) as Animation[];
		
		foreach (var objects in animationsOfAllObjects)
		{
            objects.enabled = false;
		}
	}

	private void turnOnAnimationsCmd(string args) {
		// Reuses the set cached by turnOffAnimations so exactly those components are re-enabled;
		// scans the scene only if nothing was cached.
		if (animationsOfAllObjects == null) 
		{
			animationsOfAllObjects = UnityEngine.Object.FindObjectsOfType(typeof(Animation)) as Animation[];
		}

		foreach (var objects in animationsOfAllObjects)
		{
			if (objects.gameObject != null) 
			{
                objects.enabled = true;
			}
		}
	}

	private void unlockActiveSkillsCmd(string args) {
		GameData.Instance.unlockAllActiveSkills();
	}

    private void causeApplicationCrash(string args) {
        // Calls itself with a string one character longer on every call and never returns, so the
        // recursion runs until the stack is exhausted.
        if (String.IsNullOrEmpty(args)) {
            causeApplicationCrash("x");
        } else {
            causeApplicationCrash(args + "x");
        }
    }

	private void createSector(string number) {

		int n = 0;

		// Runs only when the argument parses as an integer and a GalaxyManager exists; the sector
		// zoomed to comes from Random.Range(0, 20), so 0 to 19.
		if (Int32.TryParse(number, out n) && GalaxyManager.Instance != null) {
			GalaxyManager.Instance.ZoomToSector(UnityEngine.Random.Range(0, 20), GalaxyManager.AnimationType.Immediately);
		}

	
	}

	private void unlockGalaxy() {
		// Marks every level of every planet in every system of each already created sector as
		// completed, then jumps straight to level 1.
		GalaxyManager.Instance.Sector3DHandler.AllCreatedSectors.ForEach(x => 
			x.Systems.ForEach(o =>
				o.Info.Planets.ForEach(t =>
					t.Levels.ForEach(u =>
						GameData.Instance.setLevelAsCompleted(u))
					)
				)
			);

		GalaxyManager.Instance.ZoomToLevel(1, GalaxyManager.AnimationType.Immediately);

		UnityEngine.Debug.Log("Unlocked all visible objects of galaxy");

	}

	private void addScoreCmd(string args) {
		int score = 0;
		// No argument adds 0 points.
		if(args.Length > 0) 
			score = getIntFromArgs(args);

		GameData.Instance.addRankPoints(score);
	}

	private void endSeasonCmd(string args) {

		// The end time is the current system timestamp plus the parsed argument, so no argument
		// ends the season now; the result is saved right away.
		double timeToAdd = Utils.getSystemTimestamp();
		if(args.Length > 0) 
			timeToAdd += getIntFromArgs(args);

		LeaderboardsManager.Instance.setLeagueEndTime(timeToAdd);
		GameData.Instance.savePlayerData();
	}

	private void setLowResolution() {
		QualityManager.SetLowResolution(true);
	}

	private void unlockAchievementCmd(string args) {
		// Maps a short lowercase name to its achievement id; names are case-sensitive, and any
		// other value only logs a warning.
		switch (args)
		{
			case "rookie":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_ROOKIE");
				break;
			case "hunter":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_HUNTER");
				break;
			case "realpioneer":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_REALPIONEER");
				break;
			case "explorer":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_EXPLORER");
				break;
			case "pragmatic":
				SocialManager.Instance.UnlockAchievement("ACHIEVEMENT_ID_PRAGMATIC");
				break;			
			default:
				UnityEngine.Debug.LogWarning("There is no this type of achievement");
			break;
		}
	}

	private void openBaseBuilding()
	{
		SceneManager.LoadScene("BaseBuilding");
	}
}
