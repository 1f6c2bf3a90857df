/*
 * Gives a pickup a random mineral amount and shows it on an optional label. When collected, it
 * adds the amount to the InventoryController on the object named GameController and destroys
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class Minerals : MonoBehaviour {
	public Text amountTxt;
	public float MineralAmount;
	public float MaxMinerals = 500f;
	public float minMinerals = 10f;
	GameObject gamecontroller;

	public void Start()
	{
		gamecontroller = GameObject.Find("GameController");
		MineralAmount = UnityEngine.Random.Range(minMinerals, MaxMinerals);
		
		if (amountTxt) {
			amountTxt.text = string.Empty + MineralAmount;
		}
	}

	public void CollectMinerals()
	{
		gamecontroller.GetComponent<InventoryController>().resourceMeter += MineralAmount;
		Destroy(gameObject);
	}
}
