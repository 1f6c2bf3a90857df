/*
 * Drives one unit each frame. It turns its sibling movement and attack components on and off,
 * picks targets, plays the spawn, run and idle animations, and tears the unit down on death.
 * Update works in a fixed order: kill if out of bounds, freeze Y once grounded, manage handlers
 * and targets while alive, play the spawn sequence, then choose run or idle. Both the spawn
 * sequence and lockInternalState set _lockInternalState, which stops Update from re-enabling the
 * handlers until the spawn clip ends or the timed coroutine clears it. Start wires attackedBy into
 * the HealthHandler, and reset rearms the spawn sequence so the unit can be reused.
 */
using System.Collections;
using UnityEngine;

public class AIHandler : MonoBehaviour, IResetable {
	/// <summary>
	/// Absolute Y beyond which Update treats the unit as fallen out of the world and kills or
	/// deactivates it.
	/// </summary>
	const float MAX_Y = 1000f;

	/// <summary>
	/// When true, the unit animates through the Animator's IsWalking and IsStopped bools instead of
	/// playing the legacy Animation clips.
	/// </summary>
	public bool isAnimationControllerActive;

	public float runAnimationSpeed = 1f;

	public AnimationClip run, idle, spawn;

	public float BossModeScaler = 2.5f;
	
	public PoolIds spawnEffect;

	public EnemyIds enemyId;

	public bool isPlayerOwned = false;

	/// <summary>
	/// Priority of the current target; attackedBy only switches to an attacker whose
	/// attackerPriority is higher than this.
	/// </summary>
	protected int _targetPriority = 0;

	protected HealthHandler _healthHandler;
	protected AttackHandler _attackHandler;
	protected MovementHandler _movementHandler;
	protected StatusEffectHandler _statusHandler;
	protected Animation _animation;
	protected Collider _collider;
	protected Rigidbody _rigidBody;

	/// <summary>
	/// Offset from the box collider's bottom to the pivot; isGrounded scales it by localScale.y to
	/// get the world Y the unit rests at.
	/// </summary>
	protected float _groundedY;

	public SoundIds deathSound;

	protected bool _spawnPlayed = false;
	protected bool _spawnFinished = false;

	/// <summary>
	/// Time of the last findTarget call, used to limit searches to one every half second.
	/// </summary>
	protected float _lastTargetCheckStamp = 0f;

	protected bool _lockInternalState = false;
	private Animator currentAnimator;

	protected virtual void Awake() {
		_rigidBody = GetComponent<Rigidbody>();

		if( isAnimationControllerActive ) {
			currentAnimator = GetComponent <Animator>();
		}
		else {
			// The Animator is still fetched but disabled, so it cannot override the legacy
			// Animation clips.
			currentAnimator = GetComponent<Animator>();
			if( currentAnimator ) {
				currentAnimator.enabled = false;
			}
		}
	}

	protected virtual void OnEnable() {
		// Unfreeze the rigidbody's Y position if they use one (frozen once they are grounded)
		if( _rigidBody != null ) {
            _rigidBody.constraints &= ~RigidbodyConstraints.FreezePositionY;
		}
			
		// Example: a box of height 2 centred at y 0.5 gives 2 * 0.5 - 0.5 = 0.5.
		_groundedY = GetComponent<BoxCollider>().size.y * 0.5f - GetComponent<BoxCollider>().center.y;
	}

	protected virtual void Start() {
		_healthHandler = GetComponent<HealthHandler>();
		if( _healthHandler ) {
			_healthHandler.attackedCallback = attackedBy;
		}

		_attackHandler = GetComponent<AttackHandler>();
		_movementHandler = GetComponent<MovementHandler>();

		_statusHandler = GetComponent<StatusEffectHandler>();

		_animation = GetComponentInChildren<Animation>();
		_collider = GetComponent<Collider>();

		if( _movementHandler && run && !isAnimationControllerActive ) {
			// _animation must have been found here, since it is indexed by the run clip's name.
			_animation[ run.name ].speed = runAnimationSpeed;
		}
		_lockInternalState = false;
		_lastTargetCheckStamp = 0f;
	}

	// is the enemy at their designated grounded Y position?
	bool isGrounded()
    {
		// The tolerance is 0.0001, so Update freezes Y only once the unit settles almost exactly
		// on the scaled rest height.
		return Mathf.Abs( transform.position.y - ( _groundedY * transform.localScale.y ) ) < 0.0001f;
	}


	protected virtual void Update() {
		// A unit without a HealthHandler is deactivated directly rather than dying through health.
		if( Mathf.Abs( transform.position.y ) > MAX_Y ) {
			if( _healthHandler ) {
				_healthHandler.setHealth( 0f );
			}
            else {
				gameObject.SetActive( false );
			}
		}

		// The freeze is applied once; OnEnable lifts it again, so a reused unit can fall back to
		// the ground.
		if( _rigidBody != null && (_rigidBody.constraints & RigidbodyConstraints.FreezePositionY) == 0 && isGrounded() ) {
			_rigidBody.constraints |= RigidbodyConstraints.FreezePositionY;
		}

		if( !_healthHandler || !_healthHandler.isDead() ) {
			if( !_lockInternalState ) {
				// movementVector is compared against null, so movement is enabled whenever a
				// vector exists; otherwise the attack handler is enabled.
				if( _movementHandler && _movementHandler.movementVector != null ) {
					_movementHandler.enabled = true;
				}
				else if( _attackHandler ) {
					_attackHandler.enabled = true;
				}
                // While attacking, movement pauses. Zero-priority attacks are the exception: they
                // keep moving and look for a better target at most every 0.5 s.
                if ( _attackHandler && _attackHandler.isAttacking() ) {
					if( _movementHandler ) {
						_movementHandler.enabled = false;
					}

					if( _attackHandler.isZeroPriority() ) {
						if( _movementHandler ) {
							_movementHandler.enabled = true;
						}

						if( Time.time - _lastTargetCheckStamp > .5f ) {
							findTarget();
						}
					}
				}
				else {
					if( _movementHandler ) {
						_movementHandler.enabled = true;
					}

					// Searches again, at most every 0.5 s, when enabled movement has no vector and
					// no target, or when the enabled attack handler's target is missing or
					// inactive.
					if( _movementHandler && _movementHandler.enabled && ( _movementHandler.movementVector == null && !_movementHandler.hasTarget() ) || ( _attackHandler && _attackHandler.enabled && ( _attackHandler.getTarget() == null || !_attackHandler.getTarget().activeSelf ) ) ) {
						if( Time.time - _lastTargetCheckStamp > .5f ) {
							findTarget();
						}
					}
				}
			}
		}
        else {
            // On death, kill records the kill, plays the death sound and disables both handlers.
            kill();
        }

		// Runs on the first Update after Start or reset. It plays the spawn clip, locks state and
		// disables the handlers until the clip ends, and places a pooled spawn effect unless that
		// effect is unassigned.
		if( !_spawnPlayed ) {
            if( spawn != null ) {
                _animation.Play( spawn.name );
                _lockInternalState = true;
                if ( _movementHandler ) {
                    _movementHandler.enabled = false;
                }
                if ( _attackHandler ) {
                    _attackHandler.enabled = false;
                }
            }
            if ( spawnEffect != PoolIds.POOLED_UNNASSIGNED ) {
                ListConfig<PoolSpecs, PoolIds>.getFromPool( spawnEffect ).transform.position = transform.position;
            }
			_spawnPlayed = true;
		}
		if( _spawnPlayed && !_spawnFinished ) {
			// With no Animation component, the spawn counts as finished at once.
			if( _animation == null || !_animation.isPlaying ) {
				_spawnFinished = true;
                if ( _movementHandler ) {
                    _movementHandler.enabled = true;
                }
                if ( _attackHandler ) {
                    _attackHandler.enabled = true;
                }
                _lockInternalState = false;
            }
		} else if( _movementHandler && _movementHandler.enabled ) {
			if( _movementHandler.hasReachedTarget() || !_movementHandler.hasTarget() ) {
				if( idle != null && !isAnimationControllerActive ) {
					_animation.Play( idle.name );
				} else if( isAnimationControllerActive ) {
					currentAnimator.SetBool( "IsWalking", false );
				}
			} else {
				if( run != null && !isAnimationControllerActive ) {
					_animation.Play( run.name );
				} else if( isAnimationControllerActive ) {
					currentAnimator.SetBool( "IsWalking", true );
				}
			}
		} else if( _attackHandler && !_attackHandler.isAttacking() ) {
			if( idle != null && !isAnimationControllerActive ) {
				_animation.Play( idle.name );
			} else if( isAnimationControllerActive ) {
				currentAnimator.SetBool( "IsWalking", false );
			}
		}
	}
	public void stopAnimation() {
		if( _animation != null && !isAnimationControllerActive ) {
			_animation.Stop();
		} else if( isAnimationControllerActive ) {
			currentAnimator.SetBool( "IsStopped", true );
		}
	}

	Coroutine _stateRoutine;
	/// <summary>
	/// Suspends Update's handler management for time seconds. A new call restarts the timer instead
	/// of stacking, so the latest duration wins.
	/// </summary>
	public void lockInternalState( float time ) {
		_lockInternalState = true;
		if( _stateRoutine != null ) {
			StopCoroutine( _stateRoutine );
		}
		_stateRoutine = StartCoroutine( unlockState( time ) );
	}

	IEnumerator unlockState( float delay ) {
		yield return new WaitForSeconds( delay );
		_stateRoutine = null;
		_lockInternalState = false;
	}

	protected Vector3 getCenter() {
		if( _collider ) {
			return _collider.bounds.center;
		}
		return transform.position;
	}

	protected virtual void findTarget() {
		_lastTargetCheckStamp = Time.time;
		// Finds the friendly-type target nearest the collider centre, adjusted by priority. Its
		// defaultPriority becomes _targetPriority, or 0 if it has no AttackTarget.
		GameObject newTarget = LevelInfo.Instance.findClosestPriorityAdjusted( getCenter(), HealthType.TYPE_FRIENDLY );
		if( newTarget != null ) {
			AttackTarget oldTarget = newTarget.GetComponent<AttackTarget>();
            
			_targetPriority = ( oldTarget == null ) ? 0 : oldTarget.defaultPriority;
			if( _attackHandler ) {
				_attackHandler.setTarget( newTarget );
			}
			if( _movementHandler ) {
				_movementHandler.setTarget( newTarget );
			}
		}
	}

	protected virtual void kill() {
		kill( true, true );
	}

	/// <summary>
	/// Clears and disables both handlers and stops the attack handler's coroutines and any pending
	/// unlock. Deactivation goes through HealthHandler.kill when there is one.
	/// </summary>
	public virtual void kill( bool playDeathSound, bool recordKill ) {
		// don't call record kill for a minion that "dies" from being cleaned up on respawn
		if (recordKill)
		{
			GameData.Instance.recordKill( enemyId, gameObject );
		}
		else
		{
			GameData.Instance.DecreaseEnemySpawnCount();
		}

		if( playDeathSound && deathSound != SoundIds.SOUND_NONE ) {
			AudioManager.Instance.playSound( deathSound );
		}
		if( _movementHandler ) {
			_movementHandler.enabled = false;
			_movementHandler.setTarget( (GameObject)null );
		}
		if( _attackHandler ) {
			_attackHandler.enabled = false;
			_attackHandler.StopAllCoroutines();
            _attackHandler.setTarget( null );
		}
		if( _healthHandler ) {
			_healthHandler.kill();
		} else {
			gameObject.SetActive( false );
		}
		if( _stateRoutine != null ) {
			StopCoroutine( _stateRoutine );
			_stateRoutine = null;
		}
	}

	protected virtual void attackedBy( GameObject attacker ) {
		if( attacker == null ) {
			return;
		}
		AttackTarget priority = attacker.GetComponent<AttackTarget>();
		int attackerPriority = ( priority == null ) ? 0 : priority.attackerPriority;
		// Example: with a current priority of 1, an attacker with priority 3 takes over, but one
		// with priority 1 does not. No switch happens mid-attack.
		if( _targetPriority < attackerPriority ) {
			if( _attackHandler == null || !_attackHandler.isAttacking() ) {
				_targetPriority = attackerPriority;
				if( _attackHandler ) {
					_attackHandler.setTarget( attacker );
				}
				if( _movementHandler ) {
					_movementHandler.setTarget( attacker );
				}
			}
		}
	}

	/// <summary>
	/// Rearms the spawn sequence for the next Update and cancels any pending unlock.
	/// _lockInternalState itself is not cleared here.
	/// </summary>
	public virtual void reset() {
		_spawnPlayed = false;
		_spawnFinished = false;

		if( _animation != null ) {
			_animation.Stop();
		}

		if( _stateRoutine != null ) {
			StopCoroutine( _stateRoutine );
		}
		_stateRoutine = null;
	}
}
