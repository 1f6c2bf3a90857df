/*
 * Adds player rules on top of the health handler: skill-based health, a shield, regeneration,
 * damage return and boss damage reduction, plus player hit and death visuals. Awake scales
 * maxHealth after the base class computes it and reads the passive skill values once. Before the
 * base applies damage, getHit adjusts it through damage return, boss reduction and the shield, and
 * it also plays the red tint and the under-attack voice. Update regenerates health by calling
 * getHit as a heal, drives the camera vignette from health and records the lowest health fraction
 * reached.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayerHealthHandler : HealthHandler
{
	public Image shieldFill;
	public int autoHealTickRate;
	
	public bool isBloodDeathEffectVisible;
    public float fatalDamage;
    public Collider bodyPosition;
    public ParticleSystem deathBloodEffect;
    public ParticleSystem deathBloodPuddle;
    public ParticleSystem hitBloodEffect;
    [HideInInspector]
    public Vector3 fatalDamageDirection;
	
    protected Material _material;

	/// <summary>
	/// Absorbs damage before health; it is set only in Awake and is not refilled by the code here.
	/// </summary>
	private float _shieldPoints;
	private float _shieldMax;
	private float _healTimestamp;
	private bool _soundPlayed;
	private bool _setBloodOnce;
	private bool _bloodPuddleStarted;
	private float _underAttackStamp;
	
	private float _passiveHealthRegenPercentage;
	private float _passiveReducedBossDamagePercentage;
	private float _passiveStunPoisonResistancePercentage;
	private float _passiveDamageReturnPercentage;
	
	private UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter _character;
	private VignetteCameraEffect _gameHitCameraEffect;
	private SkinnedMeshRenderer _playerRenderer;
	private float _hitEffectIntensity;

	protected override void Awake()
	{
        base.Awake();
		        
        // Scales the base result, e.g. 125 * 1.2 level modifier * (1 + 0.1 skill) = 165, truncated
        // to int.
        maxHealth = (int) ((maxHealth * GameData.Instance.getPlayerLevelModifier() * (1 + GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveIncreasedHealth.Id))));
		_health = maxHealth;
		fatalDamage = (maxHealth * 2);
		
		_healTimestamp = Time.time;
		if(GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveDamageAbsorbtion.Id) > 0)
		{
			shieldFill.fillAmount = 1;
			// Shield size is a fraction of the final maxHealth, e.g. 165 * 0.2 = 33 points.
			_shieldMax = maxHealth * GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveDamageAbsorbtion.Id);
			_shieldPoints = _shieldMax;
		}
		else
		{
			shieldFill.fillAmount = 0;
		}
		_soundPlayed = false;
		// Set far in the past so the under-attack voice can play on the very first hit.
		_underAttackStamp = -1000;

		// A null block turns off the base class tint, which checks for it; the player tints
		// _material directly instead.
		_materialBlock = null;
		_playerRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
		_character = GetComponent<UnityStandardAssets.Characters.ThirdPerson.ThirdPersonCharacter>();
		_gameHitCameraEffect = Camera.main.GetComponent<VignetteCameraEffect>();
		_hitEffectIntensity = 0;

		_material = _playerRenderer.GetComponentInChildren<Renderer>().material;
		
		_passiveHealthRegenPercentage = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveHealthRegeneration.Id);
		// Stored as a damage multiplier, so a skill value of 0.25 leaves 0.75 of boss damage.
		_passiveReducedBossDamagePercentage = 1f - GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveReduceBossDamage.Id);
		_passiveStunPoisonResistancePercentage = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveStunPoisonResistance.Id);
		_passiveDamageReturnPercentage = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveMeleeDamageReturn.Id);
	}

	protected override void Update()
	{
		base.Update();
		// Every autoHealTickRate seconds this heals maxHealth times the regen fraction, e.g. 165 *
		// 0.02 = 3.3. The amount is passed as negative damage so the base class clamp to maxHealth
		// applies.
		if(Time.time - _healTimestamp > autoHealTickRate)
		{
			float heal = _passiveHealthRegenPercentage;
			_healTimestamp = Time.time;
			if(heal > 0)
			{
				getHit(Vector3.zero, -maxHealth * heal, DamageType.TYPE_HEAL, null);
			}
		}
		if (isDead() == true)
		{
			// Runs every frame while dead, starting the puddle coroutine only once;
			// healthBarRoot must be assigned.
			healthBarRoot.SetActive(false);
			if (isBloodDeathEffectVisible == true)
			{
				deathBloodEffect.gameObject.SetActive(true);
				deathBloodEffect.transform.position = bodyPosition.transform.position;
				if (!_bloodPuddleStarted)
				{
					_bloodPuddleStarted = true;
					StartCoroutine(ShowBloodPuddle());
				}
			}
		}
		
		float hpPercent = _health / maxHealth;
		if (_hitEffectIntensity > 0)
		{
			_gameHitCameraEffect.intensity = _hitEffectIntensity;
		}
		else if(hpPercent < 0.3f)
		{
			_gameHitCameraEffect.intensity = 0.8f - hpPercent;
		}
		else
		{
			_gameHitCameraEffect.intensity = 0;
		}

		// The low-health voice plays at most once per object, because _soundPlayed is only cleared
		// in Awake.
		if(hpPercent < 0.2f && !_soundPlayed)
		{
			AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_LOW_HP);
			_soundPlayed = true;
		}

		CheckLowestHP();
	}

	private IEnumerator ShowBloodPuddle()
	{
		// A realtime wait lets the puddle appear even when time is scaled; its position is set
		// only the first time.
		yield return new WaitForSecondsRealtime(1.5f);
		deathBloodPuddle.time = 0;
		deathBloodPuddle.gameObject.SetActive(true);
		if (!_setBloodOnce)
		{
			Vector3 newPositionOfBlood;
			newPositionOfBlood.x = bodyPosition.transform.position.x;
			newPositionOfBlood.z = bodyPosition.transform.position.z;
			newPositionOfBlood.y = 0f;
			deathBloodPuddle.transform.position = newPositionOfBlood;
			_setBloodOnce = true;
		}
	}

	public void setHitEffectIntensity(float intensity)
	{
		_hitEffectIntensity = intensity;
	}

	public override void getHit(Vector3 force, float damage, DamageType type, GameObject attacker = null)
	{
		if (!enabled)
		{
			return;
		}

		fatalDamageDirection = force;
		
		// Damage return uses the incoming damage before boss reduction and the shield, and it hits
		// only attackers whose AttackHandler specs are melee.
		if(attacker != null && damage > 0)
		{
			if(GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveMeleeDamageReturn.Id) > 0)
			{
				AttackHandler handler = attacker.GetComponent<AttackHandler>();
				if (handler && handler.getSpecs().isMeleeAttack)
				{
					attacker.GetComponent<HealthHandler>().getHit(Vector3.zero, damage * _passiveDamageReturnPercentage, DamageType.TYPE_DEFAULT, gameObject);	
				}
			}
			
			if(GameData.Instance.getSkillLevel(GameData.Instance.getSkills().PassiveReduceBossDamage.Id) > 0)
			{
				EliteEnemyHandler plantHandler = attacker.GetComponent<EliteEnemyHandler>();
				BossAI bossHandler =  attacker.GetComponent<BossAI>();
				if(plantHandler || bossHandler)
				{
					damage *= _passiveReducedBossDamagePercentage;
				}
			}
		}

	   	// Example: with shield 30, damage 50 empties the shield and lets 20 through, while damage
	   	// 10 leaves the shield at 20 and lets nothing through.
	   	if (_shieldPoints > 0 && damage > 0)
	   	{
		   	_shieldPoints -= damage;
		   	if(_shieldPoints < 0)
		   	{
				damage = -_shieldPoints;
			   	_shieldPoints = 0;
		   	}
		   	else
		   	{
				damage = 0;
		   	}
		   	shieldFill.fillAmount = _shieldPoints / _shieldMax;
		}

		// The red tint applies only when alive and damage remains after the shield; ClearHitColor
		// starts on every call, heals included, and resets after 0.2 seconds.
		if (_health > 0 && damage > 0)
		{
			_material.SetColor("_HitColor", Color.red);
            hitBloodEffect.gameObject.SetActive(true);
            _character.m_Animator.SetFloat("Hit", 1f);
        }
        StartCoroutine(ClearHitColor());

        base.getHit(force, damage, type, attacker);

		// The under-attack voice plays at most every 10 seconds, and only above 20 percent health
		// or once the low-health line has played.
		if(Time.time - _underAttackStamp > 10f)
		{
			if(_health / maxHealth > 0.2f || _soundPlayed)
			{
				if (damage > 0)
				{
					AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_UNDER_ATTACK);
					_underAttackStamp = Time.time;
				}
			}
		}
	}

	private void CheckLowestHP()
	{
		// Stores the lowest health fraction reached in GameData.
		float lowestHealth = GameData.Instance.getLowestHealthPercentage();
		float currentHealth = _health / maxHealth;
		
		if (currentHealth < lowestHealth)
		{
			GameData.Instance.setLowestHealthPercentage(currentHealth);
		}
	}

	private IEnumerator ClearHitColor()
    {
	    yield return new WaitForSecondsRealtime(0.2f);	    
	    _character.m_Animator.SetFloat("Hit", 0f);
	    _material.SetColor("_HitColor", Color.white);
	    hitBloodEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resistance lowers the stagger odds: a resistance of 0.3 gives a 0.7 chance.
    /// </summary>
    protected override float getStaggerChance()
    {
	    return 1f - _passiveStunPoisonResistancePercentage;
    }
}
