using UnityEngine;

public class FollowPlayer : MonoBehaviour {

	public float height;

	GameObject _player;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Searches by tag each frame until a player exists, so it copes with the player spawning
		// later.
		if (_player == null) {
			_player = GameObject.FindWithTag("Player");
		} else {			
			transform.position = _player.transform.position + (Vector3.up * height);
		}
	}
}
