/*
 * Runs a five-step tutorial for upgrading an ability: open gear, pick the health pack ability,
 * press upgrade, go to the play section, then press the big play button. Each step is a
 * TutorialStep whose action highlights a button, moves the tutorial hand and sets an end button;
 * clicking that button executes the next step. Before step one runs, Start resets the health token
 * skill to level zero with one token. Step one also adds coins if the first upgrade costs more
 * than the player has. Analytics go through a private event whose handlers remove themselves after
 * they fire.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;
using System;

public class TutorialAbilityUpgrade : MonoBehaviour
{
    public GameObject GearSectionButton;
    public GameObject AbilitySelectButton;
    public GameObject AbilityUpgradeButton;
    public GameObject PlaySectionButton;
    public GameObject PlayBigButton;
    public GearsPanelHandler GearPanel;
    public Skill UpgradedSkill;

    /// <summary>
    /// Acts as a one-shot sender: a step adds one handler and invokes the event, and that handler
    /// unsubscribes itself, so each analytics event is sent once.
    /// </summary>
    private event Action tutorialEventGearMenu;

    public void Start()
    {
        // All steps are built first so each action can name the next step when it sets its end
        // button.
        TutorialStep step1_clickGear = new TutorialStep();
        TutorialStep step2_SelectUpgrade = new TutorialStep();
        TutorialStep step3_UpgradeToken = new TutorialStep();
        TutorialStep step4_clickPlay = new TutorialStep();
        TutorialStep step5_clickBigPlay = new TutorialStep();

        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();

        step1_clickGear.AddOnExecuteAction(() =>
        {
            step1_clickGear.SetEndButton(GearSectionButton.GetComponent<UnityEngine.UI.Button>(), () =>
            {
                step2_SelectUpgrade.Execute();
            });

            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            StartCoroutine(delayedHandMovement(this.GearSectionButton));
            TutorialManager.Instance.HighlightUIElement(this.GearSectionButton);
            // Puts the health pack into active skill slot 2, the same slot that step two selects
            // in the gear panel.
            GameData.Instance.setActiveSkill(2, SkillIds.PLAYER_SKILL_HEALTH_PACK);
            PriceListSpecs priceSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(this.UpgradedSkill.UpgradePrices);

            int costPrice = priceSpecs.getPriceAtLevel(0);
            int costCoins = GameData.Instance.getCoins();

            // Adds the full level-0 price, not the shortfall: with a price of 100 and 30 coins,
            // the player ends with 130.
            if (costCoins < costPrice)
            {
                GameData.Instance.addCoins(costPrice);
            }
        });

        step2_SelectUpgrade.AddOnExecuteAction(() =>
        {
            // The handler removes itself when invoked, so the event is empty again afterwards.
            tutorialEventGearMenu += SendEventTutorialGearOpen;
            if (tutorialEventGearMenu != null)
            {
                tutorialEventGearMenu();
            }

            step2_SelectUpgrade.SetEndButton(this.AbilitySelectButton.GetComponent<Button>(), () =>
            {
                step3_UpgradeToken.Execute();
            });

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(AbilitySelectButton));
            TutorialManager.Instance.HighlightUIElement(AbilitySelectButton);
            TutorialManager.Instance.FadeBackgroundOutIn();
            StartCoroutine(delayedTextHint(this.AbilitySelectButton, new Vector2(0, -1.5f)));
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);
            StartCoroutine(TutorialManager.FadeIn(TutorialManager.Instance.TutorialHint.gameObject, 0.5f));
            TutorialManager.Instance.UpperHintArrow.gameObject.SetActive(true);
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("TUTORIAL_UPG"));
            // Selects slot 2 and the health pack in the panel, matching the slot set in step one.
            GearPanel.activeSkillSelector.selectActiveSkill(2);
            GearPanel.selectSkill(SkillIds.PLAYER_SKILL_HEALTH_PACK);
        });

        step3_UpgradeToken.AddOnExecuteAction(() =>
        {
            // Step three only waits for the upgrade press; it moves no highlight or hand.
            step3_UpgradeToken.SetEndButton(this.AbilityUpgradeButton.GetComponent<UnityEngine.UI.Button>(), () =>
            {
                step4_clickPlay.Execute();
            });
        });

        step4_clickPlay.AddOnExecuteAction(() =>
        {
            tutorialEventGearMenu += SendEventTutorialGearUpgrade;
            if (tutorialEventGearMenu != null)
            {
                tutorialEventGearMenu();
            }

            step4_clickPlay.SetEndButton(this.PlaySectionButton.GetComponent<UnityEngine.UI.Button>(), () =>
            {
                step5_clickBigPlay.Execute();
            });

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            TutorialManager.Instance.SetTutorialHand(this.PlaySectionButton);
            TutorialManager.Instance.HighlightUIElement(this.PlaySectionButton);
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("TUTORIAL_UPG2"));
            // Starts a delayed fade of the hint. Step five's StopAllCoroutines cancels it if it is
            // still pending.
            StartCoroutine(TutorialManager.DelayedFadeOut(TutorialManager.Instance.TutorialHint.gameObject, 0.5f, 4f));
        });

        step5_clickBigPlay.AddOnExecuteAction(() =>
        {
            // Cancels every coroutine this component started, including pending hand placements
            // and the hint fade from step four.
            StopAllCoroutines();
            tutorialEventGearMenu += SendEventTutorialGearPlay;
            if (tutorialEventGearMenu != null)
            {
                tutorialEventGearMenu();
            }

            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);

            step5_clickBigPlay.SetEndButton(this.PlayBigButton.GetComponent<UnityEngine.UI.Button>(), () =>
            {
                // The last click sends the second-mission event; no step follows it.
                tutorialEventGearMenu += SendEventSecondMission;
                if (tutorialEventGearMenu != null)
                {
                    tutorialEventGearMenu();
                }
            });

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(PlayBigButton));
            TutorialManager.Instance.HighlightUIElement(this.PlayBigButton);
            TutorialManager.Instance.FadeBackgroundOutIn();
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
        });

        // Resets the health token so the tutorial starts from the same state. A level of 3 is
        // lowered by 3 to 0. A count of 4 tokens gets -3 and becomes 1; a count of 0 gets +1.
        string healthTokenID = GameData.Instance.getSkills().HealthPackIncreaseHeal.Id;
        int level = GameData.Instance.getSkillLevel(healthTokenID);
        if (level != 0)
        {
            GameData.Instance.increaseSkillLevel(healthTokenID, -level);
        }
        int numTokens = (int)GameData.Instance.getTokenCount(healthTokenID);
        if (numTokens != 1)
        {
            GameData.Instance.addTokens(healthTokenID, -(numTokens - 1), true);
        }

        // Runs only after all five actions are attached, because step one's end button executes
        // step two.
        step1_clickGear.Execute();
    }

    private IEnumerator delayedTextHint(GameObject target, Vector2 relativeOffset)
    {
        // Waits until the end of the current frame before placing the hint on the target.
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHintRelativePosition(target.GetComponent<RectTransform>(), relativeOffset);
    }

    private IEnumerator delayedHandMovement(GameObject target)
    {
        // Same end-of-frame wait before moving the hand onto the target.
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHand(target);
    }

    private void SendEventTutorialGearOpen()
    {
        SWRVE.SendEvent("tutorial.gearMenuOpen", null);
        SWRVE.SendUserAttributes();
        tutorialEventGearMenu -= SendEventTutorialGearOpen;
    }

    private void SendEventTutorialGearUpgrade()
    {
        SWRVE.SendEvent("tutorial.gearUpgrade", null);
        SWRVE.SendUserAttributes();
        tutorialEventGearMenu -= SendEventTutorialGearUpgrade;
    }

    private void SendEventSecondMission()
    {
        SWRVE.SendEvent("tutorial.secondMissionStart", null);
        SWRVE.SendUserAttributes();
        tutorialEventGearMenu -= SendEventSecondMission;
    }

    private void SendEventTutorialGearPlay()
    {
        SWRVE.SendEvent("tutorial.gearPlay", null);
        SWRVE.SendUserAttributes();
        tutorialEventGearMenu -= SendEventTutorialGearPlay;
    }
}
