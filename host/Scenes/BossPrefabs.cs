// The host's boss-fight assets: the pooled projectiles and hook, and the effect prefabs that the boss actions (src/Data/BossActions) fire and show.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Blank prefabs for the boss actions: the freezing and homing bullets (PoolConfig's
    /// POOLED_FREEZING_BULLET, POOLED_HOMING_BULLET), the hook (POOLED_HOOK, HookMovement), and the
    /// effects the actions' assets refer to by Resources path: the freeze on the pioneer, the flame
    /// breath of each planet, the teleport effects and the laser's line. Registered with the Game
    /// scene's prefabs, before the boot scene reads the config assets.
    /// </summary>
    internal static class BossPrefabs
    {
        public static void Register()
        {
            effects();

            // FreezingProjectileAction: a bullet that freezes the pioneer it hits.
            FreezingBulletHandler freezing = (FreezingBulletHandler)bossBullet("POOLED_FREEZING_BULLET", typeof(LinearMovementHandler), typeof(FreezingBulletHandler));
            freezing.FreezeEffect = Resources.Load("Effects/Particles/VFX_Freeze") as GameObject;

            // HomingBulletsShootAction: bullets that turn after the pioneer.
            HomingMovementHandler homing = (HomingMovementHandler)bossBullet("POOLED_HOMING_BULLET", typeof(HomingMovementHandler), typeof(BulletHandler)).GetComponent<MovementHandler>();
            homing.AngularSpeed = 90f;
            homing.MaxHomingAngle = 60f;

            // HookAction: the line grows along its own z axis (local positions) and grabs the pioneer with its tip.
            GameObject hook = prefab("POOLED_HOOK", "Prefabs/Pooled/POOLED_HOOK");
            hook.layer = LayerMask.NameToLayer("Ignore Raycast");
            hook.AddComponent<HookMovement>();
            hook.GetComponent<BoxCollider>().isTrigger = true;
            hook.GetComponent<BoxCollider>().size = Vector3.one;
            hook.GetComponent<LineRenderer>().useWorldSpace = false;
        }

        /// <summary>A hostile pooled bullet (GamePrefabs.bullet) with the given movement and bullet handler, alive long enough to cross the boss's room.</summary>
        private static BulletHandler bossBullet(string name, System.Type movement, System.Type handlerType)
        {
            BulletHandler handler = GamePrefabs.bullet(name, "Prefabs/Pooled/" + name, HealthType.TYPE_HOSTILE, movement, handlerType).GetComponent<BulletHandler>();
            handler.maxLife = 4f;
            return handler;
        }

        private static void effects()
        {
            // The freeze on the pioneer (FreezingBulletHandler puts it on him, then destroys it).
            prefab("VFX_Freeze", "Effects/Particles/VFX_Freeze", typeof(ParticleSystem));

            // ConeBreathAction's flame, one a planet; the action sets the cone and destroys it when done.
            foreach (string planet in new[] { "Desert", "Jungle", "Arctic" })
            {
                prefab("VFX_FlameBreath_" + planet, "Effects/Particles/VFX_FlameBreath_" + planet, typeof(ParticleSystem));
            }

            // TeleportAction: a burst where the boss leaves, and a solid marker where it lands; both end as their particles do.
            prefab("VFX_Teleport", "Effects/Particles/VFX_Teleport", typeof(ParticleSystem)).AddComponent<TimedDestroy>().DestroyDelay = 2f;
            GameObject area = prefab("VFX_TeleportArea", "Effects/Particles/VFX_TeleportArea", typeof(ParticleSystem), typeof(BoxCollider));
            area.AddComponent<TimedDestroy>().DestroyDelay = 2f;

            // LaserAttackAction: the line to the target and the circle growing there (world positions).
            prefab("BossLaserLine", "Prefabs/Boss/BossLaserLine", typeof(LineRenderer));
            material("BossLaser", "Materials/BossLaser");
        }
    }
}
