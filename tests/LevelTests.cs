/*
 * Plays the game from the host as a player would, through GameSession commands. Each Run takes
 * input (tap, drag, touch, key), waits and developer-console cheats, and applies them in the order
 * given. The assertions then read the scene, GameData, LevelController, MissionController,
 * Time.timeScale and the text of s.Log and s.Screen. Most tests start from level(), a returning
 * player in level 0 on the desert planet. The tutorial and lottery tests start from an empty save
 * and wait 25 seconds to reach the first mission. The walking and fighting during objectives come
 * from ObjectiveTests' walkTo, fight and returnToBeacon.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The in-level jobs played from the host as a player plays them, and the
    /// rules they rest on (damage and health types, objective completion and failure, the XP and
    /// coin sums, the key cap).
    /// </summary>
    public class LevelTests
    {
        /// <summary>A returning player (tutorial skipped) who starts level 1 from the Play panel.</summary>
        private static GameSession level()
        {
            // The ten-second wait lets the main menu come up before the Play tap, and the
            // six-second wait lets the Game scene load. Every test built on this relies on session
            // level 0 on PLANET_DESERT, which PlayPanel_StartsTheSessionLevelOnItsPlanet checks.
            return new GameSession().Run("skiptut", "wait 10", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6");
        }

        /// <summary>
        /// Looked up by name on every access, so it picks up the player in whatever scene is
        /// current, for example after Retry. GameObject.Find skips inactive objects, so this is
        /// null while the player is switched off.
        /// </summary>
        private static GameObject player => GameObject.Find("Player");

        /// <summary>
        /// Throws a NullReferenceException if no active object has that path or the object carries
        /// no Text.
        /// </summary>
        private static string text(string path) => GameObject.Find(path).GetComponent<Text>().text;

        /// <summary>
        /// FindObjectsOfType skips inactive objects, so pooled enemies that have been put away are
        /// not counted; only active hostiles that are not dead are.
        /// </summary>
        private static int hostilesAlive() => Object.FindObjectsOfType<HealthHandler>().Count(h => h.type == HealthType.TYPE_HOSTILE && !h.isDead());

        // ---------------------------------------------------------------- jobs

        [Fact]
        public void FirstRun_PlaysTheIntroThenTheTutorialMission()
        {
            // There is no skiptut here, so the empty save plays the intro; 25 seconds covers the
            // intro and the load into the tutorial mission.
            using (GameSession s = new GameSession().Run("wait 25"))
            {
                Assert.Contains("tutorial.startTutorial", s.Log);
                Assert.Equal("Game", SceneManager.GetActiveScene().name);
                // The tutorial mission is session level 0. Its two active skills line up with the
                // slots the later hints point at: index 0, the grenade, is SkillSlot1, and index
                // 1, the turret, is SkillSlot2.
                Assert.Equal(0, GameData.Instance.getSessionLevel());
                Assert.Equal(PlanetIds.PLANET_DESERT, GameData.Instance.getSessionPlanet());
                Assert.Equal(SkillIds.PLAYER_SKILL_GRENADE, GameData.Instance.getActiveSkills()[0]);
                Assert.Equal(SkillIds.PLAYER_SKILL_TURRET_BASIC, GameData.Instance.getActiveSkills()[1]);
            }
        }

        /// <summary>
        /// A new player's first mission walks every step: the stick, the ambush's attack-button
        /// hint, the turret at the nest, the nest, the grenade at the second ambush, the elite and the
        /// warp; each hint stops the game and points the hand until the player does it.
        /// </summary>
        [Fact]
        public void Tutorial_EveryStepOfTheFirstMission()
        {
            using (GameSession s = new GameSession().Run("wait 25"))
            {
                // The stick hint is already on screen before any input.
                Assert.Contains("Drag the stick to move", s.Screen);
                Vector3 start = player.transform.position;
                // Drags the stick with an offset of 200 along x and 0 along y, over 2 seconds. The
                // player must end up more than 1.4 units from where they started.
                s.Run("drag Joystick 200 0 2", "wait 1");
                Assert.Contains("tutorial.walkingStick", s.Log);
                Assert.True((player.transform.position - start).magnitude > 1.4f);
                // This must run before god 1, because it lands a real fatal hit. The hit leaves
                // the player on the tutorial's floor of a quarter of max health; with a max of 200
                // that floor would be 50. The player keeps that health for the rest of the walk.
                Assert.Equal(0.25f * player.GetComponent<HealthHandler>().getMaxHealth(), minHealthAfterKill());

                // God mode keeps the low-health player alive through the ambushes.
                s.Run("god 1");
                ObjectiveTests.walkTo(s, Object.FindObjectOfType<ObjectiveCaptureArea>().transform.position);
                s.Run("wait 2");
                Assert.Contains("Hold the attack button to shoot", s.Screen);
                Assert.True(GameObject.Find("InGameTutorial/HandIndicator"));
                // A time scale of 0 means the hint has stopped the game. Once fight presses
                // attack, the scale back at 1 shows that the hint cleared.
                Assert.Equal(0f, Time.timeScale);
                ObjectiveTests.fight(s, 3);
                Assert.Equal(1f, Time.timeScale);

                // Fetched again after the ambush. The walk and the nine-second wait come before
                // the nest is looked up.
                ObjectiveCaptureArea area = Object.FindObjectOfType<ObjectiveCaptureArea>();
                ObjectiveTests.walkTo(s, area.transform.position);
                s.Run("wait 9");
                ObjectiveDestroySwarm nest = Object.FindObjectOfType<ObjectiveDestroySwarm>();
                // The turret hint shows within 6.5 units of the nest; tapping SkillSlot2 must log
                // turretTap.
                useSkillOnHint(s, nest.transform.position, 6.5f, "Tap to deploy the turret", "SkillSlot2", "tutorial.turretTap");

                // At most 12 rounds of walking and fighting. The loop stops as soon as the nest
                // reports finished, and the cap bounds how long the test can run.
                for (int i = 0; i < 12 && !nest.IsFinished(); i++)
                {
                    ObjectiveTests.walkTo(s, nest.transform.position);
                    ObjectiveTests.fight(s, 3);
                }
                s.Run("wait 4");
                ObjectiveKillElite elite = Object.FindObjectOfType<ObjectiveKillElite>();
                // Same pattern for the elite with a reach of 5; the event name is checked exactly
                // as it is logged.
                useSkillOnHint(s, elite.transform.position, 5f, "Tap the grenade to throw it", "SkillSlot1", "tutorial.granadeTap");
                for (int i = 0; i < 12 && !elite.IsFinished(); i++)
                {
                    ObjectiveTests.walkTo(s, elite.transform.position, 5f);
                    ObjectiveTests.fight(s, 4);
                }
                s.Run("wait 1");
                // The second objective is done; returning to the beacon ends the mission, which
                // must be logged as a success.
                Assert.Contains("tutorial.objective2Done", s.Log);
                ObjectiveTests.returnToBeacon(s);
                Assert.Contains("mission.end {result=success", s.Log);
                // Winning the mission sets the saved flag for the first tutorial.
                Assert.True(GameData.Instance.tutorialFirstGameplayCompleted);
                Assert.DoesNotContain("TutorialHandHandler", s.Log);
            }
        }

        /// <summary>
        /// The medkit lesson, on the level after the ability tutorial (which puts the health pack in
        /// slot 3): below 80 % health the game stops on the health pack's hint, and using it clears
        /// the hint and resumes.
        /// </summary>
        [Fact]
        public void MedkitLesson_HintsBelowFourFifthsHealthAndClearsOnUse()
        {
            // unLvl 1 puts the save past level 0 and reloads the menu; the three-second wait lets
            // the reloaded menu come up.
            using (GameSession s = new GameSession().Run("wait 10", "unLvl 1", "wait 3"))
            {
                // The ability tutorial's taps in order: Gear, the first tree token, Upgrade, the
                // Play section, then Play. This equips the health pack in slot 3 and starts
                // session level 1.
                s.Run("tap GearSectionButton", "tap TreeSkill1", "tap TreeSkill1/UpgradeButton", "tap PlaySectionButton", "tap PlayButton", "wait 8");
                Assert.Equal(1, GameData.Instance.getSessionLevel());
                // A killPlayer here must not end the mission; the assertions that follow expect
                // the game stopped on the health pack's hint instead.
                s.Run("killPlayer", "wait 3");
                // s.Screen lists each shown text as its object path, a colon and the text, so this
                // checks both where the hint sits and what it says.
                Assert.Contains("InGameTutorial/TutorialText/Text: Tap the health pack to heal", s.Screen);
                Assert.Equal(0f, Time.timeScale);
                // Tapping slot 3 uses the health pack; the hint must leave the screen and time
                // must run again.
                s.Run("tap SkillSlot3", "wait 1");
                Assert.DoesNotContain("Tap the health pack to heal", s.Screen);
                Assert.Equal(1f, Time.timeScale);
                Assert.True(GameData.Instance.tutorialMedkitGameplayCompleted);
            }
        }

        /// <summary>
        /// Level 0 on the desert planet with a 20 by 20 map.
        /// </summary>
        [Fact]
        public void PlayPanel_StartsTheSessionLevelOnItsPlanet()
        {
            using (GameSession s = level())
            {
                // The log line carries the number of the level that started.
                Assert.Contains("LEVEL_STARTED 0", s.Log);
                Assert.Equal("Game", SceneManager.GetActiveScene().name);
                Assert.Equal(0, GameData.Instance.getSessionLevel());
                Assert.Equal(PlanetIds.PLANET_DESERT, GameData.Instance.getSessionPlanet());
                Assert.Equal(new Vector2(20, 20), GameData.Instance.getSessionMapSize());
            }
        }

        [Fact]
        public void Level_LandsPlacesObjectivesAndEndsOnTheResults()
        {
            using (GameSession s = level())
            {
                Assert.True(player.activeSelf);
                // A y of 0 shows the player is standing on the ground once the landing ends.
                Assert.Equal(0f, player.transform.position.y);
                // More than 100 LevelPiece objects show that the map was built.
                Assert.True(Object.FindObjectsOfType<LevelPiece>().Length > 100);
                // The level's objective objects sit under the MissionController; level 0 places
                // four of them, and the capture area starts first as the main objective.
                Assert.Equal(4, MissionController.Instance.transform.childCount);
                Assert.Contains("mission.objMainStart {objName=OBJECTIVE_CAPTURE_AREA", s.Log);
                // The cheat completes every objective. The highest completed level moves from -1
                // to 0, as Rule_AFailedObjectiveEndsTheLevelAsAFailure shows for the -1 case.
                s.Run("debugcompletemissions", "wait 2");
                Assert.Contains("mission.end {result=success", s.Log);
                Assert.Equal(0, GameData.Instance.getHighestCompletedLevel());
                Assert.Equal(LevelEndState.STATE_SUCCESS, GameData.Instance.getReturningFromLevelState());
                Assert.Contains("VictoryPanel/VictoryText: Victory", s.Screen);
            }
        }

        [Fact]
        public void Move_TheJoystickDragAndTapToMove()
        {
            using (GameSession s = level())
            {
                Vector3 start = player.transform.position;
                // Drags the stick along y for one second; any shift over 1 unit counts as
                // movement.
                s.Run("drag Joystick 0 150 1");
                Assert.True((player.transform.position - start).magnitude > 1f);
                // Control type 1 is CONTROLS_TAP, where a touch on the ground sets the
                // destination.
                s.Run("debugswitchcontrolstotype 1");
                Assert.Equal(ControlsType.CONTROLS_TAP, GameData.Instance.getControlsType());
                // The target is 3 units along x and 3 units back along z from the player,
                // projected to screen pixels. Casting to int drops less than a pixel.
                Vector3 target = player.transform.position + new Vector3(3f, 0f, -3f);
                Vector3 screen = Camera.main.WorldToScreenPoint(target);
                s.Run("touch " + (int)screen.x + " " + (int)screen.y, "wait 3");
                // After 3 seconds the player must be within 1 unit of the touched point.
                Assert.True((player.transform.position - target).magnitude < 1f);
            }
        }

        [Fact]
        public void Shoot_TheAttackButtonKillsOverheatsChargesTheSpecialAttackAutoAttackAndTheConsoleTunesIt()
        {
            using (GameSession s = level())
            {
                OverheatHandler heat = player.GetComponent<OverheatHandler>();
                SpecialShootingHandler special = player.GetComponent<SpecialShootingHandler>();
                bool hot = false, charged = false;
                // God mode lets the player fire for the whole loop; 15 enemies give the early
                // shots something to hit.
                s.Run("god 1", "mobs 15");
                // 25 presses of the attack button, 0.2 seconds each. Whenever fewer than 3
                // hostiles are alive, 5 more spawn so every press has a target.
                for (int i = 0; i < 25; i++)
                {
                    // Hits charge the special attack; its shots don't heat the gun. Targets are kept up.
                    if (hostilesAlive() < 3)
                    {
                        s.Run("mobs 5");
                    }
                    s.Run("drag AttackButton 0 0 0.2");
                    // With |= a single sample is enough. It counts as hot when the gun is
                    // overheated or above half the limit; with an Overheat of 100, a temperature
                    // of 51 qualifies.
                    hot |= heat.IsOverheat || heat.WeaponTemperature > heat.Overheat / 2f;
                    charged |= special.IsWeaponInSpecialMode;
                }
                Assert.True(GameData.Instance.getSessionKillCount() >= 3);
                Assert.True(GameData.Instance.getAttackButtonUse() > 0);
                Assert.True(hot && charged);
                // Auto-attack shoots by itself; the pooled enemies come back alive.
                int kills = GameData.Instance.getSessionKillCount();
                // Control type 3 is auto-attack, with no presses. The 0.1-second wait lets the
                // three spawned enemies appear, and at least three alive shows that pooled copies
                // come back active.
                s.Run("debugswitchcontrolstotype 3", "mobs 3", "wait 0.1");
                Assert.True(hostilesAlive() >= 3);
                s.Run("wait 6");
                // After 6 seconds all hostiles must be dead and the kill count up by at least
                // three.
                Assert.Equal(0, hostilesAlive());
                Assert.True(GameData.Instance.getSessionKillCount() >= kills + 3);
                // dmg 50 sets the player's damage, and the bare dmg prints it, so the log shows
                // both bounds at 50.
                s.Run("dmg 50", "dmg");
                Assert.Contains("Player minDamage=50 maxDamage=50", s.Log);
                // reload 1 turns on the console's reload cheat flag.
                s.Run("reload 1");
                Assert.True(ConsoleManager.Instance.reloadCheat);
            }
        }

        /// <summary>
        /// With the grenade's damage upgraded once in Gear, the health pack heals, counts and cools
        /// down; the turret drops beside a pioneer facing diagonally and shoots the enemies; the grenade
        /// blows with its upgraded damage; a ready slot hides its cooldown seconds.
        /// </summary>
        [Fact]
        public void Skill_TheHealthPackHealsTheTurretFiresTheGrenadeBlows()
        {
            // Setup before the level starts. SkillButton1, the grenade, goes into active slot 1,
            // and two Upgrade taps take its first tree token to level 1, spending 100 of the 150
            // coins. SkillButton2, the turret, goes into slot 2; the health pack is expected in
            // slot 3.
            using (GameSession s = new GameSession().Run("skiptut", "wait 10", "tokens 3", "addCoins 150", "tap GearSectionButton",
                "tap SkillButton1", "tap EquipButton", "tap ActiveSkillButton1", "tap TreeSkill1", "tap TreeSkill1/UpgradeButton", "tap TreeSkill1/UpgradeButton",
                "tap SkillButton2", "tap EquipButton", "tap ActiveSkillButton2", "tap PlaySectionButton", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6"))
            {
                // The health pack starts ready, and a ready slot hides its cooldown seconds.
                SkillSlot slot = GameObject.Find("SkillSlot3").GetComponent<SkillSlot>();
                Assert.False(slot.cooldownText.gameObject.activeInHierarchy);
                HealthHandler health = player.GetComponent<HealthHandler>();
                // A direct 100-point hit so that the health pack has something to heal.
                health.getHit(Vector3.zero, 100f, DamageType.TYPE_DEFAULT, null);
                float hurt = health.getHealth();
                s.Run("tap SkillSlot3", "wait 4");
                // Within 4 seconds it must heal at least a quarter of max; with a max of 400 and
                // 300 left, health must reach 400.
                Assert.True(health.getHealth() >= hurt + 0.25f * health.getMaxHealth());
                // getItemUsed counts from 0, so index 2 is SkillSlot3 and index 1 is SkillSlot2.
                Assert.Equal(1, GameData.Instance.getItemUsed(2));
                Assert.True(slot.isInCooldown());
                Assert.Equal(1, slot.getInstanceCount());
                // cooldown 1 is the console cheat for cooldowns; after two seconds slot 3 must no
                // longer be in cooldown. The slot is looked up again for this check.
                s.Run("cooldown 1", "wait 2");
                Assert.False(GameObject.Find("SkillSlot3").GetComponent<SkillSlot>().isInCooldown());

                // Facing diagonally; only the turret shoots: the pioneer holds fire and the buddy is away.
                player.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
                // The buddy is found while still active, because GameObject.Find skips inactive
                // objects, and then switched off so its kills can't count.
                GameObject.Find("RobotFriend1(Clone)").SetActive(false);
                // Type 2 is attack-button controls with nothing pressed, so any kill in these 6
                // seconds comes from the turret dropped by SkillSlot2.
                s.Run("god 1", "debugswitchcontrolstotype 2", "tap SkillSlot2", "wait 2", "mobs 3", "wait 6");
                Assert.Equal(1, GameData.Instance.getItemUsed(1));
                Assert.True(GameData.Instance.getSessionKillCount() > 0);

                s.Run("tap SkillSlot1", "wait 1");
                // Single throws unless there is exactly one live object named after the grenade
                // skill.
                SelfExploder grenade = Object.FindObjectsOfType<SelfExploder>().Single(e => e.name.StartsWith("PLAYER_SKILL_GRENADE"));
                // 70 is the grenade's damage after the one upgrade bought in Gear.
                Assert.Equal(70f, grenade.dmg);
                Assert.DoesNotContain("Exception", s.Log);
            }
        }

        /// <summary>
        /// The minefield throws its mines around the pioneer; a mine blows up at the end of its
        /// life and hurts an enemy beside it. (No collider of layer Controlpoint arms its proximity
        /// trigger: see README.)
        /// </summary>
        [Fact]
        public void Skill_TheMinefieldsMineHitsAnEnemy()
        {
            // unlockSkills makes the fifth skill, the minefield, available; it is equipped into
            // active slot 1.
            using (GameSession s = new GameSession().Run("skiptut", "wait 10", "unlockSkills", "tap GearSectionButton", "tap SkillButton5", "tap EquipButton",
                "tap ActiveSkillButton1", "tap PlaySectionButton", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6"))
            {
                GameObject.Find("RobotFriend1(Clone)").SetActive(false);
                // One enemy, and 7.5 seconds for the thrown mines to land.
                s.Run("god 1", "debugswitchcontrolstotype 2", "tap SkillSlot1", "wait 2", "mobs 1", "wait 7.5");
                ProximityExploder[] mines = Object.FindObjectsOfType<ProximityExploder>();
                // The minefield must leave exactly three mines.
                Assert.Equal(3, mines.Length);
                HealthHandler enemy = Object.FindObjectsOfType<HealthHandler>().First(h => h.type == HealthType.TYPE_HOSTILE && !h.isDead());
                float health = enemy.getHealth();
                // Held beside a mine as its life runs out.
                for (int i = 0; i < 40 && mines[0].gameObject.activeSelf; i++)
                {
                    enemy.transform.position = mines[0].transform.position + Vector3.right;
                    s.Run("wait 0.1");
                }
                Assert.Empty(Object.FindObjectsOfType<ProximityExploder>());
                // The mines array still holds the deactivated mine, so its dmg can be read after
                // it is gone. With 100 health and a dmg of 30, the enemy must be dead or at 70 or
                // below.
                Assert.True(enemy.isDead() || enemy.getHealth() <= health - mines[0].dmg, "the mine's blast hurt the enemy: " + health + " -> " + enemy.getHealth() + ", " + mines[0].dmg);
                Assert.DoesNotContain("Exception", s.Log);
            }
        }

        [Fact]
        public void Collect_CoinsFromKillsAndKeysUpToTheCap()
        {
            using (GameSession s = level())
            {
                // Five seconds of attack with 4 enemies, then a wait, so that at least one kill
                // pays coins.
                s.Run("god 1", "changecoinsrange 30", "mobs 4", "drag AttackButton 0 0 6", "wait 3");
                Assert.True(GameData.Instance.getSessionEnemyCoins() > 0);
                // A kill may have dropped a key already.
                int dropped = LevelController.Instance.getTicketCount();
                s.Run("keys 2");
                // With one key dropped, keys 2 must show "3" on the counter.
                Assert.Equal((dropped + 2).ToString(), text("KeyCount"));
                s.Run("keys 10");
                // A request for 10 keys stops at 5.
                Assert.Equal(5, LevelController.Instance.getTicketCount());
            }
        }

        [Fact]
        public void RoboBuddy_LandsBesideThePioneerAndFights()
        {
            using (GameSession s = level())
            {
                GameObject buddy = GameObject.Find("RobotFriend1(Clone)");
                Assert.NotNull(buddy);
                // The buddy lands within 10 units of the player.
                Assert.True((buddy.transform.position - player.transform.position).magnitude < 10f);
                // It fights on its own: the pioneer holds fire (attack-button controls, no press).
                s.Run("god 1", "debugswitchcontrolstotype 2", "mobs 4", "wait 3");
                // An enemy it hit is hurt, or already killed (its pooled copy put away).
                Assert.True(GameData.Instance.getSessionKillCount() > 0 || Object.FindObjectsOfType<HealthHandler>().Any(h => h.type == HealthType.TYPE_HOSTILE && h.hasTakenDamage()));
                // rgod 0 turns off the buddy's god mode flag.
                s.Run("rgod 0");
                Assert.False(ConsoleManager.Instance.godModeRobo);
            }
        }

        [Fact]
        public void Pause_ResumeSoundMusicAndExit()
        {
            using (GameSession s = level())
            {
                // The sound state is read before the Sound tap so that the toggle can be checked
                // either way.
                bool sound = GameData.Instance.isSoundEnabled();
                s.Run("tap PauseButton");
                Assert.Equal(0f, Time.timeScale);
                s.Run("tap SoundButton", "tap ResumeButton", "wait 1");
                Assert.Equal(1f, Time.timeScale);
                Assert.NotEqual(sound, GameData.Instance.isSoundEnabled());
                // Escape then Exit leaves the level as cancelled and returns to MainMenu.
                s.Run("key Escape", "tap ExitButton", "wait 3");
                Assert.Equal(LevelEndState.STATE_CANCELLED, GameData.Instance.getReturningFromLevelState());
                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void Fail_ThenRetryThenBackToTheMenu()
        {
            using (GameSession s = level())
            {
                // A death fails the mission with the reason death and raises total deaths to 1;
                // Retry reloads the level with the player active again.
                s.Run("killPlayer", "wait 6");
                Assert.Contains("failReason=death", s.Log);
                Assert.Equal(1, GameData.Instance.getTotalDeaths());
                Assert.Contains("FailureScreen/Title", s.Screen);
                s.Run("tap RetryButton", "wait 6");
                Assert.True(player.activeSelf);
                s.Run("killPlayer", "wait 6", "tap FailureScreen/ContinueButton", "wait 3");
                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
                // The second death during the same test raises the total to 2; deaths add up
                // across the retry.
                Assert.Equal(2, GameData.Instance.getTotalDeaths());
            }
        }

        [Fact]
        public void Fail_PausedThenRetryRunsTheNewMissionInNormalTime()
        {
            using (GameSession s = level())
            {
                // Pausing on the failure screen sets the time scale to 0; after Retry the new
                // mission must run at 1.
                s.Run("killPlayer", "wait 6", "tap PauseButton", "tap RetryButton", "wait 6");
                Assert.Equal(1f, Time.timeScale);
                Assert.True(player.activeSelf);
            }
        }

        [Fact]
        public void Results_AddTheSessionsXpCoinsAndRank()
        {
            using (GameSession s = level())
            {
                // The session sums are read before the Victory tap adds them to the player.
                s.Run("god 1", "mobs 2", "drag AttackButton 0 0 4", "debugcompletemissions", "wait 1");
                int xp = GameData.Instance.getSessionMandatoryObjectivesXp() + GameData.Instance.getSessionOptionalObjectivesXp() + GameData.Instance.getSessionEnemyXp();
                int coins = GameData.Instance.getSessionMandatoryObjectivesCoins() + GameData.Instance.getSessionOptionalObjectivesCoins() + GameData.Instance.getSessionEnemyCoins();
                s.Run("tap VictoryPanel", "wait 5");
                // A player who skipped the tutorial starts with 0 XP and 0 coins, so each total
                // equals the sum of the session's three parts.
                Assert.Equal(xp, GameData.Instance.getPlayerXp());
                Assert.Equal(coins, GameData.Instance.getCoins());
                // The results screen shows the XP total with a leading plus sign, and so does the
                // main objectives row.
                Assert.Equal("+" + xp, text("XpCol/Total"));
                QuestResultItem main = GameObject.Find("MainObjectivesRow").GetComponent<QuestResultItem>();
                Assert.Equal("+" + GameData.Instance.getSessionMandatoryObjectivesXp(), main.xpRewardText.text);
                Assert.Contains("mission.summary {receivedXP=" + xp, s.Log);
                Assert.True(GameData.Instance.getPlayerRankPoints() > 0);
            }
        }

        /// <summary>
        /// A new player's first lottery (after level 0, three keys): its tutorial points at
        /// Continue, then the cards; the first card holds the health pack's token; back on the menu
        /// the ability tutorial starts.
        /// </summary>
        [Fact]
        public void ChestLottery_KeysRevealCardsAndGiveTokens()
        {
            // Starts from an empty save, reaches the tutorial mission, wins it with the cheat, and
            // waits for the lottery.
            using (GameSession s = new GameSession().Run("wait 25", "debugcompletemissions", "wait 10"))
            {
                Assert.Contains("tutorial.chestLottery", s.Log);
                s.Run("tap HighlightLayer/ContinueButton", "wait 1");
                // The lottery begins with three keys; each card revealed uses one.
                Assert.Equal("3", text("TokenChestLottery/KeysText"));
                s.Run("tap Card1/CardButton", "wait 1");
                Assert.Equal("2", text("TokenChestLottery/KeysText"));
                // The first card's token is not yet credited; it arrives once the chests open.
                Assert.True(GameData.Instance.getTokenCount("HEALTH_PACK_INCREASE_HEAL") == 0);
                s.Run("tap Card2/CardButton", "tap Card3/CardButton", "wait 1", "tap TokenChestLottery/ContinueButton", "wait 1");
                // After the third card, Continue turns into Open.
                Assert.Equal("Open", text("TokenChestLottery/ContinueButton/Text"));
                s.Run("tap TokenChestLottery/ContinueButton", "wait 3");
                Assert.Contains("mission.unlockAll", s.Log);
                Assert.True(GameData.Instance.getTokenCount("HEALTH_PACK_INCREASE_HEAL") > 0);
                s.Run("tap TokenChestLottery/ContinueButton", "wait 3");
                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
                // Back on MainMenu the ability tutorial's object must exist.
                Assert.True(GameObject.Find("TutorialAbilityUpgrade"));
                Assert.DoesNotContain("Exception", s.Log);
            }
        }

        [Fact]
        public void Console_LevelCommandsAreRegisteredAndWork()
        {
            using (GameSession s = level())
            {
                // help lists the registered commands in the log.
                s.Run("help");
                foreach (string command in new[] { "debugendgame", "debugcompletemissions", "debugswitchcontrols", "mobs", "changecoinsrange" })
                {
                    Assert.Contains(command, s.Log);
                }
                s.Run("debugswitchcontrols");
                // debugswitchcontrols with no argument moves to CONTROLS_STICK_AUTO_ATTACK.
                Assert.Equal(ControlsType.CONTROLS_STICK_AUTO_ATTACK, GameData.Instance.getControlsType());
                // debugendgame false ends the level as a failure logged with the reason death.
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
                // A bullet from the player's own weapon pool; SendMessage calls its OnTriggerEnter
                // handler directly, with no physics involved.
                BulletHandler friendly = ListConfig<WeaponSpecs, WeaponIds>.getFromPool(WeaponIds.WEAPON_PLAYER_DEFAULT).GetComponent<BulletHandler>();
                friendly.init(10f, 1f, 30f, DamageType.TYPE_NORMAL, null);
                friendly.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
                Assert.Equal(full, health.getHealth());
                BulletHandler hostile = ListConfig<WeaponSpecs, WeaponIds>.getFromPool(WeaponIds.WEAPON_ENEMY_DEFAULT).GetComponent<BulletHandler>();
                hostile.init(10f, 1f, 30f, DamageType.TYPE_NORMAL, null);
                hostile.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
                // The enemy bullet's third init argument, 30, comes off the player's health.
                Assert.Equal(full - 30f, health.getHealth());
                s.Run("god 1");
                // With god mode on, a 50-point hit leaves health where it was.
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
                // The objective is marked failed directly on the MissionController, with no play
                // needed.
                MissionController.Instance.ObjectiveFailed(area);
                s.Run("wait 3");
                Assert.Contains("failReason=objectiveFailed", s.Log);
                // The failure leaves the highest completed level at -1.
                Assert.Equal(-1, GameData.Instance.getHighestCompletedLevel());
                Assert.Contains("FailureScreen/Title", s.Screen);
            }
        }

        /// <summary>
        /// A boss level won with five keys (the most a level holds): five of the eight cards are free,
        /// the other three cost 100 coins each less the table's 15 % for three; the five chests open
        /// and Continue leaves for the menu.
        /// </summary>
        [Fact]
        public void Rule_FiveKeysRevealFiveOfTheEightCardsForFree()
        {
            using (GameSession s = new GameSession().Run("skiptut", "wait 10", "unLvl 2", "wait 3", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6"))
            {
                // unLvl 2 makes session level 2 the next one to play, and that level is a boss
                // level.
                Assert.True(GameData.Instance.isBossLevel(GameData.Instance.getSessionLevel()));
                s.Run("keys 5", "debugcompletemissions", "wait 10", "tap SuccessScreen/ContinueButton", "wait 1");
                // Three paid cards at 100 coins each come to 300; less 15 % that is 255.
                Assert.Equal("255", text("TokenChestLottery/RevealAllCostText"));
                s.Run("tap Card1/CardButton", "tap Card2/CardButton", "tap Card3/CardButton", "tap Card4/CardButton", "tap Card5/CardButton", "wait 1");
                // The five cards revealed with keys spent no coins.
                Assert.Equal(0, GameData.Instance.getCoins());
                s.Run("tap TokenChestLottery/ContinueButton", "wait 1", "tap TokenChestLottery/ContinueButton", "wait 3");
                // Splitting on the marker gives one more piece than there are matches, so the
                // subtraction counts exactly five key unlocks.
                Assert.Equal(5, s.Log.Split("unlockedBy=key").Length - 1);
                s.Run("tap TokenChestLottery/ContinueButton", "wait 3");
                Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            }
        }

        [Fact]
        public void Rule_KeysAreCappedAtThreeBeforeTheFirstCompletion()
        {
            using (GameSession s = level())
            {
                for (int i = 0; i < 5; i++)
                {
                    // Five keys are flown to the player, each given 1.5 seconds, but only three
                    // count before the first completion.
                    LevelController.Instance.tweenTicket(player.transform.position);
                    s.Run("wait 1.5");
                }
                Assert.Equal(3, LevelController.Instance.getTicketCount());
                // addTickets is not held to three; it stops at maxTicketCount.
                LevelController.Instance.addTickets(10);
                Assert.Equal(LevelController.Instance.maxTicketCount, LevelController.Instance.getTicketCount());
            }
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>
        /// Walks towards the point until a tutorial step stops the game on a skill's hint, taps that
        /// skill's slot, and checks that the step ended and the game runs again.
        /// </summary>
        private static void useSkillOnHint(GameSession s, Vector3 point, float reach, string hint, string slot, string tutorialEvent)
        {
            // Walks until within reach, then gives the hint two seconds to appear.
            ObjectiveTests.walkTo(s, point, reach);
            s.Run("wait 2");
            Assert.Contains(hint, s.Screen);
            s.Run("tap " + slot, "wait 1");
            Assert.Contains(tutorialEvent, s.Log);
            // The tap must end the step, so time runs again.
            Assert.Equal(1f, Time.timeScale);
        }

        /// <summary>The health a fatal hit leaves during the first tutorial (its floor).</summary>
        private static float minHealthAfterKill()
        {
            // A 100000-point hit is far above any max health, so what is left is the tutorial's
            // floor. The player stays at that health afterwards.
            HealthHandler health = player.GetComponent<HealthHandler>();
            health.getHit(Vector3.zero, 100000f, DamageType.TYPE_NORMAL);
            return health.getHealth();
        }
    }
}
