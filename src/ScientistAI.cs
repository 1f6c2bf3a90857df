/*
 * Base behaviour for spawned AI units: on the first Update after being enabled or reset it plays a
 * spawn clip and pooled effect, and holds movement off until that clip ends. After that it
 * switches between idle and run clips, or sets the Animator IsWalking flag, depending on whether
 * the movement handler has a target. It frees the Y position on enable so the body can settle,
 * freezing it again once grounded. On death it records the kill or lowers the spawn count, plays a
 * sound and disables movement; reset clears the spawn flags so a reused object replays its spawn
 * sequence.
 */
using UnityEngine;

// Common stuff for Missals and Scouts (They can be beheaded and don't just die).
public class ScientistAI : MonoBehaviour, IResetable
{
    public bool isAnimationControllerActive;
    public AnimationClip run;
    public AnimationClip idle;
    public AnimationClip spawn;
    public PoolIds spawnEffect;

    public float runAnimationSpeed = 1;

    public EnemyIds enemyId;                   // What is my enemy id
    public bool isPlayerOwned;               // Are we controlled by the player 
    public float BossModeScaler = 2.5f;      // Scale the boss scientists up by this much

    protected int _targetPriority;              // Target priority
    protected HealthHandler _healthHandler;     // Our health handler
    protected MovementHandler _movementHandler; // Our movement handler
    protected StatusEffectHandler _statusHandler;

    protected Animation _animation;             // Our animation system
    protected Collider _collider;               // Our collider

    protected Rigidbody _rigidBody;             // Our rigid body
    protected float _groundedY;                 // Where is my local 0 y coordinate

    public SoundIds deathSound;              // Sound when we die

    protected bool _spawnPlayed;                // Did we play the spawn animation?
    protected bool _spawnFinished;              // Did we finish spawning?
    protected float _lastTargetCheckStamp;      // Last time we search for a target

    Animator currentAnimator;
    private Coroutine _stateRoutine;

    protected virtual void Awake()
    {
        _rigidBody = GetComponent<Rigidbody>();

        // This flag picks the Animator path or the legacy Animation path used throughout; on the
        // legacy path any Animator found here is disabled.
        if (isAnimationControllerActive)
        {
            currentAnimator = GetComponent<Animator>();
        }
        else
        {
            currentAnimator = GetComponent<Animator>();

            if (currentAnimator)
            {
                currentAnimator.enabled = false;
            }
        }
    }

    protected virtual void OnEnable()
    {
        if (_rigidBody != null)
        {
            _rigidBody.constraints = _rigidBody.constraints & (~RigidbodyConstraints.FreezePositionY); // Allow change in the y axis
        }

        // _groundedY is the distance from the pivot down to the bottom of the BoxCollider in local
        // units: size.y 2 and center.y 0.5 give 1 - 0.5 = 0.5. A BoxCollider must be on this
        // object.
        _groundedY = GetComponent<BoxCollider>().size.y * 0.5f - GetComponent<BoxCollider>().center.y; // Determine the grounded y coordinate
    }

    // Initialization
    protected virtual void Start()
    {
        _healthHandler = GetComponent<HealthHandler>();

        // The callback points at the virtual attackedBy, so subclasses overriding it receive hit
        // notifications.
        if (_healthHandler)
            _healthHandler.attackedCallback = attackedBy;

        _movementHandler = GetComponent<MovementHandler>();
        _statusHandler = GetComponent<StatusEffectHandler>();
        _animation = GetComponentInChildren<Animation>();
        _collider = GetComponent<Collider>();

        if (_movementHandler && run && !isAnimationControllerActive)
            _animation[run.name].speed = runAnimationSpeed; // Initial animation speed scaling.
    

        _lastTargetCheckStamp = 0;
    }

    // Is there a floor?
    private bool isGrounded()
    {
        // Grounded means world Y equals the local offset scaled by localScale.y, within 0.0001;
        // with _groundedY 0.5 and scale 2 the object counts as grounded at y = 1.
        return Mathf.Abs((transform.position.y) - _groundedY * transform.localScale.y) < 0.0001f;
    }

    // Each frame
    protected virtual void Update()
    {
        if (Mathf.Abs(transform.position.y) > 1000) // You fell below the floor.
        {
            if (_healthHandler)
            {
                _healthHandler.setHealth(0);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        // Only while the Y constraint is cleared: once the object lands, Y is frozen again so
        // later movement keeps that height.
        if ((_rigidBody != null) && ((_rigidBody.constraints & RigidbodyConstraints.FreezePositionY) == 0) && isGrounded()) // Freeze the y axis again after touching the floor
        {
            _rigidBody.constraints |= RigidbodyConstraints.FreezePositionY;
        }

        if (_healthHandler && _healthHandler.isDead()) // dead
        {
            kill();
        }

        // Runs once per enable or reset: the spawn clip starts, movement is switched off, and the
        // pooled effect is moved to this position.
        if (!_spawnPlayed)
        {
            if (spawn != null)
            {
                _animation.Play(spawn.name);

                if (_movementHandler)
                {
                    _movementHandler.enabled = false;
                }
            }

            if (spawnEffect != PoolIds.POOLED_UNNASSIGNED)
            {
                ListConfig<PoolSpecs, PoolIds>.getFromPool(spawnEffect).transform.position = transform.position;
            }

            _spawnPlayed = true;
        }

        if (_spawnPlayed && !_spawnFinished)
        {
            // With no Animation component, or once the spawn clip has stopped, spawning ends and
            // movement resumes; with no spawn clip this can happen in the very frame the spawn
            // step ran.
            if ((_animation == null) || !_animation.isPlaying)
            {
                _spawnFinished = true;

                if (_movementHandler)
                {
                    _movementHandler.enabled = true;
                }
            }
        }
        // Walk-run/Idle animations
        else if (_movementHandler && _movementHandler.enabled)
        {
            // This branch runs only after spawning has finished, since the else is skipped while
            // the spawn clip plays; no target or a reached target shows idle, anything else shows
            // run.
            if (_movementHandler.hasReachedTarget() || !_movementHandler.hasTarget())
            {
                if (idle != null && !isAnimationControllerActive)
                {
                    _animation.Play(idle.name);
                }
                else if (isAnimationControllerActive)
                {
                    currentAnimator.SetBool("IsWalking", false);
                }
            }
            else
            {
                if (run != null && !isAnimationControllerActive)
                {
                    _animation.Play(run.name);
                }
                else if (isAnimationControllerActive)
                {
                    currentAnimator.SetBool("IsWalking", true);
                }
            }
        }
    }

    public void stopAnimation()
    {
        if (_animation != null && !isAnimationControllerActive)
        {
            _animation.Stop();
        }
        else if (isAnimationControllerActive)
        {
            currentAnimator.SetBool("IsStopped", true);
        }

    }

    // Return the center position of my collider
    protected Vector3 getCenter()
    {
        if (_collider)
        {
            return _collider.bounds.center;
        }
        return transform.position;
    }

    // Kill me
    protected virtual void kill()
    {
        // The parameterless overload, called from Update once health reports death, both records
        // the kill and plays the death sound.
        kill(true, true);
    }

    // Kill me
    public virtual void kill(bool playDeathSound, bool recordKill)
    {
        // An unrecorded death only lowers the enemy spawn count through DecreaseEnemySpawnCount.
        if (recordKill)
        {
            GameData.Instance.recordKill(enemyId, gameObject);
        }
        else
        {
            GameData.Instance.DecreaseEnemySpawnCount();
        }

        if (playDeathSound && deathSound != SoundIds.SOUND_NONE)
        {
            AudioManager.Instance.playSound(deathSound);
        }

        if (_movementHandler)
        {
            _movementHandler.enabled = false;
            _movementHandler.setTarget(null);
        }

        // The HealthHandler handles the death when present; without one the object is simply
        // deactivated.
        if (_healthHandler)
        {
            _healthHandler.kill();
        }
        else
        {
            gameObject.SetActive(false);
        }

        if (_stateRoutine != null)
        {
            StopCoroutine(_stateRoutine);
            _stateRoutine = null;
        }
    }

    // I have been attacked by another gameobject
    protected virtual void attackedBy(GameObject attacker)
    {

    }

    public virtual void reset()
    {
        // Clearing both flags makes the next Update replay the spawn clip and effect and hold
        // movement off again.
        _spawnPlayed = false;
        _spawnFinished = false;

        if (_animation != null)
        {
            _animation.Stop();
        }

        if (_stateRoutine != null)
        {
            StopCoroutine(_stateRoutine);
        }

        _stateRoutine = null;
    }
};
