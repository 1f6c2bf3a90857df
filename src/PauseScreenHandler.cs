/*
 * Runs the pause overlay. togglePause flips _isPaused and calls pauseGame or resumeGame. pauseGame
 * shows the overlay, pauses the controller, refreshes the sound and music buttons, and tweens the
 * colors in from clear and the buttons in from x -250. resumeGame runs the tweens in reverse and,
 * after 0.3 real seconds, resumes the controller and hides the overlay. OnEnable and OnDisable
 * push and pop the window stack, so each showing is paired with a removal.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PauseScreenHandler : MonoBehaviour {
	public LevelController controller;

	public Image soundDisabledImage;
	public Image musicDisabledImage;
	public Image soundButtonBg;
	public Image musicButtonBg;
	public Image dimmerImage;
	public Color disabledColor;
	public GameObject buttonBase;
	public GameObject debugButton;

	private bool _initDone = false;
	private bool _isPaused = false;

	private Color _soundBgColor;
	private Color _musicBgColor;
	private Color _dimmerColor;

	private Hashtable _colorArgs;
	private Hashtable _hideArgs;

	private void Start() {
		// If pauseGame ran before Start, the overlay stays active; otherwise it starts hidden.
		init();
		if (!_isPaused)
			gameObject.SetActive(false);
		// The debug button appears only in development builds.
		if (Debug.isDebugBuild)
			debugButton.SetActive(true);
	}

	void OnEnable()
	{
		GameData.Instance.pushWindowOnStack(gameObject);
	}

	void OnDisable()
	{
		GameData.Instance.popLastWindowFromStack();
	}

	private void init() {
		// Lazy and run once. It is called from both Start and togglePause so that whichever runs
		// first records the original colors before any tween changes them.
		if (!_initDone) {
			_initDone = true;

			_soundBgColor = soundButtonBg.color;
			_musicBgColor = musicButtonBg.color;
			_dimmerColor = dimmerImage.color;

			// Used by ColorFrom on pause (fading in from clear) and by ColorTo on resume (fading
			// out to clear). ignoretimescale lets the tweens run while Time.timeScale is 0.
			_colorArgs = new Hashtable {
				{"easeType", iTween.EaseType.easeOutSine},
				{"color", Color.clear},
				{"time", 0.3f},
				{"isrect", true},
				{"movetopath", false},
				{"ignoretimescale", true},
				{"includechildren", false}
			};

			// With MoveFrom the buttons slide in from x -250; with MoveTo they slide back out to
			// -250.
			_hideArgs = new Hashtable {
				{"easeType", iTween.EaseType.easeOutSine},
				{"x", -250},
				{"time", 0.3f},
				{"isrect", true},
				{"movetopath", false},
				{"ignoretimescale", true}
			};
		}
	}

	public bool isPaused() {
		return _isPaused;
	}

	public void togglePause() {
		// Refuses to pause while time is already stopped by something else, but resuming is still
		// allowed.
		if (!_isPaused && Time.timeScale == 0)
			return;

		init();

		_isPaused = !_isPaused;

		if (_isPaused) {
			pauseGame();
		} else {
			resumeGame();
		}
	}

	public void pauseGame() {
		this.gameObject.SetActive(true);
		if(controller != null) controller.pauseGame();
		setButtonImageStates();
		// Restores the dimmer, which the previous resume's ColorTo left clear.
		dimmerImage.color = _dimmerColor;
		RectTransform rtr = buttonBase.GetComponent<RectTransform>();
		// Places the button base at half its width before MoveFrom slides it in from -250.
		rtr.anchoredPosition = new Vector2(rtr.rect.width / 2f, rtr.anchoredPosition.y);
		iTween.ColorFrom(this.gameObject, _colorArgs);
		iTween.MoveFrom(buttonBase, _hideArgs);
		SWRVE.SendEvent("mission.optionScreen");
		SWRVE.SendUserAttributes();
	}

	public void setButtonImageStates() {
		if (GameData.Instance.isSoundEnabled()) {
			soundDisabledImage.gameObject.SetActive(false);
			soundButtonBg.color = _soundBgColor;
		} else {
			soundDisabledImage.gameObject.SetActive(true);
			soundButtonBg.color = disabledColor;
		}

		if (GameData.Instance.isMusicEnabled()) {
			musicDisabledImage.gameObject.SetActive(false);
			musicButtonBg.color = _musicBgColor;
		} else {
			musicDisabledImage.gameObject.SetActive(true);
			musicButtonBg.color = disabledColor;
		}
	}

	public void resumeGame() {
		// The coroutine waits real time equal to the 0.3 s tweens, so the controller resumes and
		// the overlay hides once they finish.
		StartCoroutine (gameResumed());

		iTween.ColorTo(gameObject, _colorArgs);
		iTween.MoveTo(buttonBase, _hideArgs);
	}

    public void debugResumeGame()
    {
        controller.resumeGame();
        gameObject.SetActive(false);
    }

	private IEnumerator gameResumed() {
		yield return new WaitForSecondsRealtime(0.3f);
		if (controller != null)
			controller.resumeGame();
		this.gameObject.SetActive((false));
	}

	public void exitGame() {
		// Starts the resume tweens and coroutine, then exits to the menu at once without waiting
		// for them.
		resumeGame();
		GameData.Instance.exitToMenu();
	}

	public void toggleSounds() {
		// setSoundOptions takes both flags, so the current music setting is passed through
		// unchanged while the sound flag is flipped.
		GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());
		setButtonImageStates();
	}

	public void toggleMusic() {
		GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());
		setButtonImageStates();
	}
}
