/*
 * When reset, rewinds the sibling ParticleSystem's playback time to zero. The component is looked
 * up once, on first use.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ResetParticleSystem : MonoBehaviour, IResetable {
	private ParticleSystem _particles;

	public void reset() {
		if (_particles == null)
			_particles = GetComponent<ParticleSystem>();

		_particles.time = 0.0f;
	}
}
