/*
 * Drives a gear screen that shows one selected active skill: its 3D model, its name and
 * description, a bar chart of its stats and a row of upgradeable tree elements. selectSkill is the
 * main entry point. It swaps the visible model, refills the texts, rebuilds the stats and the
 * tree, then clears the tree selection. selectTreeSkill and skill upgrade events feed back into
 * updateActiveSkillStats, which reads whichever components the skill's prefab carries.
 * _selectedActiveSkill and _selectedTreeSkillIndex are the shared state that every refresh reads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GearsPanelHandler : MonoBehaviour
{

	public Text rightPanelHeader;
	public Text skillDescription;
	public MenuActiveSkillSelector activeSkillSelector;
	public MenuNavigationBar menuNavigationBar;

	public Text tokenName;
	public Text tokenDescription;

	public GameObject statsPanel;
	public GameObject[] statsContainers;
	public GameObject[] skillTreeElements;

	public GameObject skills3D;
	public GameObject skills3DImage; //contains the image, nothing else

	/// <summary>
	/// Child 0 of skills3D, found in Awake; only its x position is changed when another skill model
	/// is shown.
	/// </summary>
	GameObject _skills3DCam;
	float[] _skills3DXPositions;
	/// <summary>
	/// One entry per child of skills3D's second child, indexed by the number getModelSkillId
	/// returns.
	/// </summary>
	GameObject[] _skill3DObjects;
	/// <summary>
	/// Renderers of each model's direct children, so that selectSkill can swap materials per model.
	/// </summary>
	List<Renderer>[] _skill3DRenderers;
	ObjectInputRotator _objectInputRotator;

	private Material _activeMaterial;
	private Material _inactiveMaterial;

	struct StatContainer
	{
		public GameObject gameObject;
		public Text textName;
		public Text textValue;
		public Image statFill;
		public Image statUpgradeFill;
	}
	/// <summary>
	/// Filled once in Awake from statsContainers; addStat fills them in order, and _statsCount is
	/// the next free slot.
	/// </summary>
	StatContainer[] _stats;
	int _statsCount;

	GameObject _skillPrefab;
	/// <summary>
	/// Index into skillTreeElements of the tree element that is currently selected, or -1 for none;
	/// it also picks which tree node's upgrades the stats preview.
	/// </summary>
	int _selectedTreeSkillIndex;
	SkillIds _selectedActiveSkill;


	event Action menuEventEnterGear;

	//3D icon related
	//SKILL MODELS:
	//0: healpack
	//1: airstrike
	//2: charge
	//3: fragmine
	//4: turret
	//5: grenade
	
	int getModelSkillId(SkillIds skillId) {



		// The returned value is a child index under skills3D's second child, so the model order in
		// the scene must match these cases; every other skill yields -1, which the 3D helpers
		// below treat as "do nothing".
		switch (skillId) {
		case SkillIds.PLAYER_SKILL_HEALTH_PACK: return 0;
		case SkillIds.PLAYER_SKILL_AIR_STRIKE: return 1; 
		case SkillIds.PLAYER_SKILL_CHARGE: return 2; 
		case SkillIds.PLAYER_SKILL_FRAG_MINEFIELD: return 3; 
		case SkillIds.PLAYER_SKILL_TURRET_BASIC: return 4; 
		case SkillIds.PLAYER_SKILL_GRENADE: return 5; 
		default: return -1;



		}
	}

	void positionCameraSkills(int id){ //3d skill stuff
		if(id == -1){
			return;
		}
		
		// Only x follows the model, so the camera keeps its height and distance for every skill.
		_skills3DCam.transform.position = new Vector3(_skill3DObjects[id].transform.position.x, 
		                                              _skills3DCam.transform.position.y, _skills3DCam.transform.position.z);
	}
	
	void desactivateCurrentSkill3D(int id){
		if(id == -1){
			return;
		}
		
		_skill3DObjects[id].SetActive(false);
	}
	
	void activateNewSkill3D(int id){
		
		if(id == -1 || _skill3DObjects == null){
			return;
		}
		
		_skill3DObjects[id].SetActive(true);
	}
	
	void setInputRotatorTarget(int id){
		if(id == -1){
			return;
		}
		
		
		_objectInputRotator.setTarget(_skill3DObjects[id]);
	}


	void Awake()
	{
		// Each stats container must have children named StatName, StatValue, FillBg/Fill and
		// FillBg/UpgradeFill, or Find returns null and GetComponent throws.
		_stats = new StatContainer[statsContainers.Length];
		for (int i = 0; i < _stats.Length; i++) {
			_stats[i].gameObject = statsContainers[i];
			_stats[i].textName = statsContainers[i].transform.Find("StatName").GetComponent<Text>();
			_stats[i].textValue = statsContainers[i].transform.Find("StatValue").GetComponent<Text>();
			_stats[i].statFill = statsContainers[i].transform.Find("FillBg/Fill").GetComponent<Image>();
			_stats[i].statUpgradeFill = statsContainers[i].transform.Find("FillBg/UpgradeFill").GetComponent<Image>();
		}


		// 3D skills setup
		_skills3DCam = skills3D.transform.GetChild(0).gameObject;
		_skills3DXPositions = new float[skills3D.transform.GetChild(1).childCount];
		_skill3DObjects = new GameObject[skills3D.transform.GetChild(1).childCount]; //should only contain the right skill subobject

		_skill3DRenderers = new List<Renderer>[skills3D.transform.GetChild(1).childCount];

		// Only direct children of each model are searched for a Renderer; deeper renderers are not
		// recolored by selectSkill.
		for(int i = 0; i < skills3D.transform.GetChild(1).childCount; i++){
			_skill3DObjects[i] = skills3D.transform.GetChild(1).GetChild(i).gameObject;
			_skill3DRenderers[i] = new List<Renderer>();
			for(int j = 0; j < _skill3DObjects[i].transform.childCount; j++){
				Renderer r = _skill3DObjects[i].transform.GetChild(j).GetComponent<Renderer>();
				if(r){
					_skill3DRenderers[i].Add(r);
				}
			}
			
			//save object original positions
			_skills3DXPositions[i] = _skill3DObjects[i].transform.position.x;
		}


		_objectInputRotator = GetComponentInChildren<ObjectInputRotator>();


		//materials for 3D skills
		_inactiveMaterial = new Material(Resources.Load("Models/Materials/m_hologram") as Material);
		// Building a new Material from the loaded one gives a copy, so setting the color here
		// leaves the shared resource unchanged.
		_inactiveMaterial.color = new Color(0.23f,0.62f,0.6f);


		_activeMaterial = new Material(Resources.Load("Materials/EnemiesMenuNilus") as Material);



		// Hides every stat container so nothing shows until a skill is selected.
		clearStats();

	}

	void Start()
	{
		// The refresh handler is hooked up only once the tutorial is completed; without it,
		// refreshSelection does not select the first active button's skill.
		if(GameData.Instance.isTutorialCompleted()){
			activeSkillSelector.refreshSelection += () => selectSkill(activeSkillSelector.getFirstActiveButtonSkillid());
		}


		if (activeSkillSelector.refreshSelection != null)
			activeSkillSelector.refreshSelection();

		for (int i = 0; i < skillTreeElements.Length; i++) {
			// Any upgrade on a tree element refreshes the stats and the notification badges
			// through skillUpgraded.
			skillTreeElements[i].GetComponent<UpgradeableSkillHandler>().SkillUpgraded += () => skillUpgraded();
		}

		activeSkillSelector.updateNotifications();

	}

	void OnEnable()
	{
		if (activeSkillSelector.refreshSelection != null)
			activeSkillSelector.refreshSelection();

		// The handler is added on each enable and removed in OnDisable, so entering the panel
		// fires the event once per activation instead of piling up handlers.
		menuEventEnterGear += SendEventEnterGearPanel;

		if (menuEventEnterGear != null)
			menuEventEnterGear();

		GameData.Instance.PlayerLevelChanged += updateTokens;
	}

	void OnDisable() {
		

		menuEventEnterGear -= SendEventEnterGearPanel;

		// The unsubscribe runs only when GameData.Instance tests true.
		if (GameData.Instance)
		{
			GameData.Instance.PlayerLevelChanged -= updateTokens;
		}
	}

	void loadPrefabs(SkillIds skillId)
	{
		if(skillId == SkillIds.PLAYER_SKILL_NONE) {
			_skillPrefab = null;
			return;
		}
		
		// The prefab is loaded from the path in the skill's specs and only read for its
		// components; it is deactivated right after loading.
		_skillPrefab = (GameObject)Resources.Load(ListConfig<SkillSpecs, SkillIds>.getSpecs(skillId).resourcePath);
		_skillPrefab.SetActive(false);
	}

	void clearStats()
	{
		for (int i = 0; i < _stats.Length; i++) {
			_stats[i].gameObject.SetActive(false);
		}
		_statsCount = 0;
	}

	void addStat(string name, float value, float maxValue, float upgradeValue)
	{
		if (_statsCount >= _stats.Length)
			return;

		// StatContainer is a struct, so this is a copy, but its fields reference the same Text and
		// Image objects, so the writes below still reach the UI.
		StatContainer container = _stats[_statsCount++];
		container.textName.text = name;
		// When an upgrade preview exists, its value replaces the current one in green. For value
		// 5, max 10 and upgrade 0 the text is "5" in white, the fill is 0.5 and the upgrade fill
		// is 0.
		container.textValue.text = upgradeValue > 0 ? upgradeValue.ToString() : value.ToString();
		container.textValue.color = upgradeValue > 0 ? new Color(0, 1, 0) : new Color(1, 1, 1);
		// A value above maxValue is inverted instead of clamped: value 12 and max 10 give 10/12,
		// about 0.83.
		container.statFill.fillAmount = value > 0 && value > maxValue ? maxValue / value : value / maxValue;
		container.statUpgradeFill.fillAmount = upgradeValue > 0 && upgradeValue > maxValue ? maxValue / upgradeValue : upgradeValue / maxValue;

		container.gameObject.SetActive(true);
	}



	void updateTokens()
	{
		// Runs on PlayerLevelChanged and only touches elements that are currently shown.
		for (int i = 0; i < skillTreeElements.Length; i++) {
			if (skillTreeElements[i].activeSelf) {
				UpgradeableSkillHandler handler = skillTreeElements[i].GetComponent<UpgradeableSkillHandler>();
				if (handler)
					handler.UpdateApperance();
			}
		}
	}

	//"tree" of the skill
	void updateActiveSkillTree(SkillIds skillId)
	{
		SkillSpecs skillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(skillId);

		for (int i = 0; i < skillTreeElements.Length; i++) {
			// Element i is shown only when the spec tree has an entry i with a skill; the rest are
			// hidden, so the visible elements always form a leading run.
			if (i < skillSpecs.skillTree.Length && skillSpecs.skillTree[i].skill != null) {
				skillTreeElements[i].GetComponent<UpgradeableSkillHandler>().setSkill(skillSpecs.skillTree[i].skill);
				skillTreeElements[i].SetActive(true);
			}
			else {
				skillTreeElements[i].SetActive(false);
			}
		}
	}


	/// <summary>
	/// Called after any tree element reports an upgrade; it rebuilds the stats for the same skill
	/// and tree selection, then refreshes both badge sources.
	/// </summary>
	void skillUpgraded()
	{
		updateActiveSkillStats(_selectedActiveSkill);
		activeSkillSelector.updateNotifications();
		menuNavigationBar.UpdateNotificationsStatus();
	}

	bool hasUpgrade(ActiveSkillTree skillTree, SkillUpgradeType upgradeType)
	{
		if (skillTree == null)
			return false;

		// True when the selected tree node's skill lists this upgrade type; a null tree, meaning
		// no tree element is selected, never previews an upgrade.
		foreach (SkillUpgradeType key in skillTree.skill.SkillUpgrades.Keys) {
			if (key == upgradeType) {
				return true;
			}
		}
		
		return false;
	}

	void updateActiveSkillStats(SkillIds skillId)
	{
		// Loads the prefab and hides all stats first; every later section adds a row only when the
		// prefab carries the matching component.
		loadPrefabs(skillId);
		clearStats();

		SkillSpecs skillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(skillId);

		if (skillSpecs == null)
			return ;

		PioneerSkills skills = GameData.Instance.getSkills();

		ActiveSkillTree skillTree = null;
		float value;

		// An out-of-range index leaves skillTree null, so each stat below shows no upgrade value.
		if (_selectedTreeSkillIndex >= 0 && _selectedTreeSkillIndex < skillSpecs.skillTree.Length) {
			skillTree = skillSpecs.skillTree[_selectedTreeSkillIndex];
		}

		statsPanel.SetActive(true);
		
		//Cooldown
		value = hasUpgrade(skillTree, skills.CooldownUpgrade) ? skillSpecs.getCooldown(1) : 0;
		// Throughout this method, argument 0 gives the shown value, 1 gives the upgrade preview
		// and 999 gives the bar's maximum.
		addStat(Localizer.text("MAIN_BRIEFT_COOLDOWN"), Utils.roundFloat(skillSpecs.getCooldown(0), 1), Utils.roundFloat(skillSpecs.getCooldown(999), 1), Utils.roundFloat(value, 1));

		//Instances count
		int instanceCount = skillSpecs.getMaxInstanceCount(0);
		int instancesCountMax = skillSpecs.getMaxInstanceCount(999);
		// The instance row is shown only when the maximum is above one.
		if (instanceCount >= 0 && instancesCountMax > 1) {
			value = hasUpgrade(skillTree, skills.AmountIncreaseUpgrade) ? skillSpecs.getMaxInstanceCount(1) : 0;
			addStat(Localizer.text("MAIN_BRIEFT_INSTANCES"), Utils.roundFloat(instanceCount, 1), Utils.roundFloat(instancesCountMax, 1), Utils.roundFloat(value, 1));
		}
		
		//spawn stuff
		SelfExploder selfExploder = _skillPrefab.GetComponent<SelfExploder>();
		SpawnItems spawnitems = _skillPrefab.GetComponent<SpawnItems>();
		
		if (spawnitems)	//if it spawns something, display the count
		{
			float baseVal = spawnitems.getCount(0);
			float maxVal = spawnitems.getCount(999);
			float upgradeVal = hasUpgrade(skillTree, skills.CountIncreaseUpgrade) ? spawnitems.getCount(1) : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_MINES"), Utils.roundFloat(baseVal, 1), Utils.roundFloat(maxVal,1), Utils.roundFloat(upgradeVal, 1));

			//HACK. Get data from the spawned object...
			GameObject minePrefab = (GameObject)Resources.Load("Prefabs/Skills/PooledMine");
			if (minePrefab) {
				selfExploder = minePrefab.GetComponent<SelfExploder>();
				minePrefab.SetActive(false);
			}
		}
		
		//damage and area
		if (selfExploder) {
			value = hasUpgrade(skillTree, skills.DamageIncreaseUpgrade) ? selfExploder.getDamage(1) : 0;
			addStat(Localizer.text("MAIN_BRIEFT_DAMAGE"), Utils.roundFloat(selfExploder.getDamage(0)*2, 1), Utils.roundFloat(selfExploder.getDamage(999)*2,1), Utils.roundFloat(value*2, 1));
			
			value = hasUpgrade(skillTree, skills.RadiusIncreaseUpgrade) ? selfExploder.getDamageRadius(1) : 0;
			addStat(Localizer.text("MAIN_BRIEFT_RADIUS"), Utils.roundFloat(selfExploder.getDamageRadius(0)*2, 0.1f), Utils.roundFloat(selfExploder.getDamageRadius(999)*2, 0.1f), Utils.roundFloat(value*2, 0.1f));
			
		}
		
		//attack if it attacks
		AttackHandler attackHandler = _skillPrefab.GetComponent<AttackHandler>();
		
		if (attackHandler)
		{
			WeaponSpecs weaponSpecs = ListConfig<WeaponSpecs, WeaponIds>.getSpecs(attackHandler.weaponId);

			//Use average damage rather than base damage for better display.
			float baseDamage = weaponSpecs.minDamage + (weaponSpecs.maxDamage - weaponSpecs.minDamage) * .5f ;
			
			float baseVal = baseDamage + attackHandler.getDamageIncreaseFromSkill(0);
			float maxVal = baseDamage + attackHandler.getDamageIncreaseFromSkill(999);
			float upgradeVal = hasUpgrade(skillTree, skills.DamageIncreaseUpgrade) ? baseDamage + attackHandler.getDamageIncreaseFromSkill(1) : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_DAMAGE"), Utils.roundFloat(baseVal*2, 0.1f),Utils.roundFloat(maxVal*2, 0.1f), Utils.roundFloat(upgradeVal*2, 0.1f));
			
			baseVal = weaponSpecs.range + attackHandler.getRangeIncreaseFromSkill(0);
			maxVal = weaponSpecs.range + attackHandler.getRangeIncreaseFromSkill(999);
			upgradeVal = hasUpgrade(skillTree, skills.RangeIncreaseUpgrade) ? weaponSpecs.range + attackHandler.getRangeIncreaseFromSkill(1) : 0;
			
			
			addStat(Localizer.text("MAIN_BRIEFT_RANGE"), Utils.roundFloat(baseVal * 2, 0.1f),Utils.roundFloat(maxVal * 2, 0.1f), Utils.roundFloat(upgradeVal * 2, 0.1f));
		}
		
		
		//HEALING PACK
		
		SkillHealthPack healpack = _skillPrefab.GetComponent<SkillHealthPack>();
		
		if (healpack)
		{
			//healing amount
			float baseVal = healpack.getHealthIncreasePercentage(0) * 100;
			float maxVal = healpack.getHealthIncreasePercentage(999) * 100;
			float upgradeVal = hasUpgrade(skillTree, skills.HealIncreaseUpgrade) ? healpack.getHealthIncreasePercentage(1)* 100 : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_HEALS"), Utils.roundFloat(baseVal*2, 1),Utils.roundFloat(maxVal*2, 1f), Utils.roundFloat(upgradeVal*2, 1f));
			
			//healing duration
			baseVal = (float)healpack.getActualHealingTime(0);
			maxVal =  (float)healpack.getActualHealingTime(999);
			upgradeVal = hasUpgrade(skillTree, skills.FasterHealingUpgrade) ? (float)healpack.getActualHealingTime(1) : 0;
			
			
			addStat(Localizer.text("MAIN_BRIEFT_HEALING"), Utils.roundFloat(baseVal, 0.1f),Utils.roundFloat(maxVal, 0.1f), Utils.roundFloat(upgradeVal, 0.1f));
		}
		
		
		
		
		
		//HP
		
		HealthHandler skillHealth = _skillPrefab.GetComponent<HealthHandler>();
		
		if (skillHealth)
		{
			float baseVal = skillHealth.getMaxHealth() + skillHealth.getHealthIncreaseFromSkill(0);
			float maxVal = skillHealth.getMaxHealth() + skillHealth.getHealthIncreaseFromSkill(999);
			float upgradeVal = hasUpgrade(skillTree, skills.HealthIncreaseUpgrade) ? skillHealth.getMaxHealth() + skillHealth.getHealthIncreaseFromSkill(1) : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_HITPOINTS"),Utils.roundFloat(baseVal*2, 1),Utils.roundFloat(maxVal*2, 1), Utils.roundFloat(upgradeVal*2, 1));
		}
		
		
		
		//ORBITAL STRIKE
		OrbitalStriker stirker = _skillPrefab.GetComponent<OrbitalStriker>();
		if (stirker) {
			float baseVal = stirker.getExplosionDamage(0);
			float maxVal = stirker.getExplosionDamage(999);
			float upgradeVal = hasUpgrade(skillTree, skills.DamageIncreaseUpgrade) ? stirker.getExplosionDamage(1) : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_DAMAGE"), Utils.roundFloat(baseVal*2, 1),Utils.roundFloat(maxVal*2, 1), Utils.roundFloat(upgradeVal*2, 1));
			
			baseVal = stirker.getExplosionRadius(0);
			maxVal = stirker.getExplosionRadius(999);
			upgradeVal = hasUpgrade(skillTree, skills.RadiusIncreaseUpgrade) ? stirker.getExplosionRadius(1) : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_RADIUS"), Utils.roundFloat(baseVal*2, 0.1f), Utils.roundFloat(maxVal*2, 0.1f), Utils.roundFloat(upgradeVal*2, 0.1f));
			
			baseVal = stirker.getNumberOfStrikes(0);
			maxVal = stirker.getNumberOfStrikes(999);
			upgradeVal = hasUpgrade(skillTree, skills.StrikesIncreaseUpgrade) ? stirker.getNumberOfStrikes(1) : 0;
			
			
			addStat(Localizer.text("MAIN_BRIEFT_ROCKETS"), Utils.roundFloat(baseVal,1),Utils.roundFloat(maxVal,1), Utils.roundFloat(upgradeVal,1));
		}
		
		
		
		//CHARGE SKILL
		ChargeSkill chargeSkill = _skillPrefab.GetComponent<ChargeSkill>();
		
		if (chargeSkill) {
			float baseVal = chargeSkill.getDamage(0);
			float maxVal = chargeSkill.getDamage(999);
			float upgradeVal = hasUpgrade(skillTree, skills.DamageIncreaseUpgrade) ? chargeSkill.getDamage(1) : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_DAMAGE"), Utils.roundFloat(baseVal*2, 1),Utils.roundFloat(maxVal*2, 1), Utils.roundFloat(upgradeVal*2, 1));
			
			baseVal = chargeSkill.getRadius(0);
			maxVal = chargeSkill.getRadius(999);
			upgradeVal = hasUpgrade(skillTree, skills.RadiusIncreaseUpgrade) ? chargeSkill.getRadius(1) : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_RADIUS"), Utils.roundFloat(baseVal*2, 0.1f), Utils.roundFloat(maxVal*2, 0.1f), Utils.roundFloat(upgradeVal*2, 0.1f));
			
			baseVal = chargeSkill.getChargingTime(0);
			maxVal = chargeSkill.getChargingTime(999);
			upgradeVal = hasUpgrade(skillTree, skills.DurationIncreaseUpgrade) ? chargeSkill.getChargingTime(1) : 0;
			
			addStat(Localizer.text("MAIN_BRIEFT_DURATION"), Utils.roundFloat(baseVal, 0.1f),Utils.roundFloat(maxVal, 0.1f), Utils.roundFloat(upgradeVal, 0.1f));
		}
	}

	void updateTokenDescription()
	{
		// Without both a selected skill and a selected tree element, both texts are cleared
		// through their Typewriter components.
		if (_selectedActiveSkill < 0 || _selectedTreeSkillIndex < 0) {
			tokenDescription.GetComponent<Typewriter>().setText(String.Empty);
			tokenName.GetComponent<Typewriter>().setText(String.Empty);
			return;
		}
		
		SkillSpecs skillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(_selectedActiveSkill);
		string[] idParts = skillSpecs.skillTree[_selectedTreeSkillIndex].skill.Id.Split('_');
		// The key is built from the last two underscore-separated parts of the token skill's Id:
		// an Id "X_Y_Z" gives "TOKEN_Y_Z", and the description uses "TOKEN_Y_Z_DESC".
		string key = "TOKEN_" + idParts[idParts.Length - 2] + "_" + idParts[idParts.Length - 1];
		
		tokenDescription.text = Localizer.Instance.getLocalizedText(key + "_DESC");
		tokenName.text = Localizer.Instance.getLocalizedText(key);
	}

	public void selectTreeSkill(int buttonIndex)
	{
		// Pressing the selected element again turns it into -1, so the same button toggles its
		// selection off.
		if (_selectedTreeSkillIndex == buttonIndex)
			buttonIndex = -1;

		if (_selectedTreeSkillIndex >= 0) {
			skillTreeElements[_selectedTreeSkillIndex].GetComponent<UpgradeableSkillHandler>().deselect();
			_selectedTreeSkillIndex = -1;
		}

		// The loop stops at the first hidden element, so only indices within the leading run of
		// shown elements can be selected; anything else leaves the index at -1.
		for (int i = 0; i < skillTreeElements.Length && skillTreeElements[i].activeSelf; i++) {
			if (i == buttonIndex) {
				skillTreeElements[i].GetComponent<UpgradeableSkillHandler>().select();
				_selectedTreeSkillIndex = buttonIndex;
				break;
			}
		}

		// The stats are rebuilt because the selected tree element decides which upgrade previews
		// appear.
		updateActiveSkillStats(_selectedActiveSkill);
		updateTokenDescription();
	}

	public void selectSkill(SkillIds skillId)
	{
		SkillSpecs skillSpecs = ListConfig<SkillSpecs, SkillIds>.getSpecs(skillId);

		// Reselecting the current skill does nothing, so the tree selection and animation are not
		// reset.
		if (skillSpecs == null || _selectedActiveSkill == skillId)
			return ;

		//3D icon
		desactivateCurrentSkill3D(getModelSkillId(_selectedActiveSkill));
		int targetSkillId = getModelSkillId(skillId);
		activateNewSkill3D(targetSkillId);
		positionCameraSkills(targetSkillId);
		setInputRotatorTarget(targetSkillId);
		
		_selectedActiveSkill = skillId;
		
		
		// Locked skills get the tinted inactive material, unlocked ones the active material.
		if(!GameData.Instance.isActiveSkillUnlocked(skillId)){
			for(int i = 0; i < _skill3DRenderers[targetSkillId].Count; i++){
				_skill3DRenderers[targetSkillId][i].material = _inactiveMaterial;
			}
		}else{
			for(int i = 0; i < _skill3DRenderers[targetSkillId].Count; i++){
				_skill3DRenderers[targetSkillId][i].material = _activeMaterial;
			}
		}
		


		rightPanelHeader.text = Localizer.Instance.getLocalizedText(skillSpecs.name);
		skillDescription.text = Localizer.Instance.getLocalizedText(skillSpecs.description);
		updateActiveSkillStats(skillId);
		updateActiveSkillTree(skillId);
		// Clears any tree selection left from the previous skill, which also rebuilds the stats
		// and clears the token texts.
		selectTreeSkill(-1);

		//Animate stuff
		//icon
		skills3DImage.transform.localScale = Vector3.one;
		iTween.Stop(skills3DImage);
		iTween.ScaleFrom(skills3DImage, iTween.Hash("scale", Vector3.one * 0.5f, "time", 0.25f, "easeType", iTween.EaseType.easeOutBack, "delay", 0.02f));
		
	}

	void SendEventEnterGearPanel()
	{
		SWRVE.SendEvent("menu.enterGear", null);
		SWRVE.SendUserAttributes();
	}

}
