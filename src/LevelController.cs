/*
 * Runs one level from setup to results. Start hides the player and tutorial box, fills the skill
 * slots, turns the enemy spawner on or off, builds the iTween argument tables for the ticket and
 * rank counters and parks both counters off-screen. A one-time block then places the player,
 * creates object pools, sets shader globals and reports the level start. During play, tweenTicket
 * and tweenRank fly an icon to a counter that slides into view and slides back after a real-time
 * wait. endGame disables the player and, after a delay, displayEndResults records the outcome,
 * sends analytics, shows the results screen and updates achievement flags. The shared gameRunning
 * flag gates endGame and the mobile auto-pause.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;

public class LevelController : MonoBehaviour
{
	/// <summary>
	/// Set true by the one-time setup in Start and by resumeGame, and false by pauseGame, endGame
	/// and displayEndResults. endGame does nothing while it is false, so calling endGame while
	/// paused or after the game has ended has no effect.
	/// </summary>
	[HideInInspector]
	public bool gameRunning;
	public ResultsScreenHandler resultsScreen;
	public GameObject player;
	public PlayerBeacon playerBeacon;
	public PauseScreenHandler pauseScreen;
	public PopupHandler popupScreen;
	[Tooltip("If this is true, a ticket will be given the next time a source dies")]
	public bool ticketHack;
	public GameObject tutorialMessageBox;
	public GameObject skillSlotsBase;
	/// <summary>
	/// Filled by populatePlayerSkills from the children of skillSlotsBase. getSlot indexes it
	/// directly, so an index outside the array throws.
	/// </summary>
	private SkillSlot[] _skillSlots;
	public Transform ingameUiCanvas;
	public HealthBarElement healthBarPrefab;
	public DurationElement durationElement;
	public GameObject debugCanvas;
	public Camera uiCamera;
	/// <summary>
	/// Used twice in tweenTicket: as the start delay of the icon's move and as the length of its
	/// scale-up from zero. The icon therefore grows in place and only then flies to the counter.
	/// </summary>
	private float _tweenDelay = 0.75f;
    public Image ticketTween;
    public Image ticketCounter;
    public Text ticketCountText;
    /// <summary>
    /// Upper bound for _ticketCount. setTicketCount and addTickets clamp to it, and tweenTicket
    /// refuses to start a flight once the count has reached it.
    /// </summary>
    public int maxTicketCount;
    /// <summary>
    /// _ticketTweenArgs moves the flying icon to the counter's world position and then calls
    /// onTicketTweenComplete on this object. The hide and show tables slide the counter itself
    /// between its parked and visible positions.
    /// </summary>
    private Hashtable _ticketTweenArgs;
    private Hashtable _ticketHideArgs;
    private Hashtable _ticketShowArgs;
    private int _ticketCount;

    public Image rankTween;
    public Image rankCounter;
    public Text rankCountText;
    private Hashtable _rankTweenArgs;
    /// <summary>
    /// Rank versions of the three ticket tables, with the same roles and timings.
    /// </summary>
    private Hashtable _rankHideAdgs;
    private Hashtable _rankShowArgs;
    /// <summary>
    /// Running total of the points passed to tweenRank; it starts at zero each time Start runs.
    /// </summary>
    private int _rankCount;

    /// <summary>
    /// Handles to the pending hide coroutines. Keeping them lets a new flight stop a scheduled
    /// hide, so the counter stays visible while tickets or rank points keep arriving.
    /// </summary>
    private IEnumerator _ticketTweenCoroutine;
    private IEnumerator _rankTweenCoroutine;

    [Tooltip("It's ok to have any number of images but they should be evenly placed, starting north, counter-clockwise.")]
    public Image[] objectiveRadar;
    [Tooltip("How many seconds between radar blips")]
    public float radarDelaySeconds;
	public int startScore;
	/// <summary>
	/// These three values are pushed once to the global shader properties _ShadowDir, _ATTENUATE
	/// and _RADIUS in the one-time block of Start.
	/// </summary>
	private readonly Vector3 _meshRendererShadowDirection = new Vector3(0.0f, -1.0f, 1.0f);
	private const float _meshRendererAttenuate = 180.0f;
	private const float _meshRendererRadius = 225.0f;
	private HealthHandler _playerHealthHandler;
	private EnemySpawner _enemySpawner;
	/// <summary>
	/// Guards the block in Start that places the player, creates the pools and reports the level
	/// start.
	/// </summary>
	private bool _initDone;
	private LevelGenerator levelGenerator;
	private static LevelController _instance;

	/// <summary>
	/// Finds the controller the first time it is asked for and caches it. While nothing is found it
	/// returns null and searches again on every access. Unity's overloaded null check also treats a
	/// destroyed controller as null, which triggers a new search.
	/// </summary>
	public static LevelController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<LevelController>();
			}
			return _instance;
		}
	}

	/// <summary>
	/// The enemy spawner is enabled only when the highest completed level is at least 0 and the
	/// session level is not a boss level. For example, a profile with a highest completed level of
	/// -1 plays with the spawner off.
	/// </summary>
	void Start()
	{
		tutorialMessageBox.SetActive(false);
		_playerHealthHandler = player.GetComponent<HealthHandler>();
		player.SetActive(false);

		populatePlayerSkills();
		_enemySpawner = GetComponent<EnemySpawner>();
		_enemySpawner.setActive(GameData.Instance.getHighestCompletedLevel() >= 0 && !GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel()));
		// This must be assigned before the one-time block below, because FindSpawnPosition reads
		// levelGenerator's spawn list.
		levelGenerator = GetComponent<LevelGenerator>();

        // TICKET TWEEN STUFF
        _ticketCount = 0;
        ticketCountText.text = "0";
        ticketTween.gameObject.SetActive(false);

        _ticketTweenArgs = new Hashtable();
        _ticketTweenArgs.Add("easeType", iTween.EaseType.linear);
        // The target is read from the counter's world position before the counter is moved
        // off-screen a few lines below, so it stays fixed at that value.
        _ticketTweenArgs.Add("position", ticketCounter.transform.position);
        _ticketTweenArgs.Add("time", 0.5f);
        _ticketTweenArgs.Add("oncomplete", "onTicketTweenComplete");
        _ticketTweenArgs.Add("oncompletetarget", gameObject);
        _ticketTweenArgs.Add("delay", _tweenDelay);
        RectTransform rT = ticketCounter.rectTransform;
        // Parks the counter by setting its anchored Y to 0.55 of its own height. For a height of
        // 100, the parked Y is 55 and the show tween moves it to -50.
        rT.anchoredPosition = new Vector3(rT.anchoredPosition.x, rT.rect.height * 0.55f, 0);

        _ticketHideArgs = new Hashtable();
        _ticketHideArgs.Add("easeType", iTween.EaseType.linear);
        // The hide target is the parked position just assigned, so hiding returns the counter
        // exactly to where Start left it.
        _ticketHideArgs.Add("position", new Vector3(rT.anchoredPosition.x, rT.rect.height * 0.55f, 0));
        _ticketHideArgs.Add("time", 0.5f);
        _ticketHideArgs.Add("movetopath", false);
        _ticketHideArgs.Add("isrect", true);
        _ticketHideArgs.Add("delay", 0.01f);

        _ticketShowArgs = new Hashtable();
        _ticketShowArgs.Add("easeType", iTween.EaseType.linear);
        _ticketShowArgs.Add("position", new Vector3(rT.anchoredPosition.x, -rT.rect.height * 0.5f, 0));
        _ticketShowArgs.Add("time", 0.5f);
        _ticketShowArgs.Add("movetopath", false);
        _ticketShowArgs.Add("isrect", true);
        _ticketShowArgs.Add("delay", 0.01f);

        // RANK TWEEN STUFF
        _rankCount = 0;
        rankCountText.text = "0";
        rankTween.gameObject.SetActive(false);

        // Get current rank icon
        var config = GameData.Instance.leaderboardsConfig;
        var league = LeaderboardsManager.Instance.getPlayerLeague();
        rankTween.GetComponent<Image>().sprite = league >= 0 ? config.leagues[league].iconSmall : null;
        rankTween.GetComponent<Image>().SetNativeSize();
        // The counter's icon is taken as its third child, so the order of that child in the
        // hierarchy matters.
        rankCounter.transform.GetChild(2).GetComponent<Image>().sprite = league >= 0 ? config.leagues[league].iconSmall : null;
        rankCounter.transform.GetChild(2).GetComponent<Image>().SetNativeSize();

        _rankTweenArgs = new Hashtable();
        _rankTweenArgs.Add("easeType", iTween.EaseType.linear);
        _rankTweenArgs.Add("position", rankCounter.transform.position);
        _rankTweenArgs.Add("time", 0.5f);
        _rankTweenArgs.Add("oncomplete", "onRankTweenComplete");
        _rankTweenArgs.Add("oncompletetarget", gameObject);
        _rankTweenArgs.Add("delay", _tweenDelay);
        rT = rankCounter.rectTransform;
        rT.anchoredPosition = new Vector3(rT.anchoredPosition.x, rT.rect.height * 0.55f, 0);

        _rankHideAdgs = new Hashtable();
        _rankHideAdgs.Add("easeType", iTween.EaseType.linear);
        _rankHideAdgs.Add("position", new Vector3(rT.anchoredPosition.x, rT.rect.height * 0.55f, 0));
        _rankHideAdgs.Add("time", 0.5f);
        _rankHideAdgs.Add("movetopath", false);
        _rankHideAdgs.Add("isrect", true);
        _rankHideAdgs.Add("delay", 0.01f);

        _rankShowArgs = new Hashtable();
        _rankShowArgs.Add("easeType", iTween.EaseType.linear);
        _rankShowArgs.Add("position", new Vector3(rT.anchoredPosition.x, -rT.rect.height * 0.5f, 0));
        _rankShowArgs.Add("time", 0.5f);
        _rankShowArgs.Add("movetopath", false);
        _rankShowArgs.Add("isrect", true);
        _rankShowArgs.Add("delay", 0.01f);

        if (!_initDone)
        {
            _initDone = true;
            // Consumes the first SPAWN_PLAYER spawn point, or uses the origin if the level has
            // none. The beacon is placed 20 units above the player, and its mesh bounds are grown
            // by 2.5, making them 3.5 times their size.
            player.transform.position = FindSpawnPosition(SpawnType.SPAWN_PLAYER);
            playerBeacon.transform.position = player.transform.position + Vector3.up * 20f;
            playerBeacon.gameObject.SetActive(true);
            increaseMeshBounds(playerBeacon.gameObject, 2.5f);
            // Enemy pools are limited to the enemies on the session planet and level. Weapons and
            // generic pools are created with null.
            ListConfig<EnemySpecs, EnemyIds>.createPools(EnemyConfig.getEnemyIdsOnPlanet(GameData.Instance.getSessionPlanet(), GameData.Instance.getSessionLevel()));
            ListConfig<WeaponSpecs, WeaponIds>.createPools(null);
            ListConfig<PoolSpecs, PoolIds>.createPools(null);

            var skills = GameData.Instance.getActiveSkills();
            // The array is one longer than the active skills so the robo buddy is always pooled.
            // With three active skills it holds four entries, and the last one is
            // PLAYER_SKILL_ROBO_BUDDY.
            SkillIds[] skillsToPool = new SkillIds[skills.Length + 1];
            for (var i = 0; i < skills.Length; i++) skillsToPool[i] = skills[i];
            skillsToPool[skills.Length] = SkillIds.PLAYER_SKILL_ROBO_BUDDY;

            ListConfig<SkillSpecs, SkillIds>.createPools(skillsToPool);
            resultsScreen.gameObject.SetActive(false);
            gameRunning = true;
            GameData.Instance.sessionStarted();

            // The analytics event name depends on whether the session level equals the highest
            // completed level.
            if (GameData.Instance.getHighestCompletedLevel() == GameData.Instance.getSessionLevel())
            {
                Singleton<AnalyticsManager>.Instance.report("LEVEL_STARTED_UNFINISHED", new object[] { GameData.Instance.getSessionLevel() });
            }
            else
            {
                Singleton<AnalyticsManager>.Instance.report("LEVEL_STARTED", new object[] { GameData.Instance.getSessionLevel() });
            }

            Shader.SetGlobalFloat("_ATTENUATE", _meshRendererAttenuate);
            Shader.SetGlobalFloat("_RADIUS", _meshRendererRadius);
            Shader.SetGlobalVector("_ShadowDir", _meshRendererShadowDirection);
        }

        // These commands are registered on every Start, outside the one-time guard.
        ConsoleCommandManager.RegisterConsoleCommand("debugendgame", debugEndGameCmd, "Ends game with a [true/false] success");
		ConsoleCommandManager.RegisterConsoleCommand("debugcompletemissions", completeMission, "Completes all missions");
	}

	/// <summary>
	/// Scales each child mesh's bounds about its centre by a factor of 1 + meshBoundIncrease. When
	/// the increase is zero, every renderer is skipped. Reading MeshFilter.mesh gives the filter
	/// its own mesh instance, so the shared mesh asset keeps its bounds.
	/// </summary>
	public static void increaseMeshBounds(GameObject go, float meshBoundIncrease)
	{
		// Bounds are used for culling objects
		// But weapons are rendered when they should be culled, 
		// so this increases bounds and fixes it.

		MeshRenderer[] tmpMrs = go.GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer mr in tmpMrs)
		{
			if (meshBoundIncrease == 0.0f)
				continue;

			MeshFilter tmpMF = mr.GetComponent<MeshFilter>();
			if (!tmpMF)
			{
				// When a renderer has no filter, the new filter is added to the root object go,
				// not to the renderer's own object.
				tmpMF = go.AddComponent<MeshFilter>();
			}

			if (tmpMF)
			{
				Mesh tmpMesh = tmpMF.mesh;
				if (tmpMesh)
				{
					tmpMesh.bounds = new Bounds(tmpMesh.bounds.center, tmpMesh.bounds.size * (1.0f + meshBoundIncrease));
				}
			}
		}
	}

	public HealthBarElement requestHealthElement()
	{
		// Each call makes a new clone and places it under the template's parent. Passing false
		// keeps its local layout, so the template's parent serves as the container for every
		// health bar.
		var healthBar = Instantiate<HealthBarElement>(healthBarPrefab).GetComponent<HealthBarElement>();
		healthBar.transform.SetParent(healthBarPrefab.transform.parent,false);
		return healthBar;
	}

	public DurationElement RequestDurationElement()
	{
		var durationElem = Instantiate<DurationElement>(durationElement).GetComponent<DurationElement>();
		durationElem.transform.SetParent(durationElement.transform.parent, false);
		return durationElem;
	}

	public int getTicketCount()
	{
		return _ticketCount;
	}

	/// <summary>
	/// Clamps the value to the cap and slides the counter into view. It then calls
	/// onTicketTweenComplete directly to refresh the text and pulse the counter without a flying
	/// icon. That call starts a tracked hide coroutine, and this method starts a second, untracked
	/// one.
	/// </summary>
	public void setTicketCount(int count)
    {
		_ticketCount = count;
        // Cap the count
        if (_ticketCount >= maxTicketCount)
            _ticketCount = maxTicketCount;

        // Tween counter into view
        iTween.Stop(ticketCounter.gameObject);
        iTween.MoveTo(ticketCounter.gameObject, _ticketShowArgs);
        onTicketTweenComplete();

        StartCoroutine(hideTicketCounter());
    }

	/// <summary>
	/// Unity calls this with false when the app regains focus. The pause screen is toggled only if
	/// the game is still running and not already paused.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		// This doesn't work on PC or Editor
		// only on android and ios
		// pause the game when app backgrounded
		if (!pause && !pauseScreen.isPaused() && gameRunning)
			pauseScreen.togglePause();
	}

	public SkillSlot getSlot(int index)
	{
		return _skillSlots[index];
	}

    public void stopPlayer()
    {
        player.GetComponent<MovementHandler>().setTarget(null);
        player.GetComponent<ThirdPersonCharacter>().Stop();
    }

    /// <summary>
    /// Changes only the number. The counter text does not change until the next
    /// onTicketTweenComplete.
    /// </summary>
    public void addTickets(int amount)
    {
        _ticketCount += amount;
        _ticketCount = Mathf.Min(_ticketCount, maxTicketCount);
    }

    public void tweenTicket(Vector3 position)
    {
        // Stops at the cap. If no level has been completed yet (highest completed below 0), it
        // also stops at 3 tickets.
        if ((_ticketCount >= maxTicketCount)||(GameData.Instance.getHighestCompletedLevel() < 0 && _ticketCount >= 3))
            return;

        // This is the only case where exception is not applied.
        if (ticketTween.gameObject.activeInHierarchy)
        {
            ticketHack = true;
            return;
        }

        // The HACK is so that rare events where multiple ships are destroyed at the same time, can fit in as much tickets as possibly.
        ticketHack = false;

        // Cancels a pending hide so the counter stays on screen for the new flight.
        if(_ticketTweenCoroutine != null)
        {
            StopCoroutine(_ticketTweenCoroutine);
            _ticketTweenCoroutine = null;
        }

        // Increase count, and tween spawns from souce to ticket counter.
        _ticketCount ++;
        ticketTween.gameObject.SetActive(true);
        // Tween counter into view
        iTween.Stop(ticketCounter.gameObject);
        iTween.MoveTo(ticketCounter.gameObject, _ticketShowArgs);

        // Maps the world point to the main camera's viewport and back out through the UI camera.
        // This puts the icon over the spot on screen where the ticket source was.
        Vector3 tmpPos = Camera.main.WorldToViewportPoint(position);
        ticketTween.transform.position = uiCamera.ViewportToWorldPoint(tmpPos);
        ticketTween.transform.localScale = Vector3.one;
        iTween.ScaleFrom(ticketTween.gameObject, Vector3.zero, _tweenDelay);
        iTween.MoveTo(ticketTween.gameObject, _ticketTweenArgs);
    }

    /// <summary>
    /// iTween calls this by the name stored under "oncomplete" on the object stored under
    /// "oncompletetarget", so renaming the method breaks the callback. The counter pulses from 1.2
    /// scale back to 1 over 0.25 s, and then a 3-second hide is scheduled.
    /// </summary>
    void onTicketTweenComplete()
    {
        ticketCountText.text = string.Empty + _ticketCount;
        ticketCounter.transform.localScale = Vector3.one;
        iTween.ScaleFrom(ticketCounter.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.25f);
        ticketTween.gameObject.SetActive(false);


        // Start semaphore
        _ticketTweenCoroutine = hideTicketCounter();
        StartCoroutine(_ticketTweenCoroutine);
    }

    /// <summary>
    /// Waits in real time, so the counter still hides while Time.timeScale is 0.
    /// </summary>
    IEnumerator hideTicketCounter()
    {
        yield return new WaitForSecondsRealtime(3.0f);
        // Hide ticket counter
        iTween.MoveTo(ticketCounter.gameObject, _ticketHideArgs);
    }

    /// <summary>
    /// Unlike tweenTicket, this has no cap and does not check whether an icon is already flying.
    /// Every call adds its points and restarts the icon's move toward the counter.
    /// </summary>
    public void tweenRank(int rankPoints)
    {
        if (_rankTweenCoroutine != null)
        {
            StopCoroutine(_rankTweenCoroutine);
            _rankTweenCoroutine = null;
        }

        // HACK
        _rankCount += rankPoints;

        rankTween.gameObject.SetActive(true);
        // Tween counter into view
        iTween.Stop(rankCounter.gameObject);
        iTween.MoveTo(rankCounter.gameObject, _rankShowArgs);

        rankTween.transform.position = uiCamera.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0)).direction;
        // The icon starts at 1.2 scale and has no scale-in, so it only waits for _tweenDelay
        // before moving.
        rankTween.transform.localScale = Vector3.one * 1.2f;
        iTween.MoveTo(rankTween.gameObject, _rankTweenArgs);
    }

    /// <summary>
    /// Called by iTween through the "onRankTweenComplete" name in _rankTweenArgs. It shows the
    /// running total and schedules a 2-second hide.
    /// </summary>
    void onRankTweenComplete()
    {
        rankCountText.text = string.Empty + _rankCount;
        rankCounter.transform.localScale = Vector3.one;
        iTween.ScaleFrom(rankCounter.gameObject, new Vector3(1.2f, 1.2f, 1.2f), 0.25f);
        rankTween.gameObject.SetActive(false);

        _rankTweenCoroutine = hideRankCounter();
        StartCoroutine(_rankTweenCoroutine);
    }

    IEnumerator hideRankCounter()
    {
        yield return new WaitForSecondsRealtime(2.0f);
        // Hide rank counter
        iTween.MoveTo(rankCounter.gameObject, _rankHideAdgs);
    }

    /// <summary>
    /// Each slot's skillIndex selects an entry in the active skills. A slot whose index is past the
    /// end, or whose skill is PLAYER_SKILL_NONE, is initialised with null and hidden. For example,
    /// with two active skills, a slot with index 2 is hidden.
    /// </summary>
    public void populatePlayerSkills()
    {
        _skillSlots = skillSlotsBase.GetComponentsInChildren<SkillSlot>();
        for (int i = 0; i < _skillSlots.Length; i++)
        {
            SkillSlot curSlot = _skillSlots[i];
            if(curSlot.skillIndex < GameData.Instance.getActiveSkills().Length)
            {
                SkillIds curSkillId = GameData.Instance.getActiveSkills()[curSlot.skillIndex];
                if(curSkillId != SkillIds.PLAYER_SKILL_NONE)
                {
                    SkillSpecs skillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(curSkillId);
                    curSlot.init(skillSpecs);
                    curSlot.gameObject.SetActive(true);
                }
                else
                {
                    curSlot.init(null);
                    curSlot.gameObject.SetActive(false);
                }
            }
            else
            {
                curSlot.init(null);
                curSlot.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the first spawn of the requested type and removes it from the generator's list, so
    /// the next call for the same type gets the next spawn. When no spawn matches it returns the
    /// origin. levelGenerator must already be set by Start.
    /// </summary>
    public Vector3 FindSpawnPosition(SpawnType type)
	{
		int spawnIndex = -1;
		for (int i = 0; i < levelGenerator._spawns.Count; i++)
		{
			if (levelGenerator._spawns[i].type == type)
			{
				spawnIndex = i;
				break;
			}
		}

		if (spawnIndex != -1)
		{
			Vector3 retPos = levelGenerator._spawns[spawnIndex].transform.position;
			levelGenerator._spawns.RemoveAt(spawnIndex);
			return retPos;
		}
		else
		{
			return Vector3.zero;
		}
	}

	public void pauseGame()
	{
		// A timeScale of zero also stalls the scaled wait in delayedEndResults. The real-time
		// waits that hide the counters keep running.
		Time.timeScale = 0;
		gameRunning = false;
	}

	public void resumeGame()
	{
		Time.timeScale = 1;
		gameRunning = true;
	}

	public void completeMission()
	{
		// Instantly finish mission
		MissionController.Instance.CompleteObjectives();
		// Ends with no delay, but only if gameRunning is still true.
		endGame(0);
	}

	public void AllObjectivesCompleted()
	{
		// Shows the text for 5 seconds and then records the tutorial progress for the session
		// level.
		player.GetComponent<IngameTextHandler>().showText(Localizer.text("PLAYER_ALL_COMPLETE"), 5.0f);
        updateTutorialStatus();
	}

    /// <summary>
    /// Only session levels 0, 1 and 2 set tutorial flags, and each of them saves player data. Level
    /// 1 sets two flags. Any other level changes nothing.
    /// </summary>
    private void updateTutorialStatus()
    {
        int currentLevel = GameData.Instance.getSessionLevel();
        if (currentLevel == 0)
        {
            GameData.Instance.tutorialFirstGameplayCompleted = true;
            GameData.Instance.savePlayerData();
        }
        else if (currentLevel == 1)
        {
            GameData.Instance.tutorialAbilityUpgradeCompleted = true;
            GameData.Instance.tutorialSecondGameplayCompleted = true;

            GameData.Instance.savePlayerData();
        }
        else if (currentLevel == 2)
        {
            GameData.Instance.tutorialWeaponUpgradeCompleted = true;
            GameData.Instance.savePlayerData();
        }
    }


	public void debugEndGame(bool completed)
	{
		// Debug end of a round with specified outcome,
		// to test levels.
		if (completed)
		{
			completeMission();
		}
		else
		{
			// The failure path sets the player's health to zero instead of calling endGame.
			player.GetComponent<HealthHandler>().setHealth(0);
		}

	}

	/// <summary>
	/// Uses scaled time, so the results appear only once the game is unpaused.
	/// </summary>
	IEnumerator delayedEndResults(float delay)
	{
		yield return new WaitForSeconds(delay);
		displayEndResults();
		player.SetActive(false);
	}


	public void displayEndResults()
	{
		gameRunning = false;
		bool success = false;

		// Save player health for next level that has boss objective
		GameData.Instance.SetPlayerHealthAtTheEndOfMission(player.GetComponent<HealthHandler>().getHealth() / player.GetComponent<HealthHandler>().getMaxHealth()); // Get % of health left

        // Death is checked first, so a dead player fails even if every mandatory objective is
        // done.
        if (_playerHealthHandler.isDead())
        {
            GameData.Instance.recordDeath();
            // SWRVE Mission end fail event
            SWRVE.EventBuilder e = getMissionEndAnalyticsParams("fail");
            // Fail reasons: death, objectiveFailed, evalutated, userClosed, quit, unknown
            e.AddParam("failReason", "death");
            SWRVE.SendEvent("mission.end", e);
            SWRVE.SendUserAttributes();
            Singleton<AnalyticsManager>.Instance.report("LEVEL_FAILED", new object[] { GameData.Instance.getSessionLevel() });
        }
        else if (MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
			// SWRVE Mission end SUCCESS event
			SWRVE.EventBuilder e = getMissionEndAnalyticsParams("success");
			SWRVE.SendEvent("mission.end", e);
			SWRVE.SendUserAttributes();

            if (GameData.Instance.getHighestCompletedLevel() == GameData.Instance.getSessionLevel())
            {
                Singleton<AnalyticsManager>.Instance.report("LEVEL_COMPLETED_UNFINISHED", new object[] { GameData.Instance.getSessionLevel() });
            }
            else
            {
                Singleton<AnalyticsManager>.Instance.report("LEVEL_COMPLETED", new object[] { GameData.Instance.getSessionLevel() });
            }
            GameData.Instance.setLevelAsCompleted(GameData.Instance.getSessionLevel());

			GalaxyManager.PerformAnimationAfterPlanetComplete = true;

            IObjectiveHandler[] optionalObjectives = MissionController.Instance.getOptionalObjectives();
            // Optional objectives are stored by 1-based number: the objective at index 0 is saved
            // as number 1.
            for (int i = 0; i < optionalObjectives.Length;i++)
            {
                if (optionalObjectives[i].IsFinished())
                {
                    GameData.Instance.setOptionalOnlevelAsCompleted(GameData.Instance.getSessionLevel(), i + 1);
                }
            }
            GameData.Instance.levelCompleted();
            success = true;
        }
        else if(!MissionController.Instance.AreAllMandatoryObjectivesCompleted())
        {
            // SWRVE Mission end fail event
            SWRVE.EventBuilder e = getMissionEndAnalyticsParams("fail");
            // Fail reasons: death, objectiveFailed, evalutated, userClosed, quit, unknown
            e.AddParam("failReason", "objectiveFailed");
            SWRVE.SendEvent("mission.end", e);
            SWRVE.SendUserAttributes();
        }

		// Clean up the level info Because there's no second chance in multiplayer.
		LevelInfo.Instance.cleanup();
		

        // The results screen receives the ticket count as it stands, which includes any tickets
        // added by addTickets.
        resultsScreen.showResults(success, _ticketCount);
        if (!GameData.Instance.AchievementExplorerUnlocked)
        {
            // Matches the planet by its enum name. Any other planet sets no flag. Player data is
            // saved whenever this achievement is not yet unlocked, even if no flag changed.
            switch (GameData.Instance.getSessionPlanet().ToString())
            {
                case "PLANET_JUNGLE":
                    GameData.Instance.JunglePlanetFinished = true;
                    break;
                case "PLANET_DESERT":
                    GameData.Instance.DesertPlanetFinished = true;
                    break;
                case "PLANET_ICE":
                    GameData.Instance.ArcticPlanetFinished = true;
                    break;
            }

            if (GameData.Instance.AllTypeOfPlanetFinished())
            {
                GameData.Instance.AchievementExplorerUnlocked = true;
                SocialManager.Instance.UnlockAchievement("<ACHIEVEMENT_EXPLORER_ID>");
            }
            GameData.Instance.savePlayerData();
        }
        if (!GameData.Instance.AchievementPragmaticUnlocked)
        {
            // Marks the active weapon as used by matching its id name. The achievement unlocks
            // once AllTypeOfWeaponsUnlocked reports every weapon.
            switch (GameData.Instance.getActiveWeapon().id.ToString())
            {
                case "WEAPON_PLAYER_DEFAULT":
                    GameData.Instance.WEAPON_PLAYER_DEFAULT_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_FLAMER":
                    GameData.Instance.WEAPON_PLAYER_FLAMER_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_SHOTGUN":
                    GameData.Instance.WEAPON_PLAYER_SHOTGUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_LASER_GUN":
                    GameData.Instance.WEAPON_PLAYER_LASER_GUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_TESLA_GUN":
                    GameData.Instance.WEAPON_PLAYER_TESLA_GUN_Unlocked = true;
                    break;
                case "WEAPON_PLAYER_HAND_CANNON":
                    GameData.Instance.WEAPON_PLAYER_HAND_CANNON_Unlocked = true;
                    break;

            }
            if (GameData.Instance.AllTypeOfWeaponsUnlocked())
            {
                GameData.Instance.AchievementPragmaticUnlocked = true;
                SocialManager.Instance.UnlockAchievement("<ACHIEVEMENT_PRAGMATIC_ID>");
            }
            GameData.Instance.savePlayerData();
        }
    }

    /// <summary>
    /// Reads the first three active skills by fixed index, so fewer than three entries throws. The
    /// planet parameter is the session level plus one: level 0 is reported as 1.
    /// </summary>
    private SWRVE.EventBuilder getMissionEndAnalyticsParams(string result)
    {
        // Fail reasons: death, objectiveFailed, evalutated, userClosed, quit, unknown
        SWRVE.EventBuilder e = new SWRVE.EventBuilder();
        e.AddParam("result", result);
        e.AddParam("planet", GameData.Instance.getSessionLevel()+1);
        e.AddParam("skillNr1Name", GameData.Instance.getActiveSkills()[0]);
        e.AddParam("skillNr1Used", GameData.Instance.getItemUsed(0));
        e.AddParam("skillNr2Name", GameData.Instance.getActiveSkills()[1]);
        e.AddParam("skillNr2Used", GameData.Instance.getItemUsed(1));
        e.AddParam("skillNr3Name", GameData.Instance.getActiveSkills()[2]);
        e.AddParam("skillNr3Used", GameData.Instance.getItemUsed(2));
        e.AddParam("lowestHp", GameData.Instance.getLowestHealthPercentage()); // 1.0 = 100%
        e.AddParam("finalHp", GameData.Instance.GetPlayerHealthPercentage());
        e.AddParam("enemiesKilled", GameData.Instance.getSessionKillCount());
        e.AddParam("enemiesSpawned", GameData.Instance.GetSessionEnemySpawnCount());
        e.AddParam("weaponName", GameData.Instance.getLastActiveWeapon().name);
        e.AddParam("attackButtonUse", GameData.Instance.getAttackButtonUse()); // 1 if YES or 0 if NO
        e.AddParam("time", GameData.Instance.getSessionLength()); // seconds
        e.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        e.AddParam("missionId", GameData.Instance.getTotalMissionNo());

        Debug.Log("SWRVE: Sent lowestHP: " + GameData.Instance.getLowestHealthPercentage() + " ,finalHP: " + GameData.Instance.GetPlayerHealthPercentage());
        return e;
    }

	/// <summary>
	/// Slides the panel down by its own height. ignoretimescale lets the slide run while time is
	/// stopped.
	/// </summary>
	void hideIngameActionPanel()
	{
		// This is called after the level is evaluated, pretty close to the end
		GameObject ingameActionPanel = GameObject.Find("IngameActionPanel");
		if (ingameActionPanel)
		{
			Hashtable tweenArgs = new Hashtable();
			tweenArgs.Add("easetype", iTween.EaseType.easeInOutCubic);
			tweenArgs.Add("time", 0.5f);
			tweenArgs.Add("y", -ingameActionPanel.GetComponent<RectTransform>().rect.height);
			tweenArgs.Add("isrect", true);
			tweenArgs.Add("movetopath", false);
			tweenArgs.Add("ignoretimescale", true);
			iTween.MoveTo(ingameActionPanel, tweenArgs);
		}
	}

	void desactivateIngameActionPanel()
	{
		// GameObject.Find only returns active objects, so once the panel has been deactivated,
		// later calls find nothing and do nothing.
		GameObject ingameActionPanel = GameObject.Find("IngameActionPanel");
		if (ingameActionPanel)
		{
			ingameActionPanel.SetActive(false);
		}
	}


	/// <summary>
	/// gameRunning is cleared before anything else, so only the first call proceeds. The player and
	/// its health handler are disabled at once, while the results wait for the delay.
	/// </summary>
	public void endGame(float delay)
	{
		if (gameRunning)
		{
			gameRunning = false;
			player.GetComponent<PlayerController>().disablePlayer();
			_playerHealthHandler.enabled = false;

			StartCoroutine(delayedEndResults(delay));

            // The evacuate tutorial event is sent only while the second gameplay tutorial has not
            // been completed.
            if (!GameData.Instance.tutorialSecondGameplayCompleted)
            {
                SWRVE.SendEvent("tutorial.evacuate", null);
                SWRVE.SendUserAttributes();
            }

			desactivateIngameActionPanel();
		}
	}

    private void debugEndGameCmd(string success)
    {
        // Only the exact, case-sensitive string "true" ends the game as a success; any other text
        // ends it as a failure.
        debugEndGame((success.Equals("true")));
    }
}
