/*
 * Gives a mineral deposit a random stock and darkens its material as the stock drops. The object
 * is untagged once the stock is gone.
 */
using UnityEngine;

public class MineralCounter : MonoBehaviour {

	public int mineralType;
	private int startCount;
	[HideInInspector]
	public int mineralCount;

	// Use this for initialization
	void Start () {
		// Random.value lies in 0..1, so the stock is 50 to 150.
		mineralCount = (int)(UnityEngine.Random.value * 100.0f + 50.0f);
		startCount = mineralCount;
	}

	// Update is called once per frame
	void Update () {
		// A stock of 60 out of 120 gives 0.5, which is mid grey.
		float fade = (float)mineralCount / (float)startCount;

		GetComponent<MeshRenderer>().material.color = new Color(fade, fade, fade);

		if (mineralCount <= 0) {
			gameObject.tag = "Untagged";
		}
	}
}
