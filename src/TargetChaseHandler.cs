/*
 * Moves a unit toward a chased object or a fixed point, keeping a distance band to a chased object
 * and leading a moving object by its speed and direction. It steers round obstacles by trying
 * rotated directions or by asking Pathfinder for waypoints, and may walk to a spot on a circle
 * round the target from which the target can be seen. Update handles returns to a defend spot,
 * trims waypoints, asks getMovementVector for a direction, then turns and moves the unit at speed.
 * getMovementVector can rewrite movementVector, _path and the chased object, and hostile units
 * switch to friendly units they bump into.
 */
using UnityEngine;
using System.Collections.Generic;

public class TargetChaseHandler : MovementHandler {

    [Tooltip("If time to reach target is lower than this no compensation is used. Used to prevent the compensation vector turning away from player if player is moving directly towards the enemy. Use a high value to disable compensation altogether.")]
    public float timeCompensationLimit;
    [Tooltip("What is the maximum time used to compensate for movement. This value should be based on target speed. A very slow target can compensate more while a very fast target will very easily start moving parallel to the target.")]
    public float maxTimeCompensation;
    [Tooltip("How much can we turn in a second")]
    public float maxAngleDelta;

    [Tooltip("This can be used to prevent animation stuttering if the target moves slower than the follower.")]
    public float minMovementTime;

    [Tooltip("If != -1, attemps to reach this distance from the target")]
    public float maxDistance = -1;
    [Tooltip("If != -1, attempts to move away from the target if it gets closer than this")]
    public float minDistance = -1;

    [Tooltip("If true, we'll attempt to get to a position where we can see our target instead of just distance. Only for enemies!")]
    public bool requireLineOfSight;

    /// <summary>
    /// The chased object; while it is set movementVector is normally null, and the goal is worked
    /// out from the object's position.
    /// </summary>
    GameObject _movementTarget;
    Collider _targetCollider;
    Collider _collider;
    Rigidbody _rigidBody;

    /// <summary>
    /// Time of the last steering recompute; while a detour is active the detour direction is reused
    /// until 0.5 s have passed.
    /// </summary>
    float _lookStamp;
    /// <summary>
    /// Last normalized steering direction; getDirectionVector returns it, so units chasing this one
    /// can lead it.
    /// </summary>
    Vector3 _localMovement;

    float _sphereCastThickness;
    float _sphereCastLength;
    bool _avoidingCollision;

    /// <summary>
    /// Friendly for hostile units and None otherwise; a unit of this type met while steering
    /// becomes the new chase and attack target.
    /// </summary>
    HealthType _typeToTarget;
    AttackHandler _attackHandler;

    /// <summary>
    /// Waypoints from Pathfinder, next node first; nodes are removed once reached or passed.
    /// </summary>
    List<Vector3> _path;
    float _pathCheckTimestamp;
    /// <summary>
    /// Time the current movement started, or -1 while idle; minMovementTime is measured from it.
    /// </summary>
    float _movementStartStamp;

    float _losCheckStamp;
    int _losCheckMask;

    MovementHandler _targetMovementHandler;

    /// <summary>
    /// setDefendPosition and setDefendObject each clear the other, so at most one defend goal is
    /// set.
    /// </summary>
    GameObject _defendObject;
    Vector3? _defendPosition;

    void Awake() {
        _collider = GetComponent<Collider>();
        _rigidBody = GetComponent<Rigidbody>();

        // Example: collider width 2 at scale 1 gives a cast radius of 0.5 and a cast length of 2
        // (extent 1 plus 1); with no collider both are 1.
        _sphereCastThickness = _collider == null ? 1.0f : _collider.bounds.size.x / 4.0f * transform.localScale.x;
        _sphereCastLength = _collider == null ? 1.0f : _collider.bounds.extents.x + 1.0f;

        _lookStamp = 0;

        HealthHandler health = GetComponent<HealthHandler>();
        if (health && health.type == HealthType.TYPE_HOSTILE) {
            _typeToTarget = HealthType.TYPE_FRIENDLY;
        } else {
            _typeToTarget = HealthType.TYPE_NONE;
        }

        _attackHandler = GetComponent<AttackHandler>();

        _losCheckMask = 1 << LayerMask.NameToLayer("Enemy");
        _losCheckMask |= 1 << 4;
        // After inverting, the mask covers every layer except Enemy and layer 4, so line-of-sight
        // casts are not blocked by those layers.
        _losCheckMask = ~_losCheckMask;
    }

    public override Vector3 getDirectionVector() {
        return _localMovement;
    }

    public override float getTimeToTarget() {
        if (_movementTarget == null) return -1;
        // Returns -1 when no object is chased, even if a point goal is set.
        return (_movementTarget.transform.position - transform.position).magnitude / speed;
    }

    /// <summary>
    /// Casts from this unit's collider centre toward the target's collider centre; with no target
    /// an upward ray from the origin is returned.
    /// </summary>
    Ray getRayToTarget() {
        if (_movementTarget == null) {
            return new Ray(Vector3.zero, Vector3.up);
        }

        Vector3 position = this.transform.position;
        if (_collider) {
            position = _collider.bounds.center;
        }

        Vector3 targetPosition = _movementTarget.transform.position;
        if (_targetCollider) {
            targetPosition = _targetCollider.bounds.center;
        }

        targetPosition -= position;
        return new Ray(position, targetPosition);
    }

    void Update() {
        // A target that has been deactivated is dropped.
        if (_movementTarget && !_movementTarget.activeSelf) {
            setTarget(null);
        }

        if (_defendObject || _defendPosition != null) {
            Vector3 defendPos = _defendPosition != null ? _defendPosition.Value : _defendObject.transform.position;

            float distance = Vector3.Distance(transform.position, defendPos);
            // More than 5 units from the defend spot, the unit heads back when it has no goal or
            // its goal is over 20 units away.
            if (distance > 5) {
                if (!hasTarget() || getTargetDistance() > 20.0f) {
                    if (_defendObject) {
                        if (_defendObject.activeSelf) {
                            if (_movementTarget != _defendObject) {
                                setTarget(_defendObject);
                            }
                        } else {
                            // An inactive defend object is forgotten.
                            _defendObject = null;
                        }
                    } else {
                        // setTarget clears _path, so the goal is reset only when it changed, which
                        // keeps an existing path.
                        if (movementVector != _defendPosition.Value) {
                            setTarget(_defendPosition.Value);
                        }
                    }
                }
            } else {
                // Once inside 5 units, a goal that is the defend spot itself is cleared and the
                // movement timer restarted.
                if (getTargetPosition() == defendPos) {
                    setTarget(null);
                    _movementStartStamp = Time.time;
                }
            }
        }

        // try to visualize the path and remove it if we are close
        if (_movementTarget && _path != null && _path.Count > 0 && Time.time - _pathCheckTimestamp > 1.0f) {
            _pathCheckTimestamp = Time.time;

            // check if movement target is visible and remove path if it is
            RaycastHit hit = new RaycastHit();
            // If the cast's first hit is the target itself, the path is dropped and direct
            // steering resumes.
            if (Physics.SphereCast(getRayToTarget(), _sphereCastThickness, out hit, Mathf.Infinity, _losCheckMask)) {
                if (hit.collider.gameObject == _movementTarget) {
                    _path = null;
                }
            }

            // do we have 2 visited nodes and a path ahead?
            if (_path != null && _path.Count >= 2) {
                // calculate distance for both the second node and the first node to the target
                float distance = (transform.position - _path[0]).magnitude + (_path[0] - _movementTarget.transform.position).magnitude;
                float distance2 = (transform.position - _path[1]).magnitude + (_path[1] - _movementTarget.transform.position).magnitude;

                if (distance > distance2) {
                    // we've passed the first node, remove it
                    _path.RemoveAt(0);
                }
            }
        }

        Vector3 movement = getMovementVector();
        if (movement != Vector3.zero) {
            // calculate rotation
            float angleDelta = Mathf.Deg2Rad * maxAngleDelta * Time.deltaTime;
            Vector3 dir = Vector3.RotateTowards(transform.forward, movement, angleDelta, 0f);

            // While on a path the turn limit is skipped and the unit faces the next node at once.
            if (_path != null && _path.Count > 0) {
                dir = movement;
            }

            // gobble gobble its a dinosaur!
            dir.y = 0;
            transform.forward = dir;

            // move in the direction we are looking
            if (_rigidBody) {
                // The unit always moves along its facing, so the turn limit also bends the path it
                // actually walks.
                _rigidBody.MovePosition(transform.position + transform.forward * speed * Time.deltaTime);
            } else {
                transform.position = transform.position + transform.forward * speed * Time.deltaTime;
            }
        }

        // check if we are at the next node, then move along to the next
        if (_path != null && _path.Count > 0) {
            Debug.DrawRay(_path[0] + Vector3.up * 5, Vector3.down * 5, Color.yellow, 0.1f);
            // This falls back to the transform position when the unit has no collider.
            Debug.DrawRay((_collider ? _collider.bounds.center : transform.position) + Vector3.up * 5, Vector3.down * 5, Color.green, 0.1f);

            // Bounds.Expand grows the size by 1.25, so a node counts as reached within 0.625 units
            // outside the collider; without a collider the limit is 0.5 units.
            if (_collider) {
                Bounds expandedBounds = _collider.bounds;
                expandedBounds.Expand(1.25f);
                if (expandedBounds.Contains(_path[0])) {
                    _path.RemoveAt(0);
                }
            } else if ((transform.position - _path[0]).sqrMagnitude < 0.25f) {
                _path.RemoveAt(0);
            }
        } else if (hasReachedTarget()) {
            movementVector = null;
        }
    }

    public override void setTarget(GameObject target) {
        _movementTarget = target;
        if (target != null) {
            // The target's movement handler and collider are cached for leading and for
            // line-of-sight rays; any point goal is dropped.
            _targetMovementHandler = target.GetComponent<MovementHandler>();
            _targetCollider = target.GetComponent<Collider>();
            movementVector = null;
        }

        if (_movementTarget == null) {
            movementVector = null;
        }

        // Every new goal drops the old path.
        _path = null;
    }

    public override void setTarget(Vector3 target) {
        movementVector = target;
        _movementTarget = null;
        _targetCollider = null;
        _targetMovementHandler = null;

        _path = null;
    }

    /// <summary>
    /// With no goal, getTargetPosition returns one unit ahead, so this gives 1.
    /// </summary>
    float getTargetDistance() {
        return Vector3.Distance(transform.position, getTargetPosition());
    }

    public override bool hasTarget() {
        return _movementTarget != null || movementVector != null;
    }

    public override bool hasReachedTarget() {
        // Until minMovementTime has passed since movement started, the target is never reported as
        // reached.
        if (Time.time - _movementStartStamp < minMovementTime) {
            return false;
        }

        float distance = getTargetDistance();
        if (movementVector != null) {
            if (distance <= 0.5f) {
                return true;
            }
        } else if ((maxDistance == -1 || distance <= maxDistance) && (minDistance == -1 || distance >= minDistance)) {
            return true;
        }

        return false;
    }

    Vector3 getTargetPosition() {
        if (movementVector != null) {
            return movementVector.Value;
        }

        if (_movementTarget != null) {
            // if we are chasing an object, we'll guess where it is going by looking at its current speed and direction
            float timeToTarget = getTimeToTarget();
            // Close targets and targets with no MovementHandler are aimed at directly, with no
            // lead.
            if (_targetMovementHandler == null || timeToTarget < timeCompensationLimit) {
                return _movementTarget.transform.position;
            }

            // Prediction time is capped, then scales the target's velocity below.
            timeToTarget = Mathf.Min(timeToTarget, maxTimeCompensation);
            // get vector from current position to where the target is headed
            Vector3 timedMovement = _targetMovementHandler.speed * _targetMovementHandler.getDirectionVector() * timeToTarget;

            // prevent rapid changes in prediction accuracy
            if (Mathf.Sign(transform.forward.x) != Mathf.Sign(timedMovement.x)) {
                // Mathf.Sign returns 1 for zero, so a zero forward component keeps only a
                // non-negative lead.
                timedMovement.x = 0;
            }

            if (Mathf.Sign(transform.forward.y) != Mathf.Sign(timedMovement.y)) {
                timedMovement.y = 0;
            }

            return _movementTarget.transform.position + timedMovement;
        } else {
            // With no goal at all the target is one unit ahead, which keeps distances finite.
            return transform.position + transform.forward;
        }
    }

    public Vector3 getMovementVector() {
        float distance = getTargetDistance();

        // if we require line of sight, we want to figure out how to get to a location we can see our target
        if (_movementTarget && requireLineOfSight && Time.time - _losCheckStamp > 0.5f && distance < maxDistance) {
            _losCheckStamp = Time.time;

            Vector3 p = transform.position;
            if (_collider) {
                p = _collider.bounds.center;
            }

            Vector3 tp = _movementTarget.transform.position;
            if (_targetCollider) {
                tp = _targetCollider.bounds.center;
            }

            bool found = false;
            // Tries spots on a circle round the target at the current radius, turned by 22 degrees
            // steps each way up to 110; step 0 tests the current spot and changes nothing if the
            // target is visible from it.
            for (int i = 0; !found && i < 6; ++i) {
                RaycastHit hit = new RaycastHit();
                Vector3 left = Quaternion.AngleAxis(22 * i, Vector3.up) * (p - tp) + tp;
                Vector3 right = Quaternion.AngleAxis(-22 * i, Vector3.up) * (p - tp) + tp;

                Ray ray1 = new Ray(left, tp - left);
                Debug.DrawRay(ray1.origin, ray1.direction * 20.0f, Color.blue, 0.5f);
                // A spot counts when a 0.2 radius cast of up to 20 units first hits the target.
                if (Physics.SphereCast(ray1, 0.2f, out hit, 20, _losCheckMask) && _movementTarget == hit.collider.gameObject) {
                    found = true;
                    if (i != 0) {
                        left.y = 0;
                        // getTargetPosition prefers movementVector, so the unit now walks to this
                        // spot while still keeping _movementTarget.
                        movementVector = left;
                    }
                    break;
                }

                if (i != 0) {
                    Ray ray2 = new Ray(right, tp - right);
                    Debug.DrawRay(ray2.origin, ray2.direction * 20.0f, Color.blue, 0.5f);

                    if (Physics.SphereCast(ray2, 0.2f, out hit, 20, _losCheckMask) && _movementTarget == hit.collider.gameObject) {
                        found = true;
                        right.y = 0;
                        movementVector = right;
                        break;
                    }
                }
            }
        }

        // A bound of -1 makes distance > maxDistance always true and distance < minDistance never
        // true, so by default an object is chased without stopping.
        if ((_movementTarget && (distance > maxDistance || distance < minDistance)) || movementVector != null || Time.time - _movementStartStamp < minMovementTime) {
            if (_movementStartStamp < 0) {
                _movementStartStamp = Time.time;
            }

            // Steering is recomputed when no detour is active or 0.5 s have passed since the last
            // one; otherwise the detour direction is reused.
            if (Time.time - _lookStamp > 0.5f || _avoidingCollision == false) {
                _avoidingCollision = false;

                // if we got a path, we want to move towards the next node and ignore everything else
                // otherwise, head back to the player
                if (_path != null && _path.Count > 0) {
                    _localMovement = _path[0] - transform.position;
                } else {
                    _localMovement = getTargetPosition() - transform.position;
                }
               
                _localMovement.Normalize();

                if (distance < minDistance) {
                    // run away from target!
                    _localMovement = new Vector3(-_localMovement.x, -_localMovement.y, -_localMovement.z);
                }

                _lookStamp = Time.time;

                // is there stuff in the way?
                bool obstacle = false;
                // Each blocked try turns the direction by -20, +40, -60 and so on, so the net
                // heading tries -20, +20, -40, +40 degrees and further off.
                float angleApplied = 0;

                do {
                    RaycastHit hit = new RaycastHit();

                    Vector3 pos = transform.position;
                    if (_collider) {
                        pos = _collider.bounds.center;
                    }

                    // visualize collision detection
                    Debug.DrawRay(pos, _localMovement * _sphereCastLength, Color.red, 1.0f);

                    // No layer mask, so any collider within the cast length blocks the way.
                    if (Physics.SphereCast(pos, _sphereCastThickness, _localMovement, out hit, _sphereCastLength)) {
                        // found target!
                        if (hit.collider.gameObject != _movementTarget) {
                            HealthHandler health = hit.collider.gameObject.GetComponent<HealthHandler>();

                            // Meeting a unit of the type to target makes it both the attack and
                            // the chase target, and the search ends.
                            if (health && health.type == _typeToTarget) {
                                obstacle = false;
                                if (_attackHandler) {
                                    _attackHandler.setTarget(hit.collider.gameObject);
                                    setTarget(hit.collider.gameObject);
                                }
                            } else {
                                // With no path yet and scenery or a neutral unit in the way,
                                // Pathfinder plans from here to the goal, and the next recompute
                                // follows _path[0].
                                if ((_path == null || _path.Count == 0) && (health == null || health.type == HealthType.TYPE_NEUTRAL)) {
                                    // oh no! try to find a path around the (wall)
                                    obstacle = false;
                                    _path = Pathfinder.Instance.findPath(transform.position, getTargetPosition());
                                    Pathfinder.Instance.drawPath(_path);
                                } else {
                                    obstacle = true;
                                    angleApplied = (Mathf.Abs(angleApplied) + 20) * Mathf.Sign(angleApplied) * -1.0f;
                                    _localMovement = Quaternion.AngleAxis(angleApplied, Vector3.up) * _localMovement;
                                    _avoidingCollision = true;
                                }
                            }
                        } else {
                            obstacle = false;
                        }
                    } else {
                        obstacle = false;
                    }

                    // The loop ends once the turn passes 360, after nineteen tries, keeping the
                    // last direction tried.
                    if (Mathf.Abs(angleApplied) > 360) {
                        // exit loop if there is no way forward
                        break;
                    }
                } while (obstacle);
            }

            // This may be the cached detour direction from an earlier frame.
            return _localMovement;
        }

        // Idle: the start time is reset so the next movement records a new one.
        _movementStartStamp = -1;

        return Vector3.zero;
    }

    public void setDefendPosition(Vector3 target) {
        _defendPosition = target;
        _defendObject = null;
    }

    public void setDefendObject(GameObject target) {
        _defendObject = target;
        _defendPosition = null;
    }
}
