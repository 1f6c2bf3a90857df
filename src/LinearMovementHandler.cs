/*
 * Moves an object in a straight line at the speed from MovementHandler, either toward a fixed
 * point or homing on a target's collider. setTarget(GameObject) resolves the aim point to the
 * collider's bounds centre and passes it to setTarget(Vector3), which stores the point and a fixed
 * direction. Update re-aims every frame only while a collider is locked; otherwise it keeps the
 * stored direction. The query methods report direction, travel time and arrival from the same
 * stored target and point.
 */
using UnityEngine;

public class LinearMovementHandler : MovementHandler
{
    [Tooltip("If true, movement on y axis will not be allowed")]
    public bool lockYAxis;
    [Tooltip("If true, even if setTarget() is called with a GameObject only the direction will be saved")]
    public bool preventTargetLock;
    public GameObject target;

    protected Collider _targetCollider;
    protected Vector3 _direction;

    // Use this for initialization
    void Start()
    {
        if (target)
        {
            setTarget(target);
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
        if (!target && !movementVector.HasValue)
        {
            return 0f;
        }
        else if (target != null)
        {
            // Uses the pivot position, not the collider centre, so this can differ slightly from
            // where the object aims.
            return ((target.transform.position - transform.position).magnitude / speed);
        }
        else
        {
            return ((movementVector.Value - transform.position).magnitude / speed);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_targetCollider)
        {
            // Re-aiming each frame lets the object follow a moving target.
            _direction = (_targetCollider.bounds.center - transform.position).normalized;
        }
        Vector3 movement = transform.position + _direction * Time.deltaTime * speed;
        if (_targetCollider)
        {
            // Snaps to the centre instead of overshooting; at speed 10 and deltaTime 0.02 the step
            // is 0.2, so a centre 0.15 away is reached exactly.
            if ((transform.position - movement).sqrMagnitude > (transform.position - _targetCollider.bounds.center).sqrMagnitude)
            {
                movement = _targetCollider.bounds.center;
            }
        }
        // Looking before moving points the object along its travel direction; a point target gets
        // no snap, so the object flies on past it.
        transform.LookAt(movement);
        transform.position = movement;
    }

    public override void setTarget(GameObject target)
    {
        this.target = target;
        if (target == null)
        {
            _targetCollider = null;
            return;
        }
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
        if (this.target)
        {
            // Measures to the collider's centre when there is one, matching where movement aims.
            Vector3 targetPos = _targetCollider ? _targetCollider.bounds.center : target.transform.position;
            // Arrival is within 0.1 units of the aim point.
            return (Vector3.Distance(transform.position, targetPos) < 0.1f);
        }
        else if (movementVector.HasValue)
        {
            return (Vector3.Distance(transform.position, movementVector.Value) < 0.1f);
        }
        return false;
    }
}
