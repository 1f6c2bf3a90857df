using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    /// <summary>
    /// The player's guns: each one the Weapons panel equips fires through its own
    /// bullet handlers in a level and kills.
    /// </summary>
    public class WeaponTests
    {
        /// <summary>The Weapons panel's guns in the order of its buttons, each with the handler its shots carry.</summary>
        private static readonly (WeaponIds Id, Type Handler)[] _weapons =
        {
            (WeaponIds.WEAPON_PLAYER_DEFAULT, typeof(PlayerBulletHandler)),
            (WeaponIds.WEAPON_PLAYER_FLAMER, typeof(PlayerBulletHandler)),
            (WeaponIds.WEAPON_PLAYER_SHOTGUN, typeof(InstantHitHandler)),
            (WeaponIds.WEAPON_PLAYER_HAND_CANNON, typeof(DamageSplit)),
            (WeaponIds.WEAPON_PLAYER_LASER_GUN, typeof(PlayerBulletHandler)),
            (WeaponIds.WEAPON_PLAYER_TESLA_GUN, typeof(TeslaBeamHandler)),
        };

        [Fact]
        public void EachEquippedWeaponFiresThroughItsOwnHandlerAndKills()
        {
            using (GameSession s = new GameSession().Run("skiptut", "wait 10", "addXp 100000"))
            {
                for (int i = 0; i < _weapons.Length; i++)
                {
                    string button = "WeaponButton" + (i + 1);
                    s.Run("tap WeaponsSectionButton", "tap " + button, "tap " + button + "/EquipButton", "tap PlaySectionButton",
                        "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6", "god 1", "drag Joystick 0 150 1", "debugswitchcontrolstotype 3", "mobs 4");
                    // The robo buddy (a rifle of its own) is knocked out, so the kills are the pioneer's.
                    s.Run("rgod 0");
                    GameObject.Find("RobotFriend1(Clone)").GetComponent<HealthHandler>().getHit(Vector3.zero, 100000f, DamageType.TYPE_NORMAL);
                    bool ownHandler = false;
                    // Off the landing beacon (a shot that starts in it stops there), then auto-attack: the
                    // pioneer fires on his own while the game runs.
                    for (int t = 0; t < 200 && GameData.Instance.getSessionKillCount() < 2; t++)
                    {
                        s.Run("wait 0.1");
                        ownHandler |= firing(_weapons[i].Id, _weapons[i].Handler);
                    }
                    Assert.Equal(_weapons[i].Id, GameData.Instance.getLastActiveWeapon().id);
                    Assert.True(ownHandler, _weapons[i].Id + " fires through " + _weapons[i].Handler.Name);
                    Assert.True(GameData.Instance.getSessionKillCount() >= 2, _weapons[i].Id + " kills");
                    s.Run("tap PauseButton", "tap ExitButton", "wait 3");
                }
                Assert.DoesNotContain("Exception", s.Log);
            }
        }

        [Fact]
        public void Rule_ATurretsRangeSkillLeavesTheRiflesSharedRange()
        {
            using (GameSession s = new GameSession().Run("skiptut", "wait 10", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6"))
            {
                float range = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT).range;
                GameData.Instance.increaseSkillLevel(GameData.Instance.getSkills().TurretRangeIncrease.Id);
                Object turret = Resources.Load("Prefabs/Skills/PLAYER_SKILL_TURRET_BASIC");
                Object.Instantiate(turret);
                Object.Instantiate(turret);
                s.Run("wait 1");
                Assert.Equal(range, ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_DEFAULT).range);
            }
        }

        [Fact]
        public void Rule_TheShotgunSplitsItsDamageAndTheHandCannonSplashesHalfOfItOnNonFriendliesOnly()
        {
            using (GameSession s = new GameSession().Run("skiptut", "wait 10", "tap ChooseMissionPanel/SystemView/PlayButton", "wait 6"))
            {
                // The robo buddy is sent off, so that only the test's shots hurt the enemies.
                GameObject.Find("RobotFriend1(Clone)").SetActive(false);
                s.Run("mobs 2", "wait 0.5");
                GameObject player = GameObject.Find("Player");
                HealthHandler[] near = Object.FindObjectsOfType<HealthHandler>().Where(h => h.type == HealthType.TYPE_HOSTILE).Take(2)
                    .Append(player.GetComponent<HealthHandler>()).ToArray();
                // Two enemies side by side, right beside the pioneer.
                near[0].transform.position = player.transform.position + Vector3.forward * 1.5f;
                near[1].transform.position = near[0].transform.position + Vector3.right;
                float[] health = near.Select(h => h.getHealth()).ToArray();
                hit(WeaponIds.WEAPON_PLAYER_SHOTGUN, near[0]);
                // 10 on the enemy hit, then the shot's 10 split over the two enemies near it.
                Assert.Equal(new[] { health[0] - 15f, health[1] - 5f, health[2] }, near.Select(h => h.getHealth()));
                hit(WeaponIds.WEAPON_PLAYER_HAND_CANNON, near[0]);
                // 10 on the enemy hit, and half of it on each enemy near it.
                Assert.Equal(new[] { health[0] - 30f, health[1] - 10f, health[2] }, near.Select(h => h.getHealth()));
            }
        }

        /// <summary>A 10-damage shot of the weapon, from the pioneer, that strikes the target.</summary>
        private static void hit(WeaponIds weapon, HealthHandler target)
        {
            BulletHandler shot = ListConfig<WeaponSpecs, WeaponIds>.getFromPool(weapon).GetComponent<BulletHandler>();
            shot.init(10f, 1f, 10f, DamageType.TYPE_NORMAL, GameObject.Find("Player").GetComponent<PlayerShootingHandler>());
            shot.transform.position = target.transform.position;
            shot.SendMessage("OnTriggerEnter", target.GetComponent<Collider>());
        }

        /// <summary>A shot of the weapon (its pooled copy, or the tesla beam under it) is out, carrying the handler.</summary>
        private static bool firing(WeaponIds weapon, Type handler)
        {
            return Object.FindObjectsOfType(handler).Cast<Component>().Any(c => c.transform.root.name == "PoolContainer_WeaponIds"
                && (c.name.StartsWith(weapon.ToString()) || c.transform.parent.name.StartsWith(weapon.ToString())));
        }
    }
}
