// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) (not Unity): a local platform that keeps reports and logs them.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserState
    {
        Online = 0,
        OnlineAndAway = 1,
        OnlineAndBusy = 2,
        Offline = 3,
        Playing = 4
    }

    public interface IUserProfile
    {
        string userName { get; }

        string id { get; }

        bool isFriend { get; }

        UserState state { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);

        bool authenticated { get; }

        bool underage { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);

        void ReportScore(long score, string board, Action<bool> callback);

        void ShowAchievementsUI();

        void ShowLeaderboardUI();
    }

    /// <summary>The default platform: a local user that signs in at once; reports are kept and logged.</summary>
    public class Local : ISocialPlatform
    {
        private readonly LocalUser _user = new LocalUser();

        internal readonly Dictionary<string, double> Progress = new Dictionary<string, double>();

        internal readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        public ILocalUser localUser { get { return _user; } }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Progress[achievementID] = progress;
            Debug.Log("Social: progress " + achievementID + " = " + progress);
            if (callback != null) callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores[board] = score;
            Debug.Log("Social: score " + score + " on " + board);
            if (callback != null) callback(true);
        }

        public void ShowAchievementsUI() { Debug.Log("Social: achievements UI"); }

        public void ShowLeaderboardUI() { Debug.Log("Social: leaderboard UI"); }

        private class LocalUser : ILocalUser
        {
            private bool _authenticated;

            public string userName { get { return "Local User"; } }

            public string id { get { return "0"; } }

            public bool isFriend { get { return false; } }

            public UserState state { get { return UserState.Online; } }

            public bool authenticated { get { return _authenticated; } }

            public bool underage { get { return false; } }

            public void Authenticate(Action<bool> callback)
            {
                _authenticated = true;
                if (callback != null) callback(true);
            }
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static ISocialPlatform s_active;

        public static ISocialPlatform Active { get { return s_active ?? (s_active = new Local()); } set { s_active = value; } }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
