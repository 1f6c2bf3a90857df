/*
 * Base behaviour for a unit's weapon. It keeps one target, and each frame it checks that the
 * cooldown has passed, the target is in range and the aim angle is small enough; it then plays the
 * attack clip, starts a delayed hit coroutine and stamps the time. _attackStamp drives both
 * isFiring (the cooldown) and isAttacking (the clip length). LateUpdate turns rotatedTransform
 * toward the target during an attack, or at all times when keepRotated is set. Start must run
 * before Update, since it loads _specs through equipWeapon and derives the clip timings and
 * dmgModifier.
 */
using System.Collections;
using UnityEngine;
using ExtentionMethods;


public abstract class AttackHandler : MonoBehaviour, IResetable
{
	public WeaponIds weaponId;
	/// <summary>
	/// Weapon stats for this handler; equipWeapon may hold a private copy so that range bonuses
	/// stay local.
	/// </summary>
	protected WeaponSpecs _specs;

    public float damageBase;
    public bool damageScalesWithDifficulty;

    [HideInInspector]
    [Tooltip("Used to increase damage. Mostly used to increase damage for different skills but can be also used to adjust damage values for different enemies without having to create a new weapon profile if the other stats are the same.")]
    public float dmgModifier;

    [Tooltip("How long is interval between attacks")]
    public float attackIntervalModifier = 1f;


    protected float _attackStamp;
	protected Animation _animation;
    /// <summary>
    /// Facing direction that LateUpdate writes to rotatedTransform; it turns step by step when
    /// maxAngleDelta is not negative.
    /// </summary>
    protected Vector3 _localForward;

	protected GameObject _attackTarget;
    protected MovementHandler _targetMovementHandler;
    private AttackTarget _targetAttackTarget;
	/// <summary>
	/// Together with _contactDelay this stays 0 when no clip can be played, so isAttacking is false
	/// and the hit coroutine waits zero seconds.
	/// </summary>
	protected float _attackDuration;
	protected float _contactDelay;
    /// <summary>
    /// Horizontal half-sizes of the two colliders, added to the weapon range in isInAttackRange.
    /// </summary>
    private float _attackTargetColliderRadius;
    private float _selfColliderRadius;
   

    /// <summary>
    /// A value of -1 means no attack was tried this frame; Update sets it before
    /// isAllowedAttackAngle reads it.
    /// </summary>
    protected float _currentAttackAngle;
    private Collider _collider;

    [HideInInspector]
    public SimpleCallback attackCallback; // A callback optional for a subclass to assign. The selection of an attack target or execution of an attack does not guarantee a callback.

    [Tooltip("Optional animation to play.")]
	public AnimationClip attackAnimation;
    public float attackAnimationSpeed = 1f;
    [Tooltip("How long should the attack animation be played until the actual attack happens")]
    [Range(0f, 1f)]
    public float attackContactDelay;

    [Tooltip("The object we should rotate towards the target we are attacking")]
    public Transform rotatedTransform;
    [Tooltip("If true, we'll keep ourselves rotated towards the target even if we are not attacking.")]
    public bool keepRotated;
    [Tooltip("How much we can rotate in a second. Melee attacks should be -1 or there'll be some strange behaviour")]
    public float maxAngleDelta;
    [Tooltip("If true, we'll attempt to rotate towards the position where target will be when our attack would hit. Only for ranged attacks.")]
    public bool accountForTargetMovement;
    [Tooltip("If true, attack animation will not be reset when new attack is started.")]
    public bool attackIsLooping;

    public bool preventAttacks;
    public bool allowAttack = true;

    private bool _forceFire;
    public SoundIds attackSound;

    public Skill damageIncreaseSkill;
    public Skill rangeIncreaseSkill;
    
	// Use this for initialization
	protected virtual void Start ()
    {
        _collider = GetComponent<Collider>();
        _selfColliderRadius = _collider.bounds.extents.x;

        _forceFire = false;

        _animation = GetComponentInChildren<Animation>();
		if (attackAnimation != null && _animation == null)
		{
			Debug.LogWarning("Attack animation is set but cannot be played as the Animation component is missing.");
		}

        // Stamping now makes the first attack wait one full cooldown after spawning.
        _attackStamp = Time.time;
        // equipWeapon writes the range with the skill bonus into _specs, so range must be read
        // after this call.
        equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId));

        if (rotatedTransform != null)
            _localForward = rotatedTransform.forward;

        if (accountForTargetMovement && _specs.isMeleeAttack)
        {
            Debug.Log("Can't account for target movement when using melee attacks");
            accountForTargetMovement = false;
        }

        if (attackAnimation && _animation != null)
        {
            _animation[attackAnimation.name].speed = attackAnimationSpeed;
            // Clip time is scaled by playback speed: a 2 s clip at speed 2 lasts 1 s, and with
            // attackContactDelay 0.5 the hit lands 0.5 s into it.
            _attackDuration = _animation[attackAnimation.name].length / attackAnimationSpeed;
            _contactDelay = _attackDuration * attackContactDelay;
        }

        // Overwrites any dmgModifier set before Start with damageBase, multiplied by the
        // difficulty multiplier when damageScalesWithDifficulty is set.
        float scale = damageScalesWithDifficulty ? GameData.Instance.getDamageDifficultyMultiplier() : 1f;
        dmgModifier = damageBase * scale;
    }

    public virtual void reset()
    {
        // Moves the last-attack time to before the game start, so the cooldown is measured from
        // there rather than from the last real attack.
        _attackStamp = -1f;
        preventAttacks = false;
        setTarget(null);
    }

    public float getAttackTimestamp()
    {
        return _attackStamp;
    }

    public float getCurrentAngle()
    {
        return _currentAttackAngle;
    }

    protected virtual float getFirerateModifier()
    {
        return attackIntervalModifier;
    }

    public virtual void enemyKilled()
    {
        
    }

    public virtual void enemyHit()
    {
        
    }

    public Vector3 getLocalForward()
    {
        return _localForward;
    }

    protected virtual void Update()
    {
        if (_attackTarget && !_attackTarget.activeSelf) // Since callbacks can't notify us abut a destroyed target, we need to check for it ourselves.
        {
            setTarget(null);
        }

		// Reset every frame so that a stale angle from an earlier attempt never lets
		// isAllowedAttackAngle pass.
		_currentAttackAngle = -1f;

        if (!preventAttacks && !isFiring())
        {
            // Parsed as (in range and allowed) or forced; a forced shot skips the range and
            // allowAttack checks but still needs the cooldown and preventAttacks to allow it.
            if (isInAttackRange() && allowAttack || _forceFire)
            {
                _forceFire = false;
                _currentAttackAngle = 0;
                if (rotatedTransform)
                {
                    // The angle is measured on the XZ plane only, between the target direction and
                    // the current facing, in degrees from 0 to 180; without rotatedTransform it
                    // stays 0 and always passes.
                    Vector2 targetDir = new Vector2(_attackTarget.transform.position.x - rotatedTransform.position.x, _attackTarget.transform.position.z - rotatedTransform.position.z);
                    _currentAttackAngle = Vector2.Angle(targetDir, new Vector2(rotatedTransform.forward.x, rotatedTransform.forward.z));
                }
                
                if (isAllowedAttackAngle())
                {
                    if (attackAnimation && _animation != null)
                    {
                        if (!attackIsLooping)
                            _animation[attackAnimation.name].time = 0;
                        _animation.Play(attackAnimation.name);
                    }

                    StartCoroutine(delayedAttack());
                    _attackStamp = Time.time;

                    playAttackSound();
                }
            }
        }
    }

    public void forceFire()
    {
        _forceFire = true;
    }

    public bool isAllowedAttackAngle()
    {
        // Ranged weapons need the facing within 2.5 degrees, while melee accepts anything under
        // 90. At 30 degrees a melee unit attacks, and a ranged one waits for LateUpdate to turn it
        // further.
        if (_currentAttackAngle < 0f)
            return false;
        return _currentAttackAngle < 2.5f || _specs.isMeleeAttack && _currentAttackAngle < 90;
    }

    protected virtual void playAttackSound()
    {
        AudioManager.Instance.playSound(attackSound);
    }

    void LateUpdate()
    {
        if (rotatedTransform && _attackTarget)
        {
            if (isAttacking() || keepRotated)
            {
                Vector3 direction = (_attackTarget.transform.position - rotatedTransform.position).normalized;
                if (accountForTargetMovement && _targetMovementHandler != null)
                {
                }

                // A negative maxAngleDelta snaps the facing to the full 3D direction. Otherwise
                // the direction is flattened and turned at most maxAngleDelta degrees per second;
                // for example, 90 at 60 frames per second is 1.5 degrees a frame.
                if (maxAngleDelta < 0)
                    _localForward = direction;
                else
                {
                    direction.y = 0;
                    _localForward = Vector3.RotateTowards(_localForward, direction, Mathf.Deg2Rad * Time.deltaTime * maxAngleDelta, 0f);
                }

                rotatedTransform.forward = _localForward;
            }
        }
    }

    public virtual void setTarget(GameObject target)
	{
		_attackTarget = target;
        // A non-null target must carry a Collider, whose horizontal extent is cached for
        // isInAttackRange; on null the cached values are left unchanged.
        if (target != null)
        {
            _attackTargetColliderRadius = _attackTarget.GetComponent<Collider>().bounds.extents.x;
            _targetMovementHandler = target.GetComponent<MovementHandler>();
            _targetAttackTarget = target.GetComponent<AttackTarget>();
        }

        if (rotatedTransform)
        {
            // Restarting from the current facing keeps rate-limited turning from jumping back to
            // an older direction.
            _localForward = rotatedTransform.forward;
        }
	}

    public GameObject getClosestTarget()
    {
        if (LevelInfo.Instance != null)
        {
            // Hostile objects are searched first, within weapon range and from the collider
            // center; neutral ones are searched only when no hostile is found.
            GameObject obj = LevelInfo.Instance.findClosestPriorityAdjusted(_collider.bounds.center, true, HealthType.TYPE_HOSTILE, getRange());
            if (obj == null)
                obj = LevelInfo.Instance.findClosestPriorityAdjusted(_collider.bounds.center, true, HealthType.TYPE_NEUTRAL, getRange());
            return obj;
        }

        return null;
    }

    public void setClosestTarget()
    {
        setTarget(getClosestTarget());
    }

	public virtual GameObject getTarget()
	{
		return _attackTarget;
	}

    public WeaponSpecs getSpecs()
    {
        if (_specs == null)
            _specs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId);
        return _specs;
    }

	public virtual void equipWeapon(WeaponSpecs specs)
	{
        weaponId = specs.id;
        // A range skill's bonus goes on a copy, so the shared config specs keep their range.
        _specs = rangeIncreaseSkill != null ? specs.copy() : specs;
        // The bonus is added to the config range, not the current one, so equipping the same specs
        // again does not stack it. Without a range skill the bonus is 0, and the shared range is
        // written back unchanged.
        setRange(specs.range + getRangeIncreaseFromSkill());
	}

	public virtual IEnumerator delayedAttack()
	{
		yield return new WaitForSeconds(_contactDelay);
        if (_attackTarget)
        {
            // The target may have moved during the wait. The hit lands only within 1.5 times the
            // range, for example under 15 units for range 10, and the target must have a
            // HealthHandler.
            if (Vector3.Distance(_attackTarget.transform.position, transform.position) < _specs.range * 1.5f)
            {
                // Damage is (base weapon damage + skill bonus) * dmgModifier; for example, (10 +
                // 2) * 1.5 = 18.
                _attackTarget.GetComponent<HealthHandler>().getHit(Vector3.zero, (_specs.getDmgValue() + getDamageIncreaseFromSkill()) * dmgModifier, _specs.damageType, gameObject);
            }

            if (attackCallback != null)
            {
                attackCallback();
            }
        }
	}

	public virtual bool isAttacking()
	{
        if (_attackTarget == null)
            return false;
        // True for the length of the attack clip after the stamp; LateUpdate uses it to keep
        // aiming during an attack.
        return Time.time - _attackStamp < _attackDuration;
	}

	public virtual bool isReloading()
	{
		return false;
	}

    public bool isFiring()
    {
        // The cooldown is firerate times the firerate modifier: firerate 0.5 with modifier 2
        // allows one attack per second.
        return Time.time - _attackStamp < _specs.firerate * getFirerateModifier();
    }

	public virtual float getRange()
	{
		return _specs.range;
	}

    public void setRange(float range)
    {
        _specs.range = range;
    }

    public float getRangeIncreaseFromSkill(int levelOffset = 0)
    {
        if (rangeIncreaseSkill == null)
            return 0;
        return GameData.Instance.getSkillValue(rangeIncreaseSkill.Id, levelOffset, GameData.Instance.getSkills().RangeIncreaseUpgrade);
    }

    public float getDamageIncreaseFromSkill(int levelOffset = 0)
    {
        if (damageIncreaseSkill == null)
            return 0;
        return GameData.Instance.getSkillValue(damageIncreaseSkill.Id, levelOffset, GameData.Instance.getSkills().DamageIncreaseUpgrade);
    }

	public virtual bool isInAttackRange()
	{
        if (_attackTarget == null)
            return false;
        // Range is measured between transform centers and widened by both collider extents: range
        // 2 with radii 0.5 and 0.5 reaches 3 units.
        return Vector3.Distance(transform.position, _attackTarget.transform.position) < _specs.range + _attackTargetColliderRadius + _selfColliderRadius;
    }

    public virtual bool isTargetingAllowed()
    {
        if (preventAttacks)
            return false;
        return true;
    }

    public bool isZeroPriority()
    {
        return _targetAttackTarget == null || _targetAttackTarget.defaultPriority == 0;
    }

    private void onDestroy()
    {
        StopAllCoroutines();
    }
}
