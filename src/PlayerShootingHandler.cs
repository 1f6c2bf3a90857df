/*
 * Adds player-specific shooting on top of the base shooting handler. Start reads passive skill
 * values from GameData, and the overridden hooks use them for crit chance, fire rate, damage and
 * life leech. Update allows attacks only when the control scheme permits, decays the kill-spree
 * stacks, and drives overheating and cooling through the required OverheatHandler. equipWeapon
 * shows the matching weapon model, applies upgrade multipliers to a copy of the specs and passes
 * them to the base class. setTarget records whether the current target is an elite or a boss,
 * which getDamageModifier uses for its bonus.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SpecialShootingHandler))]
[RequireComponent(typeof(OverheatHandler))]
public class PlayerShootingHandler : ShootingHandler {

    /// <summary>
    /// Counts bullets created since the last guaranteed crit. createBullet increments it and
    /// getCritChance resets it.
    /// </summary>
    private int _critAmmoCount;
    /// <summary>
    /// Number of bullets needed before a guaranteed crit. A value of 0 turns the guaranteed crit
    /// off.
    /// </summary>
    private int _reqCritCount;
    private float _instantCoolingChance;
    /// <summary>
    /// Set after a failed instant-cool roll so that each overheat gets only one roll. It is cleared
    /// once the weapon is no longer overheated.
    /// </summary>
    private bool _triedToInstantCool;
    private HealthHandler _healthHandler;
    private PlayerController _playerController;
    private bool _isTargetEliteOrBoss;

    /// <summary>
    /// Kill-spree stacks, capped at stackFirerateMaxStacks in enemyKilled. Without a kill, one
    /// stack is lost every stackDecayTime seconds.
    /// </summary>
    private int _spreeCount;
    private float _spreeStamp;

    private bool isPassiveBossDamageIncreaseUpgraded;
    private bool isPassiveLifeLeechUpgraded;

    /// <summary>
    /// True for the flamer and tesla sounds. These must be stopped or swapped when firing ends or
    /// the weapon overheats.
    /// </summary>
    private bool isLongSound;

    private float passiveBossDamageIncreaseValue;

    private float passiveLifeLeechValue;

    private float passiveKillsIncreaseFireRateValue;

    private float passiveCriticalChanceValue;

    private float passiveLowHealthDamageIncreaseValue;

    /// <summary>
    /// Time.time when a throttled sound last played. The flamer replays after 0.5 s, the tesla
    /// after 4.5 s and the overheat sound after 0.25 s.
    /// </summary>
    private float soundPlayTimeStamp;

    /// <summary>
    /// Time.time of the last frame seen firing. Cooling starts only after CoolingPause seconds have
    /// passed since then.
    /// </summary>
    private float fireTimeStamp;

    public AttackButton attackButton;
    /// <summary>
    /// Fraction of max health below which the low-health damage bonus applies.
    /// </summary>
    public float lowHealthLimit;
    public float stackDecayTime;
    public int stackFirerateMaxStacks;

    [Header("Weapons Models")]
    public GameObject WeaponModel_1;
    public GameObject WeaponModel_2;
    public GameObject WeaponModel_3;
    public GameObject WeaponModel_4;
    public GameObject WeaponModel_5;
    public GameObject WeaponModel_6;

    protected override void Start() {
        base.Start();
        _critAmmoCount = 0;
        _spreeCount = 0;
        // The skill value is truncated to an int, so 7.9 becomes 7.
        _reqCritCount = (int) GameData.Instance.getSkillValue (GameData.Instance.getSkills().PassiveCriticalChance.Id);
        _triedToInstantCool = false;
        _instantCoolingChance = GameData.Instance.getSkillValue (GameData.Instance.getSkills().PassiveInstantCooling.Id);

        _healthHandler = GetComponent<HealthHandler> ();
        _playerController = GetComponent<PlayerController>();
        equipWeapon(GameData.Instance.getActiveWeapon ());

        isPassiveBossDamageIncreaseUpgraded = GameData.Instance.getSkillLevel (GameData.Instance.getSkills().PassiveBossDamageIncrease.Id) > 0;
        isPassiveLifeLeechUpgraded = GameData.Instance.getSkillLevel (GameData.Instance.getSkills().PassiveLifeLeech.Id) > 0;
        // Stored as a multiplier, so a skill value of 0.2 becomes 1.2. The low-health value below
        // is stored the same way.
        passiveBossDamageIncreaseValue = 1f + GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveBossDamageIncrease.Id);
        passiveLifeLeechValue = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveLifeLeech.Id);
        passiveKillsIncreaseFireRateValue = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveKillsIncreaseFireRate.Id);
        passiveCriticalChanceValue = GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveCriticalChance.Id);
        passiveLowHealthDamageIncreaseValue = 1f + GameData.Instance.getSkillValue(GameData.Instance.getSkills().PassiveLowHealthDamageIncrease.Id);
    }

    protected override void Update() {
        // With stick-and-attack-button controls, attacks happen only while the button is held.
        // Every other control type always allows attacks.
        allowAttack = GameData.Instance.getControlsType() != ControlsType.CONTROLS_STICK_ATTACK_BUTTON || attackButton.isPressed();
        base.Update();

        // Each interval removes one stack and restarts the timer. For example, 3 stacks with
        // stackDecayTime 2 fall to 0 after about 6 s without kills.
        if(_spreeCount > 0 && Time.time - _spreeStamp > stackDecayTime) {
            _spreeCount--;
            _spreeStamp = Time.time;
        }

        // A roll at or below the chance cools the weapon fully. A miss sets the flag, so there are
        // no further rolls until the overheat ends.
        if(_overheatHandler.IsOverheat && !_triedToInstantCool && _instantCoolingChance > 0) {
            float rand = Random.Range(0f, 1f);
            if(rand <= _instantCoolingChance) {
                _overheatHandler.CoolEntirely();
            } else {
                _triedToInstantCool = true;
            }
        } else {
            // Covers the case where the player is not firing, the weapon is not overheated, but it
            // is still warm.
            if(!isFiring() && !_overheatHandler.IsOverheat && _overheatHandler.WeaponTemperature > 0) {

                if(isLongSound) {
                    // The flamethrower loop is stopped and replaced by its end sound.
                    if(attackSound == SoundIds.SOUND_PLAYER_FLAMETHROWER) {
                        AudioManager.Instance.stopSound(attackSound);
                        attackSound = SoundIds.SOUND_PLAYER_FLAMETHROWER_END;
                        AudioManager.Instance.playSound(attackSound);
                    }

                    if(attackSound == SoundIds.SOUND_PLAYER_TESLA_GUN) {
                        AudioManager.Instance.stopSound(attackSound);

                        // Backdating by 4.5 s lets the next tesla shot pass its 4.5 s throttle, so
                        // the loop restarts at once.
                        soundPlayTimeStamp = Time.time -4.5f;
                    }
                }

                // Cooling waits until CoolingPause seconds have passed since the last shot.
                if(Time.time - fireTimeStamp > _overheatHandler.CoolingPause) {
                    _overheatHandler.StartWeaponCoolingProcess();
                }

            } else {

                if(isFiring()) {
                    fireTimeStamp = Time.time;
                }

                // While firing without overheat, any running cooling is stopped and the
                // instant-cool roll is re-armed.
                if(!_overheatHandler.IsOverheat) {
                    if(_overheatHandler.IsCooling) _overheatHandler.StopWeaponCoolingProcess();
                    _triedToInstantCool = false;
                } else {
                    playerWeaponOverheated();
                }
            }
        }
    }

    /// <summary>
    /// Chooses the sound by weapon id. Flamer and tesla sounds are throttled so that their long
    /// sounds are not restarted on every shot.
    /// </summary>
    protected override void playAttackSound() {
        if(!_overheatHandler.IsOverheat) {

            switch ((WeaponIds)weaponId) {

            case WeaponIds.WEAPON_PLAYER_DEFAULT:
                if(attackSound != SoundIds.SOUND_PLAYER_WEAPON) {
                    attackSound = SoundIds.SOUND_PLAYER_WEAPON;
                }
                isLongSound = false;
                AudioManager.Instance.playSound(attackSound);

                break;

            case WeaponIds.WEAPON_PLAYER_FLAMER:
                if(attackSound != SoundIds.SOUND_PLAYER_FLAMETHROWER) {
                    attackSound = SoundIds.SOUND_PLAYER_FLAMETHROWER;
                }
                isLongSound = true;
                if(Time.time - soundPlayTimeStamp > 0.5f) {
                    soundPlayTimeStamp = Time.time;
                    AudioManager.Instance.playSound(attackSound);
                }
                break;

            case WeaponIds.WEAPON_PLAYER_SHOTGUN:
                if(attackSound != SoundIds.SOUND_PLAYER_SHOTGUN) {
                    attackSound = SoundIds.SOUND_PLAYER_SHOTGUN;
                }
                isLongSound = false;
                AudioManager.Instance.playSound(attackSound);
                break;

            case WeaponIds.WEAPON_PLAYER_HAND_CANNON:
                if(attackSound != SoundIds.SOUND_PLAYER_HAND_CANNON) {
                    attackSound = SoundIds.SOUND_PLAYER_HAND_CANNON;
                }
                isLongSound = false;
                AudioManager.Instance.playSound(attackSound);
                break;

            case WeaponIds.WEAPON_PLAYER_LASER_GUN:
                if(attackSound != SoundIds.SOUND_PLAYER_LASER_GUN) {
                    attackSound = SoundIds.SOUND_PLAYER_LASER_GUN;
                }
                isLongSound = false;
                AudioManager.Instance.playSound(attackSound);
                break;

            case WeaponIds.WEAPON_PLAYER_TESLA_GUN:
                if(attackSound != SoundIds.SOUND_PLAYER_TESLA_GUN) {
                    attackSound = SoundIds.SOUND_PLAYER_TESLA_GUN;
                }
                isLongSound = true;
                if(Time.time - soundPlayTimeStamp > 4.5f) {
                    soundPlayTimeStamp = Time.time;
                    AudioManager.Instance.playSound(attackSound);
                }
                break;

            // Plays whatever attackSound currently holds.
            default:
                AudioManager.Instance.playSound(attackSound);
                break;
            }

        } else {
            // While overheated, the overheat sound replaces the weapon sound and plays at most
            // once every 0.25 s.
            if(attackSound != SoundIds.SOUND_PLAYER_OVERHEAT) {
                attackSound = SoundIds.SOUND_PLAYER_OVERHEAT;
            }
            isLongSound = false;
            if(Time.time - soundPlayTimeStamp > 0.25f) {
                soundPlayTimeStamp = Time.time;
                AudioManager.Instance.playSound(attackSound);
            }
        }
    }
    
    /// <summary>
    /// Adds a spree stack up to the cap and refreshes the decay timer. Life leech heals by passing
    /// negative damage of maxHealth times passiveLifeLeechValue; for example, 200 max health at
    /// 0.05 heals 10.
    /// </summary>
    public override void enemyKilled() {
        if(_spreeCount < stackFirerateMaxStacks) {
            _spreeCount++;
        }
        _spreeStamp = Time.time;
        
        if(isPassiveLifeLeechUpgraded) {
            _healthHandler.getHit (Vector3.zero, -(_healthHandler.getMaxHealth () * passiveLifeLeechValue), DamageType.TYPE_HEAL);
        }
    }

    public override void enemyHit() {
        base.enemyHit();

        // Every hit charges the special attack when a SpecialShootingHandler is present.
        if(_specialShootingHandler) {
            _specialShootingHandler.ChargeSpecialAttack();
        }
    }

    /// <summary>
    /// Once at least _reqCritCount bullets have been created since the last reset, returns 1 and
    /// resets the counter. Otherwise it returns the weapon's crit chance.
    /// </summary>
    protected override float getCritChance() {
        if(_reqCritCount != 0 && _critAmmoCount >= _reqCritCount) {
            _critAmmoCount = 0;
            return 1f;
        }

        return _specs.critChance;
    }

    public override void startReload() {
        base.startReload();

        AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_RELOADING);
        // Only reloads longer than 1 s show the reloading text, which stays for 2 s.
        if(_reloadTime > 1f)
            _playerController.gameObject.GetComponent<IngameTextHandler> ().showText (Localizer.text ("PLAYER_RELOADING"), 2f);
    }

    private void playerWeaponOverheated() {

        // The text is shown only while the OverheatHandler reports that its message has not been
        // sent. A long sound is stopped on overheat.
        if(!_overheatHandler.SentOverheatMessage) {
            _playerController.gameObject.GetComponent<IngameTextHandler> ().showText (Localizer.text ("PLAYER_WEAPON_OVERHEAT"), 2f);
        }

        if(isLongSound) {
            AudioManager.Instance.stopSound(attackSound);
        }
    }

    public override float getReloadTime() {
        // The reload cheat makes reloading instant.
        if(ConsoleManager.Instance.reloadCheat) {
            return 0f;
        } else {
            return _specs.reloadTime;
        }
    }
    
    /// <summary>
    /// For example, 3 stacks with a value of 0.1 give 1 / 1.3, about 0.77. With no stacks the
    /// result is 1.
    /// </summary>
    protected override float getFirerateModifier() {
        return 1 / ((1f +  _spreeCount * passiveKillsIncreaseFireRateValue));
    }

    /// <summary>
    /// The low-health and boss bonuses multiply together, but the special handler's DmgMultiplier
    /// is added. For example, 1.5 × 1.2 with dmgModifier 1 and DmgMultiplier 0 gives 1.8.
    /// </summary>
    protected override float getDamageModifier() {
        float tempModifier = 1f;

        if(_healthHandler && _healthHandler.getHealth() < (_healthHandler.maxHealth * lowHealthLimit)) {
            tempModifier *= passiveLowHealthDamageIncreaseValue;
        }

        if(_isTargetEliteOrBoss && isPassiveBossDamageIncreaseUpgraded) {
            tempModifier *= passiveBossDamageIncreaseValue;
        }

        if(_specialShootingHandler) {
            return (tempModifier * dmgModifier) + _specialShootingHandler.DmgMultiplier;
        } else {
            return tempModifier * dmgModifier;
        }

    }

    protected override void createBullet() {
        // Every created bullet counts toward the guaranteed crit.
        _critAmmoCount++;

        base.createBullet();
    }

    protected override BulletHandler SpawnedEnemyHandlerBullet(float dmg, float bulletForce, GameObject bullet, DamageType type) {
        var bh = bullet.GetComponent<BulletHandler>();

        // Projectile speed is increased by player speed times forward amount, so shots fired while
        // moving forward fly faster.
        bh.init (_specs.projectileSpeed + _playerController.GetPlayerSpeed() * _playerController.GetPlayerForwarAmount(), bulletForce, dmg, type, this);

        return bh;
    }

    protected override void SetTargetForPlayerShoot(BulletHandler bh, int nrOfBullet, int _nrOfBullets) {
        Vector3 targetHit;
        switch ((WeaponIds)weaponId) {

        case WeaponIds.WEAPON_PLAYER_DEFAULT:
            targetHit = _attackTarget.GetComponent<Collider>().bounds.center;
            break;

        // The flamer and laser aim at the target's center but at the height of bulletSpawn, so the
        // shot flies level.
        case WeaponIds.WEAPON_PLAYER_FLAMER:
            targetHit = _attackTarget.GetComponent<Collider>().bounds.center;
            targetHit.y = bulletSpawn.position.y;
            break;

        case WeaponIds.WEAPON_PLAYER_SHOTGUN:
            // Pellets fan symmetrically around forward, with angle i*spread - (n-1)*spread/2. For
            // example, 5 pellets at 10 degrees give -20, -10, 0, 10 and 20.
            float spred = nrOfBullet * (_spreadOfFire) - (_nrOfBullets - 1) * (_spreadOfFire) * 0.5f;
            // Takes the vector from a point 10 units ahead back to the player and rotates it by
            // the yaw. Subtracting it gives a point 10 units out along the rotated direction, at a
            // height 0.5 below the target's center.
            Vector3 temp = Quaternion.Euler(0f, spred, 0f) * ((transform.position) - (transform.position + transform.forward * 10f));
            targetHit = transform.position - temp;
            targetHit.y = _attackTarget.GetComponent<Collider>().bounds.center.y-0.5f;
            break;

        case WeaponIds.WEAPON_PLAYER_LASER_GUN:
            targetHit = _attackTarget.GetComponent<Collider>().bounds.center;
            targetHit.y = bulletSpawn.position.y;
            break;

        default:
            targetHit = _attackTarget.GetComponent<Collider>().bounds.center;
            break;
        }

        bh.setTarget(targetHit);
    }

    public override void equipWeapon(WeaponSpecs specs) {
        WeaponSpecs curSpec;
        // A null spec falls back to the default weapon.
        if (specs != null) {
            curSpec = specs;
        } else {
            specs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs (WeaponIds.WEAPON_PLAYER_DEFAULT);
            curSpec = specs;
        }

        // Only the model whose id matches is activated. A weapon id outside these six hides every
        // model.
        var weaponModelsMap = new Dictionary<WeaponIds, GameObject>(){
            {WeaponIds.WEAPON_PLAYER_DEFAULT, WeaponModel_1},
            {WeaponIds.WEAPON_PLAYER_FLAMER, WeaponModel_2},
            {WeaponIds.WEAPON_PLAYER_SHOTGUN, WeaponModel_3},
            {WeaponIds.WEAPON_PLAYER_HAND_CANNON, WeaponModel_4},
            {WeaponIds.WEAPON_PLAYER_LASER_GUN, WeaponModel_5},
            {WeaponIds.WEAPON_PLAYER_TESLA_GUN, WeaponModel_6}
        };

        foreach (KeyValuePair<WeaponIds, GameObject> entry in weaponModelsMap) {
            entry.Value.SetActive(specs.id == entry.Key);
        }

        // Upgrades are written to the result of specs.copy(), while upgrade values are read from
        // specs.
        WeaponSpecs newSpecs = specs.copy();

        var skills = GameData.Instance.getSkills();

        // Each upgrade scales its stat by 1 plus the upgrade value, so 0.25 gives ×1.25. Crit
        // chance instead adds the passive value.
        newSpecs.overheatPause *= (1+specs.getUpgradeValue(skills.WeaponOverheatPause));
        newSpecs.coolingSpeed *= (1+specs.getUpgradeValue(skills.WeaponCooling));
        newSpecs.overheatMaxValue *= (1+specs.getUpgradeValue(skills.WeaponOverheat));
        newSpecs.maxDamage *= (1+specs.getUpgradeValue(skills.WeaponDamage));
        newSpecs.minDamage *= (1+specs.getUpgradeValue(skills.WeaponDamage));
        newSpecs.range *= (1+specs.getUpgradeValue(skills.WeaponRange));
        newSpecs.critChance += passiveCriticalChanceValue;
        newSpecs.critModifier *= (1+specs.getUpgradeValue(skills.WeaponCriticalDamage));

        curSpec = newSpecs;

        // A non-negative console damage value overrides both minimum and maximum damage.
        if(ConsoleManager.Instance.playerWeaponDamage >= 0) {
            curSpec.minDamage = ConsoleManager.Instance.playerWeaponDamage;
            curSpec.maxDamage = ConsoleManager.Instance.playerWeaponDamage;
        }

        base.equipWeapon(curSpec);

        GameData.Instance.setLastActiveWeapon(specs.id);
    }

    public override void setTarget(GameObject target) {
        base.setTarget (target);
        // True only for a non-null target that has an EliteEnemyHandler or a BossAI component.
        _isTargetEliteOrBoss = target && (target.GetComponent<EliteEnemyHandler>() || target.GetComponent<BossAI> ());
    }
}
