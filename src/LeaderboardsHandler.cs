/*
 * Keeps the league table moving while this screen runs. Once a second it checks whether the league
 * has ended and shows the notification badge when a reward is waiting. Every 10 to 20 seconds it
 * simulates play sessions for the computer-controlled entries, adding their scores through
 * LeaderboardsManager, saving and refreshing the mini panel. When a reward appears, the ghost pass
 * is made due in the same frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardsHandler : MonoBehaviour
{

    public LeaderboardsMiniPanel leaderboardsMiniPanel;
    public GameObject leaderboardsNotification;
    private float _endSeasonCheckTime;
    private float _ghostExecuteTime;
    private LeaderboardsConfig _config;
    private int _leagueId;

    // Use this for initialization
    void Start () {
        _config = GameData.Instance.leaderboardsConfig;
        _leagueId = LeaderboardsManager.Instance.getPlayerLeague();

        leaderboardsNotification.SetActive(LeaderboardsManager.Instance.getLeagueReward() != null);

        _endSeasonCheckTime = Time.time;
        _ghostExecuteTime = Time.time;
    }

	// Update is called once per frame
	void Update () {
		if (Time.time >= _endSeasonCheckTime)
        {
            _endSeasonCheckTime = Time.time + 1.0f;
            LeagueReward reward = LeaderboardsManager.Instance.getLeagueReward();
            leaderboardsNotification.SetActive(reward != null);
            if(reward != null)
            {
                _ghostExecuteTime = Time.time;
            }
        }

        if (Time.time >= _ghostExecuteTime)
        {
            _ghostExecuteTime = Time.time + Random.Range(10.0f, 20.0f);
            executeGhostProfiles();
        }
    }

    void executeGhostProfiles()
    {
        _leagueId = LeaderboardsManager.Instance.getPlayerLeague();
        // Entries 0 to 9 are checked. The player's entry keeps profileId -1 from the ghost log
        // constructor, so it is skipped along with missing entries.
        for (int i = 0; i < 10; i++)
        {
            LeaderboardsGhostLog ghostLog = LeaderboardsManager.Instance.getGhostLog(i);
            if (ghostLog == null || ghostLog.profileId < 0)
            {
                continue;
            }
            LeagueGhostProfile ghostProfile = _config.leagues[_leagueId].profiles[ghostLog.profileId];
            // Whole days between now and the ghost's next scheduled session, taken by dividing
            // timestamps by 86400; 0 means the same day.
            int sessionDays = (int)((Utils.getSystemTimestamp() / 86400.0)) - (int)((ghostLog.nextSessionTimestamp / 86400.0));
            if (sessionDays > 0 || ghostLog.numberOfPlayedSessions < ghostProfile.numberOfSessions)
            {
                double systemTimestamp = Utils.getSystemTimestamp();
                // Walks from the oldest missed day down to today. For a missed day the ghost plays
                // its remaining sessions, or the full count if none remain, and its played counter
                // is reset. Today is skipped until its scheduled time has passed.
                for (; sessionDays >= 0; sessionDays--)
                {
                    if (sessionDays <= 0 && systemTimestamp <= ghostLog.nextSessionTimestamp)
                    {
                        continue;
                    }
                    int numberOfSessions = 0;
                    int sysHour = System.DateTime.Now.Hour;
                    // For today, by the local hour: from playingHoursTo on, all remaining sessions
                    // are played at once; from playingHoursFrom until then, one session; before
                    // that, none.
                    if (sessionDays > 0 || sysHour >= ghostProfile.playingHoursTo)
                    {
                        numberOfSessions = ghostProfile.numberOfSessions - ghostLog.numberOfPlayedSessions;
                        if (numberOfSessions == 0 && sessionDays > 0)
                        {
                            numberOfSessions = ghostProfile.numberOfSessions;
                        }
                    }
                    else if (sysHour >= ghostProfile.playingHoursFrom)
                    {
                        numberOfSessions = 1;
                    }

                    if (numberOfSessions <= 0)
                    {
                        continue;
                    }
                    for (int j = 0; j < numberOfSessions; j++)
                    {
                        // Integer Random.Range excludes its maximum, and the result is floored to
                        // a multiple of scoreAligment. With min 100, max 200 and alignment 50 it
                        // draws 100 to 248 and yields 100, 150 or 200. With alignment 0 it draws
                        // min to max minus 2, unrounded.
                        int score = Random.Range(ghostProfile.sessionScoreMin, ghostProfile.sessionScoreMax + ghostProfile.scoreAligment - 1);
                        score = ghostProfile.scoreAligment > 0 ? (score / ghostProfile.scoreAligment) * ghostProfile.scoreAligment : score;
                        LeaderboardsManager.Instance.addScore(i, score);

                        if (sessionDays == 0)
                        {
                            LeaderboardsManager.Instance.increaseGhostLogSession(i);
                        }
                        else
                        {
                            LeaderboardsManager.Instance.resetGhostLogSession(i);
                        }
                    }

                    float sessionInterval = Random.Range(ghostProfile.sessionIntervalMin, ghostProfile.sessionIntervalMax) * 60; // minutes to seconds
                    // The next session falls due a random number of minutes from now, between the
                    // profile's two interval bounds. When that interval is positive, today's step
                    // in the same call is then skipped and left to a later run.
                    LeaderboardsManager.Instance.setGhostLogTimestamp(i, systemTimestamp + sessionInterval);
                    GameData.Instance.savePlayerData();
                    leaderboardsMiniPanel.updatePanel();
                }
            }
        }
    }
}
