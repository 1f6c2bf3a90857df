/*
 * Controls the settings panel, which slides in with its dimmer fading, lets the player toggle
 * sound and music, and slides out before deactivating itself. init captures the original button
 * and dimmer colours and builds the tween arguments once. Both openSettings and Start call it, so
 * the order in which they run does not matter. _isOpen guards both opening and closing, so
 * repeated calls during a tween do nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SettingsScreenHandler : MonoBehaviour
{
    const string FACEBOOK_ADDRESS = "http://www.facebook.com";
    const string TWITTER_ADDRESS = "http://www.twitter.com";
   
    public Image soundDisabledImage, musicDisabledImage;
	public Image soundButtonBg, musicButtonBg;
	public Color disabledColor;
    public GameObject buttonBase;
    public Image dimmerImage;
    public Text syncStateText;


    /// <summary>
    /// Guards init, so the captured colours come from the inspector values rather than a tinted
    /// state.
    /// </summary>
    bool _initDone;
    Color _soundBgColor;
    Color _musicBgColor;
    Color _dimmerColor;
    Hashtable _colorArgs;
    Hashtable _hideArgs;
    bool _isOpen;

    void Start ()
    {
        init();
        // When openSettings activates the object before Start runs, _isOpen is already true and
        // Start does not hide the panel again.
        if (!_isOpen)
        {
            gameObject.SetActive(false);
        }
    }

    private void init()
    {
        if (!_initDone)
        {
            _initDone = true;
            _soundBgColor = soundButtonBg.color;
            _musicBgColor = musicButtonBg.color;
            _dimmerColor = dimmerImage.color;

            _colorArgs = new Hashtable();
            _colorArgs.Add("easeType", iTween.EaseType.easeOutSine);
            // The tweens go to or from fully clear colour, applied only to this object and not its
            // children.
            _colorArgs.Add("color", Color.clear);
            _colorArgs.Add("time", 0.3f);
            _colorArgs.Add("isrect", true);
            _colorArgs.Add("movetopath", false);
            _colorArgs.Add("ignoretimescale", true);
            _colorArgs.Add("includechildren", false);

            _hideArgs = new Hashtable();
            _hideArgs.Add("easeType", iTween.EaseType.easeOutSine);
            // The off-screen x for the button base.
            _hideArgs.Add("x", -250);
            _hideArgs.Add("time", 0.3f);
            _hideArgs.Add("isrect", true);
            _hideArgs.Add("movetopath", false);
            _hideArgs.Add("ignoretimescale", true);
        }
    }

    public void openSettings()
    {
        // Opening needs both the closed flag and an inactive object, so a call during the close
        // tween, while the object is still active, is ignored.
        if (!_isOpen && !gameObject.activeSelf)
        {
            _isOpen = true;

            init();
            gameObject.SetActive(true);
            setButtonImageStates();
            dimmerImage.color = _dimmerColor;

            var rect = buttonBase.GetComponent<RectTransform>();
            // Sets the resting x to half the base's width, and MoveFrom then slides it in from x =
            // −250.
            rect.anchoredPosition = new Vector2(rect.rect.width / 2, rect.anchoredPosition.y);
            iTween.ColorFrom(gameObject, _colorArgs);
            iTween.MoveFrom(buttonBase, _hideArgs);
        }
    }

	public void setButtonImageStates()
	{
        if (GameData.Instance.isSoundEnabled())
        {
            soundDisabledImage.gameObject.SetActive(false);
            soundButtonBg.color = _soundBgColor;
        }
		else
		{
            soundDisabledImage.gameObject.SetActive(true);
            soundButtonBg.color = disabledColor;
		}

        if (GameData.Instance.isMusicEnabled())
        {
            musicDisabledImage.gameObject.SetActive(false);
            musicButtonBg.color = _musicBgColor;
        }
		else
		{
            musicDisabledImage.gameObject.SetActive(true);
            musicButtonBg.color = disabledColor;
		}
	}

    public void openFacebook()
    {
        Application.OpenURL(FACEBOOK_ADDRESS);
    }

    public void openTwitter()
    {
        Application.OpenURL(TWITTER_ADDRESS);
    }

    public void closeSettings()
    {
        if (_isOpen)
        {
            _isOpen = false;
            iTween.ColorTo(gameObject, _colorArgs);
            iTween.MoveTo(buttonBase, _hideArgs);
            // The object is deactivated after the same 0.3 s the slide-out takes.
            StartCoroutine(hideOnComplete((float)_hideArgs["time"]));
        }
    }

    IEnumerator hideOnComplete(float delay)
    {
        yield return new WaitForSecondsRealtime(delay);
        gameObject.SetActive(false);
    }

	public void toggleSounds()
	{
        // Flips sound and passes music through unchanged, then refreshes the icons.
        GameData.Instance.setSoundOptions(!GameData.Instance.isSoundEnabled(), GameData.Instance.isMusicEnabled());
		setButtonImageStates();
	}

	public void toggleMusic()
	{
        // Flips music and passes sound through unchanged.
        GameData.Instance.setSoundOptions(GameData.Instance.isSoundEnabled(), !GameData.Instance.isMusicEnabled());
	    setButtonImageStates();
	}
}
