/*
 * Shows the end-of-tournament screen: the player's final rank and score, the league (animating to
 * the next league on promotion), then a chest that opens to throw coins and finally credits the
 * reward. nextPressed drives a three-step flow through _canOpenChest and _canClaimReward. The next
 * button is hidden while each step's animation plays, so presses in between are ignored. Claiming
 * adds the coins, starts a new league through LeaderboardsManager and closes the panel; the player
 * is looked up as playerId 0 throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsEndPanel : MonoBehaviour {

    public LeaderboardsMiniPanel leaderboardsMiniPanel;
    public Text playerName;
    public Text playerScore;
    public Text playerRank;
    public Image playerRankIcon;
    public Image leagueIcon;
    public Text leagueName;
    public GameObject nextButton;
    public GameObject coinsText;
    public GameObject chestContainer;
    public Animation chestAnimation;
    public GameObject coinPrefab;
    public Transform coinsHolder;
    public GameObject Objects3D;

    private LeaderboardsConfig _config;
    private LeagueReward _reward;
    private int _leagueId;
    private bool _canOpenChest;
    private bool _canClaimReward;

    // Use this for initialization
    void Awake () {
        _config = GameData.Instance.leaderboardsConfig;
	}

    void OnEnable()
    {
        // The window is pushed before the early-exit checks because deactivating the panel runs
        // OnDisable, which pops it again.
        GameData.Instance.pushWindowOnStack(gameObject);
        if (!GameData.Instance.isEndOfTournamentAvaible() || !GameData.Instance.isTutorialCompleted()) {
            gameObject.SetActive(false);
            return;
        }
        _reward = LeaderboardsManager.Instance.getLeagueReward();    
        // A null reward (league still running, league id outside the config, or a rank no tier
        // covers) skips the screen: a new league is started and the panel closes.
        if (_reward == null)
        {
            LeaderboardsManager.Instance.startNewLeague();
            this.gameObject.SetActive(false);
            return;
        }
        GameData.Instance.disableAndroidBackButton();
        reset();
        updateRanking();
        updateLeagueInfo();
        // Promotion plays the league swap while the next button is hidden.
        if (_reward != null && _reward.promoteToNextLeague)
        {
            StartCoroutine(startPromotedAnimation());
        }
        scaleUpPanel();
    }

    void OnDisable()
    {
        destroyCoinsObjects();
        Objects3D.SetActive(false);
        GameData.Instance.popLastWindowFromStack();
        GameData.Instance.setAndroidBackButtonAction(null);
    }

    // Use this for initialization
    void Start () {
		
	}

    /// <summary>
    /// Puts the panel back at its first step each time it opens. Flags are cleared, the chest is
    /// hidden and rewound to the first frame of its clip, the league visuals are shown, the button
    /// reads NEXT, and leftover coins are destroyed.
    /// </summary>
    private void reset()
    {
        _leagueId = LeaderboardsManager.Instance.getPlayerLeague();
        _canOpenChest = false;
        _canClaimReward = false;
        chestContainer.SetActive(false);
        chestAnimation.Stop();
        chestAnimation.clip.SampleAnimation(chestAnimation.gameObject, 0);
        leagueIcon.gameObject.SetActive(true);
        leagueName.gameObject.SetActive(true);
        nextButton.GetComponentInChildren<Text>().text = Localizer.text("NEXT");
        nextButton.SetActive(true);
        coinsText.SetActive(false);
        Objects3D.SetActive(true);
        destroyCoinsObjects();
    }

    private void scaleUpPanel()
    {
        transform.localScale = Vector3.one;
        iTween.ScaleFrom(gameObject, iTween.Hash("easeType", iTween.EaseType.spring, "scale", new Vector3(2.5f, 2.5f, 2.5f), "time", 0.25f, "islocal", true, "movetopath", false));
    }

    private void destroyCoinsObjects()
    {
        for (int i = coinsHolder.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(coinsHolder.GetChild(i).gameObject);
        }
    }
    
    private void updateRanking()
    {
        playerName.text = LeaderboardsManager.Instance.getPlayerName(0);
        playerScore.text = LeaderboardsManager.Instance.getPlayerScore(0).ToString() + " " + Localizer.text("POINTS_SUFFIX");
        playerRank.text = LeaderboardsManager.Instance.getPlayerRank(0).ToString();
        playerRankIcon.sprite = GameData.Instance.getLeaderboardsRankIcon(0);
        // The rank icon is hidden when no sprite is returned.
        playerRankIcon.gameObject.SetActive(playerRankIcon.sprite != null);
    }

    private void updateLeagueInfo()
    {
        leagueIcon.sprite = GameData.Instance.leaderboardsConfig.leagues[_leagueId].icon;
        leagueName.text = Localizer.text(GameData.Instance.leaderboardsConfig.leagues[_leagueId].name);
    }

    /// <summary>
    /// Gives a pop: the object jumps to scale and eases back to 1 over time seconds after a 0.02
    /// second delay.
    /// </summary>
    private void scaleUp(GameObject go, float scale = 1.25f, float time = 0.075f)
    {
        go.transform.localScale = new Vector3(scale, scale, scale);
        iTween.ScaleTo(go, iTween.Hash("easeType", iTween.EaseType.easeOutSine, "scale", new Vector3(1, 1, 1), "time", time, "islocal", true, "delay", 0.02f));
    }

    private IEnumerator startPromotedAnimation()
    {
        nextButton.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        // After 1.5 seconds the icon switches to the next league in the config, and 0.15 seconds
        // later the name does, each with a pop, before the button reappears.
        leagueIcon.sprite = GameData.Instance.leaderboardsConfig.leagues[_leagueId + 1].icon;
        scaleUp(leagueIcon.gameObject, 2.5f, 0.15f);
        yield return new WaitForSeconds(0.15f);
        leagueName.text = Localizer.text(GameData.Instance.leaderboardsConfig.leagues[_leagueId + 1].name);
        scaleUp(leagueName.gameObject, 1.33f, 0.075f);
        yield return new WaitForSeconds(0.15f);
        nextButton.SetActive(true);
        scaleUp(nextButton);
    }
    
    public void nextPressed()
    {
        // A hidden button means an animation step is still running. Flags are checked latest step
        // first: claim once coins are out, open once the chest is shown, otherwise show the chest.
        if (!nextButton.activeSelf)
        {
            return;
        }
        if (_canClaimReward)
        {
            claimReward();
        } else if (_canOpenChest)
        {
            openChest();
        } else
        {
            showChest();
        }
    }

    private IEnumerator showOpenButton()
    {
        yield return new WaitForSeconds(0.15f);
        nextButton.SetActive(true);
        scaleUp(nextButton);
        // Set only after the button reappears, so the next press opens the chest.
        _canOpenChest = true;
    }

    void showChest()
    {
        leagueIcon.gameObject.SetActive(false);
        leagueName.gameObject.SetActive(false);
        chestContainer.SetActive(true);
        scaleUp(chestContainer);
        nextButton.SetActive(false);
        nextButton.GetComponentInChildren<Text>(true).text = Localizer.text("OPEN_CHEST");
        StartCoroutine(showOpenButton());
    }
    
    IEnumerator spawnCoins(int coinsToGive)
    {
        yield return new WaitForSeconds(1.75f);
        // Coins shown are a tenth of the reward, kept between 25 and 75: 100 coins gives 25, 500
        // gives 50, 2000 gives 75. They are visual only; claimReward adds the real amount.
        int numCoins = Mathf.Clamp(coinsToGive / 10, 25, 75);
        for (var i = 0; i < numCoins; i++)
        {
            GameObject gameObj = Instantiate(coinPrefab, coinsHolder);
            gameObj.transform.localScale = new Vector3(0.5f, 0.05f, 0.5f);
            gameObj.transform.Rotate(Random.Range(-180f, 180f), Random.Range(-180f, 180f), Random.Range(-180f, 180f));
            // Each coin starts 3 units above the chest, shifted up to 1 unit on x, and is thrown
            // upward with random sideways velocity.
            gameObj.transform.position = new Vector3(chestAnimation.transform.position.x + Random.Range(-1.0f, 1.0f), chestAnimation.transform.position.y + 3, chestAnimation.transform.position.z + -1);
            gameObj.SetActive(true);
            Rigidbody rbody = gameObj.GetComponent<Rigidbody>();
            rbody.velocity = new Vector3(Random.Range(-5f,5f), Random.Range(11f,15f), Random.Range(-5f, 5f));
            // Coins remove themselves after 4 seconds; destroyCoinsObjects clears any still
            // present when the panel resets or closes.
            StartCoroutine(destroyCoin(gameObj));
            // At 0.02 seconds per coin, 75 coins take about 1.5 seconds to spawn.
            yield return new WaitForSeconds(0.02f);

        }
        coinsText.GetComponent<Text>().text = _reward != null ? _reward.coins.ToString() : "0";
        coinsText.SetActive(true);
        scaleUp(coinsText, 1.5f, 0.15f);
        yield return new WaitForSeconds(0.15f);
        nextButton.SetActive(true);
        nextButton.GetComponentInChildren<Text>().text = Localizer.text("CLAIM_REWARD");
        _canClaimReward = true;
        scaleUp(nextButton);
    }

    private IEnumerator destroyCoin(GameObject coinObject)
    {
        yield return new WaitForSeconds(4);
        Destroy(coinObject);
    }

    void openChest()
    {
        chestAnimation.Stop();
        chestAnimation.Play("Open");
        // The button stays hidden until spawnCoins brings it back with the claim label.
        StartCoroutine(spawnCoins(_reward.coins));
        nextButton.SetActive(false);
    }

    void claimReward()
    {
        if (_reward != null)
        {
            // startNewLeague reads the reward again before resetting the table, so promotion is
            // decided from the league just finished.
            GameData.Instance.addCoins(_reward.coins);
            LeaderboardsManager.Instance.startNewLeague();
            SWRVE.SendEvent("menu.openTournamentChest", null);
            SWRVE.SendUserAttributes();
        }
        leaderboardsMiniPanel.updatePanel();
        this.gameObject.SetActive(false);
    }
}
