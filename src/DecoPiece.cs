/*
 * Stores scale, weight and child-spawning settings for a decoration piece. At start, if the piece
 * is scaled below minColliderScale, it disables every collider on itself and its active children.
 */
using UnityEngine;

public class DecoPiece : MonoBehaviour {

	public float minScale;
	public float maxScale;
	[Tooltip("If scale is set smaller than this, collider is disabled if there is one")]
	public float minColliderScale;
	[Tooltip("The effect of this value depends on the weights of other deco pieces")]
	public float weight;
	[Tooltip("If you add child objects with colliders, this piece should also have a collider. Otherwise we might spawn collectibles in unreachable locations.")]
	public DecoPiece[] childObjects;

	public int maxChildren;
	public int maxChildDepth;
	public float childDistance;

	void Start () {
		float maxY = 0;
		Collider[] cols = GetComponentsInChildren<Collider>();
		// Only the x component of localScale is compared, so a non-uniformly scaled piece is
		// judged by its x scale alone.
		if (transform.localScale.x < minColliderScale && cols != null) {
			for (int i = 0; i < cols.Length; i++) {
				cols[i].enabled = false;
				if (cols[i].bounds.max.y > maxY) {
					maxY = cols[i].bounds.max.y;
				}
			}
		}
	}
}
