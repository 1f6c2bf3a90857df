/*
 * Slides this object in and out of view with iTween, driven by a direction string. Start places
 * the object at a fixed center, records that point, hides the object and builds four reusable
 * tween argument tables. MoveIn snaps back to center, activates and animates in from one side.
 * Moveout tweens the object off to the other side. A moved-in flag makes each call act only from
 * the opposite state.
 */
using UnityEngine;
using System.Collections;

public class PlanetHelperScript : MonoBehaviour {
	public SoundIds switchSound;

	private Vector3 _centerPosition;
	/// <summary>
	/// Repeated MoveIn calls, or repeated Moveout calls, are ignored until the other one has run.
	/// </summary>
	private bool _movedIn;
	private Hashtable moveInRightArgs = new Hashtable();
	private Hashtable moveInLeftArgs = new Hashtable();
	private Hashtable moveOutLeftArgs = new Hashtable();
	private Hashtable moveOutRightArgs = new Hashtable();

	void OnEnable() {
	}

	void OnDisable() {
	}

	void Start() {
		transform.position = new Vector3 (1.5f, -0.3f, 10);
		_centerPosition = transform.position;
		// The center is captured before hiding, so MoveIn can restore it.
		gameObject.SetActive (false);
		
		// With islocal set, these positions are in local space.
		moveInRightArgs.Add ("easeType", iTween.EaseType.easeOutSine);
		moveInRightArgs.Add ("position", new Vector3 (-8f, -5f, 10));
		moveInRightArgs.Add ("islocal", true);
		moveInRightArgs.Add ("movetopath", false);


		moveInLeftArgs.Add ("easeType", iTween.EaseType.easeOutSine);
		moveInLeftArgs.Add ("position", new Vector3 (8f, -5f, 10));
		moveInLeftArgs.Add ("islocal", true);
		moveInLeftArgs.Add ("movetopath", false);

		moveOutLeftArgs.Add ("easeType", iTween.EaseType.easeOutSine);
		moveOutLeftArgs.Add ("position", new Vector3 (15f, -4f, 10));
		moveOutLeftArgs.Add ("islocal", true);
		moveOutLeftArgs.Add ("movetopath", false);

		moveOutRightArgs.Add ("easeType", iTween.EaseType.easeOutSine);
		moveOutRightArgs.Add ("position", new Vector3 (-15f, -4f, 10));
		moveOutRightArgs.Add ("islocal", true);
		moveOutRightArgs.Add ("movetopath", false);

		_movedIn = false;
	}

	public void MoveIn(string currentDirection){	
		if (!_movedIn) {
			// A string containing both words counts as "left". One containing neither leaves the
			// state unchanged. For "left", MoveFrom jumps to (-8, -5) and eases back to the
			// center.
			if (currentDirection.Contains ("left")) {
				_movedIn = true;
				transform.position = _centerPosition;
				gameObject.SetActive (true);
				// Stopping first cancels any unfinished tween, such as a move-out, before the new
				// one starts.
				iTween.Stop (gameObject);
				iTween.MoveFrom (gameObject, moveInRightArgs);
				AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(switchSound));

			} else if (currentDirection.Contains ("right")) {
				_movedIn = true;
				transform.position = _centerPosition;
				gameObject.SetActive (true);
				iTween.Stop (gameObject);
				iTween.MoveFrom (gameObject, moveInLeftArgs);
				AudioManager.Instance.playSound(ListConfig<SoundSpecs, SoundIds>.getSpecs(switchSound));

			}

		}
	}

	public void Moveout(string currentDirection){
		if (_movedIn) {
			if (currentDirection.Contains ("left")) {
				_movedIn = false;
				iTween.Stop (gameObject);
				// The object stays active after leaving; only its position changes.
				iTween.MoveTo (gameObject, moveOutLeftArgs);
			} else if (currentDirection.Contains ("right")) {
				_movedIn = false;
				iTween.Stop (gameObject);
				iTween.MoveTo (gameObject, moveOutRightArgs);
			}
		}
	}

	/// <summary>
	/// Deactivates the object after waitTime seconds of scaled time.
	/// </summary>
	IEnumerator HideObj(float waitTime){
		yield return new WaitForSeconds (waitTime);
		gameObject.SetActive (false);
	}
}
