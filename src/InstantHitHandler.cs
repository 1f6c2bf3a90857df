/*
 * Fires a spread of instant raycast hits once per enable instead of moving a projectile. Awake
 * builds one hidden copy of the BulletHandler hit effect per ray. Start reads damage from
 * BulletHandler, works out range from the weapon specs plus the range skill upgrade, and applies
 * any preassigned target. The first Update after each enable casts every ray, damages hostile
 * HealthHandlers and shows an effect at each end point. The targeting methods only store a point
 * or collider, so callers can still query a direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstantHitHandler : MovementHandler
{
    [Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
    public bool preventTargetLock;
    public GameObject target;
    public WeaponIds weaponId;

    protected Collider _targetCollider;
    protected Vector3 _direction;

    private ParticleSystem[] _hitFx;
    private bool _fired;
    private float _damage;
    private float _range;

    public int numberOfHits = 3;
    public float hitSpreadAngle = 15;

    private void Awake()
    {
        // Create enough copies for hitfx list
        ParticleSystem masterPs = GetComponent<BulletHandler>().hitFxPrefab;
        if (masterPs)
        {
            // One effect per ray, so every ray in a volley can show its own burst at once; if the
            // prefab is missing the array stays null and Update skips all effects.
            _hitFx = new ParticleSystem[numberOfHits];
            for (int i = 0; i < numberOfHits; i++)
            {
                _hitFx[i] = Instantiate(masterPs.gameObject).GetComponent<ParticleSystem>();
                _hitFx[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnEnable()
    {
        // Resetting here makes each enable of a pooled or reused object fire exactly one volley.
        _fired = false;
    }

    private void OnDisable()
    {

    }

    // Use this for initialization
    void Start()
    {
        PioneerSkills skills = GameData.Instance.getSkills();
        WeaponSpecs specs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(weaponId);
        // Example: range 10 with an upgrade value of 0.2 gives 10 * 1.2 = 12 units.
        _range = specs.range * (1f + specs.getUpgradeValue(skills.WeaponRange, 0));
        _damage = GetComponent<BulletHandler>().damage;

        if (target)
        {
            setTarget(target);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!_fired)
        {
            _fired = true;
            // Visual hit effect
            for (int i = 0; i < numberOfHits; i++)
            {
                Vector3 hitPoint = Vector3.zero;
                // Flattened onto the XZ plane so tilt of the object never aims rays up or down.
                Vector3 projectedForward = new Vector3(transform.forward.x, 0f, transform.forward.z);
                Vector3 direction = projectedForward;
                // With a single ray the step below would divide by zero, so it keeps the
                // straight-ahead direction.
                if (numberOfHits > 1)
                {
                    // Rays are evenly spaced across the arc and centred on forward; 3 rays over 15
                    // degrees step by 7.5, giving -7.5, 0 and 7.5.
                    direction = Quaternion.Euler(0f, i * (hitSpreadAngle / (numberOfHits - 1)) - hitSpreadAngle * .5f, 0f) * projectedForward;
                }
                RaycastHit hit;
                if (Physics.Raycast(transform.position, direction, out hit, _range))
                {
                    HealthHandler health = hit.transform.gameObject.GetComponent<HealthHandler>();
                    if (health != null && health.type == HealthType.TYPE_HOSTILE)
                    {
                        // Only hostile health takes damage, but any collider still stops the ray
                        // and places the effect.
                        health.getHit(transform.forward * 2000f, _damage, DamageType.TYPE_CRITICAL, null);
                    }
                    // The effect goes to the struck object's transform position rather than the
                    // ray's contact point.
                    hitPoint = hit.transform.position;
                }
                else
                {
                    // A miss shows the effect at full range along the ray.
                    hitPoint = transform.position + direction.normalized * _range;
                }
                if (_hitFx != null)
                {
                    _hitFx[i].transform.position = hitPoint;
                    _hitFx[i].time = 0f;
                    _hitFx[i].gameObject.SetActive(true);
                }
            }
        }
    }

    public override Vector3 getDirectionVector()
    {
        if (_targetCollider != null)
        {
            return (_targetCollider.bounds.center - transform.position).normalized;
        }
        else if (movementVector.HasValue)
        {
            return (movementVector.Value - transform.position).normalized;
        }
        else
        {
            return Vector3.zero;
        }
    }

    public override float getTimeToTarget()
    {
        // Hits land in the same frame, so there is no travel time.
        return 0f;
    }

    public override void setTarget(GameObject target)
    {
        this.target = target;
        if (target == null)
        {
            _targetCollider = null;
            return;
        }
        // Prefers the collider's bounds centre over the pivot so aim matches the visible body.
        Vector3 targetPos = target.transform.position;
        _targetCollider = null;
        if (target.GetComponent<Collider>() != null)
        {
            _targetCollider = target.GetComponent<Collider>();
            targetPos = _targetCollider.bounds.center;
        }
        setTarget(targetPos);
        if (preventTargetLock)
        {
            // The point was already stored through setTarget(Vector3), so only the live lock is
            // dropped.
            this.target = null;
            this._targetCollider = null;
        }
    }

    public override void setTarget(Vector3 target)
    {
        movementVector = target;
        _direction = (movementVector.Value - transform.position).normalized;
    }

    public override bool hasTarget()
    {
        if (this.target || movementVector.HasValue)
        {
            return true;
        }
        return false;
    }

    public override bool hasReachedTarget()
    {
        // There is no travel toward a target, so this never reports arrival.
        return false;
    }
}
