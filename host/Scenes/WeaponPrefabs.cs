// The host's player-weapon assets: each player gun's bullet prefab (WeaponConfig resource paths) with its own handlers, the muzzle flash, the tesla beams.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The player's bullets, one prefab a gun, each carrying what its gun fires through:
    /// PlayerBulletHandler on every one; the rifle, launcher, flamer and laser roll the pioneer's
    /// passive poison and stun on a hit (PlayerPoisonBulletEffect), the shotgun splits its damage around the hit
    /// (DamegeShotgun), the hand cannon splashes part of it (DamageSplit), the flamer and the laser
    /// pass through what they hit (the flame swelling as it flies, RollingScaler), and the tesla gun's "bullet" stands at the muzzle aiming its beam
    /// (TeslaMovementHandler, TeslaBeamHandler) that forks into the pooled POOLED_TESLA_BEAM.
    /// The rifle-type bullets take their colours from the planet (BulletLookConfig).
    /// </summary>
    internal static class WeaponPrefabs
    {
        /// <summary>Resources path of the guns' muzzle flash (WeaponSpecs.muzzleFlashPath).</summary>
        public const string MuzzleFlashPath = "Effects/Particles/VFX_Muzzle_Flash";

        private static BulletLookConfig _look;

        /// <summary>The bullet prefab of a player gun, registered under its WeaponConfig path.</summary>
        public static GameObject Bullet(string weapon)
        {
            _look = ConfigAssets.Load<BulletLookConfig>("BulletLookConfig");
            if (Resources.Load(MuzzleFlashPath) == null)
            {
                muzzleFlash();
            }
            GameObject go = GamePrefabs.bulletObject(weapon, "Prefabs/Weapons/" + weapon);
            switch (weapon)
            {
                case "WEAPON_PLAYER_TESLA_GUN":
                    tesla(go);
                    break;
                case "WEAPON_PLAYER_FLAMER":
                    projectile(go, 0.4f, false);
                    hitReported(go);
                    // The flame swells as it flies; a pooled copy is handed out at its first size.
                    go.AddComponent<RollingScaler>();
                    break;
                case "WEAPON_PLAYER_SHOTGUN":
                    looks(projectile(go, 1f, true, typeof(InstantHitHandler)));
                    // Each pellet does not fly: it fires its fan of rays (hitSpreadAngle 15, as the
                    // shotgun's spreadOfFire) from the muzzle and hits at once.
                    go.GetComponent<InstantHitHandler>().weaponId = WeaponIds.WEAPON_PLAYER_SHOTGUN;
                    DamegeShotgun shotgun = go.AddComponent<DamegeShotgun>();
                    shotgun.radius = 2f;
                    shotgun.maxTargets = 3;
                    break;
                case "WEAPON_PLAYER_HAND_CANNON":
                    looks(projectile(go, 2f, true));
                    DamageSplit split = go.AddComponent<DamageSplit>();
                    split.radius = 3f;
                    split.maxTargets = 3;
                    split.damagePercentage = 0.5f;
                    break;
                case "WEAPON_PLAYER_LASER_GUN":
                    looks(projectile(go, 1f, false));
                    hitReported(go);
                    break;
                default:
                    looks(projectile(go, 2f, true));
                    hitReported(go);
                    break;
            }
            return go;
        }

        /// <summary>The tesla gun's hit effect and forked beams (PoolConfig), built with the other pooled objects.</summary>
        public static void Pooled()
        {
            GameObject sparks = prefab("POOLED_ELECTRICITY_EFFECT", "Prefabs/Pooled/POOLED_ELECTRICITY_EFFECT", typeof(ParticleSystem), typeof(ResetParticleSystem), typeof(ScaleableEffect));
            sparks.AddComponent<TimedDisable>().seconds = 0.5f;

            GameObject fork = prefab("POOLED_TESLA_BEAM", "Prefabs/Pooled/POOLED_TESLA_BEAM", typeof(LineRenderer));
            fork.AddComponent<TeslaBeamHandler>();
        }

        /// <summary>A bullet flying straight (LinearMovementHandler, or the movement given) on a kinematic body with a trigger sphere.</summary>
        private static PlayerBulletHandler projectile(GameObject go, float maxLife, bool removeOnHit, System.Type movement = null)
        {
            PlayerBulletHandler handler = (PlayerBulletHandler)GamePrefabs.flying(go, HealthType.TYPE_FRIENDLY, movement, typeof(PlayerBulletHandler));
            handler.maxLife = maxLife;
            handler.removeOnHit = removeOnHit;
            handler.hitSound = SoundIds.SOUND_NONE;
            handler.BulletEffect = obj<ParticleSystem>("BulletEffect", go.transform);
            handler.hitFxPrefab = prefab(go.name + "_Hit", null, typeof(ParticleSystem), typeof(TimedDisable)).GetComponent<ParticleSystem>();
            handler.hitFxPrefab.GetComponent<TimedDisable>().seconds = 0.5f;
            go.AddComponent<BulletHitSound>();
            return handler;
        }

        /// <summary>
        /// The hit reaction that rolls the pioneer's passive poison and stun skills on each hit
        /// (PlayerPoisonBulletEffect); a hit reaction also tells the shooter of each hit, which
        /// charges the special attack.
        /// </summary>
        private static void hitReported(GameObject go)
        {
            PlayerPoisonBulletEffect poison = go.AddComponent<PlayerPoisonBulletEffect>();
            poison.status = StatusEffectIds.STATUS_POISONED;
            poison.duration = 3f;
            poison.dps = 5f;
        }

        /// <summary>The planet's colours on the bullet's two particle systems and its hit effect.</summary>
        private static void looks(PlayerBulletHandler handler)
        {
            handler.BulletLookConfig = _look;
            handler.RootParticleSystem = handler.BulletEffect;
            handler.ChildParticleSystem = obj<ParticleSystem>("Sparks", handler.BulletEffect.transform);
            handler.ColorHitFxDependingOnPlanet = true;
        }

        /// <summary>
        /// The tesla gun's shot: it stays at the muzzle, turned to the target, while its main beam
        /// hits what lies ahead; no collider, the beam does the damage.
        /// </summary>
        private static void tesla(GameObject go)
        {
            TeslaMovementHandler aim = go.AddComponent<TeslaMovementHandler>();
            // Parented first: a component added to the prefab's child does not wake up.
            aim.mainBeam = obj("MainBeam", go.transform);
            aim.mainBeam.AddComponent<LineRenderer>();
            aim.mainBeam.AddComponent<TeslaBeamHandler>();
            PlayerBulletHandler handler = go.AddComponent<PlayerBulletHandler>();
            handler.type = HealthType.TYPE_FRIENDLY;
            // One beam at a time: each shot's beam lasts until the next (WeaponConfig firerate 0.3).
            handler.maxLife = 0.35f;
            handler.removeOnHit = false;
            handler.hitSound = SoundIds.SOUND_NONE;
            handler.effectAfterBulletOnGround = PoolIds.POOLED_UNNASSIGNED;
        }

        /// <summary>The flash that ShootingHandler shows at the muzzle for each shot (WeaponSpecs.isWeaponWithMuzzleFlash).</summary>
        private static void muzzleFlash()
        {
            GameObject flash = prefab("VFX_Muzzle_Flash", MuzzleFlashPath, typeof(ParticleSystem), typeof(MuzzleFlash));
            flash.SetActive(false);
        }
    }
}
