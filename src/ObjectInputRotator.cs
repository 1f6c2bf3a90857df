/*
 * Rotates a target object as the pointer drags over this UI element. Horizontal drag turns it
 * about its own up axis and vertical drag about its right axis, each of which can be locked. Both
 * turns pivot on a center point that setTarget caches, and a flag records whether a drag is in
 * progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ObjectInputRotator : MonoBehaviour, IDragHandler, IEndDragHandler {

	public GameObject target;
	public bool lockX, lockY;

	private bool isDragging;
	private Vector3 center;

	void Start () {
		setTarget(target);
	}

	public void setTarget (GameObject target) {
		this.target = target;

		if (target == null) return;

		// The center falls back to the transform position; a Collider's bounds win over a
		// Renderer's. It is not recomputed if the target moves later.
		center = target.transform.position;

		if (target.GetComponent<Collider>())
			center = target.GetComponent<Collider>().bounds.center;
		else if (target.GetComponent<Renderer>())
			center = target.GetComponent<Renderer>().bounds.center;
	}

	// Update is called once per frame
	void Update () {
		if (!target)
			return;
		
		if (!isDragging) {
		}
	}

	void IDragHandler.OnDrag (PointerEventData data) {
		if (!target)
			return;

		if (!lockX)
			target.transform.RotateAround (center, target.transform.up, -data.delta.x);

		if (!lockY)
			target.transform.RotateAround (center, target.transform.right, -data.delta.y);

		isDragging = true;
	}

	void IEndDragHandler.OnEndDrag (PointerEventData data) {
		if (!target)
			return;

		isDragging = false;
	}
}
