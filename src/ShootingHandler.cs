/*
 * Fires pooled projectiles for a ranged weapon, and manages either a clip with reloads or, when
 * isOverheatSystemAvaible is set, heat kept by an OverheatHandler. equipWeapon and reset copy the
 * weapon specs into local fields. delayedAttack, which overrides the base attack coroutine, either
 * starts a reload or calls createBullet to spawn, damage and aim each bullet. Update advances the
 * reload and its indicator, drives the SpecialShootingHandler charge and countdown when the weapon
 * has a special mode, places the targeting marker and starts auto-reloads. Object targets and
 * fixed aim points exclude each other through the two setTarget overloads.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

[System.Serializable]
public class ShootingHandler : AttackHandler {

	[Tooltip("Optional spawn position for the bullets. By default bullets will be fired in front of the object this script is assiged to.")]
	public Transform bulletSpawn;
	[Tooltip("Optional spawn position for the bullets for short distanse. By default bullets will be fired in front of the object this script is assiged to.")]
	public Transform bulletSpawnShort;
	[Tooltip("For multiple bullet spawns, changed with every shot.")]
	public Transform[] bulletSpawns;
	public Transform FlamethrowerViewfinder;
	[Tooltip("Optional. Must be filled image")]
	public Image reloadIndicator;
	public GameObject reloadIndicatorBase;
	[Tooltip("Optional. An indicator to show under the target enemy")]
	public GameObject targetingIndicatorPrefab;
	[Tooltip("Shoot in the direction our barrel is pointing instead of setting our target as bullet target")]
	public bool shootForward = false;
	[Tooltip("If true weapon use overheat system instead clip and reload")]
	public bool isOverheatSystemAvaible = false;

	/// <summary>
	/// Zero or negative disables auto-reload, because the check in Update only runs when this is
	/// above zero.
	/// </summary>
	[Tooltip("If clip < 50% and time since last attack is longer than this, reload")]
	public float autoReloadAfterSeconds = -1f;
	/// <summary>
	/// Fetched in Start only when the overheat system is on; the overheat branches use it directly,
	/// so the component must be on the same object whenever the flag is set.
	/// </summary>
	protected OverheatHandler _overheatHandler;
	protected SpecialShootingHandler _specialShootingHandler;

	private bool _isWeaponWithMuzzleFlash;
	private GameObject _weaponMuzzleFlash;
	public string _weaponMuzzleFlashPath;
	public float _weaponMuzzleFlashTime;

	private bool _isWeaponSpecialModeAvaible;
	private bool _isReloading = false;
	private int _ammo;
	private float _bulletForce;
	/// <summary>
	/// Time.time when the current reload began; reset sets it to -1.
	/// </summary>
	private float _reloadStamp = 0;
	protected float _spreadOfFire;
	/// <summary>
	/// Captured from getReloadTime when a reload starts, so a subclass value holds for the whole
	/// reload.
	/// </summary>
	protected float _reloadTime;
	/// <summary>
	/// Next slot in bulletSpawns to fire from, cycled in createBullet.
	/// </summary>
	private int _bulletSpawnIndex;
	private int _nrOfBullets;

	private GameObject _targetingIndicator;
	private Collider _targetCollider;
	/// <summary>
	/// Last object the marker was placed on; a change of object triggers the scale pop-in.
	/// </summary>
	private GameObject _previousTarget;

	/// <summary>
	/// Fixed world point to shoot at; Vector3.zero means none, so a point exactly at the world
	/// origin counts as no point.
	/// </summary>
	protected Vector3 _attackTargetPosition;

	protected override void Start() {
		if (isOverheatSystemAvaible) {
			_overheatHandler = GetComponent<OverheatHandler>();
		}
		base.Start ();
		// Loads the specs for weaponId and copies them into the clip, force, spread, muzzle flash
		// and special-mode fields.
		equipWeapon(ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId));
		if (_specs.isMeleeAttack) {
			Debug.LogError("Assigned a melee attack for a ranged attack handler!");
		}
		if (targetingIndicatorPrefab) {
			// One marker per shooter, created hidden and shown by Update when there is something
			// to mark.
			_targetingIndicator = Instantiate(targetingIndicatorPrefab);
			_targetingIndicator.SetActive(false);
		}
		_bulletSpawnIndex = 0;
	}

	/// <summary>
	/// Restores a full clip and the spec-derived values without creating a new muzzle flash; the
	/// flash reference is dropped, so no flash plays until equipWeapon runs again.
	/// </summary>
	public override void reset () {
		base.reset ();
		if (_specs != null) {
			_ammo = _specs.clipSize;
			_bulletForce = _specs.bulletForce;
			_nrOfBullets = _specs.nrOfBullets;
			_spreadOfFire = _specs.spreadOfFire;

			_isWeaponWithMuzzleFlash = _specs.isWeaponWithMuzzleFlash;
			_weaponMuzzleFlashPath = _specs.muzzleFlashPath;
			_weaponMuzzleFlashTime = _specs.muzzleFlashTime;
			_weaponMuzzleFlash = null;

			_isWeaponSpecialModeAvaible = _specs.isSpecialModeActive;
		}
		// Uses the flag from the current specs, or keeps the previous value when _specs is null.
		if (_isWeaponSpecialModeAvaible) {
			_specialShootingHandler = GetComponent<SpecialShootingHandler>();
			_specialShootingHandler.Initialization(_specs);
		}
		if (reloadIndicator) {
			reloadIndicator.fillAmount = 1;
		}
		// A negative stamp together with the cleared flag leaves no reload in progress.
		_reloadStamp = -1;
		_isReloading = false;
	}

	/// <summary>
	/// Places the marker at the bottom centre of the collider bounds and sizes it from the smaller
	/// of their width and height; without a collider it sits at the target's pivot with scale 0.2.
	/// Example: bounds 1.5 wide and 3 tall give 1.5 / 7.5 = 0.2. When the target changes, the
	/// marker starts at twice that scale and iTween shrinks it over half a second.
	/// </summary>
	private void setTargetingIndicator(GameObject target, Collider targetCollider) {
		float scale = 0.2f; //default
		_targetingIndicator.SetActive(true);
		Vector3 pos = target.transform.position;
		if (targetCollider) {
			pos = targetCollider.bounds.center + Vector3.down * targetCollider.bounds.extents.y;
			scale = Mathf.Min(targetCollider.bounds.size.x, targetCollider.bounds.size.y) / 7.5f;
		}
		_targetingIndicator.transform.position = pos;
		if (_previousTarget != target) {
			_previousTarget = target;
			_targetingIndicator.transform.localScale = Vector3.one * scale * 2;
			iTween.ScaleTo(_targetingIndicator, Vector3.one * scale, 0.5f);
		}
	}

	protected override void Update () {
		base.Update ();
		// While reloading, the bar shows elapsed time over reload time; otherwise it shows the
		// share of the clip left, so 3 of 12 rounds gives 0.25. The reload completes on the first
		// frame past _reloadTime.
		if (_isReloading) {
			if (reloadIndicator) {
				reloadIndicator.fillAmount = Mathf.Clamp((Time.time - _reloadStamp) / _reloadTime, 0, 1);
			}
			if (Time.time - _reloadStamp > _reloadTime) {
				weaponReloaded();
			}
		} else {
			if (reloadIndicator) {
				reloadIndicator.fillAmount = Mathf.Clamp((float)_ammo / (float)_specs.clipSize, 0, 1);
			}
		}
		// Each second of special mode counts one unit off its duration; outside special mode the
		// charge drains once per TimeToDischarge seconds since the last charge or drain.
		if (_isWeaponSpecialModeAvaible) {
			if (_specialShootingHandler.IsWeaponInSpecialMode) {
				if (Time.time - _specialShootingHandler.WeaponSpecialShootTimeStamp >= 1f) {
					_specialShootingHandler.CountdownDurationOfWeaponSpecialShoot();
				}
			}
			if (!_specialShootingHandler.IsWeaponInSpecialMode) {
				if (Time.time - _specialShootingHandler.TimeStampOfDischarge >= _specialShootingHandler.TimeToDischarge) {
					_specialShootingHandler.DischargeSpecialAttack();
				}
			}
		}
		// Marker priority: first the current attack target, then, in stick-plus-attack-button
		// controls, the closest enemy while targeting is allowed and the weapon is not firing;
		// otherwise the marker is hidden.
		if (_targetingIndicator) {
			if (_attackTarget != null) {
				setTargetingIndicator(_attackTarget, _targetCollider);
			} else if (GameData.Instance.getControlsType() == ControlsType.CONTROLS_STICK_ATTACK_BUTTON &&
				isTargetingAllowed() && !isFiring()) {
				GameObject closestEnemy = getClosestTarget();
				if (closestEnemy) {
					setTargetingIndicator(closestEnemy, closestEnemy.GetComponent<Collider>());
				} else {
					_targetingIndicator.SetActive(false);
				}
			} else {
				// Forgetting a deactivated target makes the pop-in play again if the same object
				// comes back.
				if (_previousTarget && !_previousTarget.activeSelf) {
					_previousTarget = null;
				}
				_targetingIndicator.SetActive(false);
			}
		}
		if (!_isReloading) {
			if (autoReloadAfterSeconds > 0) {
				// Integer half of the clip: a clip of 7 gives 3, so a reload starts at 2 or fewer
				// rounds once autoReloadAfterSeconds have passed since the last attack stamp.
				if ((Time.time - _attackStamp > autoReloadAfterSeconds && _ammo < _specs.clipSize / 2)) {
					startReload();
				}
			}
		}
	}

	/// <summary>
	/// Clearing the fixed aim point first lets an object target take priority in createBullet; a
	/// null target also hides the marker.
	/// </summary>
	public override void setTarget(GameObject target) {
		_attackTargetPosition = Vector3.zero;
		base.setTarget(target);
		if (target != null) {
			_targetCollider = target.GetComponent<Collider>();
		} else {
			_targetCollider = null;
			if (_targetingIndicator != null) {
				_targetingIndicator.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Order matters: setTarget(null) zeroes _attackTargetPosition, so the point must be stored
	/// after that call.
	/// </summary>
	public void setTarget(Vector3 target) {
		setTarget(null);
		_attackTargetPosition = target;
	}

	/// <summary>
	/// Silences shot sounds while a reload is running.
	/// </summary>
	protected override void playAttackSound() {
		if (!_isReloading) {
			base.playAttackSound ();
		}
	}

	/// <summary>
	/// Resets to a full clip and copies the spec values. The muzzle flash is loaded from Resources
	/// by path and parented to bulletSpawn with zero local offset and rotation, so it follows that
	/// spawn. The special-mode and overheat handlers are re-initialised from the new specs.
	/// </summary>
	public override void equipWeapon(WeaponSpecs specs) {
		base.equipWeapon(specs);
		_isReloading = false;
		if (reloadIndicatorBase && !isOverheatSystemAvaible) {
			reloadIndicatorBase.SetActive(true);
		}
		_bulletForce = specs.bulletForce;
		_spreadOfFire = specs.spreadOfFire;
		_nrOfBullets = _specs.nrOfBullets;
		_ammo = specs.clipSize;

		_isWeaponWithMuzzleFlash = _specs.isWeaponWithMuzzleFlash;
		if (_isWeaponWithMuzzleFlash) {
			_weaponMuzzleFlashPath = _specs.muzzleFlashPath;
			_weaponMuzzleFlashTime = _specs.muzzleFlashTime;
			_weaponMuzzleFlash = Instantiate(Resources.Load(_weaponMuzzleFlashPath), new Vector3(0f, 0f, 0f), Quaternion.Euler(Vector3.zero), bulletSpawn) as GameObject;
			_weaponMuzzleFlash.transform.localPosition = Vector3.zero;
			_weaponMuzzleFlash.transform.localRotation = Quaternion.Euler(Vector3.zero);
		}

		_isWeaponSpecialModeAvaible = _specs.isSpecialModeActive;
		if (_isWeaponSpecialModeAvaible) {
			_specialShootingHandler = GetComponent<SpecialShootingHandler>();
			_specialShootingHandler.Initialization(specs);
		}
		if (isOverheatSystemAvaible) {
			_overheatHandler.Initialization(specs);
		}
	}

	public override bool isReloading() {
		return _isReloading;
	}

	//made it for special shoot. May be better to use it everywhere and simpley overriding "return"
	public virtual float getReloadTime() {
		return _specs.reloadTime;
	}

	/// <summary>
	/// Moves _attackStamp back by one fire interval, so that a full interval counts as already
	/// passed when the clip is refilled.
	/// </summary>
	private void weaponReloaded() {
		_isReloading = false;
		_ammo = _specs.clipSize;
		_attackStamp = Time.time - _specs.firerate;
		if (reloadIndicatorBase && !isOverheatSystemAvaible) {
			reloadIndicatorBase.SetActive(true);
		}
	}

	/// <summary>
	/// Reports no attack while reloading or while the overheat handler is cooling.
	/// </summary>
	public override bool isAttacking() {
		if (_isReloading || ((isOverheatSystemAvaible) && (_overheatHandler.IsCooling))) {
			return false;
		}
		return base.isAttacking();
	}

	/// <summary>
	/// When a special mode exists, the result is the spec range plus RangeMultiplier, which stays
	/// zero until the mode turns on: range 10 with a bonus of 3 gives 13.
	/// </summary>
	public override float getRange() {
		if (_isWeaponSpecialModeAvaible) {
			return _specs.range + _specialShootingHandler.RangeMultiplier;
		}
		return base.getRange();
	}

	public override bool isTargetingAllowed() {
		return (base.isTargetingAllowed());
	}

	/// <summary>
	/// Empties the clip at once, so the bar and the auto-reload check treat the weapon as empty
	/// until weaponReloaded refills it.
	/// </summary>
	public virtual void startReload() {
		_ammo = 0;
		_isReloading = true;
		_reloadStamp = Time.time;
		_reloadTime = getReloadTime();
		if (reloadIndicatorBase && !isOverheatSystemAvaible) {
			reloadIndicatorBase.SetActive(true);
		}
	}

	protected virtual float getCritChance() {
		return _specs.critChance;
	}

	protected virtual float getDamageModifier() {
		return dmgModifier;
	}


	protected virtual void createBullet() {
		// Round-robin over bulletSpawns: with three spawns, successive volleys use slots 0, 1, 2,
		// then 0 again. The chosen slot replaces bulletSpawn for this call and for later ones.
		if (bulletSpawns.Length > 0) {
			bulletSpawn = bulletSpawns [_bulletSpawnIndex];
			++_bulletSpawnIndex;
			if (_bulletSpawnIndex > bulletSpawns.Length - 1) {
				_bulletSpawnIndex = 0;
			}
		}

		// Without a target the distance defaults to 10, which always selects the normal spawn;
		// under 3 units the short spawn is used if it is assigned.
		float distanceToTarget = 10.0f;
		if (_attackTarget) {
			distanceToTarget = Vector3.Distance (this.transform.position, _attackTarget.GetComponent<Collider> ().bounds.center);
		}

		for (int b = 0; b < _nrOfBullets; ++b) {
			GameObject newBullet = ListConfig<WeaponSpecs, WeaponIds>.getFromPool(_specs.id);
			newBullet.SetActive(true);
			// The flamer bullet starts one unit behind bulletSpawn along this object's forward
			// axis, so this branch needs bulletSpawn to be set.
			if (_specs.id != WeaponIds.WEAPON_PLAYER_FLAMER) {
				if (distanceToTarget >= 3.0f || bulletSpawnShort == null) {
					newBullet.transform.position = bulletSpawn == null ? transform.position + transform.forward : bulletSpawn.position;
				} else {
					newBullet.transform.position = bulletSpawnShort == null ? transform.position + transform.forward : bulletSpawnShort.position;
				}
			} else {
				Vector3 backbulletSpawn = bulletSpawn.position - transform.forward;
				newBullet.transform.position = backbulletSpawn;
			}
			newBullet.transform.localRotation = Quaternion.Euler(Vector3.zero);
			// Damage is a roll between min and max, halved on an accuracy miss, replaced by max
			// times critModifier on a crit, then scaled by getDamageModifier. Example: a roll of
			// 14 halved by a miss gives 7, and a modifier of 1.5 gives 10.5; a crit with max 20
			// and critModifier 2 gives 40 whether or not the shot missed.
			float finalDamage = Random.Range(_specs.minDamage, _specs.maxDamage);

			if (UnityEngine.Random.value > _specs.accuracy) {
				finalDamage /= 2;
			}
			DamageType dmgType = _specs.damageType;

            //Chance to make a Crit attack
			if (UnityEngine.Random.value <= getCritChance()) {
				finalDamage = _specs.maxDamage * _specs.critModifier;
				dmgType = DamageType.TYPE_CRITICAL;
			}

			//Special weapon modifier for power-ups on ground
			finalDamage *= getDamageModifier();

			// The bullet's special-effect child is shown only while special mode is on; when the
			// weapon has no special mode, the child is left as it is.
			BulletHandler bh = SpawnedEnemyHandlerBullet (finalDamage, _bulletForce, newBullet, dmgType);

            if (_isWeaponSpecialModeAvaible &&
                _specialShootingHandler.IsWeaponInSpecialMode &&
                bh.specialAttackEffect != null)
            {
                bh.specialAttackEffect.gameObject.SetActive(true);
            }
            else if (_isWeaponSpecialModeAvaible &&
                !_specialShootingHandler.IsWeaponInSpecialMode &&
                bh.specialAttackEffect != null)
            {
                bh.specialAttackEffect.gameObject.SetActive(false);
            }

            // Aim priority: along the barrel when shootForward is set and a target collider
            // exists, then a fixed point, then the object target for non-player shooters, then the
            // player hook.
            if (shootForward && _targetCollider) {
				// Projects the target distance along rotatedTransform's forward axis and takes the
				// target's centre height, so the shot follows the barrel but reaches the target's
				// height.
				Vector3 target = rotatedTransform.position + rotatedTransform.forward * (_targetCollider.bounds.center - rotatedTransform.position).magnitude;
				target.y = _targetCollider.bounds.center.y;
				bh.setTarget(target);
			} else if (_attackTargetPosition != Vector3.zero) {
				Vector3 formattedPosition = _attackTargetPosition;
				if (_nrOfBullets > 1) {
					// Fans bullets evenly around the aim point: 3 bullets at spread 10 give angles
					// of -10, 0 and 10 degrees. The offset from the point to the shooter is
					// rotated about the Y axis, which keeps the same distance.
					float angleSpread = b * _spreadOfFire - (_nrOfBullets - 1) * _spreadOfFire * 0.5f;
					Vector3 spreadVector = Quaternion.Euler(0f, angleSpread, 0f) * (transform.position - _attackTargetPosition);
					formattedPosition = transform.position - spreadVector;
				}
				bh.setTarget(formattedPosition);
			} else if (!this.name.Contains("Player")) {
				bh.setTarget(_attackTarget);
			} else {
				SetTargetForPlayerShoot(bh, b, _nrOfBullets);
			}

			// Clip weapons spend one round per bullet, so a multi-bullet volley costs several
			// rounds. Overheat weapons add heat instead, and add none while special mode is
			// active.
			if (!isOverheatSystemAvaible) {
				_ammo -= 1;
			} else {
				if (((_specialShootingHandler) && (!_specialShootingHandler.IsWeaponInSpecialMode)) ||
					((_specialShootingHandler == null) && (_overheatHandler)))
				{
					_overheatHandler.SetNewWeaponTemperature();
				}
				if (_overheatHandler.CoolingIndicator) {
					_overheatHandler.CoolingIndicator.fillAmount = Mathf.Clamp(_overheatHandler.WeaponTemperature / _overheatHandler.Overheat, 0, 1);
				}
				// Reaching the Overheat threshold sets IsOverheat, which delayedAttack checks
				// before firing again.
				if (_overheatHandler.WeaponTemperature >= _overheatHandler.Overheat) {
					_overheatHandler.IsOverheat = true;
				}
			}
			// The callback fires once per bullet, not once per volley.
			if (attackCallback != null) {
				attackCallback.Invoke();
			}
		}
			// The flash plays once per volley, after all bullets have been created.
			if (_isWeaponWithMuzzleFlash && _weaponMuzzleFlash != null && _weaponMuzzleFlashTime > 0) {
				turnOnMuzzleFlashShootEffect();
			}
	}

	/// <summary>
	/// Initialises the pooled bullet with this weapon's projectile speed, with this handler as the
	/// owner, and returns it for aiming.
	/// </summary>
	protected virtual BulletHandler SpawnedEnemyHandlerBullet(float dmg, float bulletForce, GameObject bullet, DamageType type) {
		BulletHandler bHandler = bullet.GetComponent<BulletHandler>();
		bHandler.init(_specs.projectileSpeed, bulletForce, dmg, type, this);
		return bHandler;
	}

	protected virtual void SetTargetForPlayerShoot(BulletHandler bh, int nrOfBullet, int _nrOfBullets) {
	}

	private void turnOnMuzzleFlashShootEffect() {
		_weaponMuzzleFlash.SetActive(true);
		StartCoroutine(hideMuzzleFlash());
	}

	IEnumerator hideMuzzleFlash() {
		yield return new WaitForSeconds(_weaponMuzzleFlashTime);
		_weaponMuzzleFlash.SetActive(false);
	}

	/// <summary>
	/// After the contact delay, a clip weapon with an empty clip starts a reload instead of firing;
	/// a clip size of zero skips that check and always fires. With no attack target, the shot aims
	/// at a point getRange ahead. Overheat weapons fire unless IsOverheat is set.
	/// </summary>
	public override IEnumerator delayedAttack() {
		yield return new WaitForSeconds(_contactDelay);
		if (!isOverheatSystemAvaible) {
			if (_ammo <= 0 && _specs.clipSize > 0) {
				if (!_isReloading) {
					startReload();
				}
			}
			else {
				if (_attackTarget == null) {
					Vector3 target = transform.position + transform.forward * getRange();
					setTarget(target);
				}		
				createBullet();
			}
		} else if (!_overheatHandler.IsOverheat) {
				if (_attackTarget == null) {
					Vector3 target = transform.position + transform.forward * getRange();
					setTarget(target);
				}		
			createBullet();
		}
	}
}
