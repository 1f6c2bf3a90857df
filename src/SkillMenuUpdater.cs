/*
 * Drives the skill menu: it finds the skill buttons among its children, keeps one of them
 * selected, and fills the detail panel with that skill's icon, level, rarity and description.
 * Selection, skill upgrades and player-level changes all lead to updateApperance, which refreshes
 * every button and then the detail panel. ChangeDisplayedSkills switches the category shown: it
 * rebinds the buttons to skills, reselects the first button, sends a one-shot analytics event and
 * fades in the tokens group. Awake must run before OnEnable calls ChangeDisplayedSkills, because
 * that method uses the item array built in Awake.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SkillMenuUpdater : MonoBehaviour {	
	public Image itemIcon;
	public Text itemLevel;
	public Text itemName;
	public Text itemDesc;
	public Text itemRarity;
	public MenuNavigationBar menuNavigationBar;
	
	private UpgradeableSkillHandler[] _items;
	private UpgradeableSkillHandler _selectedItem;
	private string[] _raritys;
	private Hashtable _scaleOneArgs;
	
	public GameObject lockIcon;
	public CanvasGroup tokensCanvasGroup;

	/// <summary>
	/// Shared by all instances and loaded only by the first Awake that finds them unset.
	/// </summary>
	private static Material activeMaterial;
	private static Material grayedOutMaterial;

	protected virtual void Awake(){

		if(activeMaterial==null){
			grayedOutMaterial = Resources.Load("Materials/UI/UIBlackAndWhiteMaterial") as Material;
			activeMaterial = Resources.Load("Materials/UI/UIDefaultMaterial") as Material;
		}

		_items = GetComponentsInChildren<UpgradeableSkillHandler>();
		for (int i=0; i<_items.Length; i++) {
			// Copied to a per-iteration local so each click listener captures its own handler.
			UpgradeableSkillHandler capt = _items[i];
			capt.GetComponent<Button>().onClick.AddListener(()=> {this.itemSelected(capt);} );

			// An upgrade can change the state of any button and the navigation bar's notification
			// counts, so both are refreshed.
			capt.SkillUpgraded += () => {
				updateApperance();
				menuNavigationBar.UpdateNotificationsStatus();	
			};
		}
		// Indexed by the price list's TokenRarity, so rarity values must stay within 0 to 3.
		_raritys = new string[] { "RARITY_COMMON", "RARITY_RARE", "RARITY_EPIC", "RARITY_GALACTIC" };
		
		// Reused by updateApperance to shrink the icon from 1.2 back to unit scale over 0.25
		// seconds.
		_scaleOneArgs = new Hashtable();
		_scaleOneArgs.Add("easeType", iTween.EaseType.easeOutSine);
		_scaleOneArgs.Add("scale", new Vector3(1f,1f,1f));
		_scaleOneArgs.Add("time", 0.25f);
		_scaleOneArgs.Add("islocal", true);
		_scaleOneArgs.Add("delay", 0.01f);

		// Needs at least one skill handler among the children, or this index fails.
		itemSelected(_items[0]);
		_selectedItem = _items[0];
	}

	public void OnEnable(){
		// Every enable resets the menu to the first category, index 0.
		ChangeDisplayedSkills(0);
		GameData.Instance.PlayerLevelChanged += updateApperance;
	}

	private void OnDisable(){
		if(GameData.Instance){
			GameData.Instance.PlayerLevelChanged -= updateApperance;
		}
	}

	public void deselect() {
		if (_selectedItem!=null) {
			_selectedItem.deselect();
			_selectedItem = null;
		}
	}

	public void itemSelected(UpgradeableSkillHandler item) {
		// Reselecting the current item does nothing, not even a refresh.
		if (_selectedItem==item) {
			return;
		}
		deselect();
		_selectedItem = item;
		_selectedItem.select();
		updateApperance ();
	}

	private void updateApperance() {
		for(int i=0;i<_items.Length; i++){
			_items[i].UpdateApperance();
		}

		// The buttons are refreshed even when the selected item has no skill; in that case only
		// the detail panel is skipped.
		Skill skill= _selectedItem.skill;
		if (skill==null) {
			return;
		}

		// Stops any running icon tween before forcing scale 1.2, so every pop starts from the same
		// size.
		iTween.Stop(itemIcon.gameObject);

		itemIcon.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
		itemIcon.sprite = skill.Icon;
		iTween.ScaleTo(itemIcon.gameObject, _scaleOneArgs);

		int playerSkillLevel = GameData.Instance.getSkillLevel(skill.Id);
		int tokenCount = GameData.Instance.getTokenCount(skill.Id);
		bool isLocked = GameData.Instance.getPlayerLevel() < skill.LevelRequirement;
		// Locked means the player level is below the requirement. Inactive also covers owning zero
		// tokens. Either one grays out the icon with a half-gray tint.
		bool isInactive = isLocked || tokenCount == 0;

		itemIcon.material = isInactive ? grayedOutMaterial : activeMaterial;
		itemIcon.color = isInactive ? new Color (0.5f, 0.5f, 0.5f) : Color.white;

		lockIcon.gameObject.SetActive (isLocked);

		itemName.text = Localizer.Instance.getLocalizedText("SKILL_" + skill.Id);

		// A lock takes priority over missing tokens, and missing tokens take priority over showing
		// the level.
		if (isLocked) {
			itemLevel.text = "UNLOCKED AT LEVEL " + skill.LevelRequirement;
		} else if (tokenCount == 0) {
			itemLevel.text = "NOT FOUND";
		} else {
			itemLevel.text = Localizer.Instance.getLocalizedText("LEVEL_PREFIX") + " " + playerSkillLevel;
		}
		int rarity = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices).TokenRarity;
		itemRarity.text = Localizer.Instance.getLocalizedText(_raritys[rarity]);
		itemRarity.color = ListConfig<ColorSpecs, ColorIds>.getSpecs( ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices).rarityColor ).color;

		string description = Localizer.Instance.getLocalizedText("SKILL_" + skill.Id + "_DESC");
		string futureDescription = Localizer.Instance.getLocalizedText("SKILL_" + skill.Id + "_NEXT");
		
		// A '%' in the localized description means the values are fractions shown as percentages;
		// for example, 0.15 is displayed as 15.
		bool hasContent = description.IndexOf("%")!=-1;

		if(playerSkillLevel>0){
			float currentValue = GameData.Instance.getSkillValue(skill.Id, 0) * (hasContent? 100 : 1) ;
			float futureValue = GameData.Instance.getSkillValue(skill.Id, 1) * (hasContent? 100 : 1) ;
			
			// The per-upgrade step sets the precision: below 0.01 the values are rounded to 0.1,
			// otherwise to whole units.
			float step = skill.GetSkillStep( GameData.Instance.getSkills().DefaultUpgrade );
			
			if(step<0.01f){
				currentValue = Utils.roundFloat(currentValue, 0.1f);
				futureValue = Utils.roundFloat(futureValue, 0.1f);
			}else{
				currentValue = Utils.roundFloat(currentValue, 1f);
				futureValue = Utils.roundFloat(futureValue, 1f);
			}
			
			itemDesc.text = string.Format(description, currentValue);
			// The next-level line is appended only while the skill is below its cap of
			// skill.Levels.
			if(playerSkillLevel<skill.Levels){
				itemDesc.text += "\n\n" + string.Format(futureDescription, futureValue);
			}
		}else{
			// At skill level zero the text shows the value fetched with argument 1, rounded to an
			// integer, and no next-level line.
			itemDesc.text = string.Format(description, Mathf.RoundToInt(GameData.Instance.getSkillValue(skill.Id, 1) * (hasContent? 100 : 1)) );
		}
	}
	
	public void ChangeDisplayedSkills(int skillTypeIndex)
	{
		List<Skill> skills = new List<Skill>();

		// Indices 0, 1 and 2 choose the offensive, defensive and utility skills; any other index
		// leaves the list empty, so no buttons are rebound. Each branch also queues a matching
		// analytics handler.
		if (skillTypeIndex == 0) {
			skills = GameData.Instance.getSkills().OffensiveSkills;
			menuEventEnterSkillPanel += SendEventEnterOffensiveSkills;
		} else if (skillTypeIndex == 1) {
			skills = GameData.Instance.getSkills().DefensiveSkills;
			menuEventEnterSkillPanel += SendEventEnterDefensiveSkills;
		} else if (skillTypeIndex == 2) {
			skills = GameData.Instance.getSkills().UtilitySkills;
			menuEventEnterSkillPanel += SendEventEnterUtilitySkills;
		}

		// The skill list must not be longer than the button array; buttons past the end of the
		// list keep their previous skill.
		for (int i = 0; i < skills.Count; i++) {
			_items[i].setSkill(skills[i]);
		}

		if(menuEventEnterSkillPanel != null){
			menuEventEnterSkillPanel ();
		}

		// If the first button was already selected, itemSelected returns early, so the explicit
		// updateApperance still refreshes the panel for the new skills.
		itemSelected(_items[0]);
		_selectedItem = _items[0];
		updateApperance();
		fadeTokensOutIn();
	}

	private void fadeTokensOutIn() {		
		iTween.Stop(tokensCanvasGroup.gameObject);
		// iTween calls updateBackgroundFade by name on this object, so renaming that method breaks
		// the 0.5 second fade from 0 to 1.
		iTween.ValueTo(tokensCanvasGroup.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 0.5f, "easeType", iTween.EaseType.easeOutCubic, "onupdate", "updateBackgroundFade", "onupdatetarget", gameObject));
	}

	private void updateBackgroundFade(float value) {
		tokensCanvasGroup.alpha = value;
	}

	/// <summary>
	/// Each handler removes itself after it fires, so one category change sends its event once.
	/// </summary>
	private event Action menuEventEnterSkillPanel;

	private void SendEventEnterUtilitySkills()
	{
		SWRVE.SendEvent("menu.enterUtilitySkills");
		SWRVE.SendUserAttributes();
		menuEventEnterSkillPanel -= SendEventEnterUtilitySkills;
	}

	private void SendEventEnterOffensiveSkills()
	{
		SWRVE.SendEvent("menu.enterOffensiveSkills");
		SWRVE.SendUserAttributes();
		menuEventEnterSkillPanel -= SendEventEnterOffensiveSkills;
	}

	private void SendEventEnterDefensiveSkills()
	{
		SWRVE.SendEvent("menu.enterDefensiveSkills");
		SWRVE.SendUserAttributes();
		menuEventEnterSkillPanel -= SendEventEnterDefensiveSkills;
	}
}
