using UnityEngine;
using UnityEngine.UI;

public class InventoryController : MonoBehaviour {
	
	public Text resourceText;
	public float resourceMeter;

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
		// The text is rebuilt every frame from resourceMeter, which Minerals adds to.
		resourceText.text = string.Empty + resourceMeter;
	}
}
