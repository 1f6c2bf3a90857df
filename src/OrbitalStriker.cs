/*
 * Drives a pooled orbital strike that first plays a growing damage-area ring, then repeats one
 * cycle per strike: it chases the nearest priority target, halts for a shrinking telegraph, and
 * damages everything of the listed health types around the effect position. All timing in Update
 * is measured with Time.time against _start (growth phase) and _lastStrike (strike cycle). reset
 * sets _start and clears the counters and flags, so it must run before each use, or the growth
 * phase starts from a stale time. Damage, radius and strike count are base fields plus GameData
 * skill values, and the object deactivates itself once the strike count is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class OrbitalStriker : MonoBehaviour, IResetable
{
    public int count;
    public float explosionDmg; 
    public float explosionRadius;
    /// <summary>
    /// Seconds per strike cycle. The last strikeDelay seconds of each cycle are the telegraph, so
    /// with interval 4 and strikeDelay 1 the striker moves for 3 s and then holds for 1 s.
    /// </summary>
    [Range(1.0f, 10.0f)]
    public float interval;
    [Range(1.0f, 10.0f)]
    [Tooltip("How long the strike is preparing (visual displayed, can't move)")]
    public float strikeDelay;
    /// <summary>
    /// Length in seconds of the initial ring-growth phase, measured from _start, which reset sets.
    /// </summary>
    public float startCooldown; 
    public float movementSpeed;
    public PoolIds explosionEffect;
    public LineRenderer dmgAreaLine;
    public LineRenderer strikeLine;
    public HealthType targetType;
    public HealthType[] damagesTypes;
    public Skill damageIncreaseSkill;
    public Skill radiusIncreaseSkill;
    public Skill strikesIncreaseSkill;

    /// <summary>
    /// Strikes dealt so far; compared against getNumberOfStrikes at the end of every Update.
    /// </summary>
    private int _strikeCount;
    private float _start;
    private float _lastStrike;
    private bool _hasStarted;
    /// <summary>
    /// Set once the pooled effect has been fetched, and cleared only by reset. One effect is
    /// fetched per activation, and later cycles reuse it.
    /// </summary>
    private bool _isEffectSpawned;

    private GameObject _target;

    /// <summary>
    /// Cached effect position; at strike time it is reloaded from the effect so damage lands where
    /// the effect currently is.
    /// </summary>
    private Vector3 pos;
    /// <summary>
    /// Pooled effect object; it is moved along with the striker while chasing so the two stay
    /// aligned.
    /// </summary>
    private GameObject explosion;
    private VFX_laserBeamSize vfx_laserBeamSize;

    void Start()
    {
        // Both rings are sized to NB_POINT_CIRCLE + 1 positions to hold the circle arrays passed
        // to SetPositions.
        strikeLine.numPositions = Utils.NB_POINT_CIRCLE + 1;
        dmgAreaLine.numPositions = Utils.NB_POINT_CIRCLE + 1;
    }

    void OnEnable()
    {
        if (dmgAreaLine)
        {
            dmgAreaLine.enabled = true;
            // OnEnable runs before Start on the first activation, so the count is also set here
            // before SetPositions is called.
            dmgAreaLine.numPositions = Utils.NB_POINT_CIRCLE + 1;
            // Collapses the area ring to a 0.01 radius so a ring left at full size from an earlier
            // use does not show when the object is re-enabled.
            dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, 0.01f, Utils.NB_POINT_CIRCLE));
        }
        if (strikeLine)
        {
            strikeLine.enabled = true;
        }
    }

    void OnDisable()
    {
        if (dmgAreaLine)
        {
            dmgAreaLine.enabled = false;
        }
        if (strikeLine)
        {
            strikeLine.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_target == null)
        {
            // Reacquires a target whenever none is held, including after each strike and after the
            // current target deactivates.
            _target = LevelInfo.Instance.findClosestPriorityAdjusted(transform.position, targetType);
        }

        if (!_hasStarted)
        {
            // preparation for first strike
            dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, ((Time.time - _start) / startCooldown) * getExplosionRadius(), Utils.NB_POINT_CIRCLE));

            if (Time.time - _start > startCooldown)
            {
                _hasStarted = true;
                dmgAreaLine.SetPositions(Utils.getCirclePoints(Vector3.zero, getExplosionRadius(), Utils.NB_POINT_CIRCLE));
                // The first strike cycle is timed from the end of the growth phase, not from
                // _start.
                _lastStrike = Time.time;
            }
        }

        if (_hasStarted)
        {
            // preparation for strike : we show the strike area, with radius getting smaller until the strike hits
            if (Time.time - _lastStrike > interval - strikeDelay)
            {
                if (!_isEffectSpawned)
                {
                    pos = transform.position;
                    explosion = ListConfig<PoolSpecs, PoolIds>.getFromPool(explosionEffect);
                    explosion.transform.position = pos;
                    vfx_laserBeamSize = explosion.GetComponent<VFX_laserBeamSize>();
                    _isEffectSpawned = true;
                }
                if (vfx_laserBeamSize != null)
                    vfx_laserBeamSize.setRadiusOfEffect(((interval - (Time.time - _lastStrike)) / strikeDelay) * getExplosionRadius() * 0.25f, interval - strikeDelay);
                
                strikeLine.SetPositions(Utils.getCirclePoints(Vector3.zero, ((interval - (Time.time - _lastStrike)) / strikeDelay) * getExplosionRadius(), Utils.NB_POINT_CIRCLE));
                strikeLine.enabled = true;
            }
            else if (_target != null)
            {
                // goes toward current target, snapping onto it once close enough
                Vector3 move = (_target.transform.position - transform.position).normalized * movementSpeed * Time.deltaTime;
                // Steps toward the target, but snaps onto it when the remaining distance is no
                // more than one frame's step, so it never overshoots.
                if ((transform.position - _target.transform.position).sqrMagnitude > move.sqrMagnitude)
                {
                    transform.position = transform.position + move;
                    if (explosion != null)
                    {
                        explosion.transform.position = explosion.transform.position + move;
                    }
                }
                else
                {
                    transform.position = _target.transform.position;
                }

                // A deactivated target is dropped so the next frame picks a new one.
                if (!_target.activeSelf)
                {
                    _target = null;
                }
            }

            // Fires the strike once the full interval has passed, then restarts the cycle from the
            // current time.
            if (Time.time - _lastStrike > interval)
            {
                _strikeCount += 1;
                _lastStrike = Time.time;

                pos = explosion.transform.position;
                List<ObjectInfo> AreaObjList = LevelInfo.Instance.getObjectsInArea(pos, getExplosionRadius());
                for (int j = 0; j < AreaObjList.Count; j++)
                {
                    if (AreaObjList[j].healthHandler != null)
                    {
                        // Only objects whose health type appears in damagesTypes are hit; objects
                        // without a health handler are skipped.
                        if (Utils.isInArray<HealthType>(AreaObjList[j].healthHandler.type, damagesTypes))
                        {
                            Vector3 direction = (AreaObjList[j].obj.transform.position - pos).normalized;
                            // Pushes each hit object away from the blast centre with a fixed force
                            // magnitude of 2000.
                            AreaObjList[j].healthHandler.getHit(direction * 2000, getExplosionDamage(), DamageType.TYPE_CRITICAL, null);
                        }
                    }
                }

                // Clears the target so the next cycle chases whatever is nearest at that moment.
                _target = null;
                strikeLine.enabled = false;
            }
        }
        else
        {
            strikeLine.enabled = false;
        }


        // Once enough strikes have been dealt, the striker disables itself.
        if (_strikeCount >= getNumberOfStrikes())
        {
            gameObject.SetActive(false);
        }
    }

    public void reset()
    {
        _isEffectSpawned = false;
        _lastStrike = 0;
        _start = Time.time;
        _strikeCount = 0;
        _target = null;
        _hasStarted = false;
    }

    public float getExplosionDamage(int levelOffset = 0)
    {
        if (damageIncreaseSkill)
        {
            // The skill's upgrade value is added to the base damage; levelOffset is passed
            // straight through to getSkillValue.
            return explosionDmg + GameData.Instance.getSkillValue(damageIncreaseSkill.Id, levelOffset, GameData.Instance.getSkills().DamageIncreaseUpgrade);
        }
        return explosionDmg;
    }

    public float getExplosionRadius(int levelOffset = 0)
    {
        if (radiusIncreaseSkill)
        {
            // Same scheme as damage: the base radius plus the skill's radius-upgrade value, with
            // no skill meaning the base radius.
            return explosionRadius + GameData.Instance.getSkillValue(radiusIncreaseSkill.Id, levelOffset, GameData.Instance.getSkills().RadiusIncreaseUpgrade);
        }
        return explosionRadius;
    }

   public int getNumberOfStrikes(int levelOffset = 0)
   {
        if (strikesIncreaseSkill)
        {
            // Skill values are floats, so they are rounded to whole strikes; 1.6 extra becomes 2.
            return count + Mathf.RoundToInt(GameData.Instance.getSkillValue(strikesIncreaseSkill.Id, levelOffset, GameData.Instance.getSkills().StrikesIncreaseUpgrade));
        }
        return count;
    }
}
