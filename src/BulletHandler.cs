/*
 * Projectile that flies by its MovementHandler; init wires up speed, damage, damage type and
 * owner, and must run before Update. On a trigger or collision, collidedWith damages any
 * HealthHandler whose type differs from the bullet's own, applies a push force and lets an
 * optional BulletHitReaction react. It then decides whether to show the hit effect and whether to
 * stop, either by deactivating or by redirecting when shouldRicochet says so. Subclasses change
 * that path through the virtual penetration, ricochet and damage-modifier hooks, and Awake tints
 * the particle systems from a per-planet look config.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MovementHandler))]
public class BulletHandler : MonoBehaviour
{
    /// <summary>
    /// Shared by every bullet: the time a push force was last applied. Within timeWithoutForce of
    /// it, any bullet pushes with force 1, so of two hits 0.3 s apart the second uses force 1.
    /// </summary>
    public static float bulletForceTimeStamp;
    private const float timeWithoutForce = 0.5f; // How long pulse force shouldn't affect any object after being affected by its own pulse.

    public SoundIds hitSound;
    [Tooltip("0 = shoot where target was at the time of shooting, 1 = shoot at the position where target will be if it doesn't change direction. Values between can be used to partially correct targeting (for example, if bullet is very slow)")]
    [Range(0f, 1f)]
    public float increasePrecision;

    [HideInInspector]
    public float damage;
    [HideInInspector]
    public float BulletForce;
    private DamageType _damageType;
    private float _timestamp;
    
    private MovementHandler _movementHandler;
    private AttackHandler _owner;

    /// <summary>
    /// Health handlers of this same type are neither damaged nor stopped by the bullet; every other
    /// type is hit.
    /// </summary>
    public HealthType type; // Type of target we can damage
	public float maxLife;
    public bool removeOnHit;
    public ParticleSystem hitFxPrefab;
    private ParticleSystem _hitFx;

	//Bullet Effect
	public bool ColorHitFxDependingOnPlanet;
    public ParticleSystem BulletEffect; // Projectile effect
	public ParticleSystem specialAttackEffect; // Special attack effect

    public PoolIds effectAfterBulletOnGround;

	//Colors
	public BulletLookConfig BulletLookConfig;
	public ParticleSystem RootParticleSystem;
	public ParticleSystem ChildParticleSystem;


    private BulletHitReaction _hitReaction;
    // Use this for initialization
    void Awake ()
    {
        if (hitFxPrefab)
        {
            // Each bullet has one hit effect, instantiated once and then moved and replayed on
            // each hit.
            _hitFx = Instantiate<GameObject>(hitFxPrefab.gameObject).GetComponent<ParticleSystem>();
            _hitFx.gameObject.SetActive(false);
        }

		//Set bullet colors
		if (BulletLookConfig)
		{			
			PlanetIds planetId = GameData.Instance.getSessionPlanet();
			LookConfig config = BulletLookConfig.lookConfigs.Find((LookConfig c) =>
				{
					return c.planetId == planetId;
				});

			//Set root children color.
			if (RootParticleSystem)
			{
				ParticleSystem.ColorOverLifetimeModule rootModule = RootParticleSystem.colorOverLifetime;
                rootModule.color = config.RootGradient;
			}

			//Set child particles color
			if (ChildParticleSystem)
			{
				ParticleSystem.ColorOverLifetimeModule childModule = ChildParticleSystem.colorOverLifetime;
                childModule.color = config.ChildGradient;
			}

			//Set hit fx color
			if (_hitFx && ColorHitFxDependingOnPlanet)
			{
				ParticleSystem.MainModule hitFxModule = _hitFx.main;
                // Only the planet color's RGB is applied; alpha is taken from each system's own
                // start color so its transparency stays.
                config.HitFxColor.a = hitFxModule.startColor.color.a;
				hitFxModule.startColor = config.HitFxColor;

				for (int i = 0; i < _hitFx.transform.childCount; i++)
				{
					ParticleSystem fxPart = _hitFx.transform.GetChild(i).GetComponent<ParticleSystem>();
					if (fxPart)
					{
						hitFxModule = fxPart.main;
                        config.HitFxColor.a = hitFxModule.startColor.color.a;
						hitFxModule.startColor = config.HitFxColor;
					}
				}
			}		
		}
    }

    void Update()
    {
        // The bullet is deactivated rather than destroyed once it is older than maxLife, measured
        // from init.
        if (Time.time - _timestamp > maxLife)
        {
            gameObject.SetActive(false);
        }
        // Once the target point is reached, it is cleared from the movement handler.
        if (_movementHandler.hasReachedTarget())
            _movementHandler.setTarget(null);
    }

    public void setTarget(Vector3 target)
    {
        _movementHandler.setTarget(target);
        transform.LookAt(target);
    }

    public void setTarget(GameObject target)
    {
        _movementHandler.setTarget(target);
        // Leads the target: the lead time is the flight time scaled by increasePrecision, for
        // example 2 s * 0.5 = 1 s, so a target moving at 4 units/s is aimed 4 units ahead. With 0,
        // the bullet keeps the GameObject as its target.
        if (increasePrecision > 0)
        {
            Vector3 newTargetPos = target.transform.position;

            float timeToTarget = _movementHandler.getTimeToTarget() * increasePrecision;
            MovementHandler targetMovementHandler = target.GetComponent<MovementHandler>();
            if (targetMovementHandler)
            {
                Vector3 targetMovement = targetMovementHandler.getDirectionVector() * targetMovementHandler.speed * timeToTarget;
                newTargetPos += targetMovement;
            }

            setTarget(newTargetPos);
        }
    }

    public void init(float speed, float bulletForce, float damage, DamageType type, AttackHandler owner)
    {
        _timestamp = Time.time;
        _movementHandler = GetComponent<MovementHandler>();
        _movementHandler.speed = speed;
        this.damage = damage;
        BulletForce = bulletForce;
        _damageType = type;
        _owner = owner;
        _hitReaction = GetComponent<BulletHitReaction>();

        SelfExploder exploder = GetComponent<SelfExploder>();
        if (exploder)
        {
            exploder.assignOwner(_owner.gameObject);
        }
    }

	public virtual DamageType getDmgType()
	{
		return _damageType;
	}

    public virtual GameObject getOwner()
    {
        return _owner.gameObject;
    }

    protected virtual bool shouldPenetrate()
    {
        return !removeOnHit;
    }

    protected virtual bool shouldRicochet()
	{
		return false;
	}

    protected virtual float getDmgModifier(GameObject target)
	{
		return 1f;
	}

    protected virtual void collidedWith(GameObject obj)
    {
        // Stays true unless the health handler reports that it plays its own bullet hit sound; in
        // that case the bullet's hitSound is skipped.
        bool soundPlayed = true;
        HealthType targetType = HealthType.TYPE_NONE;
        HealthHandler healthHandler = obj.GetComponent<HealthHandler>();
        if (healthHandler)
        {
            targetType = healthHandler.type;
            if (targetType != type)
            {
                // Clears the movement target as soon as an enemy is touched, before deciding
                // whether the bullet stops.
                _movementHandler.setTarget(null);

                float dmgMod = getDmgModifier(obj);
                // A modifier above 1.1, for example 1.5, turns a normal hit into a critical one
                // for this hit and for later hits of the same bullet.
                if (dmgMod > 1.1f && _damageType == DamageType.TYPE_NORMAL)
                    _damageType = DamageType.TYPE_CRITICAL; // Assume a bullet that deals increased damage is a critical one.

                if (!healthHandler.isDead())
                {
                    // Force is at least 1 and drops to 1 right after any other bullet's push; it
                    // is scaled by 500 along the flight direction.
                    if (BulletForce < 1)
                        BulletForce = 1;
                    if (Time.time - bulletForceTimeStamp < timeWithoutForce)
                        BulletForce = 1;
                    
                    if (_owner == null || healthHandler.gameObject != _owner.gameObject) // Prevent friendly fire bug
                    {
                        healthHandler.getHit(transform.forward * BulletForce * 500f, damage * dmgMod, _damageType, _owner == null ? null : _owner.gameObject);
                    }
                    bulletForceTimeStamp = Time.time;

                    if (healthHandler.playBulletHitSound())
                    {
                        soundPlayed = false;
                    }

                    // The owner is told of a kill only when this hit leaves the target dead, since
                    // targets that were already dead are skipped above.
                    if (healthHandler.isDead() && _owner)
                    {
                        _owner.enemyKilled();
                    }
                }
                if (_hitReaction)
                {
					if (_owner != null) _owner.enemyHit();

                    _hitReaction.react(obj.gameObject);
                }
            }
        }
        else if (_hitReaction)
        {
            _hitReaction.react(obj.gameObject);
        }

        bool showFx = true;
        bool hitTarget = false;
        // Hits on other bullets and on same-type health handlers show no effect and let the bullet
        // fly on. A penetrating bullet passes through health handlers but stops on objects without
        // one.
        if (obj.tag == "Bullet")
        {
            hitTarget = false;
            showFx = false;
        }
        else if (healthHandler && targetType == type)
        {
            hitTarget = false;
            showFx = false;
        }
        else if (shouldPenetrate())
        {
            if (healthHandler == null)
                hitTarget = true;
            else
                hitTarget = false;
        }
        else
            hitTarget = true;


        if (_hitFx && showFx)
        {
            _hitFx.transform.position = transform.position;
            _hitFx.time = 0;
            _hitFx.gameObject.SetActive(true);
        }

        if (hitTarget)
        {
            if (shouldRicochet())
            {
                GameObject ricochetTarget = null;
                // Looks within 5 units for the first hostile farther than about 1.41 units
                // (squared distance 2), so objects right at the impact point are skipped.
                List<ObjectInfo> objectsInArea = LevelInfo.Instance.getObjectsInArea(transform.position, 5);
                for (int i = 0; ricochetTarget == null && i < objectsInArea.Count; i++)
                {
                    if (objectsInArea[i].healthHandler)
                    {
                        if (objectsInArea[i].healthHandler.type == HealthType.TYPE_HOSTILE)
                        {
                            if ((objectsInArea[i].obj.transform.position - transform.position).sqrMagnitude > 2)
                            {
                                ricochetTarget = objectsInArea[i].obj;
                            }
                        }
                    }
                }
                if (ricochetTarget)
                {
                    _movementHandler.setTarget(ricochetTarget);
                }
                else
                {
                    // With no candidate, it aims one unit ahead, in a direction turned around the
                    // vertical by a random whole number of degrees from -90 up to 89.
                    Vector3 newLoc = Quaternion.AngleAxis(Random.Range(-90, 90), Vector3.up) * transform.forward;
                    newLoc = transform.position + newLoc;
                    _movementHandler.setTarget(newLoc);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
            if (soundPlayed)
            {
                AudioManager.Instance.playSound(hitSound);
            }
            
        }
    }

    void OnTriggerEnter(Collider other)
    {
        collidedWith(other.gameObject);

        // Ground effects skip objects whose name contains Player or whose tag contains Enemy or
        // Objective Indicator; a roll above 9 out of 0 to 10 gives about a 10% chance.
        if ((effectAfterBulletOnGround != PoolIds.POOLED_UNNASSIGNED) && (!other.gameObject.name.Contains("Player")) && !other.gameObject.tag.Contains("Enemy") && !other.gameObject.tag.Contains("Objective Indicator"))
        {
            Vector3 spawnPoint = other.gameObject.transform.position;
            // The effect is placed under the hit object at ground height 0 and rotated -90 degrees
            // on X.
            spawnPoint.y = 0f;
            float val = Random.Range(0f, 10f);
            
            if (val > 9f)
            {
            	GameObject go = ListConfig<PoolSpecs, PoolIds>.getFromPool(effectAfterBulletOnGround);
            	go.SetActive(true);                
            	go.transform.localPosition = spawnPoint;
                go.transform.localRotation = Quaternion.Euler(-90f, 0, 0);
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        collidedWith(other.gameObject);
    }

}
