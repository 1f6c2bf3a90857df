/*
 * Flies a drone in random bursts around its start point until the ObjectiveCaptureArea on the same
 * object reports completion, then runs a scripted exit toward the main camera. Start subscribes to
 * that event, and pause() picks each later target, turn rate and turn direction. Update alternates
 * fly and pause intervals that are timed from _timeStamp. After completion, Update steps through
 * FlyPhase, recomputes its targets from Camera.main every frame, and finally deactivates the
 * object. The rigidbody child carries rotation, the root transform carries wandering movement, and
 * the Animator's Forward float is ramped toward 0 or 1 in each state.
 */
using UnityEngine;

public class DroneMovement : MonoBehaviour {
    private Vector3 _initialPosition;
    /// <summary>
    /// Start time of the current fly interval; -1 means no interval has started yet, and Update
    /// stamps it on the first unpaused frame.
    /// </summary>
    private float _timeStamp = -1;
    private Animator _animator;
    private Rigidbody _rigidbody;

    public float pauseTime;
    public float flyTime;
    public float sphereRadius;
    public float maxAnglePerTimeUnit;
    public float minAnglePerTimeUnit;

    private float _rotateValue;
    private bool _pause;
    private float _movementForward;
    private Vector3 _targetPosition;
    /// <summary>
    /// Distance to the current target at the moment pause() picked it. Update moves
    /// _movementDivider / flyTime units per second, so the straight-line trip takes flyTime; for
    /// example, 12 units with flyTime 4 gives 3 units per second.
    /// </summary>
    private float _movementDivider;
    private Vector3 _targetDir;
    private float _currentAngle;
    /// <summary>
    /// Turn sign, -1 or 1, applied to the rigidbody's up axis; _currentAngle is the matching turn
    /// rate in degrees per second.
    /// </summary>
    private float _currentTurn;

    private bool _objectiveEnded;
    /// <summary>
    /// The exit sequence reuses this as the start time of its current sub-phase, and float.MaxValue
    /// means the REACH_TARGET timer has not started.
    /// </summary>
    private float _endTimestamp;
    private float _flyTimeExpired;
    private FlyPhase _flyPhase;

    private enum FlyPhase {
        PAUSE,
        ROTATING_Y_TARGET,
        ROTATING_XZ_TARGET,
        FLYING_TO_TARGET,
        REACH_TARGET,
        REACH_TARGET_FLY
    }

    private ObjectiveCaptureArea objectiveComponent;
    private LevelController _levelController;
    private AudioSource _audioSource;

    /// <summary>
    /// Event handler that switches Update into the exit sequence, which begins in PAUSE with a
    /// 0.2-second wind-down.
    /// </summary>
    void onObjectiveComplete() {
        _objectiveEnded = true;
        _endTimestamp = Time.time;
        _flyPhase = FlyPhase.PAUSE;
    }

    void Start() {
        _animator = GetComponentInChildren<Animator>();
        _rigidbody = GetComponentInChildren<Rigidbody>();
        objectiveComponent = GetComponent<ObjectiveCaptureArea>();
        objectiveComponent.onObjectiveCompleted += onObjectiveComplete;
        _objectiveEnded = false;

        // _initialPosition is the center that every target chosen in pause() is offset from.
        _initialPosition = transform.position;
        Vector3 circlePosition = new Vector3(getRandomPos(), 0, getRandomPos()) * 10;
        circlePosition.y = transform.position.y;
        _targetPosition = _initialPosition + circlePosition;
        _targetDir = transform.position - _targetPosition;

        // GameObject.Find returns null when no active object has that name, which leaves
        // _levelController unset.
        GameObject lo = GameObject.Find("LevelController");
        if (lo != null) {
            _levelController = lo.gameObject.GetComponent<LevelController>();
        }

        _audioSource = gameObject.GetComponentInChildren<AudioSource>();
    }

    float getRandomPos() {
        // ensure that we do not get ~ 0, so there will be a border between the constraints
        if (UnityEngine.Random.value < 0.5f) {
            // Half the time the value is negative in [-1, -0.3], otherwise it is positive in [0.3,
            // 1].
            return UnityEngine.Random.Range(-1f, -0.3f);
        }
        return UnityEngine.Random.Range(0.3f, 1f);
    }

    void pause() {
        _pause = true;

        // Retries until the target lies at least sphereRadius from the current position, so every
        // hop is at least one radius long, while each axis offset from _initialPosition stays
        // within sphereRadius.
        do {
            Vector3 circlePosition = new Vector3(getRandomPos(), 0, getRandomPos()) * sphereRadius;
            _targetPosition = _initialPosition + circlePosition;
            _movementDivider = Vector3.Distance(transform.position, _targetPosition);
        }
        while (_movementDivider < sphereRadius);
        
        // Turn rate in degrees per second for the coming fly interval, with a random sign for the
        // direction.
        _currentAngle = UnityEngine.Random.Range(minAnglePerTimeUnit, maxAnglePerTimeUnit);
        if (UnityEngine.Random.value < 0.5f) {
            _currentTurn = -1;
        } else {
            _currentTurn = 1;
        }

        // During the pause that now starts, Update turns the rigidbody toward this direction.
        _targetDir = _targetPosition - transform.position;
    }

    void Update() {
        if (!_objectiveEnded) {
            if (_pause) {
                // Decelerates Forward at 5 per second; any overshoot below 0 is clamped on the
                // next frame.
                if (_movementForward > 0) {
                    _movementForward -= Time.deltaTime * 5;
                } else if (_movementForward < 0) {
                    _movementForward = 0;
                }
                _animator.SetFloat("Forward", _movementForward);

                // _timeStamp still marks the start of the previous fly interval, so the pause ends
                // flyTime + pauseTime after that start.
                if (Time.time - _timeStamp > flyTime + pauseTime) {
                    _pause = false;
                    _timeStamp = -1;
                } else {
                    // Turns at 3 / pauseTime radians per second, which allows about 3 radians over
                    // a full pause; with pauseTime 2 the rate is 1.5 rad/s.
                    _rigidbody.transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_rigidbody.transform.forward, _targetDir, Time.deltaTime * (3 / pauseTime), 0.0f));
                }

            } else {
                if (_movementForward < 1) {
                    _movementForward += Time.deltaTime * 5;
                } else if (_movementForward > 1) {
                    _movementForward = 1;
                }
                _animator.SetFloat("Forward", _movementForward);
                // The first unpaused frame starts the fly-interval clock.
                if (_timeStamp == -1) {
                    _timeStamp = Time.time;
                } else if (Time.time - _timeStamp > flyTime) {
                    pause();
                } else if (Physics.Raycast(transform.position + Vector3.up * 2, _rigidbody.transform.forward, 1)) {
                    // Moves the stamp back so that the elapsed time equals flyTime, which gives a
                    // full pause starting now. For example, with flyTime 4 and a hit at 1 s, the
                    // stamp moves back 3 s, and the pause ends after pauseTime more seconds.
                    _timeStamp -= (flyTime - (Time.time - _timeStamp));
                    pause();
                } else {
                    // RotateAround takes degrees, so the heading curves by _currentAngle degrees
                    // per second while the drone moves. Before the first pause() call both
                    // _currentAngle and _movementDivider are 0, so the first interval neither
                    // turns nor moves.
                    _rigidbody.transform.RotateAround(_rigidbody.transform.position, _rigidbody.transform.up * _currentTurn, Time.deltaTime * _currentAngle);
                    transform.position += _rigidbody.transform.forward * _movementDivider * Time.deltaTime / flyTime;
                }
            }
        } else {
            // Seconds since the current exit sub-phase started; this is negative while
            // _endTimestamp is float.MaxValue.
            _flyTimeExpired = Time.time - _endTimestamp;
            // The phase checks below are separate ifs rather than else-ifs, so a phase set here is
            // also processed in the same frame.
            if (_flyTimeExpired < 0.2f && _flyPhase == FlyPhase.PAUSE) {
                if (_movementForward > 0) {
                    _movementForward -= Time.deltaTime;
                }
                if (_movementForward < 0) {
                    _movementForward = 0;
                }
                _animator.SetFloat("Forward", _movementForward);
                
            } else if (_flyPhase == FlyPhase.PAUSE) {
                if (_movementForward > 0) {
                    _movementForward = 0;
                    _animator.SetFloat("Forward", _movementForward);
                }
                _flyPhase = FlyPhase.ROTATING_Y_TARGET;
            }

            if (_flyPhase == FlyPhase.ROTATING_Y_TARGET || _flyPhase == FlyPhase.ROTATING_XZ_TARGET) {
                // Aim point 15 units ahead of the main camera and 2 units below it, recomputed
                // every frame so that it follows the camera.
                _targetPosition = Camera.main.transform.position + Camera.main.transform.forward * 15 - new Vector3(0, 2, 0);
                if (_flyPhase == FlyPhase.ROTATING_Y_TARGET) {
                    // The first turn stays in the horizontal plane by matching the drone's own
                    // height; the second turn then pitches toward the real point.
                    _targetPosition.y = _rigidbody.position.y;
                }
                _targetDir =_targetPosition - _rigidbody.transform.position;
                float remainingAngle = Vector3.Angle(_rigidbody.transform.forward, _targetDir);
                // Turns at most 1 radian per second.
                _rigidbody.transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_rigidbody.transform.forward, _targetDir, Time.deltaTime, 0.0f));
                // The turn ends once this frame's step covers the remaining angle, where
                // RotateTowards lands on the target direction.
                if (remainingAngle <= Time.deltaTime * Mathf.Rad2Deg) {
                    if (_flyPhase == FlyPhase.ROTATING_Y_TARGET) {
                        _flyPhase = FlyPhase.ROTATING_XZ_TARGET;
                    } else {
                        _flyPhase = FlyPhase.FLYING_TO_TARGET;
                    }
                    // Restarts the sub-phase clock, so FLYING_TO_TARGET waits 0.2 s before moving.
                    _endTimestamp = Time.time;
                    _flyTimeExpired = 0;
                }
            }

            if (_flyPhase == FlyPhase.FLYING_TO_TARGET) {
                if (_movementForward < 1) {
                    _movementForward += Time.deltaTime;
                }
                if (_movementForward > 1) {
                    _movementForward = 1;
                }
                _animator.SetFloat("Forward", _movementForward);
                // Flies at 10 units per second while still turning at 1 rad/s toward the moving
                // aim point.
                if (_flyTimeExpired > 0.2f) {
                    _targetPosition = Camera.main.transform.position + Camera.main.transform.forward * 15 - new Vector3(0, 2, 0);
                    _targetDir = _targetPosition - _rigidbody.transform.position;
                    _rigidbody.transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_rigidbody.transform.forward, _targetDir, Time.deltaTime, 0.0f));
                    _rigidbody.transform.position = Vector3.MoveTowards(_rigidbody.transform.position, _targetPosition, Time.deltaTime * 10);
                    // MoveTowards returns the target itself once it is within the frame's step, so
                    // a distance of exactly zero is reachable.
                    if (Vector3.Distance(_rigidbody.transform.position, _targetPosition) == 0) {
                        _flyPhase = FlyPhase.REACH_TARGET;
                        // float.MaxValue holds back the REACH_TARGET timer until the drone faces
                        // the camera.
                        _endTimestamp = float.MaxValue;
                        _flyTimeExpired = 0;
                    }
                }
            }

            if (_flyPhase == FlyPhase.REACH_TARGET) {
                if (_movementForward > 0) {
                    _movementForward -= Time.deltaTime;
                }
                if (_movementForward < 0) {
                    _movementForward = 0;
                }
                _animator.SetFloat("Forward", _movementForward);

                _targetPosition = Camera.main.transform.position + Camera.main.transform.forward * 15 - new Vector3(0, 2, 0);
                // Faces a point 10 units below the camera while drifting toward the aim point at 3
                // units per second.
                _targetDir = Camera.main.transform.position - _rigidbody.transform.position - new Vector3(0, 10, 0);
                _rigidbody.transform.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_rigidbody.transform.forward, _targetDir, Time.deltaTime, 0.0f));

                _rigidbody.transform.position = Vector3.MoveTowards(_rigidbody.transform.position, _targetPosition, Time.deltaTime * 3);
                // Starts the timer only once, when the heading comes within 36 degrees of the
                // direction to the camera; REACH_TARGET_FLY follows 1.5 s later.
                if (Vector3.Angle(_rigidbody.transform.forward, Camera.main.transform.position - _rigidbody.transform.position) < 36 && _endTimestamp == float.MaxValue) {
                    _endTimestamp = Time.time; 
                }

                if (_flyTimeExpired > 1.5f) {
                    _flyPhase = FlyPhase.REACH_TARGET_FLY;
                }
            }

            if (_flyPhase == FlyPhase.REACH_TARGET_FLY) {
                // Climbs at 5 units per second toward a point 10 units above the spot ahead of the
                // camera, and the object deactivates once it is within 0.2 units of that point.
                _targetPosition = Camera.main.transform.position + Camera.main.transform.forward * 15 + new Vector3(0, 10, 0);
                _rigidbody.transform.position = Vector3.MoveTowards(_rigidbody.transform.position, _targetPosition, Time.deltaTime * 5);
                Debug.Log("Drone Target distance = " + Vector3.Distance(_rigidbody.transform.position, _targetPosition));
                if (Vector3.Distance(_rigidbody.transform.position, _targetPosition) < 0.2) {
                    gameObject.SetActive(false);
                }
            }
        }

        // Fades audio when the game is not running, using unscaled time so the fade works even
        // when time is paused. Without a LevelController found at Start the game counts as running.
        if (_levelController && !_levelController.gameRunning) {
            if (_audioSource) {
                if (GameData.Instance.isSoundEnabled()) {
                    if (_audioSource.volume > 0) {
                        _audioSource.volume -= Time.unscaledDeltaTime * 2f;
                    }
                } else {
                    // Disabled sound forces the volume to 0, whether or not the game is running.
                    _audioSource.volume = 0;
                }
            }
        } else {
            if (_audioSource) {
                if (GameData.Instance.isSoundEnabled()) {
                    if (_audioSource.volume < 1) {
                        // While the game is running, the volume fades back in at 2 per second of
                        // scaled time.
                        _audioSource.volume += Time.deltaTime * 2f;
                    }
                } else {
                    _audioSource.volume = 0;
                }
            }
        }
    }
}
