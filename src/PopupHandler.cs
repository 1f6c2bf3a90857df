/*
 * Drives a reusable modal popup. ShowPopup activates it, chooses which buttons and input field
 * appear, fills the texts and stores one callback per button. Each button handler runs its
 * callback and then closes the popup. Enabling pushes the popup onto GameData's window stack and
 * plays a scale-in tween, and disabling pops it. The Escape key first lets GameData act and
 * otherwise uses the back or ok callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupHandler : MonoBehaviour {

	[Header("Popup buttons")]
	public Button BackButton;
	public Image  BackButtonImage;
	public Button OkButton;
	public Image  OkButtonImage;
	public Button AdditionalButton;
	public Image  AdditionalButtonImage;
	public Text   BackButtonText;
	public Text   OkButtonText;
	public Text   AdditionalButtonText;
	public Color  BackButtonColor;
	public Color  OkButtonColor;
	public Color  AdditionalButtonColor;

	[Header("Popup messages")]
	public Text HeaderText;
	public Text PopupText;
	public InputField mainInputField;
	public Text mainInputFieldPlaceholder;

	private System.Action OnOk;
	private System.Action OnBack;
	private System.Action OnAdditional;
	/// <summary>
	/// Incremented by each ShowPopup. OnOkClick compares it around the callback to detect a reshow.
	/// </summary>
	private int showCount;
	private Color backgroundColour;
	public Image BackgroundImage;
	public GameObject CloseButton;


	public bool AutoCloseOnButtonClick = true;


	public bool IsOpened(){
		return gameObject.activeSelf;
	}

	void OnEnable() {
		BackButtonImage.color = BackButtonColor;
		OkButtonImage.color = OkButtonColor;
		AdditionalButtonImage.color = AdditionalButtonColor;
		// The color read here is the one ShowPopup restores on every showing.
		backgroundColour = BackgroundImage.color;
		// pushing this window to the window stack
		GameData.Instance.pushWindowOnStack(this.gameObject);
		transform.localScale = Vector3.one;
		// Starts at 2.5x and springs back to the unit scale set just before, over 0.25 s.
		iTween.ScaleFrom(this.gameObject, iTween.Hash ("easeType", iTween.EaseType.spring ,  "scale", new Vector3(2.5f, 2.5f, 2.5f) ,"time", 0.25f, "islocal", true, "movetopath", false));
	}

	void Update() {
		if(Input.GetKeyDown(KeyCode.Escape)) {
			// Only when GameData reports that nothing ran does this popup handle the key itself.
			bool actionExecuted = GameData.Instance.executeAndroidBackButtonAction();
			if(actionExecuted == false) {
				OnBackButton();
			}
		}
	}

	void OnDisable() {
		// removing window from stack
		GameData.Instance.popLastWindowFromStack();
	}

	public void ShowPopup(  string _headerText,
							string _popupText, 
							string _popupTitle, 
							string _okButton, 
							string _backButton, 
							string _additionalButton, 
							string inputPlaceholder,
							bool _onlyOkButton = true, 
							bool _addAdditionalButton = false, 
							bool _addInputField = false, 
		System.Action _ok = null, System.Action _back = null, System.Action _additional = null) {

		// Activating triggers OnEnable (stack push and tween) only if the popup was inactive.
		gameObject.SetActive(true); // show popup
		gameObject.name = _popupTitle;
		CloseButton.SetActive(false);

		// set buttons visibility
		BackButton.gameObject.SetActive(!_onlyOkButton);
		// The extra button is shown only when requested and the popup is not ok-only.
		AdditionalButton.gameObject.SetActive(_addAdditionalButton && !_onlyOkButton);

		// set info text
		if(_headerText != null)
			HeaderText.text = _headerText;
		// A null header or body keeps the text left from the previous showing.
		if (_popupText != null)
			PopupText.text = _popupText;

		// setup inputfield
		if(mainInputField != null)
        {
			mainInputField.gameObject.SetActive(_addInputField);
			mainInputFieldPlaceholder.text = inputPlaceholder;
		}

		// set buttons text
		OkButtonText.text = _okButton;
		BackButtonText.text = _backButton;
		// Without the extra button, its label keeps its previous text.
		if (_addAdditionalButton)
			AdditionalButtonText.text = _additionalButton;

		// set action
		OnOk = _ok;
		OnBack = _back;
		OnAdditional = _additional;
		showCount++;

		BackgroundImage.color = backgroundColour;
	}

	public void ClosePopup() {
		OnOk = null;
		OnBack = null;
		OnAdditional = null;
		this.gameObject.name = "Popup";
		gameObject.SetActive(false);
	}

	public void OnOkClick() {
		int shownBefore = showCount;
		if (OnOk != null)
			OnOk();

		// If OnOk called ShowPopup to chain another message, showCount has changed and the popup
		// stays open with the new content.
		if (AutoCloseOnButtonClick && shownBefore == showCount) ClosePopup ();
	}

	public void OnBackClick() {
		if (OnBack != null)
			OnBack();

		// Unlike ok, back and additional close without checking for a reshow.
		if (AutoCloseOnButtonClick) ClosePopup ();
	}

	public void OnAdditionalClick() {
		if (OnAdditional != null)
			OnAdditional();

		if (AutoCloseOnButtonClick) ClosePopup ();
	}

	//action when android Back button clicked
	void OnBackButton() {
		// back button or ok button if popup has backButton
		if(OnBack != null) {
			OnBack();
		} else if(OnOk != null) {
			OnOk();
		}
		// Closes even when AutoCloseOnButtonClick is false.
		ClosePopup();
	}

	public void setNewPlayerName() {

        // An empty field falls back to the placeholder, which ShowPopup sets from
        // inputPlaceholder.
        if (mainInputField.text != string.Empty)
        {
			GameData.Instance.setPlayerName(mainInputField.text);
		} else
        {
			GameData.Instance.setPlayerName(mainInputFieldPlaceholder.text);
		}

		GameData.Instance.savePlayerData();

		// Restores auto-close for later showings before closing.
		AutoCloseOnButtonClick = true;

		ClosePopup();

		Debug.Log("PLAYER SET NAME: " + GameData.Instance.getPlayerName());

		// Found by object name; when it is absent, the name is only saved.
		GameObject leaderboardPanel = GameObject.Find("ChooseMissionPanel");
        if (leaderboardPanel != null)
        {
            leaderboardPanel.GetComponent<GalaxyUIHandler>().leaderboardsPanel.updatePanel();
        }
	}

	public void generateRandomName()
    {
		string playerName = PlayerNameGenerator.GenerateNewPlayerName();
		mainInputField.text = playerName;
	}
}
