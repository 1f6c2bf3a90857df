/*
 * An area blast that, once it goes off, damages and applies a status effect to matching objects
 * within its radius, plays effects and deactivates itself. Start caches components, then reset
 * arms it and init fixes base damage, radius and damage per second from difficulty and skills.
 * Update draws a growing lifetime ring and damage ring and detonates on timeout or death.
 * Collisions and bullet hits can also set it off.
 */
using System;
using UnityEngine;

public class SelfExploder : BulletHitReaction, IResetable {

	[Tooltip("If enabled, also add a HealthHandler")]
	public bool explodeOnDeath = false;
	public bool explodeOnCollision = false;
    [Tooltip("If enabled, lifeTime will start after we collide")]
    public bool triggerOnCollision = false;

	public float lifeTime;
	[HideInInspector] public float dmg;
	public float damageBase;
	public bool damageScalesWithDifficulty;
	public float dmgRadius;
	[Tooltip("<= 0 to disable, normal strength is ~1")] public float cameraShakeStrength;
	public bool drawAtTarget;
	public bool drawLifeWarning;

	public HealthType[] targetTypes;
    [Tooltip("If damage is done to TYPE_FRIENDLY, this will adjust how much damage is reduced.")]
    [Range(0.0f, 1.0f)]
    public float friendlyFireReduction;

    [Tooltip("If true, effect will be scaled (scale = radius x 2)")]
    public bool scaleExplodeEffect;
	public PoolIds explodeEffect;
	public SoundIds soundEffect;
	public StatusEffectIds effect = StatusEffectIds.STATUS_NONE;
	public float effectDuration;
	[HideInInspector] public float effectDps;
	public float dpsBase;
	public bool dpsScalesWithDifficulty;
	public LineRenderer lifeLineRenderer;

	// skill props
	public Skill damageSkill;
	public Skill radiusSkill;

	protected HealthHandler _healthHandler;
	protected MovementHandler _movementHandler;
	protected bool _hasExploded;
	protected float _lifeStart;
	protected bool _isActive = false;
	private GameObject _owner;
	private LineRenderer _lineRenderer;
	private const int _dmgCircleSegments = 36;
	private float _lineRadius = 0f;

	private float _baseDmg;
	private float _baseDmgRadius;
	private bool _initDone = false;

	// Use this for initialization
	protected virtual void Start() {
		_healthHandler = GetComponent<HealthHandler>();

		_lineRenderer = GetComponent<LineRenderer>();
		if (_lineRenderer) {
			_lineRenderer.enabled = false;
			_lineRenderer.numPositions = _dmgCircleSegments + 1;
			// With drawAtTarget, both rings center on the movement handler's movementVector when
			// it is set, not on this object.
			if (drawAtTarget) _movementHandler = GetComponent<MovementHandler>();
		}

		if (lifeLineRenderer) {
			lifeLineRenderer.enabled = false;
			lifeLineRenderer.numPositions = _dmgCircleSegments + 1;
		}

		reset();
		init();
	}

	private void init() {
		// Runs once, so the difficulty multiplier is never applied twice; the getters call it if
		// they are used before Start.
		if (_initDone) return;

		_initDone = true;

		// calcualte damage
		var c = damageScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1;
		_baseDmg = damageBase * c;
		_baseDmgRadius = dmgRadius;

		// calcualte dps
		var dpsC = dpsScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1;
		effectDps = dpsBase * dpsC;

		dmg = getDamage();
		// The inspector radius was saved as the base first, so the skill bonus is added to that
		// base and never stacks.
		dmgRadius = getDamageRadius();
	}

	public float getDamage(int levelOffset = 0) {
		if (!_initDone) init();
		// calcualte damage
		var skillDmg = (float)((damageSkill) ? GameData.Instance.getSkillValue(damageSkill.Id, levelOffset, GameData.Instance.getSkills().DamageIncreaseUpgrade) : 0);
		
		return (damageSkill) ? _baseDmg + skillDmg : _baseDmg;
	}
	public float getDamageRadius(int levelOffset = 0) {
		if (!_initDone) init();
		var skillRadius = (float)((radiusSkill) ? GameData.Instance.getSkillValue(radiusSkill.Id, levelOffset, GameData.Instance.getSkills().RadiusIncreaseUpgrade) : 0f);
		
		return (radiusSkill) ? _baseDmgRadius + skillRadius : _baseDmgRadius;
	}

	protected virtual void Update() {
		if (lifeLineRenderer && Time.time - _lifeStart > 0) {
			// The ring radius grows with elapsed lifetime: halfway through a 2-second life with
			// radius 4, it is 2.
			var distance = ((Time.time - _lifeStart) / lifeTime) * dmgRadius;
			lifeLineRenderer.SetPositions(_movementHandler && _movementHandler.movementVector.HasValue ? Utils.getCirclePoints(_movementHandler.movementVector.Value, distance, _dmgCircleSegments) : Utils.getCirclePoints(transform.position, distance, _dmgCircleSegments));
			lifeLineRenderer.enabled = true;
		}

		// && binds before ||, so this means either a non-negative lifeTime that has elapsed, or
		// explodeOnDeath with a dead health handler; only active explosives detonate here.
		if (lifeTime >= 0 && Time.time - _lifeStart > lifeTime || (explodeOnDeath && _healthHandler && _healthHandler.isDead())) {
			if (_isActive) {
				explode();
			}
		}
		if (_isActive && _lineRenderer) {
			if (_lineRadius < dmgRadius) {
				// Grows by twice the radius per second, so it reaches full size after half a
				// second.
				_lineRadius += dmgRadius * Time.deltaTime * 2;
				_lineRadius = Mathf.Min(_lineRadius, dmgRadius);
			}
			_lineRenderer.SetPositions(_movementHandler && _movementHandler.movementVector.HasValue ? Utils.getCirclePoints(_movementHandler.movementVector.Value, _lineRadius, _dmgCircleSegments) : Utils.getCirclePoints(transform.position, _lineRadius, _dmgCircleSegments));
			_lineRenderer.enabled = true;
		}
	}

	public void reset() {
		_hasExploded = false;
		_lifeStart = Time.time;
		_lineRadius = 0;
        // Collision-triggered explosives stay inactive, neither timing out nor showing the damage
        // ring, until a collision activates them.
        if (triggerOnCollision) { _isActive = false; }
        else { _isActive = true; }
		if (_lineRenderer) _lineRenderer.enabled = false;
	}

	public void explode() {
		if (_hasExploded) return;

		_hasExploded = true;

		// screen shake =)
		if (cameraShakeStrength > 0) {
			GameObject.FindWithTag("MainCamera").GetComponent<CameraFollow>().shake(0.25f, cameraShakeStrength);
		}

		if (explodeEffect != PoolIds.POOLED_UNNASSIGNED) {
			var fx = ListConfig<PoolSpecs, PoolIds>.getFromPool(explodeEffect);
			if (fx != null) {
				// Lifted 0.2 units; with scaling on, radius 3 gives scale 6 to match the blast
				// diameter.
				fx.transform.position = transform.position + new Vector3(0, 0.2f, 0);
				if (scaleExplodeEffect) {
					fx.transform.localScale = new Vector3(1f, 1f, 1f) * dmgRadius * 2;
				}
			}
		}

		var objs = LevelInfo.Instance.getObjectsInArea(transform.position, dmgRadius);
		for (int i = 0; i < objs.Count; i++) {
			var obj = objs[i];
			// Objects without a health handler still get the status effect; others get it only if
			// their type is targeted.
			var affectObj = true;
			if (obj.healthHandler) {
				if (Utils.isHealthTypeInArray(obj.healthHandler.type, targetTypes)) {
					// Unlockable 3.2: Poison Resistance
					if (obj.obj.tag == "Player" && effect == StatusEffectIds.STATUS_POISONED) {
						if (GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveStunPoisonResistance.Id) > 0) {
							if (GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveStunPoisonResistance.Id) >= UnityEngine.Random.value) {
								if (soundEffect != SoundIds.SOUND_NONE) {
									AudioManager.Instance.playSound(soundEffect);
								}
								gameObject.SetActive(false);
								continue;
							}
						}
					}
					Vector3 dir = (obj.obj.transform.position - transform.position).normalized;
					var d = dmg;
					// Friendly targets take 1 minus friendlyFireReduction of the damage, so 0.25
					// leaves 75%.
					if (obj.healthHandler.type == HealthType.TYPE_FRIENDLY) {
						d *= 1 - friendlyFireReduction;
					}
					obj.healthHandler.getHit(dir * 1000f, d, DamageType.TYPE_DEFAULT, _owner);
				} else {
					affectObj = false;
				}
			}
			if (obj.statusEffectHandler && affectObj) {
				obj.statusEffectHandler.applyStatusEffect(effect, effectDuration, effectDps, _owner);
			}
		}
		if (soundEffect != SoundIds.SOUND_NONE) {
			AudioManager.Instance.playSound(soundEffect);
		}
		gameObject.SetActive(false);
	}

	public void assignOwner(GameObject owner) {
		_owner = owner;
	}

	/// <summary>
	/// Bullet hits detonate at once, whatever the flags or active state.
	/// </summary>
	public override void react(GameObject target) {
		explode();
	}

	protected virtual void OnCollisionEnter(Collision collision) {
		if (explodeOnCollision) { explode(); }
        // Only the first collision activates it and restarts the lifetime clock.
        if (triggerOnCollision && !_isActive) {
            _isActive = true;
            _lifeStart = Time.time;
        }
	}
}
