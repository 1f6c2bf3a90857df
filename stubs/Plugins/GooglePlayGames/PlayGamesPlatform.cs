// Stand-in for the Google Play Games plug-in's PlayGamesPlatform (not Google's): a local sign-in service; Authenticate signs
// in a local player, unlocked achievements are kept and logged.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        private static PlayGamesPlatform _instance;
        private readonly HashSet<string> _unlocked = new HashSet<string>();
        private bool _authenticated;
        private bool _signedOut;

        public static bool DebugLogEnabled { get; set; }

        /// <summary>The platform; made with the default configuration if InitializeInstance was not called.</summary>
        public static PlayGamesPlatform Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new PlayGamesPlatform();
                }
                return _instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            _instance = new PlayGamesPlatform();
            Log("initialised");
        }

        public static void Activate()
        {
            Log("activated");
        }

        /// <summary>Signs the local player in and calls back true; a silent sign-in fails after SignOut (the player must agree again).</summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            _authenticated = !(silent && _signedOut);
            if (_authenticated)
            {
                _signedOut = false;
            }
            Log((silent ? "silent " : "") + "sign-in of the local player " + (_authenticated ? "succeeded" : "failed"));
            callback?.Invoke(_authenticated);
        }

        public bool IsAuthenticated()
        {
            return _authenticated;
        }

        public void SignOut()
        {
            _authenticated = false;
            _signedOut = true;
            Log("signed out");
        }

        /// <summary>Keeps the achievement as unlocked (signed in only) and calls back whether it was.</summary>
        public void UnlockAchievement(string achievementId, Action<bool> callback)
        {
            if (_authenticated && _unlocked.Add(achievementId))
            {
                Debug.Log("Play Games: achievement " + achievementId + " unlocked");
            }
            callback?.Invoke(_authenticated);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Play Games: achievements UI: " + (_unlocked.Count == 0 ? "none unlocked" : string.Join(", ", _unlocked)));
        }

        private static void Log(string message)
        {
            if (DebugLogEnabled)
            {
                Debug.Log("Play Games: " + message);
            }
        }
    }
}
