/*
 * Moves the object along a circle. Each frame its velocity, of length radius, rotates clockwise by
 * speed radians per second.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomUI2DMovement : MonoBehaviour {
	private float angle = 0;
	public bool useOnCamera = false;

	private float speed = 1.2566371f;
	public float radius = 5;

	// Use this for initialization
	void Start () {
		// Int arguments exclude the maximum, so rand is 1 and radius is 3 to 9.
		float rand = Random.Range(1, 2);
		radius = Random.Range (3, 10);
		if (useOnCamera)
			radius = 0.1f; 
		speed = speed + rand;
	}
	
	// Update is called once per frame
	void Update () {
		angle -= speed * Time.deltaTime;
		 

		float x = Mathf.Cos(angle)*radius;
		float y = Mathf.Sin(angle)*radius;

		transform.Translate (new Vector2 (x, y) * Time.deltaTime);
	}
}
