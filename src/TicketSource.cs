/*
 * Registers a death callback with the object's HealthHandler each time the object is enabled. On
 * death, a random roll or the controller's ticketHack flag triggers a ticket award and a ticket
 * tween.
 */
using UnityEngine;

public class TicketSource : MonoBehaviour {

	[Tooltip("This is in addition to GameData.baseTicketChance")]
	[Range(0,1)]
	public float chance;

	public int amount = 1;
	
	private HealthHandler _healthHandler;
	private LevelController _controller;

	void Awake () {
		_controller = GameObject.Find("LevelController").GetComponent<LevelController> ();
		_healthHandler = GetComponent<HealthHandler>();
	}

	void OnEnable() {
		if (_healthHandler) {_healthHandler.addOnDeathCallback (onDeath);}
	}

	private void onDeath() {
		// Random.value lies in [0, 1], so a chance of 1 always passes and a chance of 0 rarely
		// does.
		if (Random.value <= chance || _controller.ticketHack) {
			_controller.addTickets(amount - 1);
			_controller.tweenTicket (transform.position);
		}
	}
}
