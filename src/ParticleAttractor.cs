/*
 * In each LateUpdate, while this object's ParticleSystem plays, pulls up to 250 of its particles
 * toward a target transform.
 */
using UnityEngine;

public class ParticleAttractor : MonoBehaviour {

	[SerializeField] private Transform _attractorTransform;
	private ParticleSystem _particleSystem;
	private ParticleSystem.Particle[] _particles = new ParticleSystem.Particle[250];

	public void Start()
	{
		_particleSystem = GetComponent<ParticleSystem>();
	}

	public void LateUpdate()
	{
		if (_particleSystem.isPlaying)
		{
			int particleCount = _particleSystem.GetParticles(_particles);
			var attractorPos = _attractorTransform.position;

			for (int i = 0; i < particleCount; ++i)
			{
				// Each step covers the remaining distance divided by the remaining lifetime. A
				// particle 2 units away with 0.5 s left, in a 0.02 s frame, moves 0.08 units.
				// Unscaled time keeps this working when timeScale is 0.
				_particles[i].position = (_particles[i].position + (attractorPos - _particles[i].position) / _particles[i].remainingLifetime * Time.unscaledDeltaTime);
			}

			_particleSystem.SetParticles(_particles, particleCount);
		}
	}
}
