// The host's enemy prefabs: each planet's enemies (EnemyConfig) with their own AI and attack, the mech pilot, the escort's scientist.
using UnityEngine;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// The enemies of EnemyConfig, one prefab an id, each with the AI and the attack that its
    /// class is written for: spiders that bite, shoot or blow up, scouts that keep away and raise
    /// the alarm, the gorilla, the yeti's freezing shots, the plant's poison, the mechs (a pilot
    /// climbs out, the big one fires its laser). Also the mech pilot (POOLED_MECH_PILOT), the
    /// escort objective's scientist's ScientistAI.
    /// Registered after the other Game-scene prefabs, whose coin, explosion, bullet and objective
    /// prefabs they use.
    /// </summary>
    internal static class EnemyPrefabs
    {
        private delegate void Attack(GameObject go, string id);

        public static void Register()
        {
            enemyWeapons();
            GameObject dotArea = poisonArea();
            GameObject explosion = Resources.Load("Prefabs/Particles/ScaleableExplosion") as GameObject;

            // Desert: biting and shooting spiders, the scout, the piloted mech, the gorilla.
            unit<SpiderAI>("ENEMY_DESERT_INFANTRY", 40f, 3f, bite);
            unit<SpiderShooterAI>("ENEMY_DESERT_SPIDER_SHOOTER", 35f, 2.5f, shoot(WeaponIds.WEAPON_ENEMY_DEFAULT));
            scout("ENEMY_DESERT_SCOUT", shoot(WeaponIds.WEAPON_ENEMY_DEFAULT));
            unit<PilotedMechAI>("ENEMY_DESERT_TANK", 120f, 2f, shoot(WeaponIds.WEAPON_ENEMY_DEFAULT));
            // The first level's elite: slower until the player has won a level (GorillaAI).
            unit<GorillaAI>("ENEMY_DESERT_ELITE", 200f, 4f, bite).runAnimationSpeed = 1.3f;

            // Ice: spiders with homing shots, the scout, yetis (freezing shots, and a biting elite).
            unit<SpiderShooterAI>("ENEMY_ICE_INFANTRY", 40f, 2.5f, shoot(WeaponIds.WEAPON_ENEMY_HOMING));
            scout("ENEMY_ICE_SCOUT", shoot(WeaponIds.WEAPON_ENEMY_DEFAULT));
            unit<YetiAI>("ENEMY_ICE_TANK", 120f, 2f, shoot(WeaponIds.WEAPON_ENEMY_FREEZING));
            unit<YetiAI>("ENEMY_ICE_ELITE", 200f, 3f, bite);

            // Jungle: the rooted plant's poison shots, the exploding spider, the biting scout, the mechs.
            unit<PlantAI>("ENEMY_JUNGLE_INFANTRY", 40f, 0f, shoot(WeaponIds.WEAPON_ENEMY_SINE));
            ExploderSpiderAI exploder = unit<ExploderSpiderAI>("ENEMY_JUNGLE_EXPLODER_SPIDER", 25f, 4f, null);
            exploder.DoTAreaPrefab = dotArea;
            exploder.ExplosionPrefab = explosion;
            exploder.explosionDmg = 15;
            scout("ENEMY_JUNGLE_SCOUT", bite);
            unit<PilotedMechAI>("ENEMY_JUNGLE_TANK", 120f, 2f, shoot(WeaponIds.WEAPON_ENEMY_DEFAULT));
            bigMech("ENEMY_JUNGLE_ELITE");

            // The pilot that climbs out of a destroyed mech: a small gunner, not a listed enemy.
            unit<AIHandler>("POOLED_MECH_PILOT", 20f, 3f, shoot(WeaponIds.WEAPON_ENEMY_DEFAULT), "Prefabs/Pooled/POOLED_MECH_PILOT");
            laserExplosion();
            scientist();
            // The nest's swarm, which the player must wipe out, is its infantry and its large
            // enemies: no scouts, which wander off and keep away until they have spotted the pioneer.
            GameObject nest = Resources.Load("Prefabs/Objectives/ObjectiveDestroySwarm") as GameObject;
            nest.GetComponent<EnemySpawner>().spawnTierTwoSmallEnemies = false;
        }

        /// <summary>The pioneer's status effects that enemy attacks put on it (the poison of the exploding spider and the plant).</summary>
        public static StatusEffect[] PioneerEffects()
        {
            return new[] { status(StatusEffectIds.STATUS_POISONED, DamageType.TYPE_POISON) };
        }

        private static StatusEffect status(StatusEffectIds id, DamageType damage)
        {
            return new StatusEffect { id = id, damageType = damage, effectPrefab = prefab("VFX_" + id, null), offset = Vector3.up };
        }

        // --------------------------------------------------------------------
        // Units
        // --------------------------------------------------------------------

        /// <summary>
        /// An enemy: body on layer Enemy, health (hostile), status effects, loot, its attack, a
        /// chase at the given speed (none when 0: it stays rooted) and its AI.
        /// </summary>
        private static T unit<T>(string id, float health, float speed, Attack attack, string path = null) where T : AIHandler
        {
            GameObject go = prefab(id, path ?? "Prefabs/Enemies/" + id);
            go.tag = "Enemy";
            go.layer = LayerMask.NameToLayer("Enemy");
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(1f, 2f, 1f);
            box.center = new Vector3(0f, 1f, 0f);
            Animation animation = go.AddComponent<Animation>();
            foreach (string clipName in new[] { "run", "idle", "spawn", "attack" })
            {
                animation.AddClip(clip(id + "_" + clipName, clipName == "attack" ? 0.5f : 1f), id + "_" + clipName);
            }
            go.AddComponent<StatusEffectHandler>().effects = new[]
            {
                status(StatusEffectIds.STATUS_POISONED, DamageType.TYPE_POISON),
                status(StatusEffectIds.STATUS_STUNNED, DamageType.TYPE_DEFAULT),
                status(StatusEffectIds.STATUS_STAGGERED, DamageType.TYPE_DEFAULT),
            };
            HealthHandler healthHandler = go.AddComponent<HealthHandler>();
            healthHandler.type = HealthType.TYPE_HOSTILE;
            healthHandler.healthBase = health;
            healthHandler.healthScalesWithDifficulty = true;
            healthHandler.deathEffect = PoolIds.POOLED_SCALEABLE_EXPLOSION;
            healthHandler.hitColor = Color.red;
            GameWiring.Fill(healthHandler, "hitAnimationBone", "affectedBody");
            healthHandler.affectedBody = body;
            healthHandler.healthBarRoot.SetActive(false);

            attack?.Invoke(go, id);

            if (speed > 0f)
            {
                TargetChaseHandler chase = go.AddComponent<TargetChaseHandler>();
                chase.speed = speed;
                chase.maxAngleDelta = 360f;
                chase.minMovementTime = 0.5f;
                // Gunners close in to within their weapon's range (8-9) and hold; biters and the
                // exploding spider come up to the target.
                AttackHandler weapon = go.GetComponent<AttackHandler>();
                chase.maxDistance = weapon is ShootingHandler ? 5f : 1f;
            }

            T ai = go.AddComponent<T>();
            ai.enemyId = path == null ? (EnemyIds)System.Enum.Parse(typeof(EnemyIds), id) : EnemyIds.ENEMY_NONE;
            ai.run = animation.GetClip(id + "_run");
            ai.idle = animation.GetClip(id + "_idle");
            ai.spawn = animation.GetClip(id + "_spawn");
            ai.spawnEffect = PoolIds.POOLED_UNNASSIGNED;

            go.AddComponent<AttackTarget>();
            go.AddComponent<SpawnedEnemyHandler>();
            CollectibleSource coins = go.AddComponent<CollectibleSource>();
            coins.minSpawnCount = 1;
            coins.maxSpawnCount = 2;
            coins.dropChance = 0.5f;
            coins.coinSource = CoinsSources.SOURCE_ENEMY;
            coins.collectablePrefab = Resources.Load("Prefabs/coin_3d") as GameObject;
            TicketSource tickets = go.AddComponent<TicketSource>();
            tickets.chance = id.EndsWith("_ELITE") ? 1f : 0.05f;
            obj("Body", go.transform).AddComponent<SkinnedMeshRenderer>().material = material(id);
            return ai;
        }

        /// <summary>
        /// A scout: it wanders at a third of its speed, keeps 11-13 m away from the pioneer it
        /// spots (backing off when it comes closer) and, after its scouting time, raises the
        /// alarm: it turns hostile and tougher and attacks.
        /// </summary>
        private static void scout(string id, Attack attack)
        {
            ScoutAI ai = unit<ScoutAI>(id, 25f, 4.5f, attack);
            ai.GetComponent<HealthHandler>().type = HealthType.TYPE_NEUTRAL;
            ai.scoutingAngle = 120f;
            ai.scoutingDistance = 15f;
            ai.scoutTimeSeconds = 4f;
            ai.healthIncreaseModifier = 1.5f;
            ai.detectSound = SoundIds.SOUND_NONE;
            ai.alarmSound = SoundIds.SOUND_NONE;
            ai.scoutIndicator = inactive(obj("ScoutIndicator", ai.transform));
            ai.scoutIndicator.transform.localPosition = new Vector3(0f, 2.5f, 0f);
            ai.scoutIndicatorFill = ui<UnityEngine.UI.Image>("Fill", ai.scoutIndicator.transform);
        }

        /// <summary>The big mech: a gun, and its charged laser drawn by two lines that blows up where the target stood.</summary>
        private static void bigMech(string id)
        {
            BigMechAI ai = unit<BigMechAI>(id, 250f, 1.5f, shoot(WeaponIds.WEAPON_ENEMY_DEFAULT));
            ai.laserAttackCooldown = 6f;
            ai.laserAttackDelay = 1.5f;
            ai.laserExplosion = PoolIds.POOLED_MECH_LASER_EXPLOSION;
            ai.primaryLineRenderer = inactive(obj<LineRenderer>("LaserBeam", ai.transform));
            ai.secondaryLineRenderer = inactive(obj<LineRenderer>("LaserRing", ai.transform));
            ai.secondaryLinePoints = 24;
        }

        // --------------------------------------------------------------------
        // Attacks
        // --------------------------------------------------------------------

        /// <summary>A bite (MeleeHandler, WEAPON_ENEMY_MELEE): it snaps to its target and hits within reach.</summary>
        private static void bite(GameObject go, string id)
        {
            MeleeHandler melee = go.AddComponent<MeleeHandler>();
            melee.weaponId = WeaponIds.WEAPON_ENEMY_MELEE;
            melee.damageBase = id.Contains("TANK") || id.Contains("ELITE") ? 2f : 1f;
            melee.damageScalesWithDifficulty = true;
            melee.dmgModifier = 1f;
            melee.allowAttack = true;
            melee.maxAngleDelta = -1f;
            melee.attackContactDelay = 0.5f;
            melee.attackAnimation = go.GetComponent<Animation>().GetClip(id + "_attack");
            melee.rotatedTransform = go.transform;
        }

        /// <summary>A gun (ShootingHandler) firing the given enemy weapon's bullets.</summary>
        private static Attack shoot(WeaponIds weapon)
        {
            return (go, id) =>
            {
                ShootingHandler gun = go.AddComponent<ShootingHandler>();
                gun.weaponId = weapon;
                gun.damageBase = id.Contains("TANK") || id.Contains("ELITE") ? 2f : 1f;
                gun.damageScalesWithDifficulty = true;
                gun.dmgModifier = 1f;
                gun.allowAttack = true;
                gun.maxAngleDelta = 360f;
                gun.attackAnimation = go.GetComponent<Animation>().GetClip(id + "_attack");
                gun.bulletSpawn = obj("BulletSpawn", go.transform).transform;
                gun.bulletSpawn.localPosition = new Vector3(0f, 1f, 0.6f);
                gun.bulletSpawnShort = gun.bulletSpawn;
                gun.rotatedTransform = go.transform;
                gun.bulletSpawns = new Transform[] { gun.bulletSpawn };
            };
        }

        /// <summary>
        /// The enemy weapons' bullets (WeaponConfig): the yeti's freezing shot, the ice spider's
        /// homing shot, the plant's weaving poison shot.
        /// </summary>
        private static void enemyWeapons()
        {
            GameObject freezing = bullet<FreezingBulletHandler, LinearMovementHandler>(WeaponIds.WEAPON_ENEMY_FREEZING);
            freezing.GetComponent<FreezingBulletHandler>().FreezeEffect = prefab("VFX_Freeze", null);

            HomingMovementHandler homing = bullet<BulletHandler, HomingMovementHandler>(WeaponIds.WEAPON_ENEMY_HOMING).GetComponent<HomingMovementHandler>();
            homing.AngularSpeed = 60f;
            homing.MaxHomingAngle = 70f;
            // Slow (WeaponConfig) and turning after the pioneer: it lives long enough to follow a dodge.
            homing.GetComponent<BulletHandler>().maxLife = 3f;

            GameObject sine = bullet<BulletHandler, SineMovementHandler>(WeaponIds.WEAPON_ENEMY_SINE);
            SineMovementHandler weave = sine.GetComponent<SineMovementHandler>();
            weave.Amplitude = 40f;
            weave.Interval = 0.8f;
            TargetStatusEffect poison = sine.AddComponent<TargetStatusEffect>();
            poison.status = StatusEffectIds.STATUS_POISONED;
            poison.duration = 3f;
            poison.dps = 2f;
        }

        /// <summary>A variant of the plain hostile bullet with the given handler and movement.</summary>
        private static GameObject bullet<THandler, TMovement>(WeaponIds weapon) where THandler : BulletHandler where TMovement : MovementHandler
        {
            return GamePrefabs.bullet(weapon.ToString(), "Prefabs/Weapons/" + weapon, HealthType.TYPE_HOSTILE, typeof(TMovement), typeof(THandler));
        }

        /// <summary>The exploding spider's poison cloud: one burst that poisons the pioneer's side around it.</summary>
        private static GameObject poisonArea()
        {
            GameObject go = prefab("PoisonArea", null);
            SelfExploder area = go.AddComponent<SelfExploder>();
            area.lifeTime = 0.2f;
            area.dmgRadius = 3f;
            area.damageBase = 0f;
            area.targetTypes = new[] { HealthType.TYPE_FRIENDLY, HealthType.TYPE_NEUTRAL };
            area.explodeEffect = PoolIds.POOLED_UNNASSIGNED;
            area.soundEffect = SoundIds.SOUND_NONE;
            area.effect = StatusEffectIds.STATUS_POISONED;
            area.effectDuration = 4f;
            area.dpsBase = 3f;
            area.dpsScalesWithDifficulty = true;
            return go;
        }

        /// <summary>The big mech's laser blast (POOLED_MECH_LASER_EXPLOSION): it hurts the pioneer's side where it goes off.</summary>
        private static void laserExplosion()
        {
            GameObject go = prefab("POOLED_MECH_LASER_EXPLOSION", "Prefabs/Pooled/POOLED_MECH_LASER_EXPLOSION");
            SelfExploder blast = go.AddComponent<SelfExploder>();
            blast.lifeTime = 0f;
            blast.dmgRadius = 2f;
            blast.damageBase = 20f;
            blast.damageScalesWithDifficulty = true;
            blast.targetTypes = new[] { HealthType.TYPE_FRIENDLY, HealthType.TYPE_NEUTRAL };
            blast.explodeEffect = PoolIds.POOLED_SCALEABLE_EXPLOSION;
            blast.soundEffect = SoundIds.SOUND_NONE;
            blast.effect = StatusEffectIds.STATUS_NONE;
        }

        /// <summary>
        /// The escort objective's scientist walks and idles through ScientistAI (animations, the
        /// spawn, the end when it dies); ObjectiveEscortScientist's own chase moves it.
        /// </summary>
        private static void scientist()
        {
            GameObject escort = Resources.Load("Prefabs/Objectives/ObjectiveEscortScientist") as GameObject;
            Animation animation = escort.AddComponent<Animation>();
            ScientistAI ai = escort.AddComponent<ScientistAI>();
            foreach (string clipName in new[] { "run", "idle" })
            {
                animation.AddClip(clip("Scientist_" + clipName), "Scientist_" + clipName);
            }
            ai.run = animation.GetClip("Scientist_run");
            ai.idle = animation.GetClip("Scientist_idle");
            ai.spawnEffect = PoolIds.POOLED_UNNASSIGNED;
            ai.isPlayerOwned = true;
        }
    }
}
