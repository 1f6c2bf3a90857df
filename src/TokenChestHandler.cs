/*
 * Runs one reward chest card. The card wobbles until it is revealed, which can cost coins; the
 * reveal rolls a token amount for the skill, flies the card away and shows the chest. After
 * SetReadyForOpening, OpenChest plays the chest animation, pops the token, credits the profile and
 * sends analytics. Callers hook the public events to coordinate several cards, and HideIfNotChosen
 * shrinks the cards that were not revealed. SetChestReward must run before RevealChest, because
 * the reveal activates the chest object it supplies.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class TokenChestHandler : MonoBehaviour 
{
	public event Action ChestRevealed;
	public event Action ChestOpened;
	public event Action ChestClickedBeforeContinue;
	public event Action<TokenChestHandler> ChestAboutToBeRevealed;

	public GameObject Card;
	public GameObject Chest;
	public GameObject KeyCost;
	public GameObject SkillToken;
	public ParticleSystem ChestOpenParticles;
	public Text CoinsCostText;
	public GameObject OpenChestButton;

	[HideInInspector]
	public
	bool IsChestRevealed;

	[HideInInspector]
	public
	bool IsChestOpened;

	private GameObject chestObject;
	private bool isRevealForCoins;
	private int revealCost;
	private bool isReadyForOpening = false;
	private Skill skill;
	private int amountOfTokens;

	private UpgradeableSkillHandler skillHandler;

	protected virtual void Awake()
	{
		CoinsCostText.gameObject.SetActive(false);

		skillHandler = SkillToken.GetComponent<UpgradeableSkillHandler>();

		Card.gameObject.transform.rotation = Quaternion.Euler(0, 0, -2);

		missionEventRewardChest += SendMissionEventOpenChest;

		// Starts the idle wobble between -2 and 2 degrees with a random 0.1 to 0.2 second period,
		// so neighbouring cards do not swing in step.
		iTween.RotateTo(Card.gameObject, iTween.Hash("z", 2f, "time", Random.Range(0f, 0.1f) + 0.1f, "islocal", true, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.easeInOutSine));
	}

	public void SetChestReward(ChestReward chestReward)
	{
		chestObject = chestReward.gameObject;
		// Reparents the chest model under Chest without keeping its world position, then resets
		// its local position and scale.
		chestObject.transform.SetParent(Chest.transform, false);
		chestObject.transform.localPosition = Vector3.zero;
		chestObject.transform.localScale = Vector3.one;
		skill = chestReward.Skill;
	}

	public void RevealChest() {
		if (!IsChestRevealed) {
			// A reveal priced in coins needs enough coins and spends them first; with too few
			// coins it returns and the card stays unrevealed.
			if (isRevealForCoins) {
				if (revealCost <= GameData.Instance.getCoins()) {
					GameData.Instance.spendCoins (revealCost);
				} else {
					return;
				}
			}

			if (ChestAboutToBeRevealed != null)
			{
				ChestAboutToBeRevealed(this);
			}
			AudioManager.Instance.playSound(SoundIds.SOUND_TOKEN_EPIC);
			if (skill != null) {
				PriceListSpecs specs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs (skill.UpgradePrices);
				int minTokens = Mathf.RoundToInt (specs.minNumberOfTokensFromChest.Evaluate (GameData.Instance.getSkillLevel (skill.Id)));
				int maxTokens = Mathf.RoundToInt (specs.maxNumberOfTokensFromChest.Evaluate (GameData.Instance.getSkillLevel (skill.Id)));
				// Random.Range on ints excludes the upper bound, so the +1 makes the curve's
				// maximum reachable; for example, min 3 and max 5 yield 3, 4 or 5.
				amountOfTokens = Random.Range (minTokens, maxTokens + 1);
				
				int maxAvailableTokens = specs.getRequiredTokensAtLevel (skill.Levels);
				int tokensAlreadyOwned = GameData.Instance.getTokenCount (skill.Id);
				// Caps the roll at the tokens still needed for the skill's top level; for example,
				// rolling 5 with 20 needed and 18 owned grants 2.
				amountOfTokens = Mathf.Min (amountOfTokens, maxAvailableTokens - tokensAlreadyOwned);
				skillHandler.SetMultipleAmount (amountOfTokens);
				
				skillHandler.setSkill (skill);
				PriceListSpecs priceList = ListConfig<PriceListSpecs, PriceListIds>.getSpecs (skill.UpgradePrices);
				
				Color rareColor = ListConfig<ColorSpecs, ColorIds>.getSpecs (priceList.rarityColor).color;
				rareColor.a = 0.7f;
				ParticleSystem.MainModule mainModule = ChestOpenParticles.main;
				mainModule.startColor = rareColor;
				
				// The burst size grows with TokenRarity from 0 to 3, and the rarity must stay
				// within this table.
				short[] burstAmounts = { 10, 20, 60, 110 };
				ChestOpenParticles.emission.SetBursts(
					new ParticleSystem.Burst[]{
					new ParticleSystem.Burst(0.0f, burstAmounts[priceList.TokenRarity])
				});
			}
			
			// The card spins to random angles and falls to y -1300 toward a random side while the
			// chest appears in its place.
			iTween.RotateTo(Card.gameObject, iTween.Hash("x", Random.Range(0f, 540f), "y", Random.Range(0f, 540f), "z", Random.Range(-180f, 180f) + 540f * Mathf.Sign(Random.Range(0f, 1f) - 0.5f), "time", 2f, "islocal", true));
			iTween.MoveTo(Card.gameObject, iTween.Hash("y", -1300f, "x", Mathf.Sign(Random.value-0.5f) * Random.Range(100f, 400f), "time", 1f, "islocal", true, "easetype", iTween.EaseType.easeInSine));
			chestObject.SetActive(true);
			
			Card.GetComponent<Button>().enabled = false;
			
			IsChestRevealed = true;
			if (ChestRevealed != null) {
				ChestRevealed();
			}
		}
	}
	
	public void HideIfNotChosen()
	{
		// Cards that were not revealed shrink away with both buttons disabled; the revealed card
		// stops its auto-rotation and turns to 180 degrees.
		if (!IsChestRevealed)
		{
			OpenChestButton.GetComponent<Button>().enabled = false;

			iTween.ScaleTo(Card.gameObject, iTween.Hash("scale", new Vector3(0, 0, 0), "time", 0.5f, "islocal", true));
			Card.GetComponent<Button>().enabled = false;
		}
		else
		{
			OpenChestButton.SetActive(true);
			Chest.GetComponent<CFX2_AutoRotate>().enabled = false;
			iTween.RotateTo(Chest.gameObject, iTween.Hash("rotation", new Vector3(0, 180, 0), "time", 0.5f, "islocal", true));
		}
	}
	
	public void OpenChest() {
		// Before SetReadyForOpening, a click only raises ChestClickedBeforeContinue; afterwards
		// the chest opens once, and only if it has been revealed.
		if(isReadyForOpening){
			if ( IsChestRevealed && !IsChestOpened) {
				AudioManager.Instance.playSound ( SoundIds.SOUND_BUTTONS );
				chestObject.GetComponent<Animation>().Play();
				StartCoroutine(showToken());
				Chest.GetComponent<SineMovement>().MaxPositionOffset *= 0.1f;
				IsChestOpened = true;
				addTokensToProfile();
				OpenChestButton.GetComponent<Button>().enabled = false;
				
				if(ChestOpened != null){
					ChestOpened();
				}
				
			}
		}else if(ChestClickedBeforeContinue != null){
			ChestClickedBeforeContinue();
		}
	}
	
	private void addTokensToProfile() {
		if(skill != null){
			GameData.Instance.addTokens (skill.Id, amountOfTokens, false);

			if(missionEventRewardChest != null){
				missionEventRewardChest ();
			}
		}else{
			// A chest without a skill pays a fixed 200 coins instead of tokens.
			int price = 200;
			GameData.Instance.addCoins( price );	
		}
	}
	
	/// <summary>
	/// Works only before the reveal: it switches to coin pricing and disables the card for one
	/// second while the key icon shrinks, then delayedCostChange shows the coin cost and re-enables
	/// the card.
	/// </summary>
	public void SetRevealCoinCost(int cost) {
		if(!IsChestRevealed){
			isRevealForCoins = true;
			revealCost = cost;
			CoinsCostText.text = cost.ToString();
			Card.GetComponent<Button>().enabled = false;
			
			StartCoroutine(delayedCostChange());
			iTween.ScaleTo(KeyCost, Vector3.zero, 1);
		}
	}
	
	public void SetRevealForCoins( bool revealForCoins){
		this.isRevealForCoins = revealForCoins;
	}

	private IEnumerator delayedCostChange(){
		yield return new WaitForSeconds (1);
		CoinsCostText.gameObject.SetActive(true);
		KeyCost.SetActive(false);
		iTween.ScaleFrom(CoinsCostText.gameObject, Vector3.zero, 0.5f);
		
		Card.GetComponent<Button>().enabled = true;
	}
	
	public void SetReadyForOpening( ){
		isReadyForOpening = true;
	}

	/// <summary>
	/// Staggers the opening: a sound after 0.4 seconds, the token pop after another 0.2 seconds,
	/// then the chest shrinks over 4 seconds.
	/// </summary>
	private IEnumerator showToken()
	{
		yield return new WaitForSeconds(0.4f);
		AudioManager.Instance.playSound(SoundIds.SOUND_TOKEN_GALACTIC);
		yield return new WaitForSeconds(0.2f);
		SkillToken.SetActive(true);
		iTween.ScaleFrom(SkillToken.gameObject, iTween.Hash("scale", new Vector3(0, 0, 0), "time", 0.25f, "islocal", true));
		yield return new WaitForSeconds(0.1f);

		iTween.ScaleTo(Chest, Vector3.zero, 4);
	}

	private event Action missionEventRewardChest;

	/// <summary>
	/// Raised only from the skill branch of addTokensToProfile, so skill is set when this reads its
	/// name.
	/// </summary>
	private void SendMissionEventOpenChest()
	{
		SWRVE.EventBuilder builder = new SWRVE.EventBuilder ();
		builder.AddParam ("tokenRewardName", skill.GetName ());
		builder.AddParam ("tokenAmmount", amountOfTokens);
		// A zero reveal cost is reported as a key unlock; any other cost is reported under the SC
		// label together with the amount.
		if (revealCost == 0) {
			builder.AddParam ("unlockedBy", "key");	
		} else {
			builder.AddParam ("unlockedBy", "SC");
			builder.AddParam ("revealCost", revealCost);
		}
		
		SWRVE.SendEvent ("mission.rewardChest", builder);
		SWRVE.SendUserAttributes ();
	}

	public void UpdateApperance()
	{
		skillHandler.UpdateApperance();
	}
}
