/*
 * Keeps a league table and the rules around it. LeaderboardsData stores entries in a list sorted
 * by score, highest first, plus a lookup table from each entry's stable playerId (its insertion
 * order) to its current list index. Every per-player call goes through that table, and every score
 * change re-sorts the list and rebuilds the table. LeaderboardsManager is a lazily created
 * singleton that wraps the LeaderboardsData passed to setLeaderboardsData, which has to happen
 * before its other calls. It starts leagues with the player at id 0 plus nine ghosts and picks the
 * reward once time runs out.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LeaderboardsGhostLog
{
    public int profileId;
    public int numberOfPlayedSessions;
    public double nextSessionTimestamp;

    public LeaderboardsGhostLog()
    {
        // -1 marks an entry with no ghost profile, which the ghost simulation skips; startLeague
        // assigns profiles to the ghosts.
        profileId = -1;
        numberOfPlayedSessions = 0;
        nextSessionTimestamp = Utils.getSystemTimestamp();
    }
}

[System.Serializable]
public class LeaderboardsScore
{
    public string name;
    public int score;
    public int rank;
    public int lastRank;
    public int playerId; // position in scores list (original list, doesn't change after sorting)
    public LeaderboardsGhostLog ghostLog;

    public LeaderboardsScore(string playerName, int playerId)
    {
        this.name = playerName;
        this.score = 0;
        this.rank = 0;
        this.lastRank = 0;
        this.playerId = playerId;
        ghostLog = new LeaderboardsGhostLog();
    }
}

[System.Serializable]
public class LeaderboardsData
{
    private List<LeaderboardsScore> _scores;
    private List<int> _playerLookupTable; // contains indices of _scores list, which are sorted by score
    private int _leagueId;
    private double _startTime;
    private double _endTime;

    public LeaderboardsData()
    {
        _scores = new List<LeaderboardsScore>();
        _playerLookupTable = new List<int>();
        _leagueId = -1;
    }

    private void generatePlayerLookupTable()
    {
        for (int i = 0; i < _scores.Count; i++)
        {
            int playerId = _scores[i].playerId;
            // Example: if the sorted list holds ids 2, 0, 1, the table becomes [1, 2, 0], so id 0
            // resolves to index 1.
            _playerLookupTable[playerId] = i;
        }
    }

    private void computePlayersRank()
    {
        for (int i = 0; i < _scores.Count; i++)
        {
            int rank = i + 1;
            // lastRank keeps the previous rank once the entry has a rank and a positive score;
            // before that it follows the current rank.
            _scores[i].lastRank = (_scores[i].lastRank > 0 && _scores[i].score > 0) ? _scores[i].rank : rank;
            _scores[i].rank = rank;
        }
    }

    private void sortScores()
    {
        // List.Sort is not stable, so entries with equal scores can swap order, and rank, between
        // sorts.
        _scores.Sort(delegate(LeaderboardsScore x, LeaderboardsScore y)
        {
            return y.score.CompareTo(x.score);
        });
        generatePlayerLookupTable();
        computePlayersRank();
    }

    public int addPlayer(string name)
    {
        int playerId = _scores.Count;
        // The table grows before the sort so the new id has a slot to be written into. Ids follow
        // insertion order and are not reused within a league.
        _playerLookupTable.Add(playerId);
        _scores.Add(new LeaderboardsScore(name, playerId));
        sortScores();
        return playerId;
    }

    public string getPlayerName(int playerId)
    {
        if (playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return string.Empty;
        }
        return _scores[_playerLookupTable[playerId]].name;
    }

    public int getPlayerRank(int playerId)
    {
        if (playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return 0;
        }
        return _scores[_playerLookupTable[playerId]].rank;
    }

    public void addScore(int playerId, int score)
    {
        // Zero scores and unknown ids are ignored, so no re-sort happens.
        if (score == 0 || playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return;
        }
        _scores[_playerLookupTable[playerId]].score += score;
        sortScores();
    }

    public int getScore(int playerId)
    {
        if (playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return 0;
        }
        return _scores[_playerLookupTable[playerId]].score;
    }

    public List<LeaderboardsScore> getScores()
    {
        if (_scores.Count > 0)
        {
            // The entry with id 0 takes the current player name each time the list is read,
            // picking up a rename made during the league.
            _scores[_playerLookupTable[0]].name = GameData.Instance.getPlayerName();
        }
        return _scores;
    }

    public void setEndTime(double endTime)
    {
        _endTime = endTime;
    }
    
    public double getTimeLeft()
    {
        double timeLeft = _endTime - Utils.getSystemTimestamp();
        // Clamped so an ended league reports 0, never a negative time.
        return timeLeft > 0 ? timeLeft : 0;
    }

    public void startLeague(int leagueId, double startTime, double endTime)
    {
        _leagueId = leagueId;
        _startTime = startTime;
        _endTime = endTime;
        // Starting a league discards all previous entries; addPlayer then refills the table.
        _scores = new List<LeaderboardsScore>();
        _playerLookupTable = new List<int>();
    }

    public int getLeague()
    {
        return _leagueId;
    }

    public LeaderboardsGhostLog getGhostLog(int playerId)
    {
        if (playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return null;
        }
        return _scores[_playerLookupTable[playerId]].ghostLog;
    }

    public void setGhostProfileId(int playerId, int ghostProfileId)
    {
        if (playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return;
        }
        _scores[_playerLookupTable[playerId]].ghostLog.profileId = ghostProfileId;
    }

    public void setGhostLogTimestamp(int playerId, double timestamp)
    {
        if (playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return;
        }
        _scores[_playerLookupTable[playerId]].ghostLog.nextSessionTimestamp = timestamp;
    }

    public void increaseGhostLogSession(int playerId)
    {
        if (playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return;
        }
        _scores[_playerLookupTable[playerId]].ghostLog.numberOfPlayedSessions++;
    }

    public void resetGhostLogSession(int playerId)
    {
        if (playerId < 0 || playerId >= _playerLookupTable.Count)
        {
            return;
        }
        _scores[_playerLookupTable[playerId]].ghostLog.numberOfPlayedSessions = 0;
    }
}

public class LeaderboardsManager {

    /// <summary>
    /// Created on first access; the constructor reads the config from GameData.
    /// </summary>
    public static LeaderboardsManager _instance = null;
    public static LeaderboardsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LeaderboardsManager();
            }
            return _instance;
        }
    }

    private LeaderboardsData _data;
    private LeaderboardsConfig _leaderboardsConfig;


    public LeaderboardsManager()
    {
        _leaderboardsConfig = GameData.Instance.leaderboardsConfig;
    }

    public void setLeaderboardsData(LeaderboardsData leaderboardsData)
    {
        _data = leaderboardsData;
    }

    public string getPlayerName(int playerId)
    {
        return _data.getPlayerName(playerId);
    }

    public int getPlayerScore(int playerId)
    {
        return _data.getScore(playerId);
    }

    public int getPlayerRank(int playerId)
    {
        return _data.getPlayerRank(playerId);
    }

    public int getPlayerLeague()
    {
        return _data.getLeague();
    }

    public void addScore(int playerId, int score)
    {
        _data.addScore(playerId, score);
    }

    public List<LeaderboardsScore> getScores()
    {
        return _data.getScores();
    }

    public LeagueReward getLeagueReward()
    {
        // A reward exists only after the league has ended and for a league id within the config.
        if (getLeagueTimeLeft() > 0)
        {
            return null;
        }
        int leagueId = getPlayerLeague();
        if (leagueId < 0 || leagueId >= _leaderboardsConfig.leagues.Length)
        {
            return null;
        }
        int playerRank = getPlayerRank(0);
        int lastReward = 0;
        // Tiers cover consecutive rank bands. With placesAwarded 1, 2 and 3, rank 1 gets tier 0,
        // ranks 2 and 3 get tier 1, ranks 4 to 6 get tier 2, and rank 7 or below, or rank 0, gets
        // null.
        for (int i = 0; i < _leaderboardsConfig.leagues[leagueId].rewards.Length; i++)
        {
            lastReward += _leaderboardsConfig.leagues[leagueId].rewards[i].placesAwarded;
            if (playerRank > 0 && playerRank <= lastReward)
            {
                return _leaderboardsConfig.leagues[leagueId].rewards[i];
            }
        }
        return null;
    }

    public void startLeague(int leagueId)
    {
        if (leagueId < 0 || leagueId >= _leaderboardsConfig.leagues.Length)
        {
            Debug.LogWarning("startLeague(): Can't start new League. LeagueId=" + leagueId + " don't exist!");
            return;
        }

        League league = _leaderboardsConfig.leagues[leagueId];
        double systemTimestamp = Utils.getSystemTimestamp();

        // The start is aligned to leagueStartHour on the current day, or on the previous day if
        // that hour has not yet come. With start hour 8: at hour 14 the start is 6 hours ago; at
        // hour 5 it is 3 hours ahead minus 24, so 21 hours ago. The hour count is then turned back
        // into seconds.
        int systemHour = ((int)(systemTimestamp / 3600.0)) % 24;
        double startTime = (int)(systemTimestamp / 3600.0);
        startTime -= systemHour - _leaderboardsConfig.leagueStartHour;
        if (systemHour < _leaderboardsConfig.leagueStartHour)
        {
            startTime -= 24;
        }
        startTime *= 3600.0;
        double endTime = startTime + (league.durationInDays * 24.0f * 3600.0f);
        _data.startLeague(leagueId, startTime, endTime);

        // The human player is added first, so it has id 0.
        _data.addPlayer(GameData.Instance.getPlayerName());
        // Seeding Unity's shared Random with the start time makes the name and profile picks
        // repeat for the same start time and name list. It also fixes the sequence for Random
        // calls that follow.
        Random.InitState((int)startTime);

        float profileWeights = 0;
        for (int i = 0; i < _leaderboardsConfig.leagues[leagueId].profiles.Length; i++)
        {
            profileWeights += _leaderboardsConfig.leagues[leagueId].profiles[i].profileWeight;
        }

        int profileIndex = 0;
        float profileWeightCounter = 0.0f;
        List<string> names = GameData.Instance.getLeaderboardsNames();
        for (int i = 0; i < 9; i++)
        {
            int nameRndIndex = Random.Range(0, names.Count - 1);
            int playerId = _data.addPlayer(names[nameRndIndex]);
            // Removing the chosen name stops it being picked twice in this league.
            names.RemoveAt(nameRndIndex);

            // Spreads the nine ghosts over profiles by weight. The counter grows by 1/9 per ghost,
            // and the index advances one step when the counter reaches the current profile's
            // share, never past the last profile. Weights 1 and 3 (shares 0.25 and 0.75) give 3
            // ghosts profile 0 and 6 ghosts profile 1.
            if (profileWeightCounter >= _leaderboardsConfig.leagues[leagueId].profiles[profileIndex].profileWeight / profileWeights)
            {
                profileWeightCounter -= _leaderboardsConfig.leagues[leagueId].profiles[profileIndex].profileWeight / profileWeights;
                if (profileIndex < _leaderboardsConfig.leagues[leagueId].profiles.Length - 1)
                {
                    profileIndex++;
                }
            }
            profileWeightCounter += 1.0f / 9.0f;

            setGhostProfileId(playerId, profileIndex);
            // Each ghost's first session is due at the league start, so it is due on the first
            // simulation pass.
            setGhostLogTimestamp(playerId, startTime);
        }
        GameData.Instance.savePlayerData();
    }

    public void startNewLeague()
    {
        // The reward is read before startLeague wipes the table. With no promotion, or no higher
        // league in the config, the same league id starts again.
        int nextLeagueId = Instance.getPlayerLeague();
        LeagueReward reward = getLeagueReward();
        if (reward != null && reward.promoteToNextLeague && nextLeagueId + 1 < _leaderboardsConfig.leagues.Length)
        {
            nextLeagueId++;  // Increase league id
        }
        startLeague(nextLeagueId);
    }

    public void setLeagueEndTime(double endTime)
    {
        _data.setEndTime(endTime);
    }

    public double getLeagueTimeLeft()
    {
        return _data.getTimeLeft();
    }

    private void setGhostProfileId(int playerId, int ghostProfileId)
    {
        _data.setGhostProfileId(playerId, ghostProfileId);
    }

    public LeaderboardsGhostLog getGhostLog(int playerId)
    {
        return _data.getGhostLog(playerId);
    }

    public void setGhostLogTimestamp(int playerId, double timestamp)
    {
        _data.setGhostLogTimestamp(playerId, timestamp);
    }

    public void resetGhostLogSession(int playerId)
    {
        _data.resetGhostLogSession(playerId);
    }

    public void increaseGhostLogSession(int playerId)
    {
        _data.increaseGhostLogSession(playerId);
    }
}
