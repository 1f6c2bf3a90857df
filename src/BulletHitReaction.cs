/*
 * Base class for components whose react method acts on a hit target GameObject.
 */
using UnityEngine;

public abstract class BulletHitReaction : MonoBehaviour {

	public abstract void react(GameObject target);
}
