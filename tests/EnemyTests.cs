using System;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each planet's enemies as their own AI and attack play them: the desert's scout
    /// keeps away then raises the alarm and its gorilla is slow before the first win; the
    /// jungle's plant stays rooted and poisons, its exploding spider blows up beside the pioneer
    /// and poisons it, its mech leaves a pilot; the ice yeti's shot freezes the pioneer's controls.
    /// The enemies are taken from the level's own pools, as the spawners and `mobs` do.
    /// </summary>
    public class EnemyTests
    {
        private static GameObject player => GameObject.Find("Player");

        [Fact]
        public void Desert_ScoutKeepsAwayThenRaisesTheAlarm_GorillaIsSlowBeforeTheFirstWin()
        {
            using (GameSession s = enter(0))
            {
                GameObject scout = spawn(EnemyIds.ENEMY_DESERT_SCOUT, 8f);
                HealthHandler scoutHealth = scout.GetComponent<HealthHandler>();
                Assert.Equal(HealthType.TYPE_NEUTRAL, scoutHealth.type);
                int neutralMaxHealth = scoutHealth.getMaxHealth();
                s.Run("wait 2.5");
                // Spotted within 11 m: it backs away from the pioneer, unhurt and not shooting.
                Assert.True(distance(scout) > 10f, "distance " + distance(scout));
                Assert.Equal(HealthType.TYPE_NEUTRAL, scoutHealth.type);
                s.Run("wait 2");
                Assert.Equal(HealthType.TYPE_HOSTILE, scoutHealth.type);
                Assert.Equal((int)(neutralMaxHealth * 1.5f), scoutHealth.getMaxHealth());

                GameObject gorilla = spawn(EnemyIds.ENEMY_DESERT_ELITE, 6f);
                s.Run("wait 0.2");
                Assert.Equal(3f, gorilla.GetComponent<TargetChaseHandler>().speed);
            }
        }

        [Fact]
        public void Jungle_PlantPoisonsFromItsRoot_ExploderSpiderBlowsUpBesideThePioneer_MechLeavesItsPilot()
        {
            using (GameSession s = enter(3))
            {
                StatusEffectHandler status = player.GetComponent<StatusEffectHandler>();
                GameObject plant = spawn(EnemyIds.ENEMY_JUNGLE_INFANTRY, 6f);
                Vector3 root = plant.transform.position;
                waitFor(s, () => status.isEffectActive(StatusEffectIds.STATUS_POISONED), 8f);
                Assert.Equal(root, plant.transform.position);
                plant.SetActive(false);
                s.Run("wait 4");
                Assert.False(status.isEffectActive(StatusEffectIds.STATUS_POISONED));

                // The pool hands the same spider out again: it blows up in its second life too.
                for (int life = 0; life < 2; life++)
                {
                    GameObject spider = spawn(EnemyIds.ENEMY_JUNGLE_EXPLODER_SPIDER, 6f);
                    waitFor(s, () => !spider.activeSelf, 4f);
                    Assert.True(distance(spider) < 3f, "distance " + distance(spider));
                    // Its poison cloud goes off a moment after it.
                    waitFor(s, () => status.isEffectActive(StatusEffectIds.STATUS_POISONED), 1f);
                    s.Run("wait 4.5");
                }

                GameObject mech = spawn(EnemyIds.ENEMY_JUNGLE_TANK, 7f);
                s.Run("wait 0.5");
                mech.GetComponent<HealthHandler>().getHit(Vector3.zero, 10000f, DamageType.TYPE_NORMAL, player);
                s.Run("wait 0.2");
                Assert.False(mech.activeSelf);
                GameObject pilot = GameObject.Find("POOLED_MECH_PILOT(Clone)");
                Assert.NotNull(pilot);
                Assert.True((pilot.transform.position - mech.transform.position).magnitude < 2f);
            }
        }

        [Fact]
        public void Ice_YetisShotFreezesThePioneersControlsForItsTime()
        {
            using (GameSession s = enter(4))
            {
                TapToMove move = player.GetComponent<TapToMove>();
                spawn(EnemyIds.ENEMY_ICE_TANK, 6f);
                waitFor(s, () => !move.enabled, 8f);
                Assert.Contains("AttackButton (disabled)", s.Screen);
                Assert.NotNull(player.transform.Find("VFX_Freeze(Clone)"));
                GameObject.Find("ENEMY_ICE_TANK(Clone)").SetActive(false);
                s.Run("wait 2.5");
                Assert.True(move.enabled);
                Assert.DoesNotContain("AttackButton (disabled)", s.Screen);
            }
        }

        [Fact]
        public void Ice_AFreezeCutShortByLeavingTheLevelLeavesTheNextLevelsFreezeWhole()
        {
            using (GameSession s = enter(4))
            {
                spawn(EnemyIds.ENEMY_ICE_TANK, 6f);
                waitFor(s, () => !player.GetComponent<TapToMove>().enabled, 8f);
                s.Run("tap PauseButton", "tap ExitButton", "wait 3", "tap PlaySectionButton", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6");
                quieten();
                spawn(EnemyIds.ENEMY_ICE_TANK, 6f);
                waitFor(s, () => !player.GetComponent<TapToMove>().enabled, 8f);
                Assert.NotNull(player.transform.Find("VFX_Freeze(Clone)"));
                Assert.DoesNotContain("Exception", s.Log);
            }
        }

        // ---------------------------------------------------------------- helpers

        private static GameSession enter(int level)
        {
            GameSession s = ObjectiveTests.enter(level);
            quieten();
            return s;
        }

        /// <summary>
        /// The level's waves and the robo buddy would meddle with the enemies under test: the
        /// waves stop and every unit there is now is sent away.
        /// </summary>
        private static void quieten()
        {
            LevelController.Instance.GetComponent<EnemySpawner>().setActive(false);
            foreach (AIHandler unit in UnityEngine.Object.FindObjectsOfType<AIHandler>())
            {
                unit.gameObject.SetActive(false);
            }
        }

        /// <summary>An enemy from the level's pool, set down that far in front of the pioneer.</summary>
        private static GameObject spawn(EnemyIds id, float distance)
        {
            GameObject enemy = ListConfig<EnemySpecs, EnemyIds>.getFromPool(id);
            Assert.NotNull(enemy);
            enemy.transform.position = player.transform.position + player.transform.forward * distance;
            enemy.transform.LookAt(player.transform.position);
            return enemy;
        }

        private static float distance(GameObject enemy)
        {
            return (enemy.transform.position - player.transform.position).magnitude;
        }

        private static void waitFor(GameSession s, Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds && !condition(); t += 0.1f)
            {
                s.Run("wait 0.1");
            }
            Assert.True(condition());
        }
    }
}
