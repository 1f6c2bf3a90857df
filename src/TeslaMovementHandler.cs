/*
 * Movement handler that never moves the object: Update is empty, hasReachedTarget is always false
 * and time to target is 0, so it only stores a target and a direction. Start sets up the main beam
 * with the bullet's damage and the tesla gun radius scaled by the radius upgrade.
 */
using UnityEngine;

public class TeslaMovementHandler : MovementHandler
{

    [Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
    public bool preventTargetLock;
    public GameObject target;

    public GameObject mainBeam;

    protected Collider _targetCollider;
    protected Vector3 _direction;


    // Use this for initialization
    void Start()
    {
        if (target)
            setTarget(target);
        PioneerSkills skills = GameData.Instance.getSkills();
        WeaponSpecs weaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(WeaponIds.WEAPON_PLAYER_TESLA_GUN);
        // The radius grows by the upgrade fraction; for example, 4 * (1 + 0.25) = 5.
        float radius = weaponSpecs.radius * (1 + weaponSpecs.getUpgradeValue(skills.WeaponRadius, 0));
        // Relies on BulletHandler.init having set damage before this Start runs.
        float dmg = GetComponent<BulletHandler>().damage;

        mainBeam.GetComponent<TeslaBeamHandler>().setBeamParams(dmg, radius, 5); // damage, radius, maxHit
    }

    public override Vector3 getDirectionVector()
    {
        // A locked collider is followed live, so the direction tracks a moving target; otherwise
        // the stored point is used.
        if (_targetCollider != null)
            return (_targetCollider.bounds.center - transform.position).normalized;
        if (movementVector != null)
            return (movementVector.Value - transform.position).normalized;
        return Vector3.zero;
    }

    public override float getTimeToTarget()
    {
        return 0f;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public override void setTarget(GameObject target)
    {
        this.target = target;
        if (target == null)
        {
            _targetCollider = null;
            return;
        }
        Vector3 targetVector = target.transform.position;
        _targetCollider = target.GetComponent<Collider>();
        if (_targetCollider != null)
        {
            targetVector = _targetCollider.bounds.center;
        }

        setTarget(targetVector);
        // The direction to the target is kept but the object reference is dropped, so
        // getDirectionVector uses the fixed point from then on.
        if (preventTargetLock)
        {
            this.target = null;
            _targetCollider = null;
        }
    }

    public override void setTarget(Vector3 target)
    {
        movementVector = target;
        _direction = (movementVector.Value - transform.position).normalized;
    }

    public override bool hasTarget()
    {
        if (target || movementVector != null)
            return true;
        return false;
    }

    public override bool hasReachedTarget()
    {
        return false;
    }
}
