/*
 * Tracks a character's hit points, applying both hits and heals through getHit and running
 * feedback and death. Awake computes maxHealth from base health, difficulty and a skill bonus,
 * then reset fills health. getHit accumulates damage for floating text, starts the hit tint and
 * bone shake, and clamps health between a settable minimum and maxHealth. When health reaches zero
 * and useGenericDeath is set, it calls kill. Update eases the bar fill and fades the tint back to
 * white, and LateUpdate decays the shake. Death callbacks registered before kill run once and are
 * then dropped, and subclasses can change stagger chance and extend getHit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class HealthHandler : MonoBehaviour, IResetable
{
    public HealthType type;
    public float healthBase;
    public bool healthScalesWithDifficulty;
    [Tooltip("This value will be calculated from minDifficultyHealth and maxDifficulty health based on current planet level.")]
    [HideInInspector]
    public int maxHealth;
    [Tooltip("Must be assigned if displayDamageText or hideBarAtFullHealth is true.")]
    public GameObject healthBarRoot;
    [Tooltip("Drag the filled image assigned as the health bar here.")]
    public Image healthbar;
    [Tooltip("If this sound is set, it will be played instead of the default bullet hit sound. !!Setting this to NONE will still play a sound!!")]
    public SoundIds bulletHitSound;
    [Tooltip("healthBarRoot must be assigned for this to work.")]
    public bool displayDamageText;
    [Tooltip("healthBarRoot must be assigned for this to work.")]
    public bool hideBarAtFullHealth;
    [Tooltip("If enabled, HealthHandler will set this object inactive and display deathEffect. If disabled, set this object inactive manually after isDead() returns true.")]
    public bool useGenericDeath;
    public PoolIds deathEffect;
    public float deathEffectScale = 1;
	public AttackedCallback attackedCallback;
	[Tooltip("Optional. This transform will be randomly rotated when character is hit.")]
	public Transform hitAnimationBone;
	public float hitRotationAmount;
	public Vector3 hitRotationAxis;

	private StatusEffectHandler _effectHandler;
	private List<SimpleCallback> _onDeathCallbacks;
	/// <summary>
	/// Damage summed since the last floating text, so several small hits add up until at least 1
	/// can be shown.
	/// </summary>
	float _damageCounter;
	float _lastShownCounterStamp;
	/// <summary>
	/// Displayed bar fill, eased toward the health ratio in Update; reset does not touch it, so the
	/// bar animates from whatever value it holds.
	/// </summary>
	float _healthFillAmount;
	protected float _health;
	protected float _hitRotation;
	


	[Tooltip("Set this if force should be applied to the hit body")]
	public Rigidbody affectedBody;
	public Skill healthIncreaseSkill;

	private bool _hasStarted;

	private float _hitEffectTimestamp;

	public Color hitColor;

	protected Color _color;
	protected Renderer _renderer;

	protected MaterialPropertyBlock _materialBlock;

	private int _colorId;

	private bool _godMode;
	/// <summary>
	/// Floor applied to health after every hit; it defaults to 0, and a positive value keeps getHit
	/// out of its death branch.
	/// </summary>
	private float _minHealth;

	protected virtual void Awake()
    {
		// Example: healthBase 100 with a difficulty multiplier of 1.25 gives 125, plus a skill
		// value of 20.7 truncated to 20 gives 145.
		maxHealth = getInitialHealth() + (int)getHealthIncreaseFromSkill();
		// reset runs before _renderer and _materialBlock are assigned, so its tint step is skipped
		// here.
		reset();
		_effectHandler = GetComponent<StatusEffectHandler>();
		_renderer = GetComponentInChildren<Renderer>();
		_colorId = Shader.PropertyToID("_HitColor");
		_color = Color.white;
		_materialBlock = new MaterialPropertyBlock();
	}

	void Start()
	{
		// isDead only reports death once this is set, so zero health before Start does not count
		// as dead.
		_hasStarted = true;

		if(LevelInfo.Instance != null)
		{
			LevelInfo.Instance.register(gameObject);
		}
	}

	public void addOnDeathCallback(SimpleCallback callback)
	{
		if(_onDeathCallbacks == null)
		{
			_onDeathCallbacks = new List<SimpleCallback>();
		}

		// Duplicate delegates are ignored, so a callback registered twice still runs once in kill.
		if(_onDeathCallbacks.Contains(callback))
		{
			return;
		}

		_onDeathCallbacks.Add(callback);
	}

	public void increaseMaxHealth(float modifier)
	{
		// Truncates the result, so 125 * 1.5 = 187.5 becomes 187; health is then refilled to the
		// new maximum.
		maxHealth = (int) (maxHealth * modifier);
		_health = maxHealth;
	}

	public void setMaxHealth(int health)
	{
		maxHealth = health;
		_health = maxHealth;
	}

	public int getInitialHealth()
	{
		float modifier = healthScalesWithDifficulty ? GameData.Instance.getHealthDifficultyMultiplier() : 1;
		return Mathf.RoundToInt(healthBase * modifier);
	}

	public bool playBulletHitSound()
	{
		// Returns false for SOUND_NONE to tell the caller that no sound was played here.
		if(bulletHitSound != SoundIds.SOUND_NONE)
		{
			AudioManager.Instance.playSound(bulletHitSound);
			return true;
		}

		return false;
	}

	public void reset()
	{
		_health = maxHealth;
		if(healthbar)
		{
			healthbar.fillAmount = 1f;
		}
		if(hideBarAtFullHealth)
		{
			if(healthBarRoot)
			{
				healthBarRoot.SetActive(false);
			}
			else
			{
				healthBarRoot.SetActive(true);
			}
		}
		// Clears pending floating-text damage so a reused object carries no leftover number.
		_damageCounter = 0;
		if (_renderer != null && _materialBlock != null)
		{
			_color = Color.white;
			_materialBlock.SetColor(_colorId, _color);
			_renderer.SetPropertyBlock(_materialBlock);
		}
	}

	public void setHealth(float health)
	{
		_health = health;
	}

	public float getHealth()
	{
		return _health;
	}

	public int getMaxHealth()
	{
		return maxHealth;
	}

	public float getHealthIncreaseFromSkill(int levelOffset = 0)
	{
		if(healthIncreaseSkill == null)
		{
			return 0;
		}
		return GameData.Instance.getSkillValue(healthIncreaseSkill.Id, levelOffset, GameData.Instance.getSkills().HealthIncreaseUpgrade);
	}

	public void setMinHealth(float minHealth)
	{
		_minHealth = minHealth;
	}

	public virtual void getHit(Vector3 force, float damage, DamageType type, GameObject attacker = null)
	{
        // Tint and bone shake start at most once per 0.25 seconds and never for poison; this runs
        // before the god mode check, so hits on an invulnerable object still flash.
        if (damage > 0 && Time.time - _hitEffectTimestamp > 0.25f)
        {
            if (type != DamageType.TYPE_POISON)
            {
                _color = hitColor;
                _hitRotation = hitRotationAmount;
                _hitEffectTimestamp = Time.time;
            }
        }
		if (_godMode)
		{
			damage = 0;
		}

		if (attackedCallback != null)
		{
			attackedCallback(attacker);
		}
		
		// Heals arrive as negative damage, so they are kept out of the counter.
		if(type != DamageType.TYPE_HEAL)
		{
			_damageCounter += damage;
		}
		
        // This checks health as it was before the current hit is subtracted.
        if (!isDead())
        {
            if (displayDamageText)
            {
                // Text needs at least 1 accumulated damage or a heal, 0.2 seconds since the last
                // text, and an assigned healthBarRoot. Otherwise damage keeps accumulating: three
                // hits of 0.4 sum to 1.2 and are shown as 1.
                if (_damageCounter >= 1f || type == DamageType.TYPE_HEAL)
                {
                    if (Time.time - _lastShownCounterStamp > 0.2f && healthBarRoot) 
                    {
                        GameObject floatingText = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_CANVAS_FLOATER_TEXT);
                        floatingText.transform.position = transform.position + Vector3.up;
                        TextFloatFade comp = floatingText.GetComponent<TextFloatFade>();
                        // The shown number is capped at the remaining health, so an overkill hit
                        // shows only what was left.
                        if (_damageCounter > _health)
                        {
                            comp.text.text = string.Empty + (int)_health;
                        }
                        else
                        {
                            comp.text.text = string.Empty + (int)_damageCounter;
                        }
                        switch (type)
                        {
                            case DamageType.TYPE_CRITICAL:
                                comp.text.fontSize = 80;
                                comp.text.color = Color.red;
                                break;
                            case DamageType.TYPE_FIRE:
                                comp.text.fontSize = 60;
                                comp.text.color = Color.yellow;
                                break;
                            case DamageType.TYPE_ELECTRIC:
                                comp.text.fontSize = 60;
                                comp.text.color = Color.blue;
                                break;
                            case DamageType.TYPE_POISON:
                                comp.text.fontSize = 60;
                                comp.text.color = Color.cyan;
                                break;
                            case DamageType.TYPE_HEAL:
                                comp.text.fontSize = 60;
                                comp.text.text = "+" + damage;
                                comp.text.color = Color.green;
                                break;
                            default:
                                comp.text.fontSize = 60;
                                comp.text.color = Color.white;
                                break;
                        }
                        _damageCounter = 0;
                        _lastShownCounterStamp = Time.time;
                    }
                }
            }
        }

		// Negative damage heals; the two clamps below keep health between _minHealth and
		// maxHealth, e.g. max 100, health 95 and a heal of 10 ends at 100.
		_health -= damage;

		if (_health > getMaxHealth())
		{
			_health = getMaxHealth();
		}

		if(_health < _minHealth)
		{
			_health = _minHealth;
		}

		// Stagger needs a StatusEffectHandler and a non-zero force, and its odds come from
		// getStaggerChance, which subclasses override.
		if (_effectHandler && force != Vector3.zero)
		{
			if (UnityEngine.Random.value <= getStaggerChance())
			{
				_effectHandler.applyStatusEffect(StatusEffectIds.STATUS_STAGGERED, 0.2f);
			}
		}

		if(_effectHandler && type == DamageType.TYPE_CHARGE)
		{
			_effectHandler.applyStatusEffect(StatusEffectIds.STATUS_STUNNED, 1);
		}
		
		// Health is pinned to 0 and the bar hidden; without useGenericDeath the object stays
		// active here.
		if (_health <= 0)
		{
			_health = 0;
			if(healthBarRoot)
			{
				healthBarRoot.gameObject.SetActive(false);
			}
			if (useGenericDeath)
			{
				kill();
			}	
		}
	}

	protected virtual float getStaggerChance()
	{
		return 0;
	}

	public bool hasTakenDamage()
    {
		return _health < maxHealth;
    }

	public void kill()
	{
		if (_onDeathCallbacks != null)
		{
			for (int i = 0; i < _onDeathCallbacks.Count; i++)
			{
				_onDeathCallbacks[i]();
			}
		}
		// The effect is placed at the object's x and z at height 0.1, and it is resized only when
		// the scale is not 1 and the effect has a ScaleableEffect.
		if(deathEffect != PoolIds.POOLED_UNNASSIGNED)
		{
			GameObject deathObj = ListConfig<PoolSpecs, PoolIds>.getFromPool(deathEffect);
			deathObj.transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
            if (deathEffectScale != 1)
            {
                ScaleableEffect scalable = deathObj.GetComponent<ScaleableEffect>();
                if (scalable)
                {
                    scalable.setScale(deathEffectScale);
				}
            }
		}
		// Callbacks are dropped after running, so a reused object must register them again.
		_onDeathCallbacks = null;
		gameObject.SetActive(false);
	}

	public bool isDead()
	{
		if (_health <= 0 && _hasStarted)
		{
			return true;
		}
		return false;
	}

	public void setGodMode(bool enable)
	{
		_godMode = enable;
	}

	protected virtual void Update()
	{
		if (healthbar)
		{
			// Closes the gap to the health ratio at a rate of 4 per second. At 60 fps each frame
			// covers about 6.7 percent of the gap, so going from 1.0 toward 0.5 the first frame
			// lands near 0.967.
			_healthFillAmount -= (_healthFillAmount - (_health / (float)maxHealth)) * (Time.deltaTime * 4);
			_healthFillAmount = Mathf.Clamp(_healthFillAmount, 0F, 1F);
			healthbar.fillAmount = _healthFillAmount;
		}
		// Each channel brightens by 2 per second, so a black hitColor is back to white after 0.5
		// seconds.
		if (_color.r < 1 || _color.g < 1 || _color.b < 1)
		{
			_color.r = Mathf.Min(1, _color.r + (Time.deltaTime * 2));
			_color.g = Mathf.Min(1, _color.g + (Time.deltaTime * 2));
			_color.b = Mathf.Min(1, _color.b + (Time.deltaTime * 2));
			_color.a = 1;
			if (_materialBlock != null && _renderer != null)
			{
				_materialBlock.SetColor(_colorId, _color);
				_renderer.SetPropertyBlock(_materialBlock);
			}
		}
	}

	void LateUpdate()
	{
		// The shake decays on unscaled time, so it settles even when time is slowed or paused.
		_hitRotation = Mathf.Lerp(_hitRotation, 0F, Time.unscaledDeltaTime * 5F);
		// Rotation is added after animation each frame, and it is skipped while stunned or
		// staggered. When hitAnimationBone is set, the object must have a StatusEffectHandler
		// because _effectHandler is read without a null check.
		if (hitAnimationBone != null && !_effectHandler.isEffectActive(StatusEffectIds.STATUS_STUNNED) && !_effectHandler.isEffectActive(StatusEffectIds.STATUS_STAGGERED))
		{
			hitAnimationBone.Rotate((hitRotationAxis.x * _hitRotation), (hitRotationAxis.y * _hitRotation), (hitRotationAxis.z * _hitRotation));
		}
	}

	void OnDestroy()
	{
		// Undoes the registration made in Start.
		if(LevelInfo.Instance)
		{
			LevelInfo.Instance.remove(gameObject);
		}
	}
}
