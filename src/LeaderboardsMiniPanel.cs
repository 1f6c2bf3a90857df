/*
 * Shows the player's league name, a countdown to the league's end, and two leaderboard rows: the
 * leader and the player. Awake saves both rows' starting anchored positions, so updatePanel can
 * later place either row in either slot. Update refreshes only the timer each frame; updatePanel
 * must be called again to refresh the rows.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsMiniPanel : MonoBehaviour
{
    public Color playerHighlightColor = Color.green;

    public Text leagueInfo;
    public Text timer;

    public Text topRank;
    public Text topName;
    public Text topScore;

    public Text playerRank;
    public Text playerName;
    public Text playerScore;

    private Vector2 _topRankingPosition;
    private Vector2 _playerRankingPosition;

    private void Awake()
    {
        // These saved slots are read on every updatePanel call, so they must be taken before the
        // first swap.
        _topRankingPosition = topRank.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        _playerRankingPosition = playerRank.transform.parent.GetComponent<RectTransform>().anchoredPosition;
        updatePanel();
    }

    void Update()
    {
        updateTimer();
    }

    private void updateTimer()
    {
        float timeLeft = (float) LeaderboardsManager.Instance.getLeagueTimeLeft();
        // Example: 3725 seconds left gives hours 1, minutes 2, seconds 5, shown as "1:02:05";
        // hours are not wrapped at 24.
        int hours   = Mathf.FloorToInt(timeLeft / 3600f);
        int minutes = Mathf.FloorToInt(timeLeft / 60f) % 60;
        int seconds = Mathf.FloorToInt(timeLeft % 60f);

        timer.text = hours + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    public void updatePanel()
    {
        LeaderboardsConfig leaderboardsConfig = GameData.Instance.leaderboardsConfig;

        int league = LeaderboardsManager.Instance.getPlayerLeague();

        // A negative league or an unfinished tutorial hides the whole panel, and the rows are left
        // untouched.
        if (league < 0 || GameData.Instance.isTutorialCompleted() == false)
        {
            gameObject.SetActive(false);
            return;
        }

        leagueInfo.text = Localizer.Instance.getLocalizedText(leaderboardsConfig.leagues[league].name)
            + " " + Localizer.Instance.getLocalizedText("LEADERBOARDS_TOURNAMENT");

        // The player's entry is the one with playerId 0; if none matches, index 0 is used.
        int playerScorePosition = 0;

        var scores = LeaderboardsManager.Instance.getScores();
        for (int i = 0; i < scores.Count; i++)
        {
            if (scores[i].playerId == 0)
            {
                playerScorePosition = i;
                break;
            }
        }

        // When the player is first, the leader row shows the next entry instead. Example: player
        // at index 0 gives topScorePosition 1, and the player row moves into the upper slot.
        int topScorePosition = playerScorePosition != 0 ? 0 : 1;

        playerRank.transform.parent.GetComponent<RectTransform>().anchoredPosition = playerScorePosition != 0 ? _playerRankingPosition : _topRankingPosition;
        topRank.transform.parent.GetComponent<RectTransform>().anchoredPosition = playerScorePosition != 0 ? _topRankingPosition : _playerRankingPosition;


        int topIndex = topRank.transform.parent.GetSiblingIndex();
        int playerIndex = playerRank.transform.parent.GetSiblingIndex();

        // Sibling order is exchanged along with the positions, so hierarchy order follows the same
        // top and bottom arrangement.
        if ((topIndex > playerIndex && playerScorePosition != 0) || topIndex < playerIndex && playerScorePosition == 0)
        {
            topRank.transform.parent.SetSiblingIndex(playerIndex);
            playerRank.transform.parent.SetSiblingIndex(topIndex);
        }

        // When the player is first, scores must hold at least two entries; otherwise it must hold
        // at least one.
        topRank.text    = scores[topScorePosition].rank.ToString();
        topName.text    = scores[topScorePosition].name;
        topScore.text   = scores[topScorePosition].score.ToString();

        playerRank.text   = scores[playerScorePosition].rank.ToString();
        playerName.text   = scores[playerScorePosition].name;
        playerScore.text  = scores[playerScorePosition].score.ToString();
    }
}
