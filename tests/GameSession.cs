using System;
using System.IO;
using System.Reflection;
using Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A game started as the host starts it, with its own save folder, its log captured.
    /// The engine is one per process, so tests run one at a time.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        private readonly StringWriter _log = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public string SaveFolder { get; }

        public GameSession() : this(null)
        {
        }

        /// <summary>A session on an earlier session's save folder: the app started again.</summary>
        public GameSession(string saveFolder)
        {
            SaveFolder = saveFolder ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SaveFolder);
            Console.SetOut(_log);
            ResetProcessStatics();
            Player.Boot(SaveFolder);
        }

        /// <summary>
        /// A session stands for a fresh start of the app, but statics outlive EngineHost.Reset: the
        /// singletons' "created" flags in src (never reset there), the galaxy map's after-level flags, the Facebook stand-in's initialised
        /// state and the scheduled notifications. Without this, a second session's SocialManager and
        /// FBHandler act as duplicates (no sign-in, no FB.Init).
        /// </summary>
        public static void ResetProcessStatics()
        {
            const BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
            typeof(SocialManager).GetField("created", statics).SetValue(null, false);
            typeof(SocialManager).GetField("instance", statics).SetValue(null, null);
            typeof(FBHandler).GetField("created", statics).SetValue(null, false);
            typeof(FBHandler).GetField("instance", statics).SetValue(null, null);
            typeof(Facebook.Unity.FB).GetProperty("IsInitialized", statics).GetSetMethod(true).Invoke(null, new object[] { false });
            Type notifications = typeof(Assets.SimpleAndroidNotifications.NotificationManager);
            ((System.Collections.IList)notifications.GetField("_scheduled", statics).GetValue(null)).Clear();
            notifications.GetField("_lastId", statics).SetValue(null, 0);
            GalaxyManager.PerformAnimationAfterSystemComplete = false;
            GalaxyManager.PerformAnimationAfterPlanetComplete = false;
            GalaxyManager.cachedIndicesToPlayCalculated = false;
        }

        /// <summary>Runs host command lines, as typed on standard input.</summary>
        public GameSession Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Player.Execute(line);
            }
            return this;
        }

        public string Log => _log.ToString();

        public string Screen => ScreenPrinter.Describe();

        public void Dispose()
        {
            Console.SetOut(_console);
            Player.Shutdown();
        }
    }
}
