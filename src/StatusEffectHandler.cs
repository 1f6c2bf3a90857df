/*
 * Applies timed status effects, such as stun, stagger or damage over time, to an object. Each
 * StatusEffect keeps its own expiry and damage rate. applyStatusEffect looks up the effect by id
 * and starts it; Update deals damage each frame while the effect is active, and on expiry hides
 * its visual and calls effectEnded once. Stun and stagger disable the attack, movement and AI
 * components until neither is active, and reset ends every effect and re-enables them.
 */
using UnityEngine;

[System.Serializable]
public class StatusEffect {
	public StatusEffectIds id;
	public GameObject effectPrefab;
	public DamageType damageType;
	[Range(0,1)]
	[Tooltip("Reduces dps and duration")]
	public float resistance = 0f;
	public Vector3 offset;

	/// <summary>
	/// The Time.time at which the effect expires; isActive is true before it.
	/// </summary>
	private float _timestamp = 0;
	private float _dps = 0;

	[HideInInspector]
	public GameObject effect;
	[HideInInspector]
	public bool shouldFinish = false;
	public bool isActive() {
		return (Time.time < _timestamp);
	}
	/// <summary>
	/// Keeps the stronger damage rate unless the effect had expired, and only ever extends the
	/// expiry, never shortens it. Resistance cuts the duration: 4 seconds at 0.25 resistance lasts
	/// 3. shouldFinish marks that the expiry still needs handling.
	/// </summary>
	public void start(float duration, float dps) {
		if (dps > _dps || !isActive()) {
			_dps = dps;
		}
		if (_timestamp < Time.time + duration * (1f - resistance)) {
			_timestamp = Time.time + duration * (1f - resistance);
		}
		shouldFinish = true;
	}
	public void end() {
		_timestamp = 0;
		// A rate of -1 lets any later start take its new rate.
		_dps = -1;
	}
	/// <summary>
	/// Resistance also cuts the damage: a rate of 10 at 0.25 resistance gives 7.5 per second.
	/// </summary>
	public float getTotalDps() {
		return _dps * (1f - resistance);
	}
}

public class StatusEffectHandler : MonoBehaviour, IResetable {

	public StatusEffect[] effects;
	private AttackHandler attackHandler;
	private MovementHandler movementHandler;
	private HealthHandler healthHandler;
	private AIHandler aiHandler;

	/// <summary>
	/// Shared by all effects, so the attacker from the latest applyStatusEffect call is credited
	/// with damage from every active effect.
	/// </summary>
	GameObject _attacker;

	void Start () {
		attackHandler = GetComponent<AttackHandler>();
		movementHandler = GetComponent<MovementHandler>();
		aiHandler = GetComponent<AIHandler>();
		healthHandler = GetComponent<HealthHandler>();
	}

	/// <summary>
	/// Creates each effect's visual as a hidden child at its offset.
	/// </summary>
	void Awake() {
		foreach (StatusEffect s in effects) {
			if (s.effectPrefab) {
				s.effect = Instantiate(s.effectPrefab, Vector3.zero, Quaternion.LookRotation(Vector3.up));
				s.effect.transform.SetParent(transform, false);
				s.effect.transform.localPosition = s.offset;
				s.effect.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The first match wins; an unknown id returns null.
	/// </summary>
	public StatusEffect getEffect(StatusEffectIds id) {
		foreach (StatusEffect s in effects) {
			if (s.id == id) {
				return s;
			}
		}
		return null;
	}

	public void applyStatusEffect(StatusEffectIds id, float duration, float dps = 0f, GameObject attacker = null) {
		_attacker = attacker;
		StatusEffect status = getEffect(id);
		if (status == null) {
			return;
		}
		if (status.effect) {
			status.effect.SetActive(true);
		}
		status.start(duration, dps);
		// Stun and stagger also stop any running attack coroutines and the AI animation.
		switch (status.id) {
		case StatusEffectIds.STATUS_STUNNED:
		case StatusEffectIds.STATUS_STAGGERED:
			if (attackHandler) {
				attackHandler.enabled = false;
				attackHandler.StopAllCoroutines();
			}
			if (movementHandler) {
				movementHandler.enabled = false;
			}
			if (aiHandler) {
				aiHandler.stopAnimation();
				aiHandler.enabled = false;
			}
			break;
		}
	}

	public bool isEffectActive(StatusEffectIds id) {
		StatusEffect status = getEffect(id);
		if (status == null) {
			return false;
		}
		return (status.isActive());
	}

	public bool hasActiveEffect() {
		foreach (StatusEffect s in effects) {
			if (s.isActive()) {
				return true;
			}
		}
		return false;
	}

	public void effectEnded(StatusEffectIds effect) {
		switch (effect) {
		case StatusEffectIds.STATUS_STUNNED:
		case StatusEffectIds.STATUS_STAGGERED:
			// The components come back only when neither stun nor stagger is still active.
			if (isEffectActive(StatusEffectIds.STATUS_STUNNED) || isEffectActive(StatusEffectIds.STATUS_STAGGERED)) {
				break;
			}
			if (attackHandler) {
				attackHandler.enabled = true;
			}
			if (movementHandler) {
				movementHandler.enabled = true;
			}
			if (aiHandler) {
				aiHandler.enabled = true;
			}
			break;
		}
	}

	/// <summary>
	/// Death ends every effect, so the expiry branch then hides the visuals and runs effectEnded.
	/// An active effect deals its rate times the frame time: 7.5 per second over a 0.02 s frame is
	/// 0.15.
	/// </summary>
	void Update() {
		foreach (StatusEffect s in effects) {
			if (healthHandler && healthHandler.isDead()) {
				s.end();
			}
			if (s.isActive()) {
				float dps = s.getTotalDps();
				if (healthHandler && dps > 0) {
					healthHandler.getHit(Vector3.zero, dps * Time.deltaTime, s.damageType, _attacker);
				}
			} else {
				if (s.shouldFinish) {
					s.shouldFinish = false;
					if (s.effect) {
						s.effect.SetActive(false);
					}
					effectEnded(s.id);
				}
			}
		}
	}

	/// <summary>
	/// Ends and hides each effect without waiting for Update, and re-enables the components.
	/// </summary>
	public void reset() {
		foreach (StatusEffect s in effects) {
			s.end();
			s.shouldFinish = false;
			if (s.effect) {
				s.effect.SetActive(false);
			}
			effectEnded(s.id);
		}
	}
}
