/*
 * Runs the opening cutscene. Start hides the menu objects and chains four localized intro texts
 * through the typewriter. ActivateRotation hands the ship from its Animator to a scripted orbit
 * and starts DeployBeacon, which spawns the beacon and then starts EndIntro. The coroutines only
 * raise flags, and Update reads them each frame to rotate, move the beacon, fade to black and
 * start the first level. skipIntro jumps straight to EndIntro.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class IntroShipController : MonoBehaviour {

	public GameObject ParentObj;
	public GameObject beaconEffect;
	public GameObject Fader;
	public GameObject MainCanvas;
	public GameObject MenuBackground;
	public GameObject MenuGalaxy;
	public GameObject GalaxyGrid;

	public Typewriter introTypewriter;
	/// <summary>
	/// Index of the text being typed; INTRO_TEXT_1 to INTRO_TEXT_4 are shown, and once it passes 4
	/// nothing more is typed.
	/// </summary>
	private int currentIntText = 1;

	public Vector3 speed = new Vector3(0,40,0);
	public float beaconDelay = 1.0f;
	public float beaconSpeed = 10;
	public float EndIntroDelay = 1.0f;
	
	private GameObject beacon;
	private bool Rotate;
	private bool BeaconEffect;
	private bool fadeToBlack;
	private bool transitionStarted;
	private float fade;
	// skipping the intro
	public Text skipIntroText;
	private float _skipIntroStamp;
	private Hashtable _introArgs;

	void Start () {
		skipIntroText.gameObject.SetActive(false);

		_introArgs = new Hashtable();
		_introArgs.Add("easeType", iTween.EaseType.linear);
		_introArgs.Add("a", 0);
		_introArgs.Add("time", 0.3f);

		MainCanvas.SetActive(false);
		MenuBackground.SetActive(false);
		MenuGalaxy.SetActive(false);
		GalaxyGrid.SetActive(false);


		introTypewriter.setText (Localizer.Instance.getLocalizedText ("INTRO_TEXT_" + currentIntText.ToString ()));
		// Each finished text waits 2.2 seconds before setNextText types the next one.
		introTypewriter.onCompletionEnded = delegate () {
			Invoke ("setNextText", 2.2f);

		};
	}

	private void setNextText () {
		currentIntText++;
		if (currentIntText <= 4) {
			introTypewriter.setText (Localizer.Instance.getLocalizedText ("INTRO_TEXT_" + currentIntText.ToString ()));
		}
		 
	}
	
	private void ActivateRotation() {
		// The Animator is disabled so it no longer drives the transform that Update now rotates.
		gameObject.GetComponent<Animator>().enabled = false;
		Rotate = true;
		//start beacon effect after delay
		StartCoroutine("DeployBeacon", beaconDelay);
	}

	//Start beacon effect after delay
	IEnumerator DeployBeacon(float waitTime){
		yield return new WaitForSeconds(waitTime);
		beacon = Instantiate(beaconEffect,transform.position, Quaternion.identity);
		BeaconEffect = true;
		StartCoroutine("EndIntro", EndIntroDelay);
	}

	//Begin end intro sequence
	IEnumerator EndIntro(float waitTime){
		yield return new WaitForSeconds(waitTime);
		fadeToBlack = true;
	}

	public void skipIntro () {
		skipIntroText.gameObject.SetActive(true);

		// The first tap only shows the hint and opens a 3 second window. A later tap more than 0.5
		// seconds after it, before hideIntroTap resets the stamp to -1, skips the intro.
		if (_skipIntroStamp <= 0) {
			// Start counter
			_skipIntroStamp = Time.time;
			skipIntroText.color = Color.white;
			iTween.ColorFrom(skipIntroText.gameObject, _introArgs);	
			StartCoroutine(hideIntroTap());
		}
		if (_skipIntroStamp > 0 && ((Time.time - _skipIntroStamp) > 0.5f)) {
			// Skip here
			SWRVE.SendEvent("menu.skipScreen", null);
			SWRVE.SendUserAttributes();
			skipIntroText.gameObject.SetActive(false);
			
			StartCoroutine(EndIntro(0));
		}
	}

	private IEnumerator hideIntroTap () {
		yield return new WaitForSecondsRealtime (3);
		_skipIntroStamp = -1;
		iTween.ColorTo(skipIntroText.gameObject, _introArgs);
	}

	void Update () {
		if(Rotate){
			// speed only supplies the rotation axis; the angle is -2 degrees per second around the
			// parent.
			transform.RotateAround(ParentObj.transform.position,speed,-2 * Time.deltaTime);
		}

		//beacon effect to follow on destroy point - create the warp far away fx here
		if (BeaconEffect) {
			beacon.transform.position = Vector3.MoveTowards(beacon.transform.position, ParentObj.transform.position, beaconSpeed*Time.deltaTime);
		}

		//End intro screen fade to black
		if (fadeToBlack) {
			// Alpha climbs 10 per second, so the fader is fully black after 0.1 seconds. The
			// transitionStarted guard makes startFirstLevel run once even though this block keeps
			// running every frame.
			fade += Time.deltaTime *10;
			Fader.GetComponent<Image>().color = new Vector4(0,0,0,fade);
			if (!transitionStarted) {
				transitionStarted = true;
				GameData.Instance.startFirstLevel ();
			}
		}
	}
}
