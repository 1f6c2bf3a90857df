/*
 * Decides at menu start which first-run screen to open, drives the name-choice and tutorial
 * popups, and handles the Escape/back key. Start checks GameData flags in priority order and opens
 * only the first unmet step: the full tutorial, then the ability-upgrade, weapon-upgrade and
 * daily-reward tutorials, then the end-of-season panel. The tutorial paths meet in
 * transitionToGame, which plays the intro or starts the first level depending on a remote setting.
 * Update uses the MenuPanelsManager on the same object to go back to the main panel or to ask
 * before quitting.
 */
using UnityEngine;

public class MenuStateManager : MonoBehaviour
{
	public PopupHandler PopupScreen;
	public GameObject IntroSequence;

	public MenuPanel mainPanel;
	public MenuNavigationBar navigationBar;
	public NavigationButton playButton;

	public TutorialAbilityUpgrade TutorialAbilityUpgrade;
	public TutorialUpgradeWeapon TutorialUpgradeWeapon;
	public TutorialDailyReward TutorialDailyReward;
	public FreeChestsHandler FreeChestsHandler;
	MenuPanelsManager _panelsManager;
	public GameObject endOfSeasonPanel;

	public GalaxyUIHandler galaxyUIHandler;

	protected virtual void Start()
	{
		// Update reads currentActivePanel from this component, so MenuPanelsManager must be on the
		// same GameObject.
		_panelsManager = GetComponent<MenuPanelsManager>();

		// Clears any back-button action left registered from an earlier screen.
		GameData.Instance.setAndroidBackButtonAction(null);
		GameData.Instance.SetTournamentsResourceFromSWRVE();

		if(!GameData.Instance.isTutorialCompleted())
		{
			// The internet-connection check stays off until the tutorial is completed.
			GetComponent<CheckInternetConnection>().enabled = false;
		}

		// A player with no completed level (-1) and an unfinished tutorial goes straight into the
		// tutorial. Because this is an else-if chain, a player who has done the ability upgrade
		// but not the weapon upgrade sees only the weapon tutorial.
		if(GameData.Instance.getHighestCompletedLevel() == -1 && GameData.Instance.isTutorialCompleted() == false)
		{
			startGameWithTutorial();
		}

		else if (GameData.Instance.tutorialAbilityUpgradeCompleted == false)
		{
			TutorialAbilityUpgrade.gameObject.SetActive(true);
		}

		else if (GameData.Instance.tutorialWeaponUpgradeCompleted == false)
		{
			TutorialUpgradeWeapon.gameObject.SetActive(true);
		}

		else if (GameData.Instance.tutorialDailyRewardsCompleted == false)
		{
			// The free chests are set up before the daily-reward tutorial that uses them is shown.
			FreeChestsHandler.InitFreeChests();
			TutorialDailyReward.gameObject.SetActive(true);
		}
		else if (LeaderboardsManager.Instance.getLeagueReward() != null && GameData.Instance.isEndOfTournamentAvaible() && GameData.Instance.isTutorialCompleted() == true)
		{
			// Opens only when a league reward exists, a tournament end is available and the
			// tutorial is completed.
			endOfSeasonPanel.SetActive(true);
		}
	}
	public void ShowPopupChooseName()
	{
		// Stays open when buttons are clicked so that the randomize button can refill the name
		// without closing the popup.
		PopupScreen.AutoCloseOnButtonClick = false;

		PopupScreen.mainInputField.characterLimit = 12;
		// On end of edit, a name that is shorter than 3 characters once trimmed is replaced with
		// the placeholder text. For example, " ab " trims to "ab" and is replaced, while " Nova "
		// becomes "Nova".
		PopupScreen.mainInputField.onEndEdit.AddListener(
			delegate(string str)
			{
				if (str.Trim().Length < 3)
					PopupScreen.mainInputField.text = PopupScreen.mainInputFieldPlaceholder.text;
				else
					PopupScreen.mainInputField.text = str.Trim();
			});

		// Accept saves the name in the input field; deny generates a random name instead of
		// closing.
		PopupScreen.ShowPopup(Localizer.Instance.getLocalizedText("POPUP_NAME_CALL"), 		// title text
		    Localizer.Instance.getLocalizedText("POPUP_NAME_INSERT"),				// message text
		    "ChangeNamePopup", 						// popup state name
		    Localizer.Instance.getLocalizedText("POPUP_NAME_ACCEPT"), 							// accept button text
		    Localizer.Instance.getLocalizedText("POPUP_NAME_RANDOMIZE"),			// deny button text
		    string.Empty,													// special button text
            GameData.Instance.getPlayerName(),															// inputfield text
		    false,															// autoclose
		    false,															// show loader
		    true,															// show inputfield
		    () =>															// accept method
		{
			PopupScreen.setNewPlayerName();
		},
		    () =>															// deny method
		{
			PopupScreen.generateRandomName();
		},
		    null);															// special method
		// The close button is turned on because neither popup button closes the popup.
		PopupScreen.CloseButton.SetActive (true);
	}

	private void showPopupSkipTutorial()
	{
		// Reads a remote Tutorial attribute that defaults to true; when it is false, the tutorial
		// starts without offering a choice.
		bool skipTutorial = SWRVE.GetResourceAttribute("Tutorial", "SkipTutorialActive", true);

		if (skipTutorial)
		{			
			PopupScreen.ShowPopup("PLAY TUTORIAL", 										// title text
			                      "WOULD YOU LIKE TO PLAY THE TUTORIAL?",				// message text
			                      "PlayTutorialChoosePopup", 					// popup state name
			                      "PLAY", 												// accept button text
			                      "SKIP TUTORIAL", 										// deny button text
			                      string.Empty,											// special button text
			                      string.Empty,											// inputfield text
			                      false,												// autoclose
			                      false,												// show loader
			                      false,												// show inputfield
			                      startGameWithTutorial,								// accept method
			                      startGameWithoutTutorial,								// deny method
			                      null);												// special method

			// Set after ShowPopup so that it overrides the popup's usual background color.
			PopupScreen.BackgroundImage.color = Color.black;
		}
		else 
		{
			startGameWithTutorial();
		}

	}

	private void startGameWithTutorial()
	{
		transitionToGame();
		// Sends an analytics event and then pushes the user attributes.
		SWRVE.SendEvent("tutorial.startTutorial");
		SWRVE.SendUserAttributes();
	}

	private void startGameWithoutTutorial()
	{
		// Skipping gives one health-pack token and calls setActiveSkill with 2 and the health-pack
		// id. The tutorial is then marked complete before the game starts, so Start will not send
		// the player back into it.
		GameData.Instance.addTokens("SKILL_ITEM_HEALTH_PACK_NAME", 1, true);
		GameData.Instance.setActiveSkill(2, SkillIds.PLAYER_SKILL_HEALTH_PACK);

		GameData.Instance.completeTutorial();
		transitionToGame();
		SWRVE.SendEvent("tutorial.skipTutorial");
		SWRVE.SendUserAttributes();
	}

	private void transitionToGame()
	{
		// A remote attribute, defaulting to true, chooses between playing the intro sequence and
		// starting the first level directly.
		bool introEnabled = SWRVE.GetResourceAttribute("Tutorial", "IntroStepActive", true);
		if (introEnabled)
			IntroSequence.gameObject.SetActive(true);
		else
			GameData.Instance.startFirstLevel();
	}

	void Update()
	{
		// Because of short-circuiting, the registered back action runs only when Escape was
		// pressed and no popup is showing. If that action reports it handled the press, nothing
		// else happens. Back navigation is also ignored until the tutorial is completed.
		if (Input.GetKeyDown(KeyCode.Escape) && !PopupScreen.gameObject.activeSelf && !GameData.Instance.executeAndroidBackButtonAction() && GameData.Instance.isTutorialCompleted())
		{
			if (_panelsManager.currentActivePanel == mainPanel)
			{
				// On the main panel, back first zooms out of a star system view before it offers
				// to quit.
				if (GalaxyManager.Instance.GetCurrentViewType() == GalaxyManager.ViewType.SystemView && galaxyUIHandler != null)
				{
					galaxyUIHandler.ZoomOutOfSystem();
				}
				else
				{
					// Registers a back action so that a second back press closes the quit popup
					// and clears itself.
					GameData.Instance.setAndroidBackButtonAction(() => 
					                                             {
						PopupScreen.ClosePopup();
						GameData.Instance.setAndroidBackButtonAction(null);
					});

					PopupScreen.ShowPopup(Localizer.text("SYS_QUIT_TITLE"),        // title text
                                          Localizer.text("SYS_QUIT_MESSAGE"),      // message text
                                          Localizer.text("ApplicationQuitPopup"), // popup state name
                                          Localizer.text("OK"),                    // accept button text
                                          Localizer.text("BACK"),                 // deny button text
                                          string.Empty,                                           // special button text
					                      string.Empty,                                           // inputfield text
                                          false,                                          // autoclose
                                          false,                                          // show loader
                                          false,                                           // show inputfield
					                      () => Application.Quit(),						// accept method
                                         () => {GameData.Instance.setAndroidBackButtonAction(null);},   // deny method
                                          null);                                          // special method
				}
			}
			else
			{
				// Outside the system view, the actual planet is set before the panel returns to
				// main.
				if (GalaxyManager.Instance.GetCurrentViewType() != GalaxyManager.ViewType.SystemView)
				{
					galaxyUIHandler.SetActualPlanet();
				}
				// The panel and the navigation bar button are switched together so that both show
				// the main section.
				_panelsManager.ChangeActivePanel(mainPanel);
				navigationBar.ChangeActiveButton(playButton);
			}
		}
	}
}
