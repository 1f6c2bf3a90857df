/*
 * Turns touch or mouse input into movement, target picks and sprinting for a third-person
 * character, and in non-tap control modes turns the character toward the nearest attack target.
 * Each Update builds a per-frame touch array and sphere-casts new taps against attackable or
 * touchable objects. Other taps and drags are ray-cast against the terrain layer to set
 * movementVector. The character then walks toward that point through Move, follows the joystick,
 * or stops. Drag time and double-tap timing decide sprinting, and the head angle worked out in
 * Update is applied in LateUpdate, after animation has posed the head.
 */
using System;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;
using UnityEngine.EventSystems;

public class TapToMove : MovementHandler {

    /// <summary>
    /// Seconds allowed between two Began taps of the steering finger for the second one to count as
    /// a double tap.
    /// </summary>
    public float doubleTapTimeThreshold;
    /// <summary>
    /// Largest allowed offset between the two taps of a double tap, on each axis, as a fraction of
    /// Screen.width.
    /// </summary>
    public float doubleTapDeltaThreshold;
    public Camera cam;
    /// <summary>
    /// Length of the per-frame touch array; touches at or beyond this index are ignored.
    /// </summary>
    public int maxTrackedTouches;

    /// <summary>
    /// Chance from 0 to 1, compared with Random.value, of playing the voice line when a move
    /// starts.
    /// </summary>
    public float moveSoundChance;
    public float attackSoundChance;

    [Tooltip("Optional indicator to show where player tapped")]
    public GameObject movementIndicatorPrefab;
    /// <summary>
    /// Single instance made in Start from the prefab, shown at the movement target and hidden while
    /// idle.
    /// </summary>
    GameObject _movementIndicator;

    [Tooltip("How long the player needs to drag until sprint starts")]
    public float sprintDragDelay;
    public bool sprintRequiresDoubleTap;
    public bool sprintDisabled;
    public bool controlDisabled;

    public GameObject joystick;

    /// <summary>
    /// Finger id of the touch that steers movement, or -1 when none; only this finger moves the
    /// target after its Began frame.
    /// </summary>
    int _dragFingerId = -1;
    /// <summary>
    /// Seconds the steering finger has been held, compared with sprintDragDelay; set to -1 on
    /// release.
    /// </summary>
    float _draggingTime;
    bool _sprinting;
    int _terrainMask;

    /// <summary>
    /// Time.time of the last frame that processed the steering finger, or -1 when none, for
    /// double-tap detection.
    /// </summary>
    float _lastTap;
    Vector3 _lastTapLocation;

    ThirdPersonCharacter _controller;
    LevelController _levelController;
    AttackHandler _attackHandler;

    Rigidbody _rigidBody;

    [Tooltip("How the shooting will affect the speed of player movement")]
    public float shootingMovementModifier;

    JoystickHandler _joystickHandler;

    /// <summary>
    /// Facing before auto-targeting turned the body; it is the reference for the head angle and is
    /// restored when a target is too far to the side.
    /// </summary>
    Vector3 _facingDirection;
    GameObject _headObject;
    /// <summary>
    /// Degrees the head is turned; it decays toward zero in updateHeadRotation while no target is
    /// looked at.
    /// </summary>
    float _headAngle;
    Quaternion _headRotation;
    bool _shouldLookAtTarget;

    /// <summary>
    /// Cleared through setEnabled, which makes Update return before any input is read.
    /// </summary>
    bool _enabled;

    void Start() {
        // Start must run before Update, which uses these cached components without null checks.
        _controller = GetComponent<ThirdPersonCharacter>();
        _attackHandler = GetComponent<AttackHandler>();
        _rigidBody = GetComponent<Rigidbody>();
        // NameToLayer gives a layer index, and shifting turns it into a one-bit mask so movement
        // rays hit only terrain.
        _terrainMask = 1 << LayerMask.NameToLayer("TerrainPlane");
        _joystickHandler = joystick.GetComponent<JoystickHandler>();

        // The LevelController is optional; without it, Update never pauses on gameRunning.
        GameObject levelController = GameObject.Find("LevelController");
        if (levelController != null) {
            _levelController = levelController.GetComponent<LevelController>();
        }

        if (movementIndicatorPrefab) {
            _movementIndicator = Instantiate(movementIndicatorPrefab);
            _movementIndicator.SetActive(false);
        }

        _lastTap = -1.0f;
        _sprinting = false;
        _enabled = true;
    }

    /// <summary>
    /// Lets other code run one input and movement step outside Unity's own Update call.
    /// </summary>
    public void callUpdate() {
        Update();
    }

    void Update() {
        if (_levelController != null && !_levelController.gameRunning) {
            return;
        }

        if (!_enabled) {
            return;
        }

        // A fresh array each frame; slots stay null for touches over UI and for unused indices,
        // and the loop below skips them.
        TouchInfo[] touches = new TouchInfo[maxTrackedTouches];
        for (int i = 0; i < Input.touchCount && i < maxTrackedTouches; ++i) {
            Touch touch = Input.GetTouch(i);
            // Touches over an EventSystem element are left null, so pressing a UI button does not
            // move the player.
            if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId)) {
                touches[i] = new TouchInfo(touch.position, touch.fingerId, touch.phase);
            }
        }

        // check mouse input instead if there is no touch input supported
        if (!Input.touchSupported && !EventSystem.current.IsPointerOverGameObject()) {
            // assume that only the first button is used for a mouse
            if (Input.GetMouseButton(0)) {
                // The three checks overwrite slot 0 in order, so Began wins on the press frame and
                // Ended on the release frame; the mouse always counts as finger 0.
                touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Moved);
            }
            if (Input.GetMouseButtonDown(0)) {
                touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Began);
            }
            if (Input.GetMouseButtonUp(0)) {
                touches[0] = new TouchInfo(Input.mousePosition, 0, TouchPhase.Ended);
            }
        }

        // With controlDisabled set the loop never runs, so releases are not handled either and
        // _dragFingerId stays as it was.
        for (int i = 0; i < touches.Length && !controlDisabled; ++i) {
            TouchInfo touch = touches[i];
            if (touch == null) continue;
            if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
                Ray ray = cam.ScreenPointToRay(touch.position);

                // True means the touch counts as a move command; it is cleared by an in-range
                // enemy, a touchable item, or any later phase of the steering finger.
                bool foundTarget = true;
                if (touch.phase == TouchPhase.Began) {
                    // pressed on target - FIRE MAGAZORD!
                    RaycastHit[] hits = Physics.SphereCastAll(ray, 0.5f, 100f);
                    for (int j = 0; j < hits.Length && foundTarget; ++j) {
                        RaycastHit hit = hits[j];

                        HealthHandler health = hit.collider.gameObject.GetComponent<HealthHandler>();
                        // attack only if target is in range or if player is using tap controls
                        if (health != null) {
                            if (health.type == HealthType.TYPE_HOSTILE || health.type == HealthType.TYPE_NEUTRAL) {
                                if (_attackHandler) {
                                    _attackHandler.setTarget(hit.collider.gameObject);
                                    // Under tap controls the target is kept even when it is out of
                                    // range; otherwise an out-of-range target is cleared again.
                                    if (_attackHandler.isInAttackRange() || GameData.Instance.getControlsType() == ControlsType.CONTROLS_TAP) {
                                        if (UnityEngine.Random.value < attackSoundChance) {
                                            AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_FIRE);
                                        }
                                    } else {
                                        _attackHandler.setTarget(null);
                                    }
                                }

                                // A hostile or neutral hit in attack range uses up the tap and
                                // ends the hit loop.
                                if (_attackHandler.isInAttackRange()) {
                                    foundTarget = false;
                                }
                            }
                        }

                        // is the player touching a touchable object?
                        ITouchableItem touchableItem = hit.collider.gameObject.GetComponent<ITouchableItem>();
                        // When touched() returns true the item has taken the tap; the character
                        // turns toward the item's centre at its own height, so only its yaw
                        // changes.
                        if (touchableItem != null && touchableItem.touched()) {
                            Vector3 lookAround = hit.collider.bounds.center;
                            lookAround.y = transform.position.y;
                            this.transform.LookAt(lookAround);
                            foundTarget = false;
                        }
                    }

                    if (GameData.Instance.getControlsType() == ControlsType.CONTROLS_TAP) {
                        if (foundTarget) {
                            // A new finger only takes over steering when no other finger is
                            // steering.
                            if (_dragFingerId == -1) {
                                // start moving towards target!
                                _draggingTime = 0.0f;
                                _dragFingerId = touch.id;

                                if (UnityEngine.Random.value < moveSoundChance) {
                                    AudioManager.Instance.playSound(SoundIds.SOUND_VOICE_MOVING);
                                }
                            }
                        } else {
                            // touched a target, stop sprinting if it was
                            _sprinting = false;
                            _draggingTime = 0.0f;
                        }
                    }
                } else if (touch.id == _dragFingerId) {
                    // this isn't the starting touch, only fire if we aren't sprinting
                    foundTarget = false;
                    _draggingTime += Time.deltaTime;
                }

                if (GameData.Instance.getControlsType() == ControlsType.CONTROLS_TAP) {
                    if (touch.id == _dragFingerId) {
                        RaycastHit hit = new RaycastHit();
                        // Example: with sprintDragDelay 0.5, a finger held for 0.6 s moves the
                        // target each frame to the terrain point under it; if the terrain ray
                        // misses, sprinting stops instead.
                        if ((foundTarget || _draggingTime > sprintDragDelay) && Physics.Raycast(ray, out hit, 100.0f, _terrainMask)) {
                            if (touch.phase == TouchPhase.Began && (Time.time - _lastTap < doubleTapTimeThreshold) && 
                                (Mathf.Abs(_lastTapLocation.x - touch.position.x)/ Screen.width) < doubleTapDeltaThreshold && 
                                (Mathf.Abs(_lastTapLocation.y - touch.position.y) / Screen.width) < doubleTapDeltaThreshold) {
                                if (!sprintDisabled) {
                                    _sprinting = true;
                                }

                                // makes sure that if the player starts to turn around he'll stop sprinting
                                _draggingTime = Time.time - sprintDragDelay - 1.0f;
                            }

                            setTarget(hit.point);
                        } else {
                            _sprinting = false;
                        }

                        // These are updated on every frame of the steering finger, so a double tap
                        // is timed from the last held frame of the previous press.
                        _lastTap = Time.time;
                        _lastTapLocation = touch.position;
                    }
                }
             } else {
                // Ended or Canceled of the steering finger hands back control and ends the sprint.
                if (_dragFingerId != -1 && _dragFingerId == touch.id) {
                    _dragFingerId = -1;
                    _sprinting = false;

                    if (_draggingTime > sprintDragDelay) {
                        // After a long drag the next tap cannot be read as the second half of a
                        // double tap.
                        _lastTap = -1.0f;
                    }

                    _draggingTime = -1.0f;
                }
            }
        }

        // are we there yet?!
        if (hasReachedTarget()) {
            movementVector = null;
            _sprinting = false;
        }

        // did we keep my finger pressed long enough for a sprint?
        if (_draggingTime > sprintDragDelay && !sprintRequiresDoubleTap && !sprintDisabled) {
            _sprinting = true;
        }

        // move player if tap control is enabled and target tapped
        _attackHandler.preventAttacks = false;
        if (GameData.Instance.getControlsType() == ControlsType.CONTROLS_TAP && movementVector != null) {
            // parametrize movement target to remain at same height
            Vector3 move = new Vector3();
            move.x = movementVector.Value.x - _controller.gameObject.transform.position.x;
            move.z = movementVector.Value.z - _controller.gameObject.transform.position.z;

            if (_movementIndicator) {
                _movementIndicator.SetActive(true);
                _movementIndicator.transform.position = movementVector.Value + Vector3.up * 0.1f;
            }

            Move(move, _sprinting);
        } else if (_joystickHandler && _joystickHandler.stickDirection != Vector2.zero) {
            // we are using the joystick to move!
            Vector3 dir = Quaternion.Euler(0, 0, -45f) * _joystickHandler.stickDirection;
            dir = new Vector3(dir.x, 0, dir.y);

            // The target sits just ahead, so hasReachedTarget and getDirectionVector work for
            // joystick moves; joystick movement always sprints.
            setTarget(transform.position + dir);
            Move(dir, true);

        } else {
            if (_movementIndicator) {
                _movementIndicator.SetActive(false);
            }

            _controller.Stop();
            _draggingTime = 0.0f;
            // The idle facing becomes the reference that auto-targeting compares against.
            _facingDirection = transform.forward;

            movementVector = null;
        }

        // AUTOTARGET! only if we aren't moving manually
        _shouldLookAtTarget = false;
        // Runs only outside tap controls, when targeting is allowed, no target is set and the
        // handler is not firing.
        if (GameData.Instance.getControlsType() != ControlsType.CONTROLS_TAP && _attackHandler.isTargetingAllowed() && _attackHandler.getTarget() == null && !_attackHandler.isFiring()) {
            GameObject target = _attackHandler.getClosestTarget();
            if (target) {
                if (!_headObject) {
                    _headObject = GameObject.Find("Biped_Shadow:Head");
                }

                // The head pose is read before LookAt turns the body, and LateUpdate uses it as
                // its base.
                _headRotation = _headObject.transform.rotation;
                transform.LookAt(target.transform);

                // Vector3.Angle gives 0 to 180, and the sign of the cross product's y makes it
                // positive when the target lies to the right of _facingDirection.
                float angle = Vector3.Angle(_facingDirection, transform.forward) * Mathf.Sign(Vector3.Cross(_facingDirection, transform.forward).y);

                if (Mathf.Abs(angle) >= 105) {
                    // target is too far to the side, lets not...
                    this.transform.forward = _facingDirection;
                } else {
                    // try to face in the direction player is currently heading
                    // the closer to the sides the target is and the further away it is the less we turn
                    float distanceScale = Mathf.Clamp(Vector3.Distance(transform.position, target.transform.position), 0, 6);
                    // Example: a target 2 units away and 35 degrees to the right gives distance 2
                    // and angleScale 70/105, so about 1.33 times the new forward is added to the
                    // old facing before normalizing.
                    float distance = (6 - distanceScale) / 2;
                    float angleScale = (105 - Mathf.Abs(angle)) / 105;

                    Vector3 headingDir = _facingDirection + transform.forward * (angleScale * distance);
                    this.transform.forward = headingDir.normalized;
                    _headAngle = angle * 0.75f;
                    _shouldLookAtTarget = true;
                }
            }
        }
    }

    void LateUpdate() {
        updateHeadRotation();
    }

    /// <summary>
    /// Runs in LateUpdate, after animation has set the head, so this offset is not overwritten; the
    /// angle turns the head about its local x axis.
    /// </summary>
    void updateHeadRotation() {
        if (_headAngle != 0) {
            if (!_shouldLookAtTarget) {
                if (_headAngle > 0) {
                    // Decays at 120 degrees per second toward zero, and the clamp stops it from
                    // passing zero; 30 degrees reaches 0 after 0.25 s.
                    _headAngle = Mathf.Clamp(_headAngle - Time.deltaTime * 120, 0, _headAngle);
                } else {
                    _headAngle = Mathf.Clamp(_headAngle + Time.deltaTime * 120, _headAngle, 0);
                }
            }

            if (_headObject) {
                _headObject.transform.rotation = _headRotation * Quaternion.Euler(-_headAngle, 0, 0);
            }
        }
    }

    public override bool hasTarget() {
        return movementVector != null;
    }

    public void stop(bool removeTarget = true) {
        if (removeTarget) {
            setTarget(null);
        }
        _controller.Stop();
    }

    /// <summary>
    /// Returns -1 with no target; speed comes from Move, and a speed of zero makes the float
    /// division give infinity.
    /// </summary>
    public override float getTimeToTarget() {
        if (movementVector == null) return -1;
        return (transform.position - movementVector.Value).magnitude / speed;
    }

    public override Vector3 getDirectionVector() {
        if (movementVector == null) return Vector3.zero;
        return (movementVector.Value - transform.position).normalized;
    }

    public bool isSprinting() {
        return _sprinting;
    }

    public override bool hasReachedTarget() {
        if (movementVector != null) {
            // ignore y-axis
            float deltaX = transform.position.x - movementVector.Value.x;
            float deltaZ = transform.position.z - movementVector.Value.z;

            // Compares squared horizontal distance with 0.1, so the target counts as reached
            // within about 0.316 units.
            return (deltaX * deltaX + deltaZ * deltaZ < 0.1f);
        }

        return true;
    }

    /// <summary>
    /// Switches between hold-to-sprint and sprint only on double tap.
    /// </summary>
    public void switchControls() {
        sprintRequiresDoubleTap = !sprintRequiresDoubleTap;
    }

    public override void setTarget(Vector3 target) {
        movementVector = target;
    }

    public override void setTarget(GameObject target) {
        if (target != null) {
            setTarget(target.transform.position);
        } else {
            movementVector = null;
        }
    }

    public void Move(Vector3 move, bool sprint) {
        _sprinting = sprint;

        _attackHandler.preventAttacks = false;
        // While the attack handler is firing, movement is scaled by shootingMovementModifier.
        float modifier = _attackHandler.isFiring() ? shootingMovementModifier : 1.0f;
        _controller.Move(move.normalized, false, false, _sprinting, modifier);
        _facingDirection = transform.forward;

        // speed is the rigidbody's measured velocity, not a requested value, and getTimeToTarget
        // divides by it.
        speed = _rigidBody.velocity.magnitude;
    }

    public void setEnabled(bool enabled) {
        _enabled = enabled;
    }
}
