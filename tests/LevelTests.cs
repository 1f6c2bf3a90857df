using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The in-level jobs (J03, J07, J20-J31) played from the host as a player plays them, and the
    /// rules they rest on (damage and health types, objective completion and failure, the XP and
    /// coin sums, the key cap).
    /// </summary>
    public class LevelTests
    {
        /// <summary>A returning player (tutorial skipped) who starts level 1 from the Play panel.</summary>
        private static GameSession level()
        {
            return new GameSession().Run("skiptut", "wait 10", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6");
        }

        private static GameObject player => GameObject.Find("Player");

        private static string text(string path) => GameObject.Find(path).GetComponent<Text>().text;

        private static int hostilesAlive() => Object.FindObjectsOfType<HealthHandler>().Count(h => h.type == HealthType.TYPE_HOSTILE && !h.isDead());

        // ---------------------------------------------------------------- jobs

        [Fact]
        public void J03_FirstRun_PlaysTheIntroThenTheTutorialMission()
        {
            using (GameSession s = new GameSession().Run("wait 25"))
            {
                Assert.Contains("tutorial.startTutorial", s.Log);
                Assert.Equal("Game", SceneManager.GetActiveScene().name);
                Assert.Equal(0, GameData.Instance.getSessionLevel());
                Assert.Equal(PlanetIds.PLANET_DESERT, GameData.Instance.getSessionPlanet());
                Assert.Equal(SkillIds.PLAYER_SKILL_GRENADE, GameData.Instance.getActiveSkills()[0]);
                Assert.Equal(SkillIds.PLAYER_SKILL_TURRET_BASIC, GameData.Instance.getActiveSkills()[1]);
            }
        }

        [Fact]
        public void J31_Tutorial_MovingTheStickAdvancesTheLesson()
        {
            using (GameSession s = new GameSession().Run("wait 25"))
            {
                Assert.Contains("Drag the stick to move", s.Screen);
                Vector3 start = player.transform.position;
                s.Run("drag Joystick 200 0 2", "wait 1");
                Assert.Contains("tutorial.walkingStick", s.Log);
                Assert.True((player.transform.position - start).magnitude > 1.4f);
                Assert.Equal(0.25f * player.GetComponent<HealthHandler>().getMaxHealth(), minHealthAfterKill());
            }
        }

        [Fact]
        public void J07_PlayPanel_StartsTheSessionLevelOnItsPlanet()
        {
            using (GameSession s = level())
            {
                Assert.Contains("LEVEL_STARTED 0", s.Log);
                Assert.Equal("Game", SceneManager.GetActiveScene().name);
                Assert.Equal(0, GameData.Instance.getSessionLevel());
                Assert.Equal(PlanetIds.PLANET_DESERT, GameData.Instance.getSessionPlanet());
                Assert.Equal(new Vector2(20, 20), GameData.Instance.getSessionMapSize());
            }
        }

        [Fact]
        public void J20_Level_LandsPlacesObjectivesAndEndsOnTheResults()
        {
            using (GameSession s = level())
            {
                Assert.True(player.activeSelf);
                Assert.Equal(0f, player.transform.position.y);
                Assert.True(Object.FindObjectsOfType<LevelPiece>().Length > 100);
                Assert.Equal(4, MissionController.Instance.transform.childCount);
                Assert.Contains("mission.objMainStart {objName=OBJECTIVE_CAPTURE_AREA", s.Log);
                s.Run("debugcompletemissions", "wait 2");
                Assert.Contains("mission.end {result=success", s.Log);
                Assert.Equal(0, GameData.Instance.getHighestCompletedLevel());
                Assert.Equal(LevelEndState.STATE_SUCCESS, GameData.Instance.getReturningFromLevelState());
                Assert.Contains("VictoryPanel/VictoryText: VICTORY", s.Screen);
            }
        }

        [Fact]
        public void J21_Move_TheJoystickDragAndTapToMove()
        {
            using (GameSession s = level())
            {
                Vector3 start = player.transform.position;
                s.Run("drag Joystick 0 150 1");
                Assert.True((player.transform.position - start).magnitude > 1f);
                s.Run("debugswitchcontrolstotype 1");
                Assert.Equal(ControlsType.CONTROLS_TAP, GameData.Instance.getControlsType());
                Vector3 target = player.transform.position + new Vector3(3f, 0f, -3f);
                Vector3 screen = Camera.main.WorldToScreenPoint(target);
                s.Run("touch " + (int)screen.x + " " + (int)screen.y, "wait 3");
                Assert.True((player.transform.position - target).magnitude < 1f);
            }
        }

        [Fact]
        public void J22_Shoot_TheAttackButtonKillsOverheatsChargesTheSpecialAttackAutoAttackAndTheConsoleTunesIt()
        {
            using (GameSession s = level())
            {
                OverheatHandler heat = player.GetComponent<OverheatHandler>();
                SpecialShootingHandler special = player.GetComponent<SpecialShootingHandler>();
                bool hot = false, charged = false;
                s.Run("god 1", "mobs 15");
                for (int i = 0; i < 25; i++)
                {
                    // Hits charge the special attack; its shots don't heat the gun.
                    s.Run("drag AttackButton 0 0 0.2");
                    hot |= heat.IsOverheat || heat.WeaponTemperature > heat.Overheat / 2f;
                    charged |= special.IsWeaponInSpecialMode;
                }
                Assert.True(GameData.Instance.getSessionKillCount() >= 3);
                Assert.True(GameData.Instance.getAttackButtonUse() > 0);
                Assert.True(hot && charged);
                // Auto-attack shoots by itself; the pooled enemies come back alive.
                int kills = GameData.Instance.getSessionKillCount();
                s.Run("debugswitchcontrolstotype 3", "mobs 3", "wait 0.1");
                Assert.True(hostilesAlive() >= 3);
                s.Run("wait 6");
                Assert.Equal(0, hostilesAlive());
                Assert.True(GameData.Instance.getSessionKillCount() >= kills + 3);
                s.Run("dmg 50", "dmg");
                Assert.Contains("Player minDamage=50 maxDamage=50", s.Log);
                s.Run("reload 1");
                Assert.True(ConsoleManager.Instance.reloadCheat);
            }
        }

        [Fact]
        public void J23_Skill_TheHealthPackCountsAndCoolsDown()
        {
            using (GameSession s = level())
            {
                SkillSlot slot = GameObject.Find("SkillSlot3").GetComponent<SkillSlot>();
                s.Run("tap SkillSlot3", "wait 1");
                Assert.Equal(1, GameData.Instance.getItemUsed(2));
                Assert.True(slot.isInCooldown());
                Assert.Equal(1, slot.getInstanceCount());
                s.Run("cooldown 1", "wait 2");
                Assert.False(GameObject.Find("SkillSlot3").GetComponent<SkillSlot>().isInCooldown());
            }
        }

        [Fact]
        public void J24_Collect_CoinsFromKillsAndKeysUpToTheCap()
        {
            using (GameSession s = level())
            {
                s.Run("god 1", "changecoinsrange 30", "mobs 4", "drag AttackButton 0 0 6", "wait 3");
                Assert.True(GameData.Instance.getSessionEnemyCoins() > 0);
                // A kill may have dropped a key already.
                int keys = LevelController.Instance.getTicketCount();
                s.Run("keys 2");
                Assert.Equal((keys + 2).ToString(), text("KeyCount"));
                s.Run("keys 10");
                Assert.Equal(5, LevelController.Instance.getTicketCount());
            }
        }

        [Fact]
        public void J26_RoboBuddy_LandsBesideThePioneerAndFights()
        {
            using (GameSession s = level())
            {
                GameObject buddy = GameObject.Find("RobotFriend1(Clone)");
                Assert.NotNull(buddy);
                Assert.True((buddy.transform.position - player.transform.position).magnitude < 10f);
                // It fights on its own: the pioneer holds fire (attack-button controls, no press).
                s.Run("god 1", "debugswitchcontrolstotype 2", "mobs 4", "wait 3");
                Assert.Contains(Object.FindObjectsOfType<HealthHandler>(), h => h.type == HealthType.TYPE_HOSTILE && h.hasTakenDamage());
                s.Run("rgod 0");
                Assert.False(ConsoleManager.Instance.godModeRobo);
            }
        }

        [Fact]
        public void J27_Pause_ResumeSoundMusicAndExit()
        {
            using (GameSession s = level())
            {
                bool sound = GameData.Instance.isSoundEnabled();
                s.Run("tap PauseButton");
                Assert.Equal(0f, Time.timeScale);
                s.Run("tap SoundButton", "tap ResumeButton", "wait 1");
                Assert.Equal(1f, Time.timeScale);
                Assert.NotEqual(sound, GameData.Instance.isSoundEnabled());
                s.Run("key Escape", "tap ExitButton", "wait 3");
                Assert.Equal(LevelEndState.STATE_CANCELLED, GameData.Instance.getReturningFromLevelState());
                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void J28_Fail_ThenRetryThenBackToTheMenu()
        {
            using (GameSession s = level())
            {
                s.Run("killPlayer", "wait 6");
                Assert.Contains("failReason=death", s.Log);
                Assert.Equal(1, GameData.Instance.getTotalDeaths());
                Assert.Contains("FailureScreen/Title", s.Screen);
                s.Run("tap RetryButton", "wait 6");
                Assert.True(player.activeSelf);
                s.Run("killPlayer", "wait 6", "tap FailureScreen/ContinueButton", "wait 3");
                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
                Assert.Equal(2, GameData.Instance.getTotalDeaths());
            }
        }

        [Fact]
        public void J29_Results_AddTheSessionsXpCoinsAndRank()
        {
            using (GameSession s = level())
            {
                s.Run("god 1", "mobs 2", "drag AttackButton 0 0 4", "debugcompletemissions", "wait 1");
                int xp = GameData.Instance.getSessionMandatoryObjectivesXp() + GameData.Instance.getSessionOptionalObjectivesXp() + GameData.Instance.getSessionEnemyXp();
                int coins = GameData.Instance.getSessionMandatoryObjectivesCoins() + GameData.Instance.getSessionOptionalObjectivesCoins() + GameData.Instance.getSessionEnemyCoins();
                s.Run("tap VictoryPanel", "wait 5");
                Assert.Equal(xp, GameData.Instance.getPlayerXp());
                Assert.Equal(coins, GameData.Instance.getCoins());
                Assert.Equal("+" + xp, text("XpCol/Total"));
                Assert.Contains("mission.summary {receivedXP=" + xp, s.Log);
                Assert.True(GameData.Instance.getPlayerRankPoints() > 0);
            }
        }

        [Fact]
        public void J30_ChestLottery_KeysRevealCardsAndGiveTokens()
        {
            using (GameSession s = level())
            {
                s.Run("debugcompletemissions", "wait 10", "tap SuccessScreen/ContinueButton", "wait 1");
                Assert.Equal("3", text("TokenChestLottery/KeysText"));
                s.Run("tap Card1/CardButton", "wait 1");
                Assert.Equal("2", text("TokenChestLottery/KeysText"));
                s.Run("tap Card2/CardButton", "tap Card3/CardButton", "wait 1", "tap TokenChestLottery/ContinueButton", "wait 3");
                Assert.Contains("mission.unlockAll", s.Log);
                int tokens = GameData.Instance.getSkills().SkillsDictionary.Keys.Sum(id => GameData.Instance.getTokenCount(id));
                Assert.True(tokens > 0);
                s.Run("tap TokenChestLottery/ContinueButton", "wait 3");
                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void Console_LevelCommandsAreRegisteredAndWork()
        {
            using (GameSession s = level())
            {
                s.Run("help");
                foreach (string command in new[] { "debugendgame", "debugcompletemissions", "debugswitchcontrols", "mobs", "changecoinsrange" })
                {
                    Assert.Contains(command, s.Log);
                }
                s.Run("debugswitchcontrols");
                Assert.Equal(ControlsType.CONTROLS_STICK_AUTO_ATTACK, GameData.Instance.getControlsType());
                s.Run("debugendgame false", "wait 6");
                Assert.Contains("failReason=death", s.Log);
            }
        }

        // ---------------------------------------------------------------- rules

        [Fact]
        public void Rule_DamageHitsOnlyOtherHealthTypes()
        {
            using (GameSession s = level())
            {
                HealthHandler health = player.GetComponent<HealthHandler>();
                float full = health.getHealth();
                BulletHandler friendly = ListConfig<WeaponSpecs, WeaponIds>.getFromPool(WeaponIds.WEAPON_PLAYER_DEFAULT).GetComponent<BulletHandler>();
                friendly.init(10f, 1f, 30f, DamageType.TYPE_NORMAL, null);
                friendly.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
                Assert.Equal(full, health.getHealth());
                BulletHandler hostile = ListConfig<WeaponSpecs, WeaponIds>.getFromPool(WeaponIds.WEAPON_ENEMY_DEFAULT).GetComponent<BulletHandler>();
                hostile.init(10f, 1f, 30f, DamageType.TYPE_NORMAL, null);
                hostile.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
                Assert.Equal(full - 30f, health.getHealth());
                s.Run("god 1");
                health.getHit(Vector3.zero, 50f, DamageType.TYPE_NORMAL);
                Assert.Equal(full - 30f, health.getHealth());
            }
        }

        [Fact]
        public void Rule_AFailedObjectiveEndsTheLevelAsAFailure()
        {
            using (GameSession s = level())
            {
                IObjectiveHandler area = GameObject.Find("OBJECTIVE_CAPTURE_AREA").GetComponent<IObjectiveHandler>();
                Assert.True(area.IsActive());
                Assert.False(MissionController.Instance.AreAllMandatoryObjectivesCompleted());
                MissionController.Instance.ObjectiveFailed(area);
                s.Run("wait 3");
                Assert.Contains("failReason=objectiveFailed", s.Log);
                Assert.Equal(-1, GameData.Instance.getHighestCompletedLevel());
                Assert.Contains("FailureScreen/Title", s.Screen);
            }
        }

        [Fact]
        public void Rule_KeysAreCappedAtThreeBeforeTheFirstCompletion()
        {
            using (GameSession s = level())
            {
                for (int i = 0; i < 5; i++)
                {
                    LevelController.Instance.tweenTicket(player.transform.position);
                    s.Run("wait 1.5");
                }
                Assert.Equal(3, LevelController.Instance.getTicketCount());
                LevelController.Instance.addTickets(10);
                Assert.Equal(LevelController.Instance.maxTicketCount, LevelController.Instance.getTicketCount());
            }
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>The health a fatal hit leaves during the first tutorial (its floor).</summary>
        private static float minHealthAfterKill()
        {
            HealthHandler health = player.GetComponent<HealthHandler>();
            health.getHit(Vector3.zero, 100000f, DamageType.TYPE_NORMAL);
            return health.getHealth();
        }
    }
}
