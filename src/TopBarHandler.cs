/*
 * Keeps the top bar in sync by polling GameData and LeaderboardsManager every frame and caching
 * the last shown values. Text and fills change only when a source value differs from the cache.
 * Start resets the caches to -1 so the first Update refreshes coins and level. Name changes arrive
 * through the PlayerNameChanged event instead of polling, and an externally set upgraded XP value
 * drives a second level fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBarHandler : MonoBehaviour
{
    public Text coinsText;
    public Text levelText;
    public Text nextLevelText;
    public Image levelProgressFill;
    public Image levelUpgradeFill;
    public Text leaderboardScore;
    public Text playerNameText;

    public Image leaderboardIcon;

    private int _coinsValue = -1;
    private long _xpValue = -1;
    private long _upgradedXpValue = -1;
    /// <summary>
    /// Last upgraded XP used to draw levelUpgradeFill, so the fill is only recalculated when
    /// setUpgradedXpValue supplies a new value.
    /// </summary>
    private long _lastUpgradedXpValue = -1;

    private int _leaderboardScore;
    private int _leaderboardRank;
    private int _leagueId;
    
    private void Start()
    {
        _coinsValue = -1;
        _xpValue = -1;
        _upgradedXpValue = -1;
        _lastUpgradedXpValue = -1;

        LeaderboardsConfig config = GameData.Instance.leaderboardsConfig;

        _leagueId = LeaderboardsManager.Instance.getPlayerLeague();

        if (_leagueId != -1)
        {
            leaderboardIcon.sprite = config.leagues[_leagueId].iconSmall;
            leaderboardIcon.SetNativeSize();
        }

        playerNameText.text = GameData.Instance.getPlayerName();

        _leaderboardRank = 0;
        _leaderboardScore = 0;
    }

    private void Update()
    {
        if (_coinsValue != GameData.Instance.getCoins())
        {
            _coinsValue = GameData.Instance.getCoins();
            coinsText.text = string.Empty + _coinsValue;
        }

        if (_xpValue != GameData.Instance.getPlayerXp())
        {
            _xpValue = GameData.Instance.getPlayerXp();

            var level = GameData.Instance.getPlayerLevel();
            levelText.text = string.Empty + level;
            nextLevelText.text = string.Empty + (level + 1);

            levelProgressFill.fillAmount = GameData.Instance.getPlayerLevelProgress(GameData.Instance.getPlayerXp());
        }

        // The upgrade fill is shown only after a positive upgraded XP value has been set.
        levelUpgradeFill.gameObject.SetActive(_upgradedXpValue > 0);

        if (_lastUpgradedXpValue != _upgradedXpValue)
        {
            _lastUpgradedXpValue = _upgradedXpValue;

            var oldLevel = GameData.Instance.getPlayerLevel();
            var newLevel = GameData.Instance.getPlayerLevel(_upgradedXpValue);
            // If the upgraded XP would reach a higher level than the current one, the fill is
            // shown full rather than as progress within the next level.
            if (newLevel > oldLevel)
            {
                levelUpgradeFill.fillAmount = 1f;
            }
            else
            {
                levelUpgradeFill.fillAmount = GameData.Instance.getPlayerLevelProgress(_upgradedXpValue);
            }
        }

        // Board 0 supplies the rank and score; the label is rebuilt as rank, dot, score and the
        // localized points suffix only when either value changes.
        if(_leaderboardRank != LeaderboardsManager.Instance.getPlayerRank(0) ||
            _leaderboardScore != LeaderboardsManager.Instance.getPlayerScore(0))
        {
            _leaderboardRank = LeaderboardsManager.Instance.getPlayerRank(0);
            _leaderboardScore = LeaderboardsManager.Instance.getPlayerScore(0);

            leaderboardScore.text = _leaderboardRank + ". " + _leaderboardScore + " " + Localizer.text("POINTS_SUFFIX");
        }

        // Refreshes the league icon whenever the league changes after Start; Start itself skips
        // the icon when the league is -1.
        if(LeaderboardsManager.Instance.getPlayerLeague() != _leagueId)
        {
            LeaderboardsConfig config = GameData.Instance.leaderboardsConfig;

            _leagueId = LeaderboardsManager.Instance.getPlayerLeague();

            leaderboardIcon.sprite = config.leagues[_leagueId].iconSmall;
            leaderboardIcon.SetNativeSize();
        }
    }

    void OnEnable()
    {
        GameData.Instance.PlayerNameChanged += updatePlayerName;
    }

    void OnDisable()
    {
        if (GameData.Instance)
        {
            GameData.Instance.PlayerNameChanged -= updatePlayerName;
        }
    }

    void updatePlayerName(string name)
    {
        playerNameText.text = name;
    }

    public void setUpgradedXpValue(long xp)
    {
        _upgradedXpValue = xp;
    }
}
