using System;
using System.IO;
using CodeStage.AdvancedFPSCounter;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The cross-cutting services and the developer tools, each from the host's input,
    /// then the rules they rest on: the console's argument parsing and the language fallback.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>The boot camera's CameraSettings picks the quality from the GPU name; only low changes anything.</summary>
        [Theory]
        [InlineData("Adreno (TM) 306", 0)]
        [InlineData("Adreno (TM) 510", 1)]
        [InlineData("Adreno (TM) 530", 2)]
        [InlineData("Mali-T720", 1)]
        [InlineData("Mali-T830 MP2", 2)]
        [InlineData("Mali-400 MP", 0)]
        [InlineData("NVIDIA Tegra X1", 2)]
        [InlineData("NVIDIA GeForce", 1)]
        [InlineData("PowerVR Rogue GE8320", 0)]
        public void GraphicsQualityComesFromTheGpuName(string gpu, int quality)
        {
            string before = Environment.GetEnvironmentVariable("UNITY_GPU_NAME");
            Environment.SetEnvironmentVariable("UNITY_GPU_NAME", gpu);
            try
            {
                using (GameSession game = new GameSession())
                {
                    Assert.Equal(quality, QualityManager.GetSelectedQuality());
                    Assert.Contains("QUALITY SETTINGS: " + new[] { "LOW", "MID", "HIGH" }[quality], game.Log);
                    Assert.Equal(quality == 0 ? 960 : 1920, UnityEngine.Screen.width);
                    if (quality == 0)
                    {
                        Assert.True(Shader.IsKeywordEnabled("FANCY_OFF"));
                    }
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_GPU_NAME", before);
            }
        }

        /// <summary>Sign-in at start saves its flags; achievements are kept; signing out opts out of the next start's sign-in.</summary>
        [Fact]
        public void PlayGamesSignsInKeepsAchievementsAndRemembersTheOptOut()
        {
            string folder;
            using (GameSession game = new GameSession())
            {
                game.Run("skiptut", "wait 10", "unlockAchievement hunter", "unlockAchievement nope");
                SocialManager.Instance.ShowAchievements();
                Assert.Contains("GooglePlayGames: FullLoginToPlayGamesPlatform Sucess", game.Log);
                Assert.True(GameData.Instance.GetFirstGooglePlayLoginAsked());
                Assert.Contains("Play Games: achievement ACHIEVEMENT_ID_HUNTER unlocked", game.Log);
                Assert.Contains("Warning: There is no this type of achievement", game.Log);
                Assert.Contains("Play Games: achievements UI: ACHIEVEMENT_ID_HUNTER", game.Log);

                SocialManager.Instance.LogoutPlayGameServices();
                folder = game.SaveFolder;
            }
            using (GameSession again = new GameSession(folder))
            {
                again.Run("wait 10");
                Assert.True(GameData.Instance.GetDoNotAutomaticallyAuthGooglePlay());
                Assert.False(GameData.Instance.GetFirstGooglePlayLoginAsked());
                Assert.DoesNotContain("GooglePlayGames: LogIn!", again.Log);
            }
        }

        /// <summary>The boot's FBHandler initialises Facebook, whose callback activates the app.</summary>
        [Fact]
        public void FacebookIsInitialisedThenActivated()
        {
            using (GameSession game = new GameSession())
            {
                Assert.True(FB.IsInitialized);
                Assert.Contains("Facebook: initialised\nFacebook: app activated\n*** FB SetInit\n*** FB Init", game.Log.Replace("\r", ""));
            }
        }

        /// <summary>
        /// Nothing is scheduled until the player says Yes in the daily-reward tutorial's popup;
        /// then `push` schedules, and the menu's free chests cancel and schedule their own.
        /// </summary>
        [Fact]
        public void NotificationsAreScheduledOnlyOnceAllowed()
        {
            string folder;
            using (GameSession game = new GameSession())
            {
                // A returning player whose daily-reward tutorial is still to come.
                game.Run("skiptut", "wait 10");
                GameData.Instance.tutorialDailyRewardsCompleted = false;
                GameData.Instance.setCompletedLevels(1);
                GameData.Instance.savePlayerData();
                folder = game.SaveFolder;
            }
            System.Threading.Thread.Sleep(600); // the first chest opens at the whole second nearest its making (real time)
            using (GameSession game = new GameSession(folder))
            {
                game.Run("wait 10", "push", "tap StoreSectionButton", "wait 2", "tap FreeChest1", "wait 6");
                Assert.DoesNotContain("scheduled", game.Log);

                game.Run("tap DailyRewardsNotificationsPopup/OkButton", "push", "tap PlaySectionButton", "setLang en", "wait 2");
                Assert.True(GameData.Instance.allowedNotifications);
                Assert.Matches(@"Notification 1 scheduled in 00:00:15: .+ - This is a test notification", game.Log);
                Assert.Contains("Notifications: 1 cancelled", game.Log);
                Assert.Matches(@"Notification 2 scheduled in 00:0\d:\d\d: .+ - Your free chest is ready to open!", game.Log);
            }
        }

        /// <summary>
        /// `setLang` with a file loads it (a missing key shows marked), the scenes' fixed labels too; without
        /// one, the device language's file; a changed value of en shows on the labels after `setLang en`.
        /// </summary>
        [Fact]
        public void SetLangLoadsTheFileOrFallsBack()
        {
            using (GameSession game = new GameSession())
            {
                string gearLabel() => GameObject.Find("GearSectionButton/SectionName").GetComponent<UnityEngine.UI.Text>().text;
                game.Run("skiptut", "wait 10");
                EngineHost.RegisterPrefab("Localization/fr", new TextAsset("KEY;fr\nYES;Oui\n"));
                // The store's badge, a localized label, shows once the first free chest is ready (real time).
                System.Threading.Thread.Sleep(600);

                game.Run("setLang fr", "wait 1");
                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
                Assert.Equal("Oui", Localizer.text("YES"));
                Assert.Equal("#NOTFOUND#NO", Localizer.text("NO"));
                Assert.Equal("#NOTFOUND#MENU_GEAR", gearLabel());

                game.Run("setLang xx", "wait 1");
                Assert.Equal("Yes", Localizer.text("YES"));
                Assert.DoesNotContain("#NOTFOUND#", game.Screen);
                Assert.Equal("Gear", gearLabel());

                string en = ((TextAsset)Resources.Load("Localization/en")).text;
                EngineHost.RegisterPrefab("Localization/en", new TextAsset(en.Replace("\nMENU_GEAR;Gear\n", "\nMENU_GEAR;Kit\n")));
                game.Run("setLang en", "wait 1");
                Assert.Equal("Kit", gearLabel());
            }
        }

        /// <summary>The boot and menu singletons' commands, each where it is registered; an unknown one is answered.</summary>
        [Fact]
        public void ConsoleCommandsOfTheBootAndMenuScenes()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("skiptut", "wait 10", "addCoins 100", "addXp 50", "addScore 40", "god 1", "reload", "svnRev",
                    "setLowResolution", "diffChart 3 2", "movetosystem 2", "foo bar");
                // Sector 0 has one system: system 2 is in sector 1, and sector 0 isn't completed.
                Assert.True(GameData.Instance.isTutorialCompleted());
                Assert.Equal(100, GameData.Instance.getCoins());
                Assert.Equal(50, GameData.Instance.getPlayerXp());
                Assert.Equal(40, GameData.Instance.getPlayerRankPoints());
                Assert.True(ConsoleManager.Instance.godMode);
                Assert.True(ConsoleManager.Instance.reloadCheat);
                Assert.Contains("Current SVN revision: ", game.Log);
                Assert.Equal(480, UnityEngine.Screen.width);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<DifficultyDebugDisplay>());
                Assert.Equal(0, GalaxyManager.Instance.GetCurrentSectorIndex());
                Assert.Contains("Unknown console command: foo", game.Log);

                game.Run("diffChartOff", "unLvl 2", "wait 2");
                Assert.Null(UnityEngine.Object.FindObjectOfType<DifficultyDebugDisplay>());
                // unLvl stores highest + X + 1 = -1 + 2 + 1 completed levels: levels 0 and 1.
                Assert.Equal(1, GameData.Instance.getHighestCompletedLevel());

                game.Run("unlockgalaxy", "movetosystem 2");
                Assert.Equal(1, GalaxyManager.Instance.GetCurrentSectorIndex());

                game.Run("tap MainCanvas/NavigationBar/StoreSectionButton", "wait 1", "shownewshop");
                // Registered by the Store's FreeChestsHandler when the panel first wakes.
                Assert.NotNull(GameObject.Find("NewShop"));
                Assert.Null(GameObject.Find("FreeChests"));
                Assert.DoesNotContain("Error:", game.Log);
            }
        }

        /// <summary>
        /// In a debug build the pause menu shows the debug button; its canvas adds coins, unlocks
        /// the next level (the menu runs again, so Play starts it), resets the progress (the intro
        /// leads into level 0 again) and wins the level.
        /// </summary>
        [Fact]
        public void PauseMenuDebugCanvas()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("skiptut", "wait 10", "tap PlayButton", "wait 12", "tap PauseButton", "wait 1");
                Assert.Contains("[button] IngameCanvas/PauseScreen/Buttons/DebugButton", game.Screen);

                int coins = GameData.Instance.getCoins();
                game.Run("tap DebugButton", "tap DebugCanvas/AddCoinsButton");
                Assert.Equal(coins + 1000, GameData.Instance.getCoins());

                game.Run("tap DebugCanvas/UnlockLevelButton", "wait 3");
                Assert.Equal(1f, Time.timeScale);
                game.Run("tap PlayButton", "wait 12");
                Assert.Equal("Game", SceneManager.GetActiveScene().name);
                Assert.Equal(1, GameData.Instance.getSessionLevel());

                game.Run("tap PauseButton", "wait 1", "tap DebugButton", "tap DebugCanvas/ResetProgressButton", "wait 25");
                Assert.Equal("Game", SceneManager.GetActiveScene().name);
                Assert.Equal(0, GameData.Instance.getSessionLevel());
                Assert.Contains("Drag the stick to move", game.Screen);

                game.Run("tap PauseButton", "wait 1", "tap DebugButton", "tap DebugCanvas/WinButton", "wait 5");
                Assert.Equal(1f, Time.timeScale);
                Assert.False(GameObject.Find("DebugCanvas"));
                Assert.Contains("result=success", game.Log);
            }
        }

        /// <summary>`stats` shows the FPS counter (kept across scenes) and hides it; key D fires skill slot 3.</summary>
        [Fact]
        public void StatsAndDebugHotkeys()
        {
            using (GameSession game = new GameSession())
            {
                game.Run("skiptut", "wait 10", "tap PlayButton", "wait 12", "stats", "key D", "wait 2");
                Assert.Equal(OperationMode.Normal, AFPSCounter.Instance.OperationMode);
                Assert.Contains("AFPSCounter/FPS: FPS: 30", game.Screen);
                // skiptut put the health pack in slot 3: its one use is spent and its cooldown runs.
                Assert.Contains("SkillSlot3/instanceCountText: 0", game.Screen);

                game.Run("stats");
                Assert.Equal(OperationMode.Disabled, AFPSCounter.Instance.OperationMode);
                Assert.DoesNotContain("FPS:", game.Screen);
            }
        }

        /// <summary>The console: the first word names the command in any case, the trimmed rest is its argument.</summary>
        [Theory]
        [InlineData("svcEcho", "")]
        [InlineData("SVCECHO  a b  ", "a b")]
        [InlineData("\tsvcecho\t7", "7")]
        public void ConsoleSplitsNameAndArgument(string line, string argument)
        {
            string seen = null;
            ConsoleCommandManager.RegisterConsoleCommand("svcEcho", (string args) => seen = args, "test");
            Assert.True(ConsoleCommandManager.RunCommand(line));
            Assert.Equal(argument, seen);
        }

        /// <summary>The console: an empty or unknown line runs nothing; a failing command is logged, not thrown.</summary>
        [Fact]
        public void ConsoleAnswersUnknownAndFailingCommands()
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                ConsoleCommandManager.RegisterConsoleCommand("svcFail", (string args) => throw new InvalidOperationException("boom"), "test");
                Assert.False(ConsoleCommandManager.RunCommand("   "));
                Assert.False(ConsoleCommandManager.RunCommand("svcNothing 1"));
                Assert.True(ConsoleCommandManager.RunCommand("svcFail"));
                Assert.Contains("Unknown console command: svcNothing", log.ToString());
                Assert.Contains("Error: Console command 'svcFail' failed: System.InvalidOperationException: boom", log.ToString());
            }
            finally
            {
                Console.SetOut(console);
            }
        }

        /// <summary>ConsoleManager's flags: no argument toggles; a number above 0 sets; anything else clears.</summary>
        [Theory]
        [InlineData("", false, true)]
        [InlineData("", true, false)]
        [InlineData("1", false, true)]
        [InlineData("5", false, true)]
        [InlineData("0", true, false)]
        [InlineData("-1", true, false)]
        [InlineData("yes", true, false)]
        public void ConsoleBoolArgument(string args, bool before, bool after)
        {
            bool flag = before;
            ConsoleManager.getBoolFromArgs(args, ref flag);
            Assert.Equal(after, flag);
        }

        /// <summary>ConsoleManager's numbers: what doesn't parse is 0.</summary>
        [Theory]
        [InlineData("250", 250)]
        [InlineData("-3", -3)]
        [InlineData("", 0)]
        [InlineData("x", 0)]
        [InlineData("2 5", 0)]
        [InlineData("1.5", 0)]
        public void ConsoleIntArgument(string args, int value)
        {
            Assert.Equal(value, ConsoleManager.getIntFromArgs(args));
        }

        /// <summary>Localizer: the named file, else the device language's (English here), else en; the header row is no key.</summary>
        [Theory]
        [InlineData("fr", "YES", "Oui")]
        [InlineData("fr", "NO", "#NOTFOUND#NO")]
        [InlineData("fr", "KEY", "#NOTFOUND#KEY")]
        [InlineData("fr", "broken row", "#NOTFOUND#broken row")]
        [InlineData("xx", "YES", "Yes")]
        [InlineData("", "NO", "No")]
        [InlineData(null, "YES", "Yes")]
        public void LanguageFallback(string code, string key, string text)
        {
            using (new GameSession())
            {
                EngineHost.RegisterPrefab("Localization/fr", new TextAsset("KEY;fr\nYES;Oui\r\nbroken row\n"));
                Localizer.Instance.loadStrings(code);
                Assert.Equal(text, Localizer.text(key));
            }
        }

        /// <summary>Localizer: a key twice in a file stops the load with an exception.</summary>
        [Fact]
        public void LanguageFileWithADuplicateKeyThrows()
        {
            using (new GameSession())
            {
                EngineHost.RegisterPrefab("Localization/fr", new TextAsset("KEY;fr\nYES;Oui\nYES;Si\n"));
                Assert.Throws<ArgumentException>(() => Localizer.Instance.loadStrings("fr"));
            }
        }
    }
}
