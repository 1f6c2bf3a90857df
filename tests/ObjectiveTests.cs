using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Every objective type the missions use, played as a player plays it (tap-to-move to the
    /// objective, the attack button to shoot), on the authored levels 0-2 and on the generated
    /// levels 3, 4, 6 and 8 (Campaign's random objective lists), and the completion and failure
    /// rules the level tests don't cover.
    /// </summary>
    public class ObjectiveTests
    {
        private static GameObject player => GameObject.Find("Player");

        // ---------------------------------------------------------------- objectives played

        [Fact]
        public void Level0_CaptureTheAreaDestroyTheNestKillTheEliteAndReturnToTheBeacon()
        {
            using (GameSession s = enter(0))
            {
                ObjectiveCaptureArea area = Object.FindObjectOfType<ObjectiveCaptureArea>();
                walkTo(s, area.transform.position);
                s.Run("wait 9");
                Assert.True(area.IsFinished());
                // The area's drone (DroneMovement) hovered over it while it was captured; now it flies off.
                Transform drone = area.transform.Find("Drone");
                Vector3 hovered = drone.position;

                ObjectiveDestroySwarm nest = Object.FindObjectOfType<ObjectiveDestroySwarm>();
                walkTo(s, nest.transform.position);
                for (int i = 0; i < 12 && !nest.IsFinished(); i++)
                {
                    fight(s, 3);
                    walkTo(s, nest.transform.position);
                }
                s.Run("wait 3");
                Assert.True(nest.IsFinished());
                // The planted bomb has gone off with the nest (BombExplosion).
                Assert.Null(GameObject.Find("bomb(Clone)"));
                Assert.False(nest.nestPrefab.activeSelf);

                ObjectiveKillElite elite = Object.FindObjectOfType<ObjectiveKillElite>();
                for (int i = 0; i < 12 && !elite.IsFinished(); i++)
                {
                    walkTo(s, elite.transform.position, 5f);
                    fight(s, 4);
                }
                Assert.True(elite.IsFinished());
                Assert.True(drone.position.y > hovered.y + 5f, "the drone flew off: " + hovered + " -> " + drone.position);
                Assert.False(area.gameObject.activeSelf);

                returnToBeacon(s);
                Assert.Contains("objMainEnd {playerLevel=1, objective name=OBJECTIVE_CAPTURE_AREA", s.Log);
                Assert.Contains("objMainEnd {playerLevel=1, objective name=OBJECTIVE_DESTROY_NEST", s.Log);
                Assert.Contains("objective name=OBJECTIVE_KILL_ELITE", s.Log);
                Assert.Contains("mission.end {result=success", s.Log);
                Assert.Equal(0, GameData.Instance.getHighestCompletedLevel());
                Assert.True(GameData.Instance.getSessionMandatoryObjectivesXp() > 0);
            }
        }

        [Fact]
        public void Level1_KillTenEnemiesAndPickUpTheOptionalItem()
        {
            using (GameSession s = enter(1))
            {
                ObjectivePickUpItem item = Object.FindObjectOfType<ObjectivePickUpItem>();
                Assert.True(item.IsActive());
                walkTo(s, item.transform.position);
                s.Run("wait 4");
                Assert.True(item.IsFinished());
                Assert.False(item.pickupObject.activeSelf);
                Assert.Contains("mission.objSecondary {playerLevel=1, objective name=OBJECTIVE_PICK_UP_ITEM", s.Log);
                Assert.True(GameData.Instance.getSessionOptionalObjectivesXp() > 0);

                ObjectiveKillCount kills = Object.FindObjectOfType<ObjectiveKillCount>();
                s.Run("mobs 12");
                for (int i = 0; i < 6 && !kills.IsFinished(); i++)
                {
                    fight(s, 4);
                }
                Assert.True(kills.IsFinished());

                returnToBeacon(s);
                Assert.Contains("mission.end {result=success", s.Log);
            }
        }

        [Fact]
        public void Level2_TheBossFightsWithItsActionsUntilThePlayerShootsItDown()
        {
            using (GameSession s = enter(2))
            {
                BossBehaviour boss = Object.FindObjectOfType<BossBehaviour>();
                Assert.NotNull(boss);
                Assert.True(GameObject.Find("BossHealthUI").activeSelf);
                bool bullets = false, grenades = false;
                for (int i = 0; i < 30 && boss; i++)
                {
                    fight(s, 2);
                    bullets |= Object.FindObjectsOfType<BulletHandler>().Any(b => b.name.StartsWith("POOLED_BOSS_DESERT_BULLET"));
                    grenades |= Object.FindObjectsOfType<PhysicsLauncher>().Length > 0;
                }
                s.Run("wait 1");
                Assert.False(boss);
                Assert.True(bullets && grenades);
                Assert.Contains("mission.bossFight", s.Log);
                Assert.DoesNotContain("No path found", s.Log);
                Assert.Contains("objective name=OBJECTIVE_KILL_BOSS", s.Log);
                Assert.Equal(1, GameData.Instance.TotalKillsBosses);

                returnToBeacon(s);
                Assert.Contains("mission.end {result=success", s.Log);
            }
        }

        [Fact]
        public void Level3_TheAirDropLandsAndSendsItsRobots()
        {
            using (GameSession s = enter(3))
            {
                ObjectiveActivateAirDrop drop = Object.FindObjectOfType<ObjectiveActivateAirDrop>();
                // The buddy is one of the pool's robots; the drop's robots are new ones.
                System.Collections.Generic.HashSet<RobotFriendController> robots = new System.Collections.Generic.HashSet<RobotFriendController>(Object.FindObjectsOfType<RobotFriendController>());
                walkTo(s, drop.transform.position);
                s.Run("wait 6");
                Assert.True(drop.IsFinished());
                Assert.Equal(drop.RobotsToSpawn, Object.FindObjectsOfType<RobotFriendController>().Count(r => !robots.Contains(r)));
                Assert.Contains("objective name=OBJECTIVE_ACTIVATE_AIRDROP", s.Log);
            }
        }

        [Fact]
        public void Level4_DefendTheTargetUntilItsTimerRunsOut()
        {
            using (GameSession s = enter(4))
            {
                ObjectiveDefendTarget target = Object.FindObjectOfType<ObjectiveDefendTarget>();
                walkTo(s, target.transform.position);
                Assert.True(target.IsTargetedByEnemies());
                fight(s, target.defendTime + 1f);
                Assert.True(target.IsFinished());
                Assert.Contains("objective name=OBJECTIVE_DEFEND", s.Log);
            }
        }

        [Fact]
        public void Level6_DisableTheShieldThenBombTheFactory()
        {
            using (GameSession s = enter(6))
            {
                ObjectiveDisableShield shield = Object.FindObjectOfType<ObjectiveDisableShield>();
                foreach (ShieldDisabler disabler in shield.GetComponentsInChildren<ShieldDisabler>())
                {
                    walkTo(s, disabler.transform.position);
                    s.Run("wait " + (disabler.captureTimeSeconds + 0.5f));
                    Assert.True(disabler.IsCompleted());
                }
                Assert.False(shield.shieldPrefab.activeSelf);
                walkTo(s, shield.transform.position);
                s.Run("wait " + (shield.plantBombTime + 2f));
                Assert.True(shield.IsFinished());
                Assert.False(shield.objectToDestroy.activeSelf);
                Assert.Contains("objective name=OBJECTIVE_DESTROY_FACTORY", s.Log);
            }
        }

        [Fact]
        public void Level8_EscortTheScientistToTheBeacon()
        {
            using (GameSession s = enter(8))
            {
                ObjectiveEscortScientist scientist = Object.FindObjectOfType<ObjectiveEscortScientist>();
                walkTo(s, scientist.transform.position);
                s.Run("wait 1");
                Assert.True(scientist.IsTargetedByEnemies());
                walkTo(s, LevelController.Instance.playerBeacon.transform.position, 2f, true);
                // Stick with auto-attack: the pioneer shoots the enemies that chase the scientist.
                s.Run("debugswitchcontrolstotype 3");
                for (int i = 0; i < 30 && !scientist.IsFinished() && !scientist.isFailed(); i++)
                {
                    s.Run("wait 1");
                }
                Assert.False(scientist.isFailed());
                Assert.True(scientist.IsFinished());
                s.Run("wait 1"); // the main objective's event goes out half a second later
                Assert.Contains("objective name=OBJECTIVE_ESCORT_SCIENTIST", s.Log);
            }
        }

        // ---------------------------------------------------------------- rules

        [Fact]
        public void Rule_TheBeaconObjectiveWaitsForTheMandatoryOnesAndOptionalOnesDoNotHoldTheEnd()
        {
            using (GameSession s = enter(1))
            {
                ObjectiveReachTarget beacon = Object.FindObjectOfType<ObjectiveReachTarget>();
                Assert.False(beacon.IsActive());
                Assert.True(Object.FindObjectOfType<ObjectivePickUpItem>().IsActive());
                Object.FindObjectOfType<ObjectiveKillCount>().DebugFinish();
                Assert.True(beacon.IsActive());
                Assert.False(MissionController.Instance.AreAllMandatoryObjectivesCompleted());
                returnToBeacon(s);
                Assert.False(Object.FindObjectOfType<ObjectivePickUpItem>().IsFinished());
                Assert.Contains("mission.end {result=success", s.Log);
            }
        }

        [Fact]
        public void Rule_ADestroyedDefendTargetFailsTheLevel()
        {
            using (GameSession s = enter(4))
            {
                ObjectiveDefendTarget target = Object.FindObjectOfType<ObjectiveDefendTarget>();
                HealthHandler health = target.GetComponent<HealthHandler>();
                health.getHit(Vector3.zero, 100000f, DamageType.TYPE_NORMAL);
                Assert.False(health.isDead());
                walkTo(s, target.transform.position);
                health.getHit(Vector3.zero, 100000f, DamageType.TYPE_NORMAL);
                s.Run("wait 4");
                Assert.False(target.IsFinished());
                Assert.Contains("failReason=objectiveFailed", s.Log);
                Assert.Equal(3, GameData.Instance.getHighestCompletedLevel());
            }
        }

        // ---------------------------------------------------------------- helpers

        /// <summary>A returning player (tutorial skipped) who unlocks the levels before it and plays the level from the Play panel.</summary>
        internal static GameSession enter(int level)
        {
            GameSession s = new GameSession().Run("skiptut", "wait 10");
            if (level > 0)
            {
                s.Run("unLvl " + level, "wait 3");
            }
            s.Run("tap ChooseMissionPanel/SystemView/PlayButton", "wait 6", "god 1");
            Assert.Equal(level, GameData.Instance.getSessionLevel());
            return s;
        }

        /// <summary>
        /// Tap-to-move: touches the ground at the point's screen position until the pioneer stands
        /// within reach of it, or a tutorial step stops the game.
        /// </summary>
        internal static void walkTo(GameSession s, Vector3 point, float reach = 1f, bool sprint = false)
        {
            s.Run("debugswitchcontrolstotype 1");
            for (int i = 0; i < 100 && player != null && (player.transform.position - point).magnitude > reach && Time.timeScale > 0f; i++)
            {
                // A far point is off the screen, and a touch near the screen's edges lands on the
                // joystick or the buttons: walk in legs of a few metres around the screen's middle.
                Vector3 leg = point - player.transform.position;
                leg = leg.magnitude > 3f ? leg.normalized * 3f : leg;
                Vector3 before = player.transform.position;
                Vector3 screen = Camera.main.WorldToScreenPoint(before + leg);
                if (!sprint)
                {
                    s.Run("touch " + (int)screen.x + " " + (int)screen.y, "wait 1.6");
                }
                if (player != null && (sprint || (player.transform.position - before).magnitude < 0.5f))
                {
                    // A tap walks; to sprint, or where the touch fell on an enemy in the way, push
                    // the stick instead (it turns the ground's x/z by -45 degrees, so the stick is
                    // the leg turned by +45).
                    Vector3 stick = Quaternion.Euler(0f, 0f, 45f) * new Vector3(leg.x, leg.z, 0f).normalized;
                    s.Run("debugswitchcontrolstotype 2", "drag Joystick " + (int)(stick.x * 150f) + " " + (int)(stick.y * 150f) + " 0.7", "debugswitchcontrolstotype 1");
                }
            }
        }

        /// <summary>Holds the attack button (stick and attack-button controls) for that many seconds.</summary>
        internal static void fight(GameSession s, float seconds)
        {
            s.Run("debugswitchcontrolstotype 2", "drag AttackButton 0 0 " + seconds);
        }

        /// <summary>Walks onto the beacon once every mandatory objective is done: the pioneer warps out and the level ends.</summary>
        internal static void returnToBeacon(GameSession s)
        {
            walkTo(s, LevelController.Instance.playerBeacon.transform.position, 0.4f);
            s.Run("wait 4");
        }
    }
}
