/*
 * Manages two sets of skill buttons: active slots showing the skills saved in GameData, and
 * selector buttons listing the remaining skills, with locked ones greyed out and labelled with
 * their unlock level. Choosing an unlocked selector button shows the equip button there. Pressing
 * it dims the screen through TutorialManager and makes the slots wiggle, and tapping a slot then
 * swaps skills between the two buttons and saves the slot to GameData. Both selection methods
 * share _currentSelectedButton as one index over selector buttons followed by active slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuActiveSkillSelector : MonoBehaviour
{
	public GearsPanelHandler gearsPanelHandler;

	//prefab assets
	[System.Serializable]
	public struct SkillDefinition
	{
		public SkillIds skillId;
		public Sprite skillIcon;
	}
	public SkillDefinition[] skillsDefinitions;
	
	//Scene components
	public GameObject[] activeSkillButtons;
	public GameObject[] skillSelectorButtons;
	public GameObject equipButton;
	/// <summary>
	/// Tint for the icons of skills the player has not unlocked yet.
	/// </summary>
	public Color disactiveIconColor;

	//Controller data
	private struct SkillButton{
		public GameObject gameObject;
		public Image icon;
		public Image backgroundCircle;
		public SkillIds skillId;
		public GameObject lockObject;
		public GameObject selectionEffect;
	};

	/// <summary>
	/// Active slots never set backgroundCircle or lockObject; only selector buttons use them.
	/// </summary>
	private SkillButton[] _selectorButtons;
	private SkillButton[] _activeButtons;

	/// <summary>
	/// Awake subscribes a handler that selects active slot 0, but only once the tutorial is
	/// completed; nothing in this class invokes it.
	/// </summary>
	public System.Action refreshSelection;

	private Material inactiveMaterial;

	/// <summary>
	/// The selector button chosen for equipping, or -1 when none; a slot tap swaps skills only
	/// while this is set and _equipingSkill is true.
	/// </summary>
	private int _equipSkillButtonIndex;
	/// <summary>
	/// Values below the selector count are selector buttons; higher values are active slot (value -
	/// selector count).
	/// </summary>
	private int _currentSelectedButton;
	/// <summary>
	/// True from the equip button press until equipping or cancelling through the fade or
	/// removeDim; Update wiggles the slots while it is set.
	/// </summary>
	private bool _equipingSkill;
		
	// Awake is called when the script instance is being loaded.
	void Awake ()
	{
		//set references for active skill buttons
		_activeButtons = new SkillButton[activeSkillButtons.Length];
		for(var i = 0; i < activeSkillButtons.Length; i++)
		{
			_activeButtons[i].gameObject = activeSkillButtons[i];
			_activeButtons[i].icon = activeSkillButtons[i].transform.Find("IconImage").GetComponent<Image>();
			_activeButtons[i].selectionEffect = activeSkillButtons[i].transform.Find("SelectionEffect").gameObject;
		}

		//set references for selector buttons
		_selectorButtons = new SkillButton[skillSelectorButtons.Length];
		for(var i = 0; i < skillSelectorButtons.Length; i++)
		{
			_selectorButtons[i].gameObject = skillSelectorButtons[i];
			_selectorButtons[i].icon = skillSelectorButtons[i].transform.Find("IconImage").GetComponent<Image>();
			_selectorButtons[i].backgroundCircle = skillSelectorButtons[i].transform.Find("BackgroundCircle").GetComponent<Image>();
			_selectorButtons[i].selectionEffect = skillSelectorButtons[i].transform.Find("SelectionEffect").gameObject;
			_selectorButtons[i].lockObject = skillSelectorButtons[i].transform.Find("Lock").gameObject;
		}

		// Greyscale material for locked selector icons; unlocked ones get null, which returns them
		// to the default UI material.
		inactiveMaterial = Resources.Load("Materials/UI/UIBlackAndWhiteMaterial") as Material;

		_equipSkillButtonIndex = -1;
		_currentSelectedButton = 0;
		// Active icons must be set first, since updateSelectorIcons skips any skill already held
		// by an active slot.
		updateActiveIcons();
		updateSelectorIcons();

		if(GameData.Instance.isTutorialCompleted())
		{
			refreshSelection += () => selectActiveSkill(0);
		}
	}

	private void OnEnable()
	{
		// Re-filtering on a level change lets skills unlocked by a level-up move from locked to
		// available without reopening the menu.
		GameData.Instance.PlayerLevelChanged += updateSelectorIcons;
		updateSelectorIcons();
	}

	private void OnDisable()
	{
		// Unity's object check reads false when the instance is missing or destroyed, and the
		// unsubscribe is then skipped.
		if(GameData.Instance)
		{
			GameData.Instance.PlayerLevelChanged -= updateSelectorIcons;
		}
	}

	public SkillIds getFirstActiveButtonSkillid()
	{
		return _activeButtons[0].skillId;
	}
	
	void Update ()
	{
		//move active buttons when equiping
		for(int i = 0; i < _activeButtons.Length ; ++i){
			// Each slot rocks by sin((t + 0.4 i) 4π) times 0.3: a 0.5 second cycle, offset 0.4
			// seconds per slot. EulerAngles takes radians, so the swing is about 17 degrees.
			// Outside equip mode the angle is reset to 0 every frame.
			float rot = _equipingSkill ? Mathf.Sin((Time.time + i*0.4f)*Mathf.PI*4)*0.3f : 0f;
			_activeButtons[i].gameObject.transform.localRotation = Quaternion.EulerAngles(0,0,rot);
		}
	}
	
	private void updateActiveIcons ()
	{
		var activeSkills = GameData.Instance.getActiveSkills();

		int skillDefinitionIndex = 0;

		//active skills
		for(int i = 0; i < _activeButtons.Length ; ++i){
			// Slots past the number of saved active skills are left unchanged.
			if(i < activeSkills.Length){	//set icon
				skillDefinitionIndex = 0;
				// A linear search for the saved skill id; the matching definition supplies both
				// the icon and the id stored on the slot.
				while( skillDefinitionIndex < skillsDefinitions.Length && skillsDefinitions[skillDefinitionIndex].skillId != activeSkills[i]){
					++skillDefinitionIndex;
				}
				_activeButtons[i].icon.sprite = skillsDefinitions[skillDefinitionIndex].skillIcon;
				_activeButtons[i].skillId = skillsDefinitions[skillDefinitionIndex].skillId;
			}
		}
	}

	private void updateNotifications(SkillButton[] skillButtons){
		for(var i = 0; i < skillButtons.Length; i++)
		{
			var skillsNotificationHandler = skillButtons[i].gameObject.GetComponent<SkillsNotificationHandler>();
			if(skillsNotificationHandler)
			{
				// The list is rebuilt from scratch from the skill tree of the button's current
				// skill; when no specs are found, it stays empty before the status update.
				skillsNotificationHandler.skillsToCheck = new System.Collections.Generic.List<Skill>();
				var skillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(skillButtons[i].skillId);
				for ( int j = 0 ; skillSpecs != null && j < skillSpecs.skillTree.Length ; ++j ){
					skillsNotificationHandler.skillsToCheck.Add(skillSpecs.skillTree[j].skill);
				}
				skillsNotificationHandler.UpdateNotificationStatus();
			}
		}
	}

	public void updateNotifications() {
		updateNotifications(_activeButtons);
		updateNotifications(_selectorButtons);

	}

	private void updateSelectorIcons ()
	{
		//set all buttons to inactive
		for(int i = 0; i < _selectorButtons.Length ; ++i){
			// Hiding every button first means that any button not refilled below stays hidden.
			_selectorButtons[i].gameObject.SetActive(false);
		}

		//add all new buttons
		//iterate through avaible skills
		for(int i = 0, j = 0; i < skillsDefinitions.Length && j < _selectorButtons.Length ; ++i){ 
			//check if skill is already active
			bool discard = false;
			for( int k = 0 ; k < _activeButtons.Length ; ++k ){
				if(_activeButtons[k].skillId == skillsDefinitions[i].skillId){
					discard = true;
					break;
				}
			}

			//also discard the none skill
			if(!discard && skillsDefinitions[i].skillId != SkillIds.PLAYER_SKILL_NONE){	//set icon
				
				//if skill is unlocked show it
				if( GameData.Instance.isActiveSkillUnlocked(skillsDefinitions[i].skillId)){
					_selectorButtons[j].icon.material = null;
					_selectorButtons[j].backgroundCircle.material = null;
					_selectorButtons[j].icon.color = new Color(1,1,1);
					_selectorButtons[j].lockObject.SetActive(false);
				}
				else{ //show it disabled
					_selectorButtons[j].icon.material = inactiveMaterial;
					_selectorButtons[j].backgroundCircle.material = inactiveMaterial;
					_selectorButtons[j].icon.color = disactiveIconColor;
					// Locked skills show the level from their specs' levelLock after the localized
					// LEVEL_PREFIX text.
					_selectorButtons[j].lockObject.GetComponentInChildren<Text>(true).text = Localizer.Instance.getLocalizedText("LEVEL_PREFIX") + " " + ListConfig<SkillSpecs, SkillIds>.getSpecs(skillsDefinitions[i].skillId).levelLock;
					_selectorButtons[j].lockObject.SetActive(true);
				}
				
				_selectorButtons[j].icon.sprite = skillsDefinitions[i].skillIcon;
				_selectorButtons[j].skillId = skillsDefinitions[i].skillId;
				_selectorButtons[j++].gameObject.SetActive(true);	//move to next button
			}
		}
	}

	private void scaleUp(GameObject go, float time = 0.075f){
		// Jumps to 1.2 scale, then tweens back to 1 after a 0.02 second delay, giving a short pop.
		go.transform.localScale = new Vector3(1.2f,1.2f,1.2f);
		iTween.ScaleTo(go, iTween.Hash("easeType", iTween.EaseType.easeInOutSine,
		                               "scale", new Vector3(1f,1f,1f),
		                               "time", time,
		                               "islocal", true,
		                               "delay", 0.02f));
	}

	/// <summary>
	/// Ends equip mode fully: clears the highlight and fade, drops the fadeClicked handler, forgets
	/// the chosen selector button and hides the equip button.
	/// </summary>
	public void removeDim()
	{
		TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
		TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
		TutorialManager.Instance.FadeBackgroundOut();
		TutorialManager.Instance.onFadeClicked -= fadeClicked;
		_equipSkillButtonIndex = -1;
		equipButton.SetActive(false);
		_equipingSkill = false;
	}
	
	private void equipSkill ( int activeButtonIndex, int equipSkillButtonIndex )
	{
		//save data for swap
		Sprite activeIconSprite = _activeButtons[activeButtonIndex].icon.sprite;
		SkillIds activeSkillId = _activeButtons[activeButtonIndex].skillId;

		//set for active button
		_activeButtons[activeButtonIndex].icon.sprite = _selectorButtons[equipSkillButtonIndex].icon.sprite;
		_activeButtons[activeButtonIndex].skillId = _selectorButtons[equipSkillButtonIndex].skillId;

		//set for selector button
		_selectorButtons[equipSkillButtonIndex].icon.sprite = activeIconSprite;
		_selectorButtons[equipSkillButtonIndex].skillId = activeSkillId;
		updateNotifications();
		
		//set in game data
		GameData.Instance.setActiveSkill(activeButtonIndex, _activeButtons[activeButtonIndex].skillId);
		
		scaleUp(_activeButtons[activeButtonIndex].icon.gameObject, 0.15f);
		scaleUp(_selectorButtons[equipSkillButtonIndex].icon.gameObject, 0.15f);

		//remove dim if any
		removeDim();
	}

	public void equipButtonPressed()
	{
		if(_activeButtons.Length > 0)
		{
			// Highlights the parent of the first slot, so the slot group stays above the dim;
			// clicking the dim calls fadeClicked.
			TutorialManager.Instance.HighlightUIElement(_activeButtons[0].gameObject.transform.parent.gameObject);
			TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
			TutorialManager.Instance.FadeBackgroundIn();
			TutorialManager.Instance.onFadeClicked += fadeClicked;
		}
		
		// Equip mode starts even with no active buttons, though then no fade is shown.
		_equipingSkill = true;
	}
	
	/// <summary>
	/// Cancels equip mode from a click on the dim; unlike removeDim, it keeps
	/// _equipSkillButtonIndex and the equip button, so equip can be pressed again.
	/// </summary>
	private void fadeClicked()
	{
		TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
		TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
		TutorialManager.Instance.FadeBackgroundOut();
		TutorialManager.Instance.onFadeClicked -= fadeClicked;
		_equipingSkill = false;
	}

	//events from controler
	public void selectSkill ( int buttonIndex )
	{
		//unselect last
		if(_currentSelectedButton >= _selectorButtons.Length){
			_activeButtons[_currentSelectedButton-_selectorButtons.Length].selectionEffect.SetActive(false);
		}
		else
		{
			_selectorButtons[_currentSelectedButton].selectionEffect.SetActive(false);
		}

		//select new
		_currentSelectedButton = buttonIndex;
		_selectorButtons[_currentSelectedButton].selectionEffect.SetActive(true);

		//show feexboard
		gearsPanelHandler.selectSkill(_selectorButtons[buttonIndex].skillId);

		// Locked skills still show in the gear panel but cannot be equipped, so the equip button
		// is hidden and the equip index is left as it was.
		if(!GameData.Instance.isActiveSkillUnlocked(_selectorButtons[buttonIndex].skillId))
		{
			equipButton.SetActive(false);
			return;
		}

		_equipSkillButtonIndex = buttonIndex;
		equipButton.SetActive(true);
		// The equip button is moved onto the chosen selector button.
		Vector3 pos = _selectorButtons[buttonIndex].gameObject.transform.localPosition;
		equipButton.gameObject.transform.localPosition = pos;
	}
	
	public void selectActiveSkill ( int slotId )
	{
		//unselect last
		if(_currentSelectedButton >= _selectorButtons.Length){
			_activeButtons[_currentSelectedButton-_selectorButtons.Length].selectionEffect.SetActive(false);
		}
		else
		{
			_selectorButtons[_currentSelectedButton].selectionEffect.SetActive(false);
		}

		//select new
		_currentSelectedButton = slotId+_selectorButtons.Length;
		_activeButtons[slotId].selectionEffect.SetActive(true);

		equipButton.SetActive(false);
		
		// A slot tap equips only after a selector button was chosen and the equip button pressed.
		if(_equipSkillButtonIndex >= 0 && _equipingSkill)
		{
			equipSkill( slotId , _equipSkillButtonIndex );
		}
		
		// Runs after any swap, so the gear panel shows the skill now in the slot.
		gearsPanelHandler.selectSkill(_activeButtons[slotId].skillId);
	}
}
