using UnityEngine;

public class BackButtonHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Clears any back action left from an earlier scene so that a stale action cannot run
		// here.
		GameData.Instance.setAndroidBackButtonAction(null);
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)){
			// A registered back action takes precedence; the pause screen toggles only when none
			// consumed the key.
			if(!GameData.Instance.executeAndroidBackButtonAction()) {
				LevelController.Instance.pauseScreen.togglePause();
			}
		}
	}
}
