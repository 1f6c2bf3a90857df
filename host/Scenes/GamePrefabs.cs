// The host's Game-scene assets: the prefabs that the level's config specs (src/Data) and the in-level scripts load by Resources path.
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Characters.ThirdPerson;
using static Host.SceneKit;

namespace Host
{
    /// <summary>
    /// Blank prefabs, each with the components its users look for: the planets' level pieces
    /// (LevelConfig), enemies (EnemyConfig), bullets (WeaponConfig), pooled objects (PoolConfig),
    /// skills (SkillConfig), mission objectives (Campaign, Missions), and the assets the scripts
    /// load by a fixed path (coins, bomb, explosion, skull sprites, objective popup, chest).
    /// Registered before the boot scene reads the config assets, which refer to some by path.
    /// </summary>
    internal static class GamePrefabs
    {
        /// <summary>World size of one map tile (LevelGenerator.pieceSize, Pathfinder.pieceSize).</summary>
        public const int PieceSize = 10;

        /// <summary>Resources paths of the gun effects (OverheatHandler.OverheatEffectPath, SpecialShootingHandler.SpecialShootEffectPath).</summary>
        public const string OverheatEffectPath = "Effects/Particles/VFX_Weapon_Overheat";
        /// <summary>
        /// misc() registers the effect prefabs under OverheatEffectPath and SpecialShootEffectPath,
        /// and gun() gives each SpecialShootingHandler SpecialShootEffectPath. The path the handler
        /// loads and the path registered are therefore one constant and cannot drift apart.
        /// </summary>
        public const string SpecialShootEffectPath = "Effects/Particles/VFX_Special_Shoot";

        /// <summary>The objective prefabs' own spawners: GameScene gives them GameData's wave curves.</summary>
        public static readonly System.Collections.Generic.List<EnemySpawner> Spawners = new System.Collections.Generic.List<EnemySpawner>();

        /// <summary>
        /// Each entry is both a prefab name and a path suffix. Entries starting with WEAPON_PLAYER
        /// are built by WeaponPrefabs.Bullet. Of this list, only WEAPON_ENEMY_DEFAULT goes through
        /// bullet(), as a hostile bullet under Prefabs/Weapons/.
        /// </summary>
        private static readonly string[] _weapons =
        {
            "WEAPON_PLAYER_DEFAULT", "WEAPON_PLAYER_FLAMER", "WEAPON_PLAYER_SHOTGUN", "WEAPON_PLAYER_HAND_CANNON",
            "WEAPON_PLAYER_LASER_GUN", "WEAPON_PLAYER_LAUNCHER", "WEAPON_PLAYER_TESLA_GUN", "WEAPON_ENEMY_DEFAULT",
        };

        /// <summary>
        /// The order of the calls matters. skills() loads the ScaleableExplosion prefab that misc()
        /// registers, and objectives() loads the robo buddy prefab that skills() registers. Moving
        /// either call earlier would leave that load returning null.
        /// </summary>
        public static void Register()
        {
            // Clearing first keeps a second Register call from piling up spawners of the earlier
            // run, since objectives() appends one for each placed objective.
            Spawners.Clear();
            misc();
            levelPieces();
            foreach (string weapon in _weapons)
            {
                // The prefix test is the only thing that picks the builder. A new player weapon
                // must keep the WEAPON_PLAYER prefix to be built by WeaponPrefabs.
                if (weapon.StartsWith("WEAPON_PLAYER"))
                {
                    WeaponPrefabs.Bullet(weapon);
                    continue;
                }
                // The owner's type is hostile, so this bullet is marked as coming from the enemy
                // side.
                bullet(weapon, "Prefabs/Weapons/" + weapon, HealthType.TYPE_HOSTILE);
            }
            pooled();
            BossPrefabs.Register();
            skills();
            objectives();
            LevelDecor.Register();
            EnemyPrefabs.Register();
        }

        // --------------------------------------------------------------------
        // Level pieces: a floor on layer TerrainPlane; a closed piece is a solid block
        // --------------------------------------------------------------------

        private static void levelPieces()
        {
            // These are short aliases, so each piece row below reads as four connection letters.
            const PieceConnection o = PieceConnection.OPEN, c = PieceConnection.CLOSED;
            // The argument order is top, right, left, bottom, not clockwise. So Corridor (o, c, c,
            // o) is open at top and bottom and closed at the sides, and DeadEnd is open only at
            // the top.
            piece("Open", o, o, o, o);
            piece("Edge", c, o, o, o);
            piece("Corner", c, c, o, o);
            piece("Corridor", o, c, c, o);
            piece("DeadEnd", o, c, c, c);
            piece("Closed", c, c, c, c);
        }

        /// <summary>
        /// Every piece here covers one tile (width and height 1). Its floor and rock are sized from
        /// PieceSize, so changing that constant rescales all six pieces.
        /// </summary>
        private static void piece(string name, PieceConnection top, PieceConnection right, PieceConnection left, PieceConnection bottom)
        {
            GameObject go = prefab(name, "Prefabs/LevelPieces/" + name);
            LevelPiece levelPiece = go.AddComponent<LevelPiece>();
            levelPiece.width = 1;
            levelPiece.height = 1;
            levelPiece.connections = new Connections { top = top, right = right, left = left, bottom = bottom };
            // The floor is 0.2 thick and centred at y = -0.1, so its top face lies exactly at y =
            // 0: -0.1 + 0.1 = 0.
            BoxCollider floor = obj<BoxCollider>("Floor", go.transform);
            floor.gameObject.layer = LayerMask.NameToLayer("TerrainPlane");
            floor.gameObject.tag = "Floor";
            floor.size = new Vector3(PieceSize, 0.2f, PieceSize);
            floor.center = new Vector3(0f, -0.1f, 0f);
            // All four sides must be closed. Of the six pieces, only "Closed" gets the rock; Edge,
            // Corner, Corridor and DeadEnd are floor only.
            if (top == PieceConnection.CLOSED && right == PieceConnection.CLOSED && left == PieceConnection.CLOSED && bottom == PieceConnection.CLOSED)
            {
                // The rock is 4 high with its centre at y = 2, so it spans y = 0 to 4, standing on
                // the floor's top face and filling the whole 10 by 10 tile.
                BoxCollider rock = obj<BoxCollider>("Rock", go.transform);
                rock.size = new Vector3(PieceSize, 4f, PieceSize);
                rock.center = new Vector3(0f, 2f, 0f);
                renderer(rock.gameObject);
            }
        }

        // --------------------------------------------------------------------
        // Bullets, pooled objects
        // --------------------------------------------------------------------

        /// <summary>
        /// A bullet: BulletHandler flying straight (LinearMovementHandler), a trigger sphere on a kinematic body;
        /// another movement or bullet handler type when given.
        /// </summary>
        public static GameObject bullet(string name, string path, HealthType ownType, System.Type movement = null, System.Type handlerType = null)
        {
            // This builds the tagged, layered object first and then adds the flight components. It
            // returns the GameObject, while flying() returns the BulletHandler for callers that
            // need to tune it.
            GameObject go = bulletObject(name, path);
            flying(go, ownType, movement, handlerType);
            return go;
        }

        /// <summary>A bullet's prefab, registered under path: tagged Bullet, on layer Ignore Raycast.</summary>
        public static GameObject bulletObject(string name, string path)
        {
            // The Bullet tag and the Ignore Raycast layer are set on the root object. The trigger
            // sphere that flying() adds sits on that same object, so both apply to the collider
            // too.
            GameObject go = prefab(name, path);
            go.tag = "Bullet";
            go.layer = LayerMask.NameToLayer("Ignore Raycast");
            return go;
        }

        /// <summary>
        /// A trigger sphere on a kinematic body, moved by LinearMovementHandler (or movement) and handled
        /// by BulletHandler (or handlerType) of the owner's type, alive 2 s and removed on a hit.
        /// </summary>
        public static BulletHandler flying(GameObject go, HealthType ownType, System.Type movement = null, System.Type handlerType = null)
        {
            // A kinematic body without gravity is moved only by the movement handler, not by
            // physics. Having a Rigidbody lets the trigger sphere get trigger events, including
            // against static colliders such as the floors.
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            SphereCollider sphere = go.AddComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 0.3f;
            // The cast requires the given movement type to derive from MovementHandler. Any other
            // type makes the cast throw after the component has already been added.
            MovementHandler move = (MovementHandler)go.AddComponent(movement ?? typeof(LinearMovementHandler));
            // Speed, life and hit removal are the same for every bullet built here. Callers that
            // want other values change them on the returned handler.
            move.speed = 20f;
            // Likewise, handlerType must derive from BulletHandler or this cast throws.
            BulletHandler handler = (BulletHandler)go.AddComponent(handlerType ?? typeof(BulletHandler));
            handler.type = ownType;
            handler.maxLife = 2f;
            handler.removeOnHit = true;
            handler.effectAfterBulletOnGround = PoolIds.POOLED_UNNASSIGNED;
            return handler;
        }

        private static void pooled()
        {
            // The boss's desert bullet uses the default straight flight and the hostile owner
            // type, like the enemy weapon bullet.
            bullet("POOLED_BOSS_DESERT_BULLET", "Prefabs/Pooled/POOLED_BOSS_DESERT_BULLET", HealthType.TYPE_HOSTILE);

            GameObject floater = prefab("POOLED_CANVAS_FLOATER_TEXT", "Prefabs/Pooled/POOLED_CANVAS_FLOATER_TEXT");
            // The floater gets one Text child. TextFloatFade moves it at velocity 1 for a life of
            // 1.
            TextFloatFade fade = floater.AddComponent<TextFloatFade>();
            fade.text = text("Text", floater.transform);
            fade.life = 1f;
            fade.velocity = 1f;

            GameObject beacon = prefab("POOLED_ITEM_BEACON", "Prefabs/Pooled/POOLED_ITEM_BEACON");
            ItemBeacon itemBeacon = beacon.AddComponent<ItemBeacon>();
            // The beacon's marker is a separate empty child, so the marker can be moved apart from
            // the beacon's root.
            itemBeacon.marker = obj("Marker", beacon.transform).transform;

            WeaponPrefabs.Pooled();
            foreach (string name in new[] { "POOLED_SCALEABLE_EXPLOSION", "POOLED_MECH_PILOT" })
            {
                // The third argument adds ScaleableEffect to the prefab, so both pooled effects
                // carry it.
                GameObject effect = prefab(name, "Prefabs/Pooled/" + name, typeof(ScaleableEffect));
                // Each effect deactivates itself 1 s after activation, so a pooled copy frees up
                // without a particle system ending it.
                effect.AddComponent<TimedDisable>().seconds = 1f;
            }

            // The boss's grenade (GrenadeThrowAction): lobbed at a point, it blows up after its life time.
            GameObject grenade = prefab("POOLED_TIMED_GRENADE", "Prefabs/Pooled/POOLED_TIMED_GRENADE");
            // Life time 2, radius 3, damage 20, and it hurts only friendly units, because the
            // grenade is thrown by the boss at the player's side.
            explosive(grenade, 2f, 3f, 20f, HealthType.TYPE_FRIENDLY);
            // The launcher throws at 8 over at most 15 of distance, with an arc height between 1
            // and 4.
            PhysicsLauncher launcher = grenade.AddComponent<PhysicsLauncher>();
            launcher.speed = 8f;
            launcher.maxDistance = 15f;
            launcher.minArcHeight = 1f;
            launcher.maxArcHeight = 4f;
        }

        /// <summary>SelfExploder that blows up after its life time, hurting the given targets in its radius.</summary>
        private static SelfExploder explosive(GameObject go, float lifeTime, float radius, float damage, params HealthType[] targets)
        {
            // The sphere here is not a trigger, unlike a bullet's. The params targets become the
            // exploder's target list as passed.
            go.AddComponent<SphereCollider>().radius = 0.3f;
            SelfExploder exploder = go.AddComponent<SelfExploder>();
            exploder.lifeTime = lifeTime;
            exploder.dmgRadius = radius;
            exploder.damageBase = damage;
            exploder.targetTypes = targets;
            // Every exploder built here shows the pooled scaleable explosion, and has no sound and
            // no status effect. Callers override these on the returned exploder.
            exploder.explodeEffect = PoolIds.POOLED_SCALEABLE_EXPLOSION;
            exploder.soundEffect = SoundIds.SOUND_NONE;
            exploder.effect = StatusEffectIds.STATUS_NONE;
            return exploder;
        }

        // --------------------------------------------------------------------
        // Skills (SkillConfig resource paths): each carries its Activatable
        // --------------------------------------------------------------------

        private static void skills()
        {
            GameObject grenade = prefab("PLAYER_SKILL_GRENADE", "Prefabs/Skills/PLAYER_SKILL_GRENADE");
            grenade.AddComponent<PlayerSpawned>().setTarget = true;
            // The player's grenade blows up after 1.5 s with radius 4 and damage 60, hurting
            // hostile and neutral units but not friendly ones.
            SelfExploder grenadeBlast = explosive(grenade, 1.5f, 4f, 60f, HealthType.TYPE_HOSTILE, HealthType.TYPE_NEUTRAL);
            // The two Skill assets are the upgrades the exploder reads its damage and radius bonus
            // from.
            grenadeBlast.damageSkill = skill("GrenadeDamageIncrease");
            grenadeBlast.radiusSkill = skill("GrenadeRadiusIncrease");

            // The strike moves onto the nearest enemy and hits it through the beam, a strike an interval.
            GameObject strike = prefab("PLAYER_SKILL_AIR_STRIKE", "Prefabs/Skills/PLAYER_SKILL_AIR_STRIKE");
            // autoTargeting and dropFromOrbit are both set, so the strike is placed by target
            // rather than where it is thrown.
            PlayerSpawned strikeSpawn = strike.AddComponent<PlayerSpawned>();
            strikeSpawn.autoTargeting = true;
            strikeSpawn.dropFromOrbit = true;
            OrbitalStriker striker = strike.AddComponent<OrbitalStriker>();
            // With count 3 and interval 2, the three strikes are spaced 2 s apart. The
            // strikes-increase skill can add to the count.
            striker.count = 3;
            striker.explosionDmg = 50f;
            striker.explosionRadius = 3f;
            striker.interval = 2f;
            striker.strikeDelay = 1f;
            striker.startCooldown = 1f;
            striker.movementSpeed = 4f;
            striker.explosionEffect = PoolIds.POOLED_ORBITAL_STRIKE_BEAM;
            // The two LineRenderers are separate children, so the damage area and the strike area
            // can be drawn apart.
            striker.dmgAreaLine = obj<LineRenderer>("DamageArea", strike.transform);
            striker.strikeLine = obj<LineRenderer>("StrikeArea", strike.transform);
            striker.targetType = HealthType.TYPE_HOSTILE;
            striker.damagesTypes = new[] { HealthType.TYPE_HOSTILE, HealthType.TYPE_NEUTRAL };
            striker.damageIncreaseSkill = skill("OrbitalStrikeDamageIncrease");
            striker.radiusIncreaseSkill = skill("OrbitalStrikeRadiusIncrease");
            striker.strikesIncreaseSkill = skill("OrbitalStrikeStrikesIncrease");
            // The beam is registered after the striker refers to it, which works because the
            // striker holds only its PoolIds value, not the prefab.
            GameObject beam = prefab("POOLED_ORBITAL_STRIKE_BEAM", "Prefabs/Pooled/POOLED_ORBITAL_STRIKE_BEAM", typeof(VFX_laserBeamSize));
            // The beam stays active for 12 s from each activation before TimedDisable hides it.
            beam.AddComponent<TimedDisable>().seconds = 12f;

            // The minefield throws its mines around where it lands; a mine blows up at the end of its life, or, once armed
            // on a collider of layer Controlpoint (ProximityExploder), when an enemy comes near.
            GameObject mines = prefab("PLAYER_SKILL_FRAG_MINEFIELD", "Prefabs/Skills/PLAYER_SKILL_FRAG_MINEFIELD");
            mines.AddComponent<PlayerSpawned>();
            mines.AddComponent<StatusEffectHandler>().effects = new StatusEffect[0];
            // SpawnItems throws the pooled mines with force 100. The count starts at 3 and can be
            // raised by the mine-count skill.
            SpawnItems mineThrower = mines.AddComponent<SpawnItems>();
            mineThrower.spawnIds = new[] { PoolIds.POOLED_MINE };
            mineThrower.count = 3;
            mineThrower.chance = 1f;
            mineThrower.spawnForce = 100f;
            mineThrower.onTimer = 0.2f;
            mineThrower.countIncreaseSkill = skill("MinefieldIncreaseMineCount");
            // No HealthHandler is added in this method, so this relies on one already being on the
            // object. If none is there, GetComponent returns null and the next line throws.
            HealthHandler mineThrowerHealth = mines.GetComponent<HealthHandler>();
            // The thrower is friendly with 10 health.
            mineThrowerHealth.type = HealthType.TYPE_FRIENDLY;
            mineThrowerHealth.healthBase = 10f;
            GameWiring.Fill(mineThrowerHealth, "hitAnimationBone", "affectedBody");
            // The mine's Rigidbody is not kinematic and keeps Unity's default gravity. That lets
            // the spawn force throw it and lets it fall back to the ground.
            GameObject mine = prefab("PooledMine", "Prefabs/Skills/PooledMine");
            mine.AddComponent<Rigidbody>();
            mine.AddComponent<SphereCollider>().radius = 0.3f;
            ProximityExploder mineBlast = mine.AddComponent<ProximityExploder>();
            // A mine that nothing sets off still blows up when its 10 s life time ends.
            mineBlast.lifeTime = 10f;
            mineBlast.dmgRadius = 2.5f;
            mineBlast.damageBase = 50f;
            mineBlast.targetTypes = new[] { HealthType.TYPE_HOSTILE, HealthType.TYPE_NEUTRAL };
            mineBlast.explodeEffect = PoolIds.POOLED_SCALEABLE_EXPLOSION;
            mineBlast.scaleExplodeEffect = true;
            mineBlast.soundEffect = SoundIds.SOUND_EXPLOSION;
            // The detection range of 2 is inside the damage radius of 2.5, so the enemy that
            // triggers a mine is within its blast.
            mineBlast.detectionRange = 2f;
            mineBlast.detectionType = HealthType.TYPE_HOSTILE;
            mineBlast.damageSkill = skill("MinefieldDamageIncrease");
            mineBlast.radiusSkill = skill("MinefieldRadiusIncrease");

            GameObject turret = prefab("PLAYER_SKILL_TURRET_BASIC", "Prefabs/Skills/PLAYER_SKILL_TURRET_BASIC");
            PlayerSpawned turretSpawn = turret.AddComponent<PlayerSpawned>();
            turretSpawn.dropFromOrbit = true;
            // friendlyUnit gives the turret 60 health and adds the HealthHandler that the next
            // line fetches.
            friendlyUnit(turret, 60f);
            turret.GetComponent<HealthHandler>().healthIncreaseSkill = skill("TurretHealthIncrease");
            TurretShootingHandler turretGun = turret.AddComponent<TurretShootingHandler>();
            // gun() also adds the SpecialShootingHandler and a BulletSpawn child to the turret.
            gun(turretGun, turret, WeaponIds.WEAPON_PLAYER_DEFAULT);
            turretGun.damageIncreaseSkill = skill("TurretDamageIncrease");
            turretGun.rangeIncreaseSkill = skill("TurretRangeIncrease");
            TurretAI turretAi = turret.AddComponent<TurretAI>();
            turretAi.targetType = HealthType.TYPE_HOSTILE;
            turretAi.attackSoundLoop = SoundIds.SOUND_PLAYER_WEAPON;
            // The turret's own explosion hurts only hostile units, with damage 40 in radius 3.
            turretAi.explosionTargetTypes = new[] { HealthType.TYPE_HOSTILE };
            turretAi.explosionDamage = 40f;
            turretAi.explosionRadius = 3f;
            turretAi.spawnEffect = PoolIds.POOLED_UNNASSIGNED;

            // Heals 30% of the pioneer's health over 3 seconds.
            GameObject pack = prefab("PLAYER_SKILL_HEALTH_PACK", "Prefabs/Skills/PLAYER_SKILL_HEALTH_PACK");
            pack.AddComponent<SphereCollider>().isTrigger = true;
            // Fill receives the new component and returns it, so the result can be tuned right
            // here.
            SkillHealthPack healthPack = GameWiring.Fill(pack.AddComponent<SkillHealthPack>());
            // The percentage is a fraction. For a pioneer with 200 health, 0.3 gives 60 points
            // over the 3 s healing time.
            healthPack.baseHealthIncreasePercentage = 0.3f;
            healthPack.baseHealingTime = 3f;

            // The pioneer dashes ahead for half a second, knocking the enemies in his way aside.
            GameObject charge = prefab("PLAYER_SKILL_CHARGE", "Prefabs/Skills/PLAYER_SKILL_CHARGE");
            charge.AddComponent<SphereCollider>().isTrigger = true;
            ChargeSkill chargeSkill = charge.AddComponent<ChargeSkill>();
            // With 0.5 s at speed 10, the dash covers about 5 units.
            chargeSkill.chargingTime = 0.5f;
            chargeSkill.chargingSpeed = 10f;
            chargeSkill.chargeDamage = 30f;
            chargeSkill.chargeRadius = 1.5f;
            chargeSkill.explosionRadius = 3f;
            chargeSkill.explosionDamage = 40f;
            // This loads the ScaleableExplosion prefab registered by misc(). The "as GameObject"
            // gives null if that registration has not run first.
            chargeSkill.explosionPrefab = Resources.Load("Prefabs/Particles/ScaleableExplosion") as GameObject;
            // The particle prefab is registered here and used directly from prefab()'s return,
            // with no load by path.
            chargeSkill.chargeParticlePrefab = prefab("VFX_Charge", "Effects/Particles/VFX_Charge");
            chargeSkill.punchTargetTypes = new[] { HealthType.TYPE_HOSTILE, HealthType.TYPE_NEUTRAL };

            // The robo buddy: the code finds its pooled copy as "RobotFriend1(Clone)".
            GameObject buddy = prefab("RobotFriend1", "Prefabs/Skills/PLAYER_SKILL_ROBO_BUDDY");
            // The buddy gets 100 health, a box body and a friendly HealthHandler, the same build
            // as the turret.
            friendlyUnit(buddy, 100f);
            ShootingHandler buddyGun = buddy.AddComponent<ShootingHandler>();
            // The buddy shoots the same default player weapon as the turret, through a plain
            // ShootingHandler.
            gun(buddyGun, buddy, WeaponIds.WEAPON_PLAYER_DEFAULT);
            TargetChaseHandler buddyChase = buddy.AddComponent<TargetChaseHandler>();
            buddyChase.speed = 3.5f;
            // With a 360 degree turn limit, the chase can face any direction in a single step.
            buddyChase.maxAngleDelta = 360f;
            // It follows the pioneer to within a few metres, not onto his spot.
            buddyChase.maxDistance = 2.5f;
            RobotFriendController robot = buddy.AddComponent<RobotFriendController>();
            robot.randomCommentDelay = 20f;
            // isPlayerOwned marks the buddy as the player's. The air drop objective loads this
            // same prefab by path.
            robot.isPlayerOwned = true;
            robot.spawnEffect = PoolIds.POOLED_UNNASSIGNED;
            buddy.AddComponent<IngameTextHandler>();
        }

        /// <summary>An upgrade of a skill's tree (src/Data/Skills), which the skill's classes read their bonus from.</summary>
        private static Skill skill(string name)
        {
            // The name is appended to "Skills/". The result is whatever ConfigAssets.Load returns
            // for that path, and the skill's classes read their bonus from it.
            return ConfigAssets.Load<Skill>("Skills/" + name);
        }

        /// <summary>Body, box collider, friendly health and status effects of a player-side unit.</summary>
        private static void friendlyUnit(GameObject go, float health)
        {
            // Gravity is off but the body is not kinematic, so physics can still push the unit
            // without it falling.
            Rigidbody body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            BoxCollider box = go.AddComponent<BoxCollider>();
            // The box is 1 by 2 by 1 with its centre at y = 1, so it spans from the ground at y =
            // 0 up to y = 2.
            box.size = new Vector3(1f, 2f, 1f);
            box.center = new Vector3(0f, 1f, 0f);
            go.AddComponent<Animation>();
            // An empty effects array gives the handler a list of length zero to work with.
            go.AddComponent<StatusEffectHandler>().effects = new StatusEffect[0];
            HealthHandler handler = go.AddComponent<HealthHandler>();
            handler.type = HealthType.TYPE_FRIENDLY;
            handler.healthBase = health;
            handler.deathEffect = PoolIds.POOLED_SCALEABLE_EXPLOSION;
            GameWiring.Fill(handler, "hitAnimationBone", "affectedBody");
            // affectedBody is set after Fill, so whatever Fill left there, the field ends up as
            // this unit's own body.
            handler.affectedBody = body;
            go.AddComponent<AttackTarget>();
            // The Body child gets a MeshRenderer, with its material chosen by the unit's object
            // name.
            obj("Body", go.transform).AddComponent<MeshRenderer>().material = material(go.name);
        }

        private static void gun(ShootingHandler handler, GameObject go, WeaponIds weapon)
        {
            // The player's weapons have a special attack, which needs its handler beside the gun.
            GameWiring.Fill(go.AddComponent<SpecialShootingHandler>()).SpecialShootEffectPath = SpecialShootEffectPath;
            handler.weaponId = weapon;
            // Base damage and modifier are both 1, so the unit's damage comes from the weapon and
            // the skills rather than from this handler.
            handler.damageBase = 1f;
            handler.dmgModifier = 1f;
            handler.allowAttack = true;
            handler.maxAngleDelta = 360f;
            // Turns to its target before the first shot too: a ranged shot needs it within 2.5 degrees.
            handler.keepRotated = true;
            handler.bulletSpawn = obj("BulletSpawn", go.transform).transform;
            // The spawn point sits 1 up, at the middle of the 2 high box, and 0.6 ahead, just past
            // the box's front face at 0.5.
            handler.bulletSpawn.localPosition = new Vector3(0f, 1f, 0.6f);
            // The short-range spawn and the spawn list all reuse this one point, so every shot
            // leaves from the same place.
            handler.bulletSpawnShort = handler.bulletSpawn;
            handler.bulletSpawns = new Transform[] { handler.bulletSpawn };
            // The whole unit turns toward the target, not a child.
            handler.rotatedTransform = go.transform;
        }

        // --------------------------------------------------------------------
        // Mission objectives (Campaign, Missions): one prefab a handler type
        // --------------------------------------------------------------------

        private static void objectives()
        {
            // A placed objective also gets a circle, its own EnemySpawner and a text handler from
            // objective().
            GameObject capture = objective("ObjectiveCaptureArea", true);
            ObjectiveCaptureArea captureArea = capture.AddComponent<ObjectiveCaptureArea>();
            captureArea.captureTimeSeconds = 8f;
            captureArea.ObjectiveName = "OBJECTIVE_CAPTURE_AREA";
            captureArea.captureText = "OBJECTIVE_CAPTURE_AREA";
            captureArea.capturingText = "OBJECTIVE_CAPTURING";
            captureArea.collidersDisabledOnComplete = new Collider[0];
            // This is 100 exp and 10 rank points, set by reflection. Fill runs after it.
            rewards(captureArea, 100, 10);
            GameWiring.Fill(captureArea);
            ObjectiveParts.Drone(capture);

            GameObject swarm = objective("ObjectiveDestroySwarm", true);
            ObjectiveDestroySwarm destroySwarm = swarm.AddComponent<ObjectiveDestroySwarm>();
            destroySwarm.bombPlantingTime = 3f;
            destroySwarm.nestPrefab = obj("Nest", swarm.transform);
            // The collapsed nest child starts inactive and the intact nest starts active, so only
            // one nest shows at first.
            destroySwarm.nestColapsedPrefab = inactive(obj("NestCollapsed", swarm.transform));
            // The nest's swarm: two waves to kill before the bomb can be planted (progress needs a wave count).
            EnemySpawner swarmSpawner = swarm.GetComponent<EnemySpawner>();
            swarmSpawner.numberOfWaves = 2;
            swarmSpawner.showSkullIcon = true;
            rewards(destroySwarm, 100, 10);
            GameWiring.Fill(destroySwarm);

            GameObject defend = objective("ObjectiveDefendTarget", true);
            defend.AddComponent<StatusEffectHandler>().effects = new StatusEffect[0];
            HealthHandler defendHealth = defend.AddComponent<HealthHandler>();
            defendHealth.type = HealthType.TYPE_FRIENDLY;
            defendHealth.healthBase = 300f;
            GameWiring.Fill(defendHealth, "hitAnimationBone", "affectedBody");
            // A default priority of 1 sets this target's AttackTarget priority, which the code
            // changes from the friendly units' unchanged value.
            defend.AddComponent<AttackTarget>().defaultPriority = 1;
            ObjectiveDefendTarget defendTarget = defend.AddComponent<ObjectiveDefendTarget>();
            // The players must defend for 10 s. The target has 300 friendly health to lose in that
            // time.
            defendTarget.defendTime = 10f;
            defendTarget.displayedText = "OBJECTIVE_DEFEND";
            rewards(defendTarget, 100, 10);
            GameWiring.Fill(defendTarget);

            GameObject shield = objective("ObjectiveDisableShield", true);
            // The capsule with radius 2 is the shield's own collider, on the objective root.
            shield.AddComponent<CapsuleCollider>().radius = 2f;
            ObjectiveDisableShield disableShield = shield.AddComponent<ObjectiveDisableShield>();
            disableShield.captureTimeSeconds = 5f;
            disableShield.plantBombTime = 3f;
            disableShield.shieldPrefab = obj("Shield", shield.transform);
            disableShield.shieldMeshRenderer = renderer(disableShield.shieldPrefab);
            disableShield.objectToDestroy = obj("Factory", shield.transform);
            rewards(disableShield, 100, 10);
            GameWiring.Fill(disableShield);
            // Three disablers around the factory: ObjectiveDisableShield.GetProgress counts each as a third.
            for (int i = 0; i < 3; i++)
            {
                GameObject disablerObject = obj("ShieldDisabler" + i, shield.transform);
                // The disablers stand 5 out from the centre and 120 degrees apart. i = 0 gives (5,
                // 0, 0), i = 1 gives about (-2.5, 0, -4.33), and i = 2 gives about (-2.5, 0,
                // 4.33).
                disablerObject.transform.localPosition = Quaternion.AngleAxis(120f * i, Vector3.up) * new Vector3(5f, 0f, 0f);
                // Each disabler's circle has radius 2, marking the area where it is captured.
                obj("Circle", disablerObject.transform, typeof(LineRenderer), typeof(ObjectiveCircle)).GetComponent<ObjectiveCircle>().Radius = 2f;
                ShieldDisabler disabler = disablerObject.AddComponent<ShieldDisabler>();
                // Each disabler is captured in 3 s, apart from the shield's own 5 s capture time.
                disabler.captureTimeSeconds = 3f;
                GameWiring.Fill(disabler);
            }

            // The kill count objective is not placed, so it has no circle or spawner, and Fill is
            // not called for it.
            GameObject kills = objective("ObjectiveKillCount", false);
            ObjectiveKillCount killCount = kills.AddComponent<ObjectiveKillCount>();
            killCount.killCount = 10;
            rewards(killCount, 100, 10);

            GameObject elite = objective("ObjectiveKillElite", true);
            ObjectiveKillElite killElite = elite.AddComponent<ObjectiveKillElite>();
            // The objective is tied to the elite enemy type and starts with an empty list of elite
            // actions.
            killElite.EnemyType = EnemyType.ENEMY_TYPE_ELITE;
            killElite.ObjectiveName = "OBJECTIVE_KILL_ELITE";
            killElite.EliteActions = new System.Collections.Generic.List<BossActionContainer>();
            rewards(killElite, 150, 15);

            GameObject boss = objective("ObjectiveKillBoss", true);
            ObjectiveKillBoss killBoss = boss.AddComponent<ObjectiveKillBoss>();
            killBoss.ObjectiveName = "OBJECTIVE_KILL_BOSS";
            // The boss is worth the most of any objective here: 300 exp and 30 rank points.
            rewards(killBoss, 300, 30);

            GameObject pickUp = objective("ObjectivePickUpItem", true);
            // The pickup's sphere with radius 1 is the area the player stands in for the 3 s
            // collect time.
            pickUp.AddComponent<SphereCollider>().radius = 1f;
            ObjectivePickUpItem pickUpItem = pickUp.AddComponent<ObjectivePickUpItem>();
            pickUpItem.collectTime = 3f;
            pickUpItem.nameText = "OBJECTIVE_PICK_UP_ITEM";
            pickUpItem.progressText = "OBJECTIVE_CAPTURING";
            pickUpItem.displayText = "OBJECTIVE_PICK_UP_ITEM";
            pickUpItem.pickupObject = obj("Crate", pickUp.transform);
            // The pickup is worth the least: 50 exp and 5 rank points.
            rewards(pickUpItem, 50, 5);
            GameWiring.Fill(pickUpItem);

            GameObject airDrop = objective("ObjectiveActivateAirDrop", true);
            airDrop.AddComponent<CapsuleCollider>().radius = 1f;
            ObjectiveActivateAirDrop drop = airDrop.AddComponent<ObjectiveActivateAirDrop>();
            drop.collectTime = 3f;
            drop.NameText = "OBJECTIVE_ACTIVATE_AIRDROP";
            drop.ProgressText = "OBJECTIVE_CAPTURING";
            drop.DisplayText = "OBJECTIVE_ACTIVATE_AIRDROP";
            // The air drop has no doors, and one robot to spawn.
            drop.Doors = new GameObject[0];
            drop.RobotsToSpawn = 1;
            // The rewards are set directly under these capitalised field names instead of through
            // rewards(), which looks up lowercase objectiveExp, objectiveRankPoints and expCurve
            // by reflection.
            drop.ObjectiveExp = 100;
            drop.ExpCurve = new AnimationCurve();
            drop.ObjectiveRankPoints = 10;
            // This loads the robo buddy registered by skills(), which Register runs before
            // objectives().
            drop.RoboBuddy = Resources.Load("Prefabs/Skills/PLAYER_SKILL_ROBO_BUDDY") as GameObject;
            // RoboBuddy is named here along with the handler; the same name pattern is used for
            // the HealthHandler calls.
            GameWiring.Fill(drop, "RoboBuddy");

            GameObject escort = objective("ObjectiveEscortScientist", true);
            // The scientist has a physics body without gravity, and the same 1 by 2 by 1 box as
            // the friendly units.
            escort.AddComponent<Rigidbody>().useGravity = false;
            BoxCollider escortBox = escort.AddComponent<BoxCollider>();
            escortBox.size = new Vector3(1f, 2f, 1f);
            escortBox.center = new Vector3(0f, 1f, 0f);
            escort.AddComponent<StatusEffectHandler>().effects = new StatusEffect[0];
            HealthHandler scientistHealth = escort.AddComponent<HealthHandler>();
            scientistHealth.type = HealthType.TYPE_FRIENDLY;
            scientistHealth.healthBase = 300f;
            GameWiring.Fill(scientistHealth, "hitAnimationBone", "affectedBody");
            ObjectiveEscortScientist scientist = escort.AddComponent<ObjectiveEscortScientist>();
            // The scientist's own HealthHandler goes in the PioneerHealthHandler field, so the
            // objective tracks the scientist's health through it.
            scientist.PioneerHealthHandler = scientistHealth;
            scientist.PioneerAttackTarget = escort.AddComponent<AttackTarget>();
            // The spawner and text handler come from objective(), and the circle from its child.
            // That is why GetComponentInChildren is used for the circle.
            scientist.EnemySpawner = escort.GetComponent<EnemySpawner>();
            scientist.ObjectiveCircle = escort.GetComponentInChildren<ObjectiveCircle>();
            scientist.IngameTextHandler = escort.GetComponent<IngameTextHandler>();
            scientist.TargetChaseHandler = escort.AddComponent<TargetChaseHandler>();
            // The scientist chases at 3.5 with a full turn limit, the same as the robo buddy.
            scientist.TargetChaseHandler.speed = 3.5f;
            scientist.TargetChaseHandler.maxAngleDelta = 360f;
            scientist.DisplayedText = "OBJECTIVE_ESCORT_SCIENTIST";
            scientist.ExpCurve = new AnimationCurve();
            scientist.ObjectiveExp = 150;
            scientist.ObjectiveRankPoints = 15;
            GameWiring.Fill(scientist);

            GameObject beacon = objective("ObjectiveReturnToBeacon", false);
            // The return beacon is not placed and gets no rewards() call; only its curve and its
            // 50 exp are set.
            ObjectiveReachTarget reach = beacon.AddComponent<ObjectiveReachTarget>();
            reach.expCurve = new AnimationCurve();
            reach.objectiveExp = 50;
        }

        /// <summary>
        /// An objective prefab; a placed one (HasSpawnPosition) has its ObjectiveCircle, its own
        /// EnemySpawner and IngameTextHandler, as its handler finds them on its object.
        /// </summary>
        private static GameObject objective(string name, bool placed)
        {
            // Every objective is registered under Prefabs/Objectives/ with its own name and the
            // Objective Indicator tag.
            GameObject go = prefab(name, "Prefabs/Objectives/" + name);
            go.tag = "Objective Indicator";
            if (placed)
            {
                obj("ObjectiveCircle", go.transform, typeof(LineRenderer), typeof(ObjectiveCircle));
                // The spawner is told not to spawn around the player. It is added once, so the
                // GetComponent below returns this same spawner.
                go.AddComponent<EnemySpawner>().spawnAroundPlayer = false;
                // Spawners collects the spawner of each placed objective, so GameScene can hand
                // them GameData's wave curves.
                Spawners.Add(go.GetComponent<EnemySpawner>());
                go.AddComponent<IngameTextHandler>();
                // Each placed objective also gets an Animator on its root.
                go.AddComponent<Animator>();
            }
            return go;
        }

        private static void rewards(MonoBehaviour handler, int exp, int rank)
        {
            // The lookup is by field name on the handler's real type. GetField with no flags finds
            // only public fields.
            System.Type type = handler.GetType();
            // If the type has no public objectiveExp or objectiveRankPoints field, GetField
            // returns null and SetValue throws. A field of a type other than int makes SetValue
            // throw as well.
            type.GetField("objectiveExp").SetValue(handler, exp);
            type.GetField("objectiveRankPoints").SetValue(handler, rank);
            System.Reflection.FieldInfo curve = type.GetField("expCurve");
            // Only expCurve is optional: a handler without it keeps the two numbers and gets no
            // curve.
            if (curve != null)
            {
                curve.SetValue(handler, new AnimationCurve());
            }
        }

        // --------------------------------------------------------------------
        // Assets loaded by a fixed path
        // --------------------------------------------------------------------

        private static void misc()
        {
            GameObject coin = prefab("coin_3d", "Prefabs/coin_3d");
            // The coin has a small non-trigger sphere with radius 0.2, so it rests on the floor
            // collider.
            coin.AddComponent<SphereCollider>().radius = 0.2f;
            // A coin is thrown up and out by an impulse and falls back to the ground.
            Rigidbody coinBody = coin.AddComponent<Rigidbody>();
            // The coin gets mass 20 and drag 1, and each coin adds 1 to the coin count.
            coinBody.mass = 20f;
            coinBody.drag = 1f;
            CollectibleHandler collectible = coin.AddComponent<CollectibleHandler>();
            collectible.coinIncrease = 1;
            collectible.pickupSoundId = SoundIds.SOUND_NONE;

            GameObject popup = prefab("PopupObjectiveComplete", "Prefabs/UI/PopupObjectiveComplete");
            // Adding a RectTransform replaces the object's plain Transform, so the popup can be
            // laid out as UI.
            popup.AddComponent<RectTransform>();
            popup.tag = "ObjectivePopup";
            // The popup's ObjectivePopup writes the objective name into its one Text child.
            popup.AddComponent<ObjectivePopup>().objectiveName = text("ObjectiveName", popup.transform);

            // The bomb that an objective plants goes off as the objective's own explosion does, 1.5 s later.
            prefab("bomb", "Prefabs/LevelPieces/Objectives/bomb").AddComponent<BombExplosion>().explodeDelay = 1.5f;
            prefab("EliteSkullSprite", "Prefabs/LevelPieces/Objectives/EliteSkullSprite");
            prefab("SwarmSkullSprite", "Prefabs/LevelPieces/Objectives/SwarmSkullSprite");
            // The explosion prefab hides itself 1 s after each activation, the same as the pooled
            // explosion.
            prefab("ScaleableExplosion", "Prefabs/Particles/ScaleableExplosion").AddComponent<TimedDisable>().seconds = 1f;
            prefab("VFX_Elite_MagicAura_A", "Effects/Particles/VFX_Elite_MagicAura_A");
            prefab("VFX_Boss_MagicAura_A", "Effects/Particles/VFX_Boss_MagicAura_A");
            // The weapon effects the player's gun loads by path (OverheatHandler, SpecialShootingHandler).
            prefab("VFX_Weapon_Overheat", OverheatEffectPath);
            // Only the special-shoot effect hides itself after 1 s; the overheat effect has no
            // timer here.
            prefab("VFX_Special_Shoot", SpecialShootEffectPath).AddComponent<TimedDisable>().seconds = 1f;

            // The chest of the chest lottery: an Animation with its "Open" clip and a skinned mesh.
            GameObject chest = prefab("Chest", "Prefabs/Chests/Chest");
            Animation chestAnimation = chest.AddComponent<Animation>();
            // The clip is added under the name "Open", so playing "Open" on this Animation finds
            // it.
            chestAnimation.AddClip(clip("Open"), "Open");
            // The chest's mesh is a skinned renderer on a child, with the material named for the
            // chest.
            obj("Mesh", chest.transform).AddComponent<SkinnedMeshRenderer>().material = material("Chest");
        }
    }

    /// <summary>
    /// Stands in for a particle effect's end: deactivates its object after the given seconds of game
    /// time, as the effects' own animation does in the game (pooled effects go back to their pool).
    /// </summary>
    public class TimedDisable : MonoBehaviour
    {
        /// <summary>
        /// The time is in seconds of Time.time, which is scaled game time. A value of 0 or less
        /// hides the object on its first Update.
        /// </summary>
        public float seconds = 1f;

        /// <summary>
        /// This is the Time.time of the latest activation, not of the object's creation.
        /// </summary>
        private float _shownAt;

        /// <summary>
        /// OnEnable runs on each activation, so a pooled copy that is shown again counts from its
        /// new activation rather than from its first.
        /// </summary>
        void OnEnable()
        {
            _shownAt = Time.time;
        }

        /// <summary>
        /// Once the object is inactive, Update stops running, so the check ends until the next
        /// activation.
        /// </summary>
        void Update()
        {
            // For seconds = 1 and an activation at Time.time 4.0, the first Update at 5.0 or later
            // hides the object.
            if (Time.time - _shownAt >= seconds)
            {
                gameObject.SetActive(false);
            }
        }
    }
}
