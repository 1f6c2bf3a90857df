/*
 * Slides a localized text box in from the left edge and back out using iTween. Start places the
 * box one width off-screen and builds both move settings, so it must run before any show or
 * dismiss.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TextBoxHandler : MonoBehaviour {

    public GameObject textBoxObj;
    public Button confirmButton;
    public Text textBoxText;

    Hashtable _tipMoveInArgs = new Hashtable();
	Hashtable _tipMoveOutArgs = new Hashtable();
		
	void Start () {
	
		RectTransform rt = textBoxObj.GetComponent<RectTransform>();		
		Vector2 newPos = rt.anchoredPosition;
		// The off-screen x is the negative of the box width, which matches the slide-out target.
		newPos.x = -textBoxObj.GetComponent<RectTransform>().rect.width;
		rt.anchoredPosition = newPos;
		
        _tipMoveInArgs.Add("easeType", iTween.EaseType.easeOutSine);
		_tipMoveInArgs.Add("x", 0);
		_tipMoveInArgs.Add("time", 0.3f);
        _tipMoveInArgs.Add("isrect", true);
        _tipMoveInArgs.Add("movetopath", false);

        _tipMoveOutArgs.Add("easeType", iTween.EaseType.easeInSine);
        _tipMoveOutArgs.Add("x", -textBoxObj.GetComponent<RectTransform>().rect.width);
		_tipMoveOutArgs.Add("time", 0.3f);
        _tipMoveOutArgs.Add("isrect", true);
        _tipMoveOutArgs.Add("movetopath",false);

        textBoxObj.SetActive(false);
        confirmButton.gameObject.SetActive(false);
	}

    IEnumerator displayTextDelayed(string text)
    {
        // Uses real time, so the wait still ends when Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(0.5f);
        textBoxText.text = Localizer.Instance.getLocalizedText(text);
        textBoxObj.SetActive(true);
        iTween.MoveTo(textBoxObj, _tipMoveInArgs);
    }

	public void dismissText()
    {
        // Only slides the box out; it stays active and keeps its text.
        iTween.MoveTo(textBoxObj,_tipMoveOutArgs);
    }
	
	void Update () {
	
	}
}
