/*
 * Drives a lightning beam. A root beam follows the player's bullet spawn each frame. A fork beam
 * follows its parent and switches off when the parent does. Every 0.1 seconds the beam raycasts
 * forward and damages any HealthHandler it hits. It may also fork to nearby non-friendly targets
 * using pooled beams of the same type, splitting its damage among them. Every frame it redraws a
 * jittered line whose length follows the last hit. Forking happens only after setBeamParams has
 * set a target count and filled the pooled child array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TeslaBeamHandler : MonoBehaviour {
	// Dynamic params
	public GameObject parentBeam;

	// Physics
	public const float checkHitInterval = 0.1f;
	private float _checkHitTime;

	private float _damage = 1.0f;
	private int _maxForkTargets;
	private float _forkRadius = 5.0f;
	private int _forkedTargets;

	// FX
	private LineRenderer _lineRenderer;
	/// <summary>
	/// Pooled child beams. Slots below _forkedTargets are in use after the latest check; all other
	/// slots are switched off every frame.
	/// </summary>
	private GameObject[] _chainBeam;
	
	public float maxLength = 40.0f;
	private float _length;
	public float width = 1.0f;
	
	private float _electricityEffectTime;

	// Player params
	private Transform _playerBulletSpawn;

	void Awake() {
		_lineRenderer = GetComponent<LineRenderer>();
		_lineRenderer.material = new Material(Shader.Find("Particles/Additive"));

		_length = maxLength;

		// Awake needs LevelController.Instance to exist already, with a player that has a
		// ShootingHandler.
		_playerBulletSpawn = LevelController.Instance.player.GetComponent<ShootingHandler>().bulletSpawn;
	}

	void OnDisabled() {
		for (int i = 0; i < _chainBeam.Length; i++) {
			_chainBeam[i].SetActive(false);
		}
	}
	
	void Update() {
		// A fork beam whose parent has gone inactive switches itself off. A root beam snaps to the
		// bullet spawn.
		if (parentBeam != null && !parentBeam.activeInHierarchy) {
			gameObject.SetActive(false);
			return;
		} else if (parentBeam == null) {
			transform.position = _playerBulletSpawn.position;
		}

		// _checkHitTime starts at 0, so the first frame checks at once. Later checks are 0.1 s
		// apart.
		if (Time.time > _checkHitTime) {
			_checkHitTime = Time.time + checkHitInterval;

			// The ray ignores the beam's vertical tilt and travels only in the horizontal plane.
			Vector3 direction = new Vector3(transform.forward.x, 0.0f, transform.forward.z);
			
			RaycastHit hit;

			if (Physics.Raycast(transform.position, direction, out hit, maxLength)) {
				HealthHandler enemy = hit.transform.gameObject.GetComponent<HealthHandler>();

				if (enemy != null) {
					enemy.getHit(transform.forward * 500, _damage, DamageType.TYPE_ELECTRIC);

					// Enemy hit effect
					spawnElectricityEffect(hit.transform.position);

					_length = maxLength;

					// Spawn forked beams
					if (_maxForkTargets > 0) {
						_forkedTargets = 0;

						List<ObjectInfo> targets = LevelInfo.Instance.getObjectsInArea(hit.transform.position, _forkRadius);
                        
						// A rejected candidate undoes the count with i--, so it does not use up a
						// fork. Every candidate is removed, so the loop ends when all forks are
						// filled or the candidates run out.
						for (int i = 0; i < _maxForkTargets && targets.Count > 0; i++) {
							int randomTarget = UnityEngine.Random.Range(0, targets.Count);

							if (targets[randomTarget].healthHandler.type == HealthType.TYPE_FRIENDLY || targets[randomTarget].obj == hit.transform.gameObject) {
								i--;
							} else {
								Vector3 targetDifference = (targets[randomTarget].obj.transform.position - hit.transform.position);
								// Signed angle between the direction to the candidate and the
								// beam's forward. Only targets within 85 degrees on either side,
								// roughly ahead of the hit, get a fork.
								float xzAngle = Vector3.Angle(targetDifference.normalized, transform.forward) * Mathf.Sign(Vector3.Cross(targetDifference, transform.forward).y);

								if (Mathf.Abs(xzAngle) < 85.0f) {
									spawnForkedBeam(hit.collider.bounds.center, targets[randomTarget].obj);
								} else {
									i--;
								}
							}

							targets.RemoveAt(randomTarget);
						}

						// Each fork gets an equal share of the damage, with no fork radius and no
						// fork targets, so forks never fork again. With damage 1 and 2 forks, each
						// fork deals 0.5.
						for (int i = 0; i < _forkedTargets; i++) {
							_chainBeam[i].GetComponent<TeslaBeamHandler>().setBeamParams(_damage / _forkedTargets, 0.0f, 0);
						}
					}
				} else {
					// Hitting something without a HealthHandler drops all forks.
					_forkedTargets = 0;
				}

				// Beam length follows the hit distance plus half a unit, scaled by the same factor
				// used for fork lengths. On a miss, the length and the forks stay as they were.
				_length = ((hit.transform.position - transform.position).magnitude + 0.5f) * 1.7748868f;
			}
		}

		if (_chainBeam != null) {
			// Deactivate excess fork beams
			for (int i = _forkedTargets; i < _chainBeam.Length; i++) {
				_chainBeam[i].SetActive(false);
			}
		}

		renderLightingEffect();
	}

	void renderLightingEffect() {
		// There is one line point per unit of length. Each point advances one unit along z, with
		// sine and random jitter in x and y.
		int length = Mathf.RoundToInt(_length);

		Vector3[] linePositions = new Vector3[length];
		
		float timeCoef = Time.time * 10.0f;

		_lineRenderer.numPositions = length;
		linePositions[0] = new Vector3(0.0f, 0.0f, 0.0f);

		for (int i = 1; i < length; i++) {
			float yPower = 2.0f + 1.5f * Mathf.Sin(timeCoef * 3.0f + i * 0.5f);

			float x = 1.5f * Mathf.Cos(i * 3.0f + timeCoef) + UnityEngine.Random.Range(-2.75f, 2.75f);
			float y = -2.0f + yPower * Mathf.Sin(i * 2.0f + timeCoef) + UnityEngine.Random.Range(-0.95f, 0.95f);
			linePositions[i] = new Vector3(x, y, i);
		}

		// The width pulses slightly around 0.12 times width, and the end of the line is 75% of the
		// start.
		float t = 0.12f + Mathf.Sin(timeCoef) * 0.0075f;
		t *= width;

		_lineRenderer.SetWidth(t, t * 0.75f);
		_lineRenderer.SetPositions(linePositions);
	}
	
	void spawnForkedBeam(Vector3 origin, GameObject target) {
		// Takes the next free pooled slot. The loop in Update keeps _forkedTargets within
		// _maxForkTargets, and setBeamParams sizes the array to at least that.
		TeslaBeamHandler beam = _chainBeam[_forkedTargets].GetComponent<TeslaBeamHandler>();
		beam.width = 0.75f;
		// Fork length covers the distance from origin to target, using the same scaling as the
		// parent beam's length.
		beam.maxLength = (target.transform.position - origin).magnitude * 1.7748868f;
		beam.parentBeam = gameObject;

		_chainBeam[_forkedTargets].transform.position = origin;
		_chainBeam[_forkedTargets].transform.LookAt(target.transform);
		_chainBeam[_forkedTargets].SetActive(true);

		_forkedTargets++;
	}

	void spawnElectricityEffect(Vector3 origin) {
		// Limits hit effects to one every 0.55 to 0.8 seconds, with the gap picked at random each
		// time.
		if (Time.time > _electricityEffectTime) {
			_electricityEffectTime = Time.time + UnityEngine.Random.Range(0.55f, 0.8f);

			GameObject eff = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_ELECTRICITY_EFFECT);
			eff.transform.position = origin;
			eff.SetActive(true);
		}
	}

	public void setBeamParams(float damage, float forkRadius, int maxTargets) {
		this._damage = damage;
		this._forkRadius = forkRadius;
		this._maxForkTargets = maxTargets;

		// The pooled array is rebuilt only when it is missing or too small, and the old beams are
		// switched off first. An existing array that is large enough is kept as it is.
		if (_chainBeam == null || _chainBeam.Length < _maxForkTargets) {			
			for (int i = 0; _chainBeam != null && i < _chainBeam.Length; i++) {
				_chainBeam[i].SetActive(false);
			}

			_chainBeam = new GameObject[_maxForkTargets];

			for (int i = 0; i < _maxForkTargets; i++) {
				_chainBeam[i] = ListConfig<PoolSpecs, PoolIds>.getFromPool(PoolIds.POOLED_TESLA_BEAM);
			}
		}
	}
}
