/*
 * Runs a reward screen where the player reveals token chests with a fixed number of free keys,
 * then with coins, and finally opens the revealed ones. Awake builds one reward per child
 * TokenChestHandler, putting tutorial rewards first and filling the rest by weighted random picks.
 * It also instantiates a hidden chest model per reward and subscribes to each handler's events.
 * Rewards are not bound to a particular chest: each reveal takes the next reward in list order
 * through currentRevealedChestIndex. The reveal and open counters drive the buttons and the
 * three-step Continue flow: hide unrevealed chests, open the revealed ones, then go to the main
 * menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TokenChestLottery : MonoBehaviour {
	public List<ChestFrequency> ChestFrequencies;
	public GameObject ContinueButton;
	public GameObject OpenAllButton;
	public Text KeysText;
	public Text CoinsText;
	public GameObject KeysCounter;
	public GameObject CoinsCounter;
	public GameObject RevealAllButton;
	public Text RevealAllCostText;
	public ParticleSystem ContinueButtonParticleSystem;
	public Material ChestMaterial;
	public event Action ChestRevealed;

	private int keysAmount = 3;
	/// <summary>
	/// Indexed by the number of chests being paid for, giving the discount applied to the
	/// reveal-all price; index 0 is never multiplied by anything nonzero.
	/// </summary>
	private float[] buyAllCostReduction = {0, 1, 0.9f, 0.85f, 0.8f, 0.75f, 0.7f, 0.65f, 0.6f };
	private List<TokenChestHandler> tokenChestHandlers;
	private List<float> chestFrequenciesList;
	private List<ChestReward> chestRewards;
	public ChestReward HealthPackTutorialReward;
	public ChestReward WeaponTutorialReward;
	public ChestReward PassiveTutorialReward1;
	public ChestReward PassiveTutorialReward2;
	public ChestReward PassiveTutorialReward3;

	/// <summary>
	/// Incremented by onChestRevealed; compared against keysAmount to switch from free reveals to
	/// coin reveals, and against the handler count to end the reveal phase.
	/// </summary>
	private int revealedChestsCount;
	private int openedChestCount;
	/// <summary>
	/// Set by hideNotRevealedChests so that the next Continue press opens every revealed chest, and
	/// cleared once it does or once every revealed chest is open.
	/// </summary>
	private bool continueOpensAll;
	private const int chestRevealCost = 100;
	/// <summary>
	/// Position in chestRewards of the reward handed to the next chest that is revealed.
	/// </summary>
	private int currentRevealedChestIndex;

	private event Action missionEventEnterRewardChest;
	private event Action tutorialEventOpenChest;


    #region Unity_methods
    protected virtual void Awake() {
		chestFrequenciesList = new List<float>();
		chestRewards = new List<ChestReward>();
		tokenChestHandlers = GetComponentsInChildren<TokenChestHandler>().ToList();

		ContinueButton.SetActive(false);

		// Must run before the frequencies are copied below, because a tutorial pick can zero
		// ChestFrequencies[0] and the copy has to see that value.
		if (!GameData.Instance.isTutorialCompleted())
        {
			prepareTutorialChests();
		}

		for (var i = 0; i < ChestFrequencies.Count; i++) {
			chestFrequenciesList.Add(ChestFrequencies[i].Frequency);
		}

		// Fills only the slots left after the tutorial rewards, so the reward count matches the
		// handler count.
		prepareRewards();

		for (var i = 0; i < tokenChestHandlers.Count; i++) {
			tokenChestHandlers[i].ChestOpened += onChestOpened;
			tokenChestHandlers[i].ChestRevealed += onChestRevealed;
			tokenChestHandlers[i].ChestClickedBeforeContinue += onChestClickedBeforeContinue;
			tokenChestHandlers[i].ChestAboutToBeRevealed += onChestAboutToBeRevealed;
		}

		if (!GameData.Instance.tutorialSecondGameplayCompleted)
			tutorialEventOpenChest += SendTutorialEventOpenChest;

		missionEventEnterRewardChest += SendEventEnterRewardChest;

		// Each reward gets its own inactive model with animation autoplay off, the shared chest
		// material and this screen's layer; the handler that receives the reward uses it.
		for (var i = 0; i < chestRewards.Count; i++) {
			var chest = (GameObject) Instantiate(chestRewards[i].Chest.Prefab, transform, false);
			chest.GetComponent<Animation>().playAutomatically = false;
			(chest.GetComponentInChildren(typeof(SkinnedMeshRenderer)) as SkinnedMeshRenderer).material = ChestMaterial;
			chest.SetLayerRecursively(gameObject.layer);
			chest.SetActive(false);
			chestRewards[i].gameObject = chest;
		}

		CoinsText.text = GameData.Instance.getCoins().ToString();
		KeysText.text = keysAmount.ToString();
		RevealAllCostText.text = getRevealAllCost().ToString();
		// With no keys, the screen starts directly in coin-reveal mode, the same state
		// onChestRevealed reaches when the keys run out.
		RevealAllButton.SetActive(keysAmount == 0);
		if (keysAmount == 0)
		{
			for (var index = 0; index < tokenChestHandlers.Count; index++)
			{
				tokenChestHandlers[index].SetRevealCoinCost(chestRevealCost);
			}
			ContinueButton.SetActive(true);
		}
	}

	protected virtual void OnEnable() {
		Input.multiTouchEnabled = false;

		// Fires on every enable, not only the first one.
		if (missionEventEnterRewardChest != null)
			missionEventEnterRewardChest();

		GameData.Instance.setRootWindowOnStack(gameObject);
	}

	protected virtual void OnDisable() {
		Input.multiTouchEnabled = true;

		if (GameData.Instance) {
			GameData.Instance.savePlayerData();
		}

		// Only the tutorial handler is detached here; it is attached in Awake only while the
		// second tutorial gameplay is unfinished.
		tutorialEventOpenChest -= SendTutorialEventOpenChest;
	}
	#endregion


	#region Events
	/// <summary>
	/// Acts in one of three states. If the unrevealed chests are already hidden, it opens the
	/// revealed chests. If every revealed chest is open, it leaves for the main menu. Otherwise it
	/// hides the unrevealed chests and arms the next press to open.
	/// </summary>
	public void ContinuePressed()
	{
		if (continueOpensAll)
		{
			continueOpensAll = false;
			var delay = 0f;
			// Staggers openings by 0.1 s per revealed chest, so the third revealed chest opens
			// after 0.2 s.
			for (var index = 0; index < tokenChestHandlers.Count; index++)
			{
				if (tokenChestHandlers[index].IsChestRevealed)
				{
					StartCoroutine(delayedChestOpening(delay, tokenChestHandlers[index]));
					delay+=0.1f;
				}
			}

			if (tutorialEventOpenChest != null)
				tutorialEventOpenChest();

			SWRVE.SendEvent("mission.unlockAll");
			SWRVE.SendUserAttributes();
		}
		else if (openedChestCount == revealedChestsCount)
		{
			GameData.Instance.disableAndroidBackButton();
			TransitionManager.Instance.transitionTo("MainMenu");
			// Disabling the button keeps further presses from starting the transition again.
			ContinueButton.GetComponent<Button>().enabled = false;
		}
		else
		{
			hideNotRevealedChests();
			OpenAllButton.SetActive(false);
		}
	}

	private IEnumerator delayedChestOpening(float delay, TokenChestHandler chestHandler) {
		yield return new WaitForSeconds(delay);
		chestHandler.OpenChest();
	}

	/// <summary>
	/// Does nothing when coins fall short. Otherwise it charges the current reveal-all price once
	/// and reveals every chest with coin charging turned off, so the per-chest cost is not taken
	/// again.
	/// </summary>
	public void OpenAllCardsPressed()
	{
		if (GameData.Instance.getCoins() >= getRevealAllCost())
		{
			GameData.Instance.spendCoins(getRevealAllCost());
			for (var index = 0; index < tokenChestHandlers.Count; index++)
			{
				tokenChestHandlers[index].SetRevealForCoins(false);
				tokenChestHandlers[index].RevealChest();
			}

			SWRVE.SendEvent("mission.revealAll");
			SWRVE.SendUserAttributes();
		}
	}
	#endregion


	#region Helper_methods
	/// <summary>
	/// Adds at most one tutorial stage, in priority order: the health pack token, then the weapon
	/// token, then all three passive rewards while any of the three passive tokens is missing.
	/// </summary>
	private void prepareTutorialChests() {
        var healthPackId = GameData.Instance.getSkills().HealthPackIncreaseHeal.Id;
        var weaponId = GameData.Instance.getSkills().AssaultRifleBody.Id;

        var firstPassiveId = GameData.Instance.getSkills().PassiveIncreasedHealth.Id;
        var secondPassiveId = GameData.Instance.getSkills().PassiveCriticalChance.Id;
        var thirdPassiveId = GameData.Instance.getSkills().PassiveFasterMovement.Id;

        if (GameData.Instance.getTokenCount(healthPackId) < 1) {
            chestRewards.Add(HealthPackTutorialReward);
            // Zeroes the weight of the first chest type, so random fill-ups cannot pick it while
            // the health-pack tutorial reward is present.
            ChestFrequencies[0].Frequency = 0f;
        }
        else if (GameData.Instance.getTokenCount(weaponId) < 1) {
            chestRewards.Add(WeaponTutorialReward);
        }
        else if (GameData.Instance.getTokenCount(firstPassiveId) < 1 ||
                 GameData.Instance.getTokenCount(secondPassiveId) < 1 ||
                 GameData.Instance.getTokenCount(thirdPassiveId) < 1) {
            chestRewards.Add(PassiveTutorialReward1);
            chestRewards.Add(PassiveTutorialReward2);
            chestRewards.Add(PassiveTutorialReward3);
        }
    }

	private void prepareRewards() {
		var chestsToAdd = tokenChestHandlers.Count - chestRewards.Count;

		for (var index = 0; index < chestsToAdd; index++) {
			var chest = pickRandomChest();
			var token = pickRandomToken(chest);

			Skill skill = null;
			if (token != null)
				skill = token.Skill;

			chestRewards.Add(new ChestReward {
				Chest = chest,
				Skill = skill
			});
		}
	}

	private Chest pickRandomChest() {
		var chestIndex = pickRandomIndex(chestFrequenciesList);
		return ChestFrequencies[chestIndex].Chest;
	}

	/// <summary>
	/// Keeps only tokens whose skill level requirement the player meets and whose inventory count
	/// differs from the tokens required at the skill's Levels value, then picks one among them by
	/// weight. It returns null when none qualify, and the reward then has no skill.
	/// </summary>
	private ChestToken pickRandomToken(Chest chest) {
		var tokens = new List<ChestToken>();
		var tokensFrequencies= new List<float>();

		for (var index = 0; index < chest.Tokens.Count; index++) {
			var upgradesSpecs =
				ListConfig<PriceListSpecs, PriceListIds>.getSpecs(chest.Tokens[index].Skill.UpgradePrices);
			var requiredTokens = upgradesSpecs.getRequiredTokensAtLevel(chest.Tokens[index].Skill.Levels);

			var tokenCountInInventory = GameData.Instance.getTokenCount(chest.Tokens[index].Skill.Id);

			if (chest.Tokens[index].Skill.LevelRequirement <= GameData.Instance.getPlayerLevel() &&
			    tokenCountInInventory != requiredTokens)
			{
				tokens.Add(chest.Tokens[index]);
				tokensFrequencies.Add(chest.Tokens[index].Frequency);
			}
		}

		var tokenIndex = pickRandomIndex(tokensFrequencies);

		if (tokens.Count == 0) {
			return null;
		}

		return tokens[tokenIndex];
	}

	private bool isSkillAlreadyPicked(Skill skill) {
		for (var index = 0; index < chestRewards.Count; index++) {
			if (chestRewards[index].Skill != null) {
				if (chestRewards[index].Skill.Id == skill.Id) {
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Weighted pick. It draws a number in [0, total weight] and returns the first index whose
	/// running sum reaches it. With weights [1, 3] and a draw of 2.5, the sums are 1 and then 4, so
	/// index 1 is chosen. An empty list yields 0.
	/// </summary>
	private int pickRandomIndex(List<float> frequenciesList) {
		var maxRange = 0f;
		for (var index = 0; index < frequenciesList.Count; index++) {
			maxRange += frequenciesList[index];
		}
		var rand = UnityEngine.Random.Range(0f, maxRange);

		var result = 0f;
		var selectedIndex = 0;
		for (var index = 0; index < frequenciesList.Count; index++) {
			result += frequenciesList[index];
			if (result >= rand) {
				selectedIndex = index;
				break;
			}
		}

		return selectedIndex;
	}

	/// <summary>
	/// Prices the chests still to be paid for: all chests beyond the free keys, or the unrevealed
	/// ones once reveals exceed the keys. With eight handlers and three keys: zero reveals means 5
	/// × 100 × 0.75 = 375, and four reveals means 4 × 100 × 0.8 = 320.
	/// </summary>
	private int getRevealAllCost() {
		var chestsCosted = tokenChestHandlers.Count - keysAmount;
		if (revealedChestsCount > keysAmount)
		{
			chestsCosted = tokenChestHandlers.Count - revealedChestsCount;
		}
		var costMultiplier = buyAllCostReduction[chestsCosted];
		return Mathf.RoundToInt(chestsCosted*chestRevealCost*costMultiplier);
	}

	private void hideNotRevealedChests() {
		for (var index = 0; index < tokenChestHandlers.Count; index++) {
			tokenChestHandlers[index].HideIfNotChosen();
			tokenChestHandlers[index].SetReadyForOpening();
		}

		ContinueButton.GetComponentInChildren<Text>().text = Localizer.Instance.getLocalizedText("RESULTS_OPEN");
		// Arms the open step of ContinuePressed; onChestOpened clears it again.
		continueOpensAll = true;
	}

	public void SetKeysAmount(int amount)
	{
		keysAmount = amount;
	}
	#endregion


    #region Events_handling
	private void onChestRevealed() {
		revealedChestsCount++;
		// The keys label only counts down while free keys remain; at the last key the counter is
		// moved away instead.
		if (revealedChestsCount < keysAmount)
		{
			KeysText.text = (keysAmount-revealedChestsCount).ToString();
		}

		// The keys have just run out: further reveals cost coins, and the reveal-all and continue
		// buttons slide in from 50 units below.
		if (revealedChestsCount == keysAmount)
		{
			for(var index=0;index<tokenChestHandlers.Count;index++)
			{
				tokenChestHandlers[index].SetRevealCoinCost(chestRevealCost);
			}
			iTween.MoveFrom (RevealAllButton, RevealAllButton.transform.position + new Vector3 (0,-50,0), 0.5f);
			RevealAllButton.SetActive(true);
			iTween.MoveFrom (ContinueButton, ContinueButton.transform.position + new Vector3 (0,-50,0), 0.5f);
			ContinueButton.SetActive(true);
			iTween.MoveTo (KeysCounter, KeysCounter.transform.position + new Vector3 (0,5,0), 1f);
		}

		// With one chest left, reveal-all is switched off and slid out, since only a single reveal
		// remains.
		if (revealedChestsCount == tokenChestHandlers.Count-1)
		{
			RevealAllButton.GetComponent<Button>().enabled = false;
			iTween.MoveTo (RevealAllButton, iTween.Hash(new object[]{"position",RevealAllButton.transform.position + new Vector3 (0,-50,0),"time",1f,"easetype",iTween.EaseType.easeInOutSine}));
		}

		if (revealedChestsCount == tokenChestHandlers.Count) {
			hideNotRevealedChests();
			OpenAllButton.SetActive(false);
		}

		// The price is refreshed only while at least two chests stay hidden, the same range in
		// which the reveal-all button is offered.
		if (revealedChestsCount < tokenChestHandlers.Count - 1) {
			RevealAllCostText.text = getRevealAllCost().ToString();
		}

		CoinsText.text = GameData.Instance.getCoins ().ToString ();

		// Advances to the next reward, so the following reveal, on any chest, gets the next entry
		// of chestRewards.
		currentRevealedChestIndex++;
		if (ChestRevealed != null)
			ChestRevealed();
	}

	private void onChestOpened() {
		openedChestCount++;
		// All revealed chests are open, so the button label switches to continue and the next
		// press leaves the screen.
		if (openedChestCount == revealedChestsCount)
		{
			ContinueButton.GetComponentInChildren<Text>().text = Localizer.Instance.getLocalizedText("RESULTS_CONTINUE");
			continueOpensAll = false;
		}

		for (var i = 0; i < tokenChestHandlers.Count; i++) {
			if (tokenChestHandlers[i].IsChestOpened) {
				tokenChestHandlers[i].UpdateApperance();
			}
		}
	}

	private void onChestClickedBeforeContinue() {
		// Plays a particle hint on Continue once the free keys are used up.
		if (keysAmount <= revealedChestsCount) {
			ContinueButtonParticleSystem.Emit(1);
		}
	}

	private void onChestAboutToBeRevealed(TokenChestHandler tokenChestHandler)
	{
		tokenChestHandler.SetChestReward(chestRewards[currentRevealedChestIndex]);
	}

	public virtual GameObject GetFirstAvailableCard() {
		for (int i = 0; i < tokenChestHandlers.Count; i++) {
			if(!tokenChestHandlers[i].IsChestRevealed)
				return tokenChestHandlers[i].gameObject;
		}
		return null;
	}

	public virtual int GetRevealedChestsCount() {
		return revealedChestsCount;
	}

	private void SendTutorialEventOpenChest() {
		SWRVE.SendEvent("tutorial.chestOpening");
		SWRVE.SendUserAttributes();
	}

	private void SendEventEnterRewardChest() {
		SWRVE.SendEvent("mission.rewardScreen");
		SWRVE.SendUserAttributes();
	}
    #endregion
}
