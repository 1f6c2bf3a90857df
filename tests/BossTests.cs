using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The boss fights on each planet (Campaign.BossFights): the boss of the first desert, jungle and
    /// ice systems (levels 2, 9 and 12) runs its own actions, seen in the world, and its conditions
    /// gate them: the distance to the pioneer, the boss's and the pioneer's health, the use count.
    /// </summary>
    public class BossTests
    {
        private const float Step = 0.2f;

        [Fact]
        public void Desert_SpreadShotGrenadesAndFlameUpClose_MobsOnceBelowHalfHealth()
        {
            using (Fight f = new Fight(2))
            {
                bool flameFar = false;
                f.Watch(45f, () =>
                {
                    f.Seen("bullets", f.Bullets("POOLED_BOSS_DESERT_BULLET"));
                    f.Seen("grenades", Object.FindObjectsOfType<PhysicsLauncher>().Length > 0);
                    bool flame = f.Boss.transform.Find("VFX_FlameBreath_Desert(Clone)") != null;
                    f.Seen("flame", flame);
                    flameFar |= flame && f.Distance > 10f;
                    f.Seen("mobs", f.Mobs > 0);
                }, "bullets", "grenades", "flame");
                Assert.False(flameFar);
                Assert.False(f.Saw("mobs"));

                f.HurtBossBelowHalf();
                f.Watch(15f, () => f.Seen("mobs", f.Mobs > 0), "mobs");
                f.Run("wait 8");
                // Two waves (3 and 2) of the planet's infantry and scouts, once.
                Assert.Equal(5, GameData.Instance.GetSessionEnemySpawnCount() - f.SpawnedBefore);
                f.KillBoss();
            }
        }

        [Fact]
        public void Jungle_HomingShotsLaserHookAndTeleport_FasterOnceBelowHalfHealth()
        {
            using (Fight f = new Fight(9))
            {
                MovementHandler move = f.Boss.GetComponent<MovementHandler>();
                float speed = move.speed;
                Button attack = GameObject.Find("AttackButton").GetComponent<Button>();
                Vector3 bossBefore = f.Boss.transform.position;
                f.Watch(45f, () =>
                {
                    f.Seen("homing", f.Bullets("POOLED_HOMING_BULLET"));
                    f.Seen("laser", GameObject.Find("BossLaserLine(Clone)") != null);
                    // A grabbed pioneer is pulled in with his attack locked.
                    f.Seen("pulled", Object.FindObjectsOfType<HookMovement>().Length > 0 && !attack.interactable);
                    // A teleport puts the boss beside him at once (it walks 0.3 m a step).
                    f.Seen("teleport", (f.Boss.transform.position - bossBefore).magnitude > 2f && f.Distance < 9f);
                    if (f.Distance < 8f && !(f.Saw("pulled") && f.Saw("teleport")))
                    {
                        // The hook and the teleport reach for a pioneer 8 m away or more: walk away.
                        f.WalkAway();
                    }
                    bossBefore = f.Boss.transform.position;
                }, "homing", "laser", "pulled", "teleport");
                Assert.Equal(speed, move.speed);

                f.HurtBossBelowHalf();
                f.Watch(30f, () => f.Seen("faster", move.speed > speed), "faster");
                f.Run("wait 8");
                Assert.Equal(speed * 1.5f, move.speed, 3);
                f.KillBoss();
            }
        }

        [Fact]
        public void Ice_FreezingShotAndPatterns_FlameOnlyOnAHealthyPioneer_BiggerOnceBelowHalfHealth()
        {
            using (Fight f = new Fight(12))
            {
                HealthHandler pioneer = f.Player.GetComponent<HealthHandler>();
                pioneer.setHealth(pioneer.maxHealth * 0.4f);
                float scale = f.Boss.transform.localScale.x;
                Func<bool> flame = () => f.Boss.transform.Find("VFX_FlameBreath_Arctic(Clone)") != null;
                f.Watch(45f, () =>
                {
                    f.Seen("frozen", f.Player.transform.Find("VFX_Freeze(Clone)") != null && !f.Player.GetComponent<TapToMove>().enabled);
                    f.Seen("pattern", GameObject.Find("BulletsParent") != null);
                    f.Seen("close", f.Distance < 6f);
                    f.Seen("flame", flame());
                }, "frozen", "pattern", "close");
                Assert.False(f.Saw("flame"));

                pioneer.setHealth(pioneer.maxHealth);
                f.Watch(30f, () => f.Seen("flame", flame()), "flame");
                Assert.Equal(scale, f.Boss.transform.localScale.x);

                f.HurtBossBelowHalf();
                f.Watch(30f, () => f.Seen("bigger", f.Boss.transform.localScale.x > scale), "bigger");
                f.Run("wait 8");
                Assert.Equal(scale * 1.3f, f.Boss.transform.localScale.x, 3);
                f.KillBoss();
            }
        }

        /// <summary>A boss level played from the Play panel by a returning player in god mode, with what was seen in it.</summary>
        private sealed class Fight : IDisposable
        {
            private readonly GameSession _s;
            private readonly System.Collections.Generic.HashSet<string> _seen = new System.Collections.Generic.HashSet<string>();

            public readonly GameObject Boss;
            public readonly GameObject Player;
            public readonly int SpawnedBefore;

            public Fight(int level)
            {
                _s = new GameSession().Run("skiptut", "wait 10", "unLvl " + level, "wait 3", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6", "god 1");
                Assert.Equal(level, GameData.Instance.getSessionLevel());
                // The robo buddy is sent off, so that the boss's health follows the test alone.
                GameObject.Find("RobotFriend1(Clone)").SetActive(false);
                Boss = Object.FindObjectOfType<BossBehaviour>().gameObject;
                Player = GameObject.Find("Player");
                SpawnedBefore = GameData.Instance.GetSessionEnemySpawnCount();
            }

            public float Distance => Vector3.Distance(Player.transform.position, Boss.transform.position);

            /// <summary>Active enemies other than the boss and its objective's.</summary>
            public int Mobs => Object.FindObjectsOfType<AIHandler>().Count(a => a.gameObject != Boss && a.enemyId != EnemyIds.ENEMY_NONE);

            public bool Bullets(string pooled) => Object.FindObjectsOfType<BulletHandler>().Any(b => b.name.StartsWith(pooled));

            public void Seen(string what, bool now)
            {
                if (now)
                {
                    _seen.Add(what);
                }
            }

            public bool Saw(string what) => _seen.Contains(what);

            public void Run(params string[] lines) => _s.Run(lines);

            /// <summary>Runs the fight a step at a time, sampling, until all the expected things were seen (or the time is up).</summary>
            public void Watch(float seconds, Action sample, params string[] expected)
            {
                for (float t = 0f; t < seconds && !expected.All(Saw); t += Step)
                {
                    _s.Run("wait " + Step);
                    sample();
                }
                Assert.Equal(expected, expected.Where(Saw).ToArray());
                Assert.DoesNotContain("Exception", _s.Log);
            }

            /// <summary>Pushes the stick away from the boss (the stick turns the ground's x/z by -45 degrees).</summary>
            public void WalkAway()
            {
                Vector3 away = Player.transform.position - Boss.transform.position;
                Vector3 stick = Quaternion.Euler(0f, 0f, 45f) * new Vector3(away.x, away.z, 0f).normalized;
                _s.Run("debugswitchcontrolstotype 2", "drag Joystick " + (int)(stick.x * 150f) + " " + (int)(stick.y * 150f) + " 2");
            }

            public void HurtBossBelowHalf()
            {
                HealthHandler health = Boss.GetComponent<HealthHandler>();
                health.getHit(Vector3.zero, health.getHealth() - health.maxHealth * 0.4f, DamageType.TYPE_NORMAL, Player);
            }

            /// <summary>The pioneer finishes the boss off: the kill-boss objective completes.</summary>
            public void KillBoss()
            {
                Boss.GetComponent<HealthHandler>().getHit(Vector3.zero, 100000f, DamageType.TYPE_NORMAL, Player);
                _s.Run("wait 2");
                Assert.Contains("objective name=OBJECTIVE_KILL_BOSS", _s.Log);
                Assert.DoesNotContain("Exception", _s.Log);
                // The pooled enemy that served as the boss keeps its own ticket drops.
                Assert.NotNull(Boss.GetComponent<TicketSource>());
            }

            public void Dispose() => _s.Dispose();
        }
    }
}
