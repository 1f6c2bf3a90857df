/*
 * Adds timed abilities to the base AI: an orbital strike, three staggered projectile rings, and a
 * flame cone that damages the player every frame. Each ability has its own cooldown. A shared
 * global stamp blocks new abilities for 5 seconds after one starts, though several can start in
 * the same frame. The boss also loses health when tracked spawned enemies go inactive, and Start
 * scales its loot by the better-boss-loot skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossAI : AIHandler {
	[SerializeField]
	private ParticleSystem _flamerParticles;
	public float enemyWaveInterval;

	/// <summary>
	/// Damage taken for each tracked spawned enemy that becomes inactive. It is applied only while
	/// health is above this amount, so it cannot finish the boss.
	/// </summary>
	public float damageTakenFromKills;

	public int smallGroups, largeGroups;

	public float orbitalCooldown;
	
	public PoolIds bossProjectile;
	public float projectileCooldown, projSpeed;
	[HideInInspector]
	public float projDmg;
	public float minDifficultyProjDmg, maxDifficultyProjDmg;
	public DamageType projType;


	public float flamerCooldown;
	public float flamerDuration;
	public float flamerAngle;
	public float flamerLength;
	[HideInInspector]
	public float flamerDps;
	public float minDifficultyFlamerDps, maxDifficultyFlamerDps;

	/// <summary>
	/// Start time of the last ability; abilities are checked only once 5 seconds have passed since
	/// then.
	/// </summary>
	float _globalAbilityStamp;
	float _enemyTimer;
	List<GameObject> _spawnedEnemies;

	float _strikerStamp;
	OrbitalStriker _striker;

	float _projStamp;

	float _flamerStamp;
	float _flamerStartStamp;

	float bulletForce;
	GameObject _player;

	protected override void Start() {
		base.Start();

		_spawnedEnemies = new List<GameObject>();

		_striker = GetComponentInChildren<OrbitalStriker>();
		if( _striker != null ) {
			_striker.gameObject.SetActive( false );
			// The striker is moved to the boss's parent with its world position kept, so it stays
			// put when the boss moves.
			_striker.transform.SetParent( transform.parent, true );
		}

		if( _flamerParticles == null ) {
			_flamerParticles = GetComponentInChildren<ParticleSystem>();
		}

		var emissionModuleFlamer = _flamerParticles.emission;
		emissionModuleFlamer.enabled = false;

		_strikerStamp = Time.time;
		_enemyTimer = Time.time;
		_projStamp = Time.time;
		_flamerStamp = Time.time; 

		bulletForce = 1f;

		int levelIndex = GameData.Instance.getSessionLevel() + 1;
		float difficultyMod = 0;

		// With difficultyMod at 0, both Lerps yield the minimum-difficulty values.
		projDmg = Mathf.Lerp( minDifficultyProjDmg, maxDifficultyProjDmg, difficultyMod );

		flamerDps = Mathf.Lerp( minDifficultyFlamerDps, maxDifficultyFlamerDps, difficultyMod );

		CollectibleSource loot = GetComponent<CollectibleSource>();
		string skillid = GameData.Instance.getSkills().PassiveBetterBossLoot.Id;
		bool skillActive = GameData.Instance.getSkillLevel( skillid ) > 0;

		if( loot && skillActive ) {
			// Example: a skill value of 0.5 gives a factor of 1.5, so a loot range of 2 to 4
			// becomes 3 to 6.
			float skillValue = 1f + GameData.Instance.getSkillValue( skillid );
			loot.minSpawnCount = Mathf.RoundToInt( loot.minSpawnCount * skillValue );
			loot.maxSpawnCount = Mathf.RoundToInt( loot.maxSpawnCount * skillValue );
		}
	}

	protected override void Update() {
		base.Update();

		// During the flame window, the player takes flamerDps per second while within flamerAngle
		// degrees of the boss's facing on the XZ plane and within flamerLength of the particle
		// origin.
		if( ( Time.time - _flamerStartStamp ) < flamerDuration ) {
			if( _player == null ) {
				_player = GameObject.FindWithTag( "Player" );
			} else {
				Vector2 dirToPlayer = new Vector2( _player.transform.position.x - transform.position.x, _player.transform.position.z - transform.position.z );
				float angle = Vector2.Angle( dirToPlayer, new Vector2( transform.forward.x, transform.forward.z ) );
				if( angle < flamerAngle ) {
					// Squared distance is compared with squared length, which avoids a square
					// root.
					float distToPlayer = ( _player.transform.position - _flamerParticles.transform.position ).sqrMagnitude;
					if( distToPlayer < ( flamerLength * flamerLength ) ) {
						_player.GetComponent<HealthHandler>().getHit( Vector3.zero, flamerDps * Time.deltaTime, DamageType.TYPE_DEFAULT, gameObject );
					}
				}
			}
		} else {
			var emissionModuleFlamer = _flamerParticles.emission;
			if( emissionModuleFlamer.enabled ) {
				emissionModuleFlamer.enabled = false;
			}
		}

		if( Time.time - _globalAbilityStamp > 5f ) {

			if( Time.time - _enemyTimer > enemyWaveInterval ) {
				_enemyTimer = Time.time;
				
				_globalAbilityStamp = Time.time;
			}

			if( Time.time - _strikerStamp > orbitalCooldown ) {
				_strikerStamp = Time.time;
				if( _striker != null ) {
					_striker.reset();
					_striker.transform.position = transform.position;
					_striker.gameObject.SetActive( true );
				}
				_globalAbilityStamp = Time.time;
			}

			if( _player == null ) {
				_player = GameObject.FindWithTag( "Player" );
			} else {
				float maxProjDist = 12f;
				float playerDist = Vector3.Distance( _player.transform.position, transform.position );
				if( ( Time.time - _projStamp ) > projectileCooldown && playerDist <= maxProjDist ) {
					_projStamp = Time.time;
					// Rings fire at 0, 1 and 2 s with 8, 12 and 16 projectiles. The 2.5 s lock
					// stops the base Update from re-enabling movement until the last ring is out.
					StartCoroutine( spawnProjectileRing( 0f, 8, 0f ) );
					StartCoroutine( spawnProjectileRing( 1f, 12, 45f ) );
					StartCoroutine( spawnProjectileRing( 2f, 16, 67.5f ) );

					lockInternalState( 2.5f );
					_movementHandler.enabled = false;
					_globalAbilityStamp = Time.time;
				}
			}

			if( ( Time.time - _flamerStamp ) > flamerCooldown ) {
				if( !_flamerParticles.emission.enabled ) {
					var emissionModuleFlamer = _flamerParticles.emission;
					emissionModuleFlamer.enabled = true;
				}
				_flamerStartStamp = Time.time;
				_flamerStamp = Time.time;
				_globalAbilityStamp = Time.time;
			}
		}

		// Iterates backwards so RemoveAt does not skip the next entry.
		for( int i = _spawnedEnemies.Count - 1; i >= 0; i-- ) {
			if( !_spawnedEnemies[ i ].activeSelf ) {
				if( _healthHandler.getHealth() > damageTakenFromKills ) {
					_healthHandler.getHit( Vector3.zero, damageTakenFromKills, DamageType.TYPE_DEFAULT, null );
				}
				_spawnedEnemies.RemoveAt( i );
			}
		}
	}

	IEnumerator spawnProjectileRing( float delay, int count, float startingAngle ) {
		yield return new WaitForSeconds( delay );
		for( int j = 0; j < count; j++ ) {
			GameObject project = ListConfig<PoolSpecs, PoolIds>.getFromPool( bossProjectile );
			project.GetComponent<BulletHandler>().init( projSpeed, bulletForce, projDmg, projType, _attackHandler );

			MovementHandler moveHandler = project.GetComponent<MovementHandler>();

			// Shoot the bullet towards target direction
			Vector3 direction = Quaternion.AngleAxis( (360f / count) * j + startingAngle, Vector3.up ) * Vector3.forward;
			// Each projectile starts one unit out along its direction and half a unit up, and is
			// aimed one unit further along that direction.
			project.transform.position = transform.position + Vector3.up * 0.5f + direction;
			if( moveHandler ) {
				moveHandler.setTarget( project.transform.position + direction );
			}
		}
	}
}
