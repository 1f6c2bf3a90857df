/*
 * Runs the end-of-mission results screen. showResults shows either the victory panel or the
 * failure screen, and on victory displayResults follows after 5 real-time seconds or sooner if it
 * is called directly. displayResults fills the reward table, queues each cell to scale in, adds
 * the XP, rank points and coins to GameData, and records difficulty and analytics data. Each
 * frame, Update eases the shown XP toward its target and redraws the level bar through
 * setLevelProgress. continuePressed closes the screen and opens either the chest lottery or the
 * main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

public class ResultsScreenHandler : MonoBehaviour
{
	public Canvas parentCanvas;
    public TokenChestLottery TokenChestLottery;
    public FailureScreenHandler failureScreen;
    public GameObject successScreen;
    public GameObject victoryPanel;
    public Text playerXpText;
    public Text currentLevelText;
    public Text nextLevelText;
    public Text VictoryText;
    public Text VictoryTextOutline;
    public Image levelFillImage;
    public Image progressIndicator;
    public Image trophyImage;
    public ResultsObjectiveItem[] mainObjectives;
    public ResultsObjectiveItem[] bonusObjectives;
    public TableCol[] resultCols;
    public TutorialChestOpening ChestOpeningTutorial;
    public List<GameObject> ObjectsToHide;

    /// <summary>
    /// Handle of the 5 second auto-continue coroutine, kept so that displayResults can stop it when
    /// it is called before the delay ends.
    /// </summary>
    private Coroutine _autoContinueRoutine;
    /// <summary>
    /// Set by showResults. Start checks it, so a screen shown before its first Start is not hidden
    /// again.
    /// </summary>
    private bool _isShown = false;

    // tween args
    private Hashtable _tweenPosArgs;
    /// <summary>
    /// Fade-to-transparent arguments, read only by hideTween.
    /// </summary>
    private Hashtable _tweenColorArgs;
    private float _tweenStartPos;

    // Reward tweening
    private int _totalXp;
    private int _totalCoins;
    private int _totalRank;
    /// <summary>
    /// Player XP read just before the reward is added. setLevelProgress adds the animated counter
    /// to it to get the XP on display.
    /// </summary>
    private long _baseXp;
    private int _ticketsFound;
    /// <summary>
    /// Level currently on display. It stays 0 until displayResults sets it, and while it is 0
    /// setLevelProgress plays no level-up effect.
    /// </summary>
    private int _visualLevel;
    private CanvasGroup _victoryGroup;
    private ParticleSystem _victoryParticles;
    private AudioSource _expLoopSound;
    
    /// <summary>
    /// Each counter chases its target in Update. The targets are raised only by the delayed
    /// increaseVisualXp and increaseVisualCoins coroutines.
    /// </summary>
    private float _visualXpCounter;
    private float _visualXpTarget;
    private float _visualCoinsCounter;
    private float _visualCoinsTarget;

    void Start ()
	{
        _tweenColorArgs = new Hashtable();
        _tweenColorArgs.Add("easeType", iTween.EaseType.easeInSine);
        _tweenColorArgs.Add("a", 0f);
        _tweenColorArgs.Add("ignoretimescale", true);
        _tweenColorArgs.Add("time", 0.4f);

        if (!_isShown)
        {
            gameObject.SetActive(false);
        }

        _expLoopSound = ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).getSource(ListConfig<SoundSpecs, SoundIds>.getSpecs(SoundIds.SOUND_EXP_LOOP).sounds[0]);
        _expLoopSound.loop = true;
        _victoryGroup = victoryPanel.GetComponent<CanvasGroup>();
        _victoryParticles = victoryPanel.GetComponentInChildren<ParticleSystem>();
    }

    void Update()
    {
        // A gap under 1 snaps the counter to the target, and so does a negative gap. Otherwise the
        // counter closes 10 × unscaled delta of the gap each frame: a target of 250 from 0 at
        // 0.016 s per frame moves it to 40 on the first frame.
        if ((_visualXpTarget - _visualXpCounter) < 1)
        {
            _visualXpCounter = _visualXpTarget;
        }
        else
        {
            _visualXpCounter = Mathf.Lerp(_visualXpCounter, _visualXpTarget, Time.unscaledDeltaTime * 10);
        }

        if ((_visualCoinsTarget - _visualCoinsCounter) < 1)
        {
            _visualCoinsCounter = _visualCoinsTarget;
        }
        else
        {
            _visualCoinsCounter = Mathf.Lerp(_visualCoinsCounter, _visualCoinsTarget, Time.unscaledDeltaTime * 10);
        }
        
        // Runs every frame, even before displayResults, so the bar always shows _baseXp plus the
        // counter.
        setLevelProgress(_visualXpCounter);

        if (successScreen.activeInHierarchy)
        {
            // While the success screen is active, the victory panel fades at 2 alpha per second,
            // about 0.5 s from full. The particles' start alpha follows the panel's alpha.
            if (_victoryGroup.alpha > 0)
            {
                _victoryGroup.alpha -= Time.unscaledDeltaTime * 2f;
                var c = _victoryParticles.main.startColor.color;
                c.a = _victoryGroup.alpha;
                // The main module is a struct view, so assigning startColor through this copy
                // updates the particle system.
                var main = _victoryParticles.main;
                main.startColor = c;
            }
        }
    }

	public void continuePressed()
    {
        GameData.Instance.disableAndroidBackButton();
        _expLoopSound.Stop();
        gameObject.SetActive(false);

        // The first two levels always give keys. A highest completed level of 0 forces 3, and 1
        // gives at least 1.
        if (GameData.Instance.getHighestCompletedLevel() == 0)
        {
            _ticketsFound = 3;
        }
        else if (GameData.Instance.getHighestCompletedLevel() == 1)
        {
            _ticketsFound = Mathf.Max(1, _ticketsFound);
        }

        if (_ticketsFound > 0)
        {
            TokenChestLottery.SetKeysAmount(_ticketsFound);
            TokenChestLottery.gameObject.SetActive(true);
        }
        else
        {
            // Restores normal time scale before going to the main menu. The lottery path leaves it
            // unchanged.
            Time.timeScale = 1f;
            TransitionManager.Instance.transitionTo("MainMenu");
        }
    }

    public void showResults(bool success, int tickets)
    {
        GameData.Instance.disableAndroidBackButton();

        // Spring scale-in from 10× over 0.5 s, independent of time scale.
        var bounceArgs = new Hashtable();
        bounceArgs.Add("easeType", iTween.EaseType.spring);
        bounceArgs.Add("scale", new Vector3(10f, 10f, 10f));
        bounceArgs.Add("time", 0.5f);
        bounceArgs.Add("islocal", true);
        bounceArgs.Add("movetopath", false);
        bounceArgs.Add("ignoretimescale", true);

        _isShown = true;

        gameObject.SetActive(true);
        for (int i = 0; i < ObjectsToHide.Count; i++)
        {
            ObjectsToHide[i].SetActive(false);
        }
        
        // Kept for continuePressed, which may raise it before handing it to the lottery.
        _ticketsFound = tickets;
        
        if (success)
        {
            failureScreen.gameObject.SetActive(false);
            successScreen.gameObject.SetActive(false);
            victoryPanel.SetActive(true);
            GameData.Instance.setRootWindowOnStack(victoryPanel.gameObject);
            victoryPanel.transform.localScale = Vector3.one;
            iTween.ScaleFrom(victoryPanel, bounceArgs);
            AudioManager.Instance.playMusic(SoundIds.MUSIC_VICTORY_JINGLE);
            // Results appear after 5 real seconds unless displayResults is called first.
            _autoContinueRoutine = StartCoroutine(delayedShowResults());
            GetComponent<PlayMusic>().enabled = true;
        }
        else
        {
            // The failure path starts no auto-continue, so displayResults is not reached from
            // here.
            failureScreen.showFailureScreen();
            failureScreen.transform.localScale = Vector3.one;
            iTween.ScaleFrom(failureScreen.gameObject, bounceArgs);
            successScreen.gameObject.SetActive(false);
            victoryPanel.SetActive(false);
            AudioManager.Instance.playMusic(SoundIds.MUSIC_FAIL_JINGLE);
        }
    }

    private IEnumerator delayedShowResults()
    {
        yield return new WaitForSecondsRealtime(5f);
        displayResults();
    }

    public void displayResults()
    {
        // Disabling the panel's Button stops further clicks on it from this point.
        victoryPanel.GetComponent<Button>().enabled = false;
        // Stopping the pending routine means an early call does not lead to a second
        // displayResults 5 s later.
        if(_autoContinueRoutine != null)
            StopCoroutine(_autoContinueRoutine);
        _autoContinueRoutine = null;
        var bounceArgs = new Hashtable();
        bounceArgs.Add("easeType", iTween.EaseType.spring);
        bounceArgs.Add("scale", new Vector3(5.5f, 5.5f, 5.5f));
        bounceArgs.Add("time", 0.5f);
        bounceArgs.Add("islocal", true);
        bounceArgs.Add("movetopath", false);
        bounceArgs.Add("ignoretimescale", true);

        // 1.35 is the resting scale. ScaleFrom animates toward it from 5.5.
        successScreen.transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);
        iTween.ScaleFrom(successScreen, bounceArgs);

        //Set finalized league image
        var leaguesConfig = GameData.Instance.leaderboardsConfig;
        var playerLeague = LeaderboardsManager.Instance.getPlayerLeague();
        // A league of -1 leaves the trophy sprite unchanged.
        if (playerLeague != -1)
        {
            trophyImage.sprite = leaguesConfig.leagues[playerLeague].iconSmall;
            trophyImage.SetNativeSize();
        }

        successScreen.gameObject.SetActive(true);
        GameData.Instance.setRootWindowOnStack(successScreen.gameObject);

        // Counters and totals reset to zero, so a repeated display starts from zero instead of
        // adding to the old targets.
        _visualCoinsCounter = 0;
        _visualCoinsTarget = 0;
        _visualXpCounter = 0;
        _visualXpTarget = 0;
        _totalXp = 0;
        _totalCoins = 0;
        _totalRank = 0;
        gameObject.SetActive(true);

        var missionRank = GameData.Instance.getSessionMandatoryObjectivesRank();
        var missionXp = GameData.Instance.getSessionMandatoryObjectivesXp();
        var missionCoins = GameData.Instance.getSessionMandatoryObjectivesCoins();
        var bonusRank = GameData.Instance.getSessionOptionalObjectivesRank();
        var bonusXp = GameData.Instance.getSessionOptionalObjectivesXp();
        var bonusCoins = GameData.Instance.getSessionOptionalObjectivesCoins();
        var enemiesXp = GameData.Instance.getSessionEnemyXp();
        var enemiesCoins = GameData.Instance.getSessionEnemyCoins();

        
        // XP and coins include enemy rewards, while rank comes only from objectives.
        _totalXp = missionXp + bonusXp + enemiesXp;
        _totalCoins = missionCoins + bonusCoins + enemiesCoins;
        _totalRank = missionRank + bonusRank;

        // Column 0 holds rank, column 1 XP and column 2 coins. The rank column sets no enemies
        // value.
        resultCols[0].mainObjectivesText.text = "+" + missionRank;
        resultCols[0].bonusObjectivesText.text = "+" + bonusRank;
        resultCols[0].totalText.text = "+" + _totalRank;

        resultCols[1].mainObjectivesText.text = "+" + missionXp;
        resultCols[1].bonusObjectivesText.text = "+" + bonusXp;
        resultCols[1].enemiesText.text = "+" + enemiesXp;
        resultCols[1].totalText.text = "+" + _totalXp;

        resultCols[2].mainObjectivesText.text = "+" + missionCoins;
        resultCols[2].bonusObjectivesText.text = "+" + bonusCoins;
        resultCols[2].enemiesText.text = "+" + enemiesCoins;
        resultCols[2].totalText.text = "+" + _totalCoins;
        
        // With 3 columns, column i's rows appear at 0.6+0.3i, 0.7+0.3i and 0.8+0.3i seconds, and
        // the totals at 1.95, 2.15 and 2.35 s.
        for (int i = 0; i < resultCols.Length; i++)
        {
            setToScaleIn(0.6f + 0.3f * i, resultCols[i].mainObjectivesText.gameObject);
            setToScaleIn(0.7f + 0.3f * i, resultCols[i].bonusObjectivesText.gameObject);
            setToScaleIn(0.8f + 0.3f * i, resultCols[i].enemiesText.gameObject);
            setToScaleIn(0.6f * resultCols.Length + 0.15f + 0.2f * i, resultCols[i].totalText.gameObject);
            setToScaleIn(0.6f * resultCols.Length + 0.15f + 0.2f * i, resultCols[i].totalImage);
        }

        // Visual XP Counter
        var xpCounterDelay = 0.6f * resultCols.Length + 0.4f + 0.2f * resultCols.Length * 2;
        StartCoroutine(increaseVisualXp(xpCounterDelay, _totalXp));

        // This runs before addXp, so it compares against the XP still missing at the old total,
        // and it reports the level that follows the current one.
        if (GameData.Instance.getRemainingXpToLevelUp() < _totalXp)
        {
            Singleton<AnalyticsManager>.Instance.report("PLAYER_LEVEL_UP", GameData.Instance.getPlayerLevel() + 1);
        }
        
        DifficultyData difficultyData = GameData.Instance.GetDifficultyData();
        // Performance is recorded only when the session level's system matches the sector
        // difficulty is tracking.
        if (difficultyData.CurrentSectorIndex == GameData.Instance.GalaxyConfigPrefab.GetSystemOfLevel(GameData.Instance.getSessionLevel()))
        {
            difficultyData.RegisterPlayerPerformance(GameData.Instance.getLowestHealthPercentage());
            if (GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel()))
            {
                difficultyData.RegisterSectorFinished();

                // The flag is saved at once, so the unlock call happens only once.
                if (!GameData.Instance.AchievementRealPioneerUnlocked && GameData.Instance.isTutorialCompleted())
                {
                    SocialManager.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID");
                    GameData.Instance.AchievementRealPioneerUnlocked = true;
                    GameData.Instance.savePlayerData();
                }
            }
        }
       

        // Base XP and level must be read before addXp. Reading them afterwards would make the bar
        // start at the new total and count the reward twice.
        _baseXp = GameData.Instance.getPlayerXp();
        _visualLevel = GameData.Instance.getPlayerLevel();
        setLevelProgress(0);
        GameData.Instance.addXp(_totalXp);
        GameData.Instance.addRankPoints(_totalRank);
        
        //Add coins immediately, so that balance remains correct.
        //player would have to wait through all these animations otherwise
        if (_totalCoins > 0)
        {
            GameData.Instance.addCoins(_totalCoins);
            // The visible coin target rises after 1 s, while the balance itself is already
            // updated.
            StartCoroutine(increaseVisualCoins(1f, _totalCoins));
        }
        
        //SWRVE
        var evt = new SWRVE.EventBuilder();
        // The summary event carries the XP gained, the level after adding it, the coins and the
        // mission number.
        evt.AddParam("receivedXP", _totalXp);
        evt.AddParam("playerLevel", GameData.Instance.getPlayerLevel());
        evt.AddParam("givenSC", _totalCoins);
        evt.AddParam("missionId", GameData.Instance.getTotalMissionNo());
        SWRVE.SendEvent("mission.summary", evt);
        
        SWRVE.SendUserAttributes();

     
        // Opens the chest-opening tutorial until the second-gameplay tutorial is marked complete.
        if (!GameData.Instance.tutorialSecondGameplayCompleted)
            ChestOpeningTutorial.gameObject.SetActive(true);


    }

    private void setLevelProgress(float xp)
    {
        // The counter is truncated to an int, and ownedXp drives the level, text, fill and
        // indicator below.
        long ownedXp = _baseXp + (int)xp;
        var newPlayerLevel = GameData.Instance.getPlayerLevel(ownedXp);
        // The level text pops and the level-up sound plays each time the counted XP crosses into a
        // new level.
        if (_visualLevel != newPlayerLevel && _visualLevel != 0)
        {
            _visualLevel = newPlayerLevel;
            setToScaleIn(0, currentLevelText.gameObject);
            setToScaleIn(0, nextLevelText.gameObject);
            AudioManager.Instance.playSound(SoundIds.SOUND_LEVEL_UP);
        }
        // The text shows XP within the current level. If level 5 needs 1000 and level 6 needs
        // 1500, an owned 1200 reads 200 over 500.
        int prevLevelXp = GameData.Instance.getRequiredXpToLevel(newPlayerLevel);
        playerXpText.text = Utils.formatThousands(ownedXp - prevLevelXp) + " / " + Utils.formatThousands(GameData.Instance.getRequiredXpToLevel(newPlayerLevel + 1) - prevLevelXp);
        currentLevelText.text = "" + newPlayerLevel;
        nextLevelText.text = "" + (GameData.Instance.getPlayerLevel(ownedXp) + 1);
        levelFillImage.fillAmount = GameData.Instance.getPlayerLevelProgress(ownedXp);

        Rect rect = levelFillImage.GetComponent<RectTransform>().rect;
        // x is the image's left edge plus width × fill: width 400, scale 1, fill 0.25 and centre x
        // 500 give 100 + 500 − 200 = 400. y sits above the top edge by 0.75 of the indicator's
        // height.
        progressIndicator.transform.position = new Vector3(rect.width * parentCanvas.scaleFactor * levelFillImage.fillAmount + levelFillImage.transform.position.x - rect.width * parentCanvas.scaleFactor / 2f, levelFillImage.transform.position.y + rect.height/2f * parentCanvas.scaleFactor + progressIndicator.GetComponent<RectTransform>().rect.height * 0.75f * parentCanvas.scaleFactor, 0);
    }

    private IEnumerator scaleInItem(float delay, GameObject item)
    {
        yield return new WaitForSecondsRealtime(delay);
        item.SetActive(true);
        var scaleHash = new Hashtable();
        // Each item scales from 3×, fades from transparent and drops from 4 units above, all over
        // 0.15 s of real time.
        scaleHash.Add("scale", Vector3.one * 3f);
        scaleHash.Add("time", 0.15f);
        scaleHash.Add("ignoretimescale", true);
        scaleHash.Add("easytype", "spring");
        iTween.ScaleFrom(item, scaleHash);
        iTween.FadeFrom(item, iTween.Hash("alpha", 0f, "time", 0.15f, "ignoretimescale", true));
        iTween.MoveFrom(item, iTween.Hash("position", item.transform.position + Vector3.up * 4f, "time", 0.15f, "ignoretimescale", true));

    }

    private void setToScaleIn(float delay, GameObject item)
    {
        // The item is hidden at once, so it stays invisible during the delay.
        item.SetActive(false);
        StartCoroutine(scaleInItem(delay, item));
    }

    private void setToActivate(float delay, GameObject item)
    {
        item.SetActive(false);
        StartCoroutine(activateItem(delay, item));
    }

    private IEnumerator activateItem(float delay, GameObject item)
    {
        yield return new WaitForSecondsRealtime(delay);
        item.SetActive(true);
    }

    private IEnumerator increaseVisualXp(float delay, int amount)
    {
        yield return new WaitForSecondsRealtime(delay);
        _visualXpTarget += amount;

        var loopDelay = 0.8f;
        
        // The loop sound length follows the amount: under 10 plays 0.1 s, under 100 plays 0.4 s,
        // and anything else 0.8 s.
        if (amount < 10)
        {
            loopDelay = 0.1f;
        }
        else if (amount < 100)
        {
            loopDelay = 0.4f;
        }

        // A zero amount raises the target by nothing and plays no sound.
        if (amount > 0)
        {
            AudioManager.Instance.playSound(_expLoopSound, 1f, 1f, 1f);
            StartCoroutine(playLoopEnd(loopDelay));
        }
    }

    private IEnumerator playLoopEnd(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        // Cuts the loop and plays the closing sound.
        _expLoopSound.Stop();
        AudioManager.Instance.playSound(SoundIds.SOUND_EXP_LOOP_END);
    }

    private IEnumerator increaseVisualCoins(float delay, int amount)
    {
        yield return new WaitForSecondsRealtime(delay);
        _visualCoinsTarget += amount;
    }

    private IEnumerator hideTween(float delay, GameObject tween)
    {
        yield return new WaitForSecondsRealtime(delay);
        iTween.ColorTo(tween, _tweenColorArgs);
    }
    

}
