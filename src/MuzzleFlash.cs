/*
 * Each time the flash is enabled it turns to a random yaw, added to its current rotation.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour {
	void OnEnable() {
		transform.Rotate(0, Random.Range(0.0f, 360.0f), 0);
	}
}
