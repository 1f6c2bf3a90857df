/*
 * Moves the object one grid cell at a time. Each arrow key acts when it is released: up and down
 * step along the object's facing, and left and right turn it 90 degrees about the vertical axis.
 */
using UnityEngine;

public class AvatarMovement : MonoBehaviour {

	int cellSize = 1;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {

		if (Input.GetKeyUp("up")) {
			MoveForward();
		}

		if (Input.GetKeyUp("down")) {
			MoveBackward();
		}

		if (Input.GetKeyUp("left")) {
			RotateLeft();
		}

		if (Input.GetKeyUp("right")) {
			RotateRight();
		}
		
	}

	void MoveForward() {
		Vector3 forward = transform.position + transform.TransformDirection(Vector3.forward) * cellSize;
		// A sphere of radius 0.1 placed one cell ahead must touch no collider, or the step is
		// skipped. The probe uses the same local forward as the Translate call below.
		Collider[] colliders = Physics.OverlapSphere(forward, 0.1f);

		if (colliders.Length == 0) {
			transform.Translate(Vector3.forward * cellSize);
		}
	}

	void MoveBackward() {
		Vector3 forward = transform.position + transform.TransformDirection(Vector3.forward) * -cellSize;
		Collider[] colliders = Physics.OverlapSphere(forward, 0.1f);

		if (colliders.Length == 0) {
			transform.Translate(Vector3.forward * -cellSize);
		}
	}

	void RotateLeft() {
		transform.Rotate(0, -90, 0);
	}

	void RotateRight() {
		transform.Rotate(0, 90, 0);
	}

}
