/*
 * Adds a charged laser strike to the piloted mech. The laser starts when no attack is running, a
 * target exists, the cooldown has passed and aim is within 2.5 degrees. It then freezes both
 * handlers, fixes the target position, and grows the beam width and a ground circle over
 * laserAttackDelay seconds before spawning an explosion there. While the laser runs, the base
 * Update is skipped entirely.
 */
using UnityEngine;

public class BigMechAI : PilotedMechAI {

	public float laserAttackCooldown, laserAttackDelay;
	public PoolIds laserExplosion;

	public LineRenderer primaryLineRenderer, secondaryLineRenderer;
	public int secondaryLinePoints;

	// Laser state
	Vector3? _laserTarget = null;
	float _laserStamp;
	bool _laserAttackActive = false;

	// Shooting Handler
	ShootingHandler _shootingHandler;

	protected override void Start() {
		base.Start();

		primaryLineRenderer.gameObject.SetActive( true );
		secondaryLineRenderer.gameObject.SetActive( true );
		// initial setup
		primaryLineRenderer.numPositions = 2;
		primaryLineRenderer.enabled = false;
		secondaryLineRenderer.numPositions = secondaryLinePoints + 1;

		_shootingHandler = GetComponent<ShootingHandler>();

		GameObject primaryLaserDot = ListConfig<PoolSpecs, PoolIds>.getFromPool( laserExplosion );
		primaryLaserDot.SetActive( false );
	}

	void startLaserAttack() {
		_laserAttackActive = true;
		_attackHandler.rotatedTransform.LookAt( _attackHandler.getTarget().transform.position );
		// The target position is captured once, so the strike lands where the target stood when
		// charging began.
		_laserTarget = _attackHandler.getTarget().transform.position;
		stopAnimation();
		_attackHandler.enabled = false;
		_movementHandler.enabled = false;
		primaryLineRenderer.enabled = true;
		primaryLineRenderer.SetPosition( 0, _shootingHandler.bulletSpawn.position );
		primaryLineRenderer.SetPosition( 1, _laserTarget.Value );
		secondaryLineRenderer.enabled = true;
	}

	void endLaserAttack() {
		// The cooldown is measured from the end of the laser, not from its start.
		_laserStamp = Time.time;
		_laserAttackActive = false;
		_attackHandler.enabled = true;
		_movementHandler.enabled = true;
		primaryLineRenderer.enabled = false;
		secondaryLineRenderer.enabled = false;
		_laserTarget = null;
	}

	protected override void Update() {
		if( !_laserAttackActive && !_attackHandler.isAttacking() && _attackHandler.getTarget() != null && ( Time.time - _laserStamp ) > laserAttackCooldown && _attackHandler.getCurrentAngle() < 2.5f ) {
			startLaserAttack();
			// This stamp is used as the charge start time for delta until endLaserAttack
			// overwrites it.
			_laserStamp = Time.time;
		}

		if( _laserAttackActive ) {
			// delta runs from 0 to 1 over laserAttackDelay. With a 2 s delay, after 1 s the beam
			// is 0.05 wide and the circle radius is 1.5.
			float delta = ( Time.time - _laserStamp ) / laserAttackDelay;
			float primaryWidth = delta * 0.1f;
			primaryLineRenderer.startWidth = primaryLineRenderer.endWidth = primaryWidth;

			secondaryLineRenderer.SetPositions( Utils.getCirclePoints( _laserTarget.Value + Vector3.up * 0.25f, delta * 3f, secondaryLinePoints ) );

			if( ( Time.time - _laserStamp ) > laserAttackDelay ) {
				ListConfig<PoolSpecs, PoolIds>.getFromPool( laserExplosion ).transform.position = _laserTarget.Value;
				endLaserAttack();
			}
			// The base Update is not running during the laser, so death is checked here.
			if (_healthHandler.isDead())
			{
				endLaserAttack();
				kill();
			}
		} else {
			base.Update();
		}
	}

	public override void reset() {
		base.reset();
		// Reset starts a full cooldown, so a reused mech cannot fire at once.
		_laserStamp = Time.time;
		_laserAttackActive = false;
		primaryLineRenderer.enabled = false;
		secondaryLineRenderer.enabled = false;
	}
}
