/*
 * Player dash skill: activate finds the player, blocks attacks, turns on god mode, disables tap
 * movement and turns off player–enemy collisions. It also fixes a flat movement direction and
 * caches the upgraded radius, damage and duration. Update then moves the player for that duration
 * and hits each matching target ahead of it at most once. When time runs out it may explode, then
 * undoes every change made in activate and hides this object. The getters add GameData skill
 * values to the base fields, and levelOffset lets a caller ask for another level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityStandardAssets.Characters.ThirdPerson;

public class ChargeSkill : Activatable
{
    public float chargingTime;
    public float chargingSpeed;
    public float chargeDamage;
    public float chargeRadius;
    public float explosionRadius;
    public float explosionDamage;
    public GameObject explosionPrefab;
    public GameObject chargeParticlePrefab;
    public HealthType[] punchTargetTypes;

    ThirdPersonCharacter _controller;
    AttackHandler _attackHandler;
    HealthHandler _healthHandler;
    TapToMove _tapToMoveHandler;

    float _timeOnStart;
    bool _started;
    /// <summary>
    /// Targets struck during the current charge; it is recreated on each activate, so one dash
    /// damages each target once.
    /// </summary>
    List<ObjectInfo> _alreadyHitTargets;

    Vector3 _movementVector;

    /// <summary>
    /// Upgraded values captured once at activation and used unchanged for the whole dash.
    /// </summary>
    float _actualRadius;
    float _actualDamageToApply;
    float _actualTimeToCharge;

    GameObject _chargeParticleGameObject;

    /// <summary>
    /// The charge is ended and cleaned up in Update once the charging time elapses, not by the
    /// shared timer.
    /// </summary>
    public override void deactivate()
    {
    }

    public override Vector3[] getSpawnPosition()
    {
        return new Vector3[] { new Vector3() };
    }

    public override void activate(float end)
    {
        GameObject player = GameObject.FindWithTag("Player");
        _controller = player.GetComponent<ThirdPersonCharacter>();
        _attackHandler = player.GetComponent<AttackHandler>();
        _healthHandler = player.GetComponent<HealthHandler>();
        _tapToMoveHandler = player.GetComponent<TapToMove>();

        // Every player-state change here is reverted in the end branch of Update, so any new one
        // must be undone there as well.
        _attackHandler.preventAttacks = true;
        _attackHandler.setTarget(null);
        _healthHandler.setGodMode(true);
        _tapToMoveHandler.setEnabled(false);

        _alreadyHitTargets = new List<ObjectInfo>();

        // Lets the player pass through enemies during the dash; both calls are reversed with false
        // when the charge ends.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"));
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Player"));

        _movementVector = _controller.getMovementVector();

        // With no movement input, the charge goes the way the player is facing.
        if (_movementVector == Vector3.zero)
        {
            _movementVector = _controller.gameObject.transform.TransformDirection(Vector3.forward);
        }

        // Drops the vertical part and enlarges the horizontal parts tenfold, e.g. (0.6, 0.2, 0.8)
        // becomes (6, 0, 8).
        _movementVector.Scale(new Vector3(10f, 0f, 10f));

        _chargeParticleGameObject = Instantiate(chargeParticlePrefab, player.transform.position + player.transform.up + player.transform.forward, Quaternion.LookRotation(-player.transform.forward)) as GameObject;
        // Parenting keeps the particles on the moving player; they are destroyed when the charge
        // ends.
        _chargeParticleGameObject.transform.parent = player.transform;

        _actualRadius = getRadius();
        _actualDamageToApply = getDamage();
        _actualTimeToCharge = getChargingTime();

        _timeOnStart = Time.time;
        _started = true;
        _controller.m_Animator.SetFloat("Charge", 1.0f);
        // The shared timer gets an end time extended by the base charging time and drives the
        // duration fill from it.
        base.activate(end + chargingTime);
    }

    public float getDamage(int levelOffset = 0)
    {
        return chargeDamage + GameData.Instance.getSkillValue(GameData.Instance.getSkills().ChargeDamageIncrease.Id, levelOffset, GameData.Instance.getSkills().DamageIncreaseUpgrade);
    }

    public float getRadius(int levelOffset = 0)
    {
        return chargeRadius + GameData.Instance.getSkillValue(GameData.Instance.getSkills().ChargeRadiusIncrease.Id, levelOffset, GameData.Instance.getSkills().RadiusIncreaseUpgrade);
    }

    public float getChargingTime(int levelOffset = 0)
    {
        return chargingTime + GameData.Instance.getSkillValue(GameData.Instance.getSkills().ChargeDurationIncrease.Id, levelOffset, GameData.Instance.getSkills().DurationIncreaseUpgrade);
    }

    /// <summary>
    /// True once the explosion skill level plus levelOffset is above zero.
    /// </summary>
    public bool isGoingToExplode(int levelOffset = 0)
    {
        return GameData.Instance.getSkillLevel(GameData.Instance.getSkills().ChargeExplosion.Id) + levelOffset > 0;
    }

    protected override void Update()
    {
        base.Update();
        if (_started)
        {
            // Still within the upgraded duration, so keep moving and hitting.
            if (_actualTimeToCharge > Time.time - _timeOnStart)
            {
                // Reapplied every frame so that attacks stay blocked and no target is set during
                // the dash.
                _attackHandler.preventAttacks = true;
                _attackHandler.setTarget(null);
                _controller.Move(_movementVector, false, false, true, chargingSpeed * Time.deltaTime);
                List<ObjectInfo> objs = LevelInfo.Instance.getObjectsInArea(_controller.transform.position, _actualRadius);
                for (int i = 0; i < objs.Count; ++i)
                {
                    if (objs[i].healthHandler)
                    {
                        if (Utils.isHealthTypeInArray(objs[i].healthHandler.type, punchTargetTypes))
                        {
                            if (!_alreadyHitTargets.Contains(objs[i]))
                            {
                                Vector3 desiredDir = objs[i].obj.transform.position - _controller.transform.position;
                                // desiredDir is not normalised, so this is the distance ahead
                                // along the facing direction. Only targets more than half a unit
                                // in front pass.
                                float forwardFactor = Vector3.Dot(desiredDir, _controller.transform.forward);
                                if (forwardFactor > 0.5f)
                                {

                                    // When the rounded absolute x and z offsets are equal, the
                                    // larger axis is cut to a tenth, e.g. (2.3, 0, 1.8) rounds to
                                    // 2 and 2, so x becomes 0.23.
                                    if (Mathf.RoundToInt(Mathf.Abs(desiredDir.x)) == Mathf.RoundToInt(Mathf.Abs(desiredDir.z)))
                                    {
                                        if (Mathf.Abs(desiredDir.x) > Mathf.Abs(desiredDir.z))
                                        {
                                            desiredDir.x *= 0.1f;
                                        }
                                        else
                                        {
                                            desiredDir.z *= 0.1f;
                                        }
                                    }

                                    // Knockback grows with both the target's offset and the
                                    // charging speed.
                                    Vector3 distance = desiredDir * 50f * chargingSpeed;
                                    objs[i].healthHandler.getHit(distance, _actualDamageToApply, DamageType.TYPE_DEFAULT, _controller.gameObject);
                                    _alreadyHitTargets.Add(objs[i]);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Time is up: run the optional explosion, then restore everything activate
                // changed.
                if (isGoingToExplode())
                {
                    List<ObjectInfo> objs = LevelInfo.Instance.getObjectsInArea(_controller.transform.position, explosionRadius);
                    for (int i = 0; i < objs.Count; ++i)
                    {
                        if (objs[i].healthHandler)
                        {
                            if (Utils.isHealthTypeInArray(objs[i].healthHandler.type, punchTargetTypes))
                            {
                                Vector3 desiredDir = objs[i].obj.transform.position - _controller.transform.position;
                                // Knockback scales with each target's offset. Every matching
                                // target in range is hit, including ones already struck by the
                                // charge.
                                objs[i].healthHandler.getHit(desiredDir * 2000, explosionDamage, DamageType.TYPE_DEFAULT, _controller.gameObject);
                            }
                        }
                    }
                    if (explosionPrefab)
                    {
                        Instantiate(explosionPrefab, _controller.transform.position, Quaternion.LookRotation(Vector3.up));
                    }
                    AudioManager.Instance.playSound(SoundIds.SOUND_EXPLOSION);
                }
                DestroyImmediate(_chargeParticleGameObject);
                _started = false;
                _timeOnStart = 0f;
                _healthHandler.setGodMode(false);
                _attackHandler.preventAttacks = false;
                _tapToMoveHandler.setEnabled(true);
                _controller.m_Animator.SetFloat("Charge", 0f);
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Player"), LayerMask.NameToLayer("Enemy"), false);
                Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Ignore Raycast"), LayerMask.NameToLayer("Player"), false);
                // Hiding this object stops its Update, and _started is already false, so this
                // cleanup runs once.
                this.gameObject.SetActive(false);

            }
        }
    }
}
