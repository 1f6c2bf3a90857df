/*
 * Runs a chain of five TutorialStep objects that Start builds and starts with step 1. Each step's
 * execute action adds a one-time listener to that step's button, which runs the next step. It then
 * points the TutorialManager hand, highlight, background fade and hint at that button. Step 1 also
 * tops up tokens and coins so the guided upgrade can be paid. Analytics go through the private
 * event tutorialEventWeaponMenu: a step subscribes one sender and raises the event, and the sender
 * then unsubscribes itself, so each raise sends only that step's event.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;
using System;

/// <summary>
/// Five-step guided weapon upgrade: Weapons tab, weapon part tile, upgrade, Play tab, big Play
/// button. Each step's end button triggers the next step. Built like TutorialAbilityUpgrade;
/// the flag tutorialWeaponUpgradeCompleted is set when the next level is completed.
/// </summary>
public class TutorialUpgradeWeapon : MonoBehaviour
{
    /// <summary>
    /// Each of these objects needs a Button component; if GetComponent finds none, SetEndButton
    /// only logs a warning, no listener is added and the chain stops at that step.
    /// </summary>
    public GameObject WeaponsSectionButton;
    public GameObject WeaponSkillButton;
    public GameObject WeaponUpgradeButton;
    public GameObject PlaySectionButton;
    public GameObject PlayBigButton;
    [Tooltip("Weapon part upgraded in the tutorial (the skill of WeaponSkillButton when empty)")]
    public Skill UpgradedSkill;

    /// <summary>
    /// In the shown flow this event holds at most one sender at a time, since every sender removes
    /// itself while the event is being raised.
    /// </summary>
    private event Action tutorialEventWeaponMenu;

    public void Start()
    {
        TutorialStep step1_clickWeapons = new TutorialStep();
        TutorialStep step2_SelectWeaponPart = new TutorialStep();
        TutorialStep step3_UpgradeWeaponPart = new TutorialStep();
        TutorialStep step4_clickPlay = new TutorialStep();
        TutorialStep step5_clickBigPlay = new TutorialStep();

        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();

        // End listeners are added inside each execute action, not in Start, so a button gets its
        // listener only once its step is reached and an early click on a later button does not
        // skip ahead.
        step1_clickWeapons.AddOnExecuteAction(() =>
        {
            step1_clickWeapons.SetEndButton(WeaponsSectionButton.GetComponent<Button>(), () =>
            {
                step2_SelectWeaponPart.Execute();
            });

            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            StartCoroutine(delayedHandMovement(WeaponsSectionButton));
            TutorialManager.Instance.HighlightUIElement(WeaponsSectionButton);
            // This runs in step 1, so the tokens and coins are in place before the player opens
            // the weapon part and presses upgrade.
            makeUpgradeAffordable();
        });

        step2_SelectWeaponPart.AddOnExecuteAction(() =>
        {
            tutorialEventWeaponMenu += SendEventTutorialWeaponsOpen;
            if (tutorialEventWeaponMenu != null)
            {
                tutorialEventWeaponMenu();
            }

            step2_SelectWeaponPart.SetEndButton(WeaponSkillButton.GetComponent<Button>(), () =>
            {
                step3_UpgradeWeaponPart.Execute();
            });

            // The Weapons tab highlight is removed now, while the tile is highlighted a frame
            // later by delayedHighlight.
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(WeaponSkillButton));
            StartCoroutine(delayedHighlight(WeaponSkillButton));
            TutorialManager.Instance.FadeBackgroundOutIn();
            // The hint is placed at the end of the frame at offset (0, -1.5) from the tile, while
            // it is shown and starts its 0.5 second fade-in right away.
            StartCoroutine(delayedTextHint(WeaponSkillButton, new Vector2(0, -1.5f)));
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(true);
            StartCoroutine(TutorialManager.FadeIn(TutorialManager.Instance.TutorialHint.gameObject, 0.5f));
            TutorialManager.Instance.UpperHintArrow.gameObject.SetActive(true);
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("TUTORIAL_UPG_WEAPON"));
        });

        // The tile shows its own upgrade button once selected; the hand moves there.
        step3_UpgradeWeaponPart.AddOnExecuteAction(() =>
        {
            // Step 3 changes only the hand and the end button; the tile highlight and the hint of
            // step 2 stay.
            step3_UpgradeWeaponPart.SetEndButton(WeaponUpgradeButton.GetComponent<Button>(), () =>
            {
                step4_clickPlay.Execute();
            });

            StartCoroutine(delayedHandMovement(WeaponUpgradeButton));
        });

        step4_clickPlay.AddOnExecuteAction(() =>
        {
            tutorialEventWeaponMenu += SendEventTutorialWeaponsUpgrade;
            if (tutorialEventWeaponMenu != null)
            {
                tutorialEventWeaponMenu();
            }

            step4_clickPlay.SetEndButton(PlaySectionButton.GetComponent<Button>(), () =>
            {
                step5_clickBigPlay.Execute();
            });

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            // Here the hand is placed at once, not at the end of the frame.
            TutorialManager.Instance.SetTutorialHand(PlaySectionButton);
            TutorialManager.Instance.HighlightUIElement(PlaySectionButton);
            TutorialManager.Instance.SetHintText(Localizer.Instance.getLocalizedText("TUTORIAL_UPG2"));
            StartCoroutine(TutorialManager.DelayedFadeOut(TutorialManager.Instance.TutorialHint.gameObject, 0.5f, 4f));
        });

        step5_clickBigPlay.AddOnExecuteAction(() =>
        {
            // Cancels the hint fade-out and pending hand moves of the earlier steps.
            StopAllCoroutines();
            tutorialEventWeaponMenu += SendEventTutorialWeaponsPlay;
            if (tutorialEventWeaponMenu != null)
            {
                tutorialEventWeaponMenu();
            }

            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);

            // The last end button starts no further step; it sends tutorial.thirdMissionStart
            // once, because the end flag in SetEndButton ignores later clicks.
            step5_clickBigPlay.SetEndButton(PlayBigButton.GetComponent<Button>(), () =>
            {
                tutorialEventWeaponMenu += SendEventThirdMission;
                if (tutorialEventWeaponMenu != null)
                {
                    tutorialEventWeaponMenu();
                }
            });

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(PlayBigButton));
            TutorialManager.Instance.HighlightUIElement(PlayBigButton);
            TutorialManager.Instance.FadeBackgroundOutIn();
            TutorialManager.Instance.TutorialHint.gameObject.SetActive(false);
        });

        step1_clickWeapons.Execute();
    }

    /// <summary>
    /// Gives the tokens the next level of the weapon part needs, and when coins are short the
    /// whole price of that level, so the guided upgrade cannot fail.
    /// </summary>
    private void makeUpgradeAffordable()
    {
        // UpgradedSkill is used first, then the skill of the UpgradeableSkillHandler on
        // WeaponSkillButton; with neither, nothing is given.
        Skill skill = UpgradedSkill;
        if (skill == null && WeaponSkillButton != null)
        {
            UpgradeableSkillHandler handler = WeaponSkillButton.GetComponent<UpgradeableSkillHandler>();
            skill = handler != null ? handler.skill : null;
        }
        if (skill == null)
        {
            return;
        }

        PriceListSpecs priceSpecs = ListConfig<PriceListSpecs, PriceListIds>.getSpecs(skill.UpgradePrices);
        int level = GameData.Instance.getSkillLevel(skill.Id);
        // Example: if the current level needs 10 tokens and 4 are owned, 6 are added; with 12
        // owned the result is -2 and nothing is added.
        int missingTokens = priceSpecs.getRequiredTokensAtLevel(level) - (int)GameData.Instance.getTokenCount(skill.Id);
        if (missingTokens > 0)
        {
            GameData.Instance.addTokens(skill.Id, missingTokens, true);
        }
        // Example: a price of 500 with 300 coins adds the full 500, not the 200 short, leaving 800
        // coins; with 600 coins nothing is added.
        int costPrice = priceSpecs.getPriceAtLevel(level);
        if (GameData.Instance.getCoins() < costPrice)
        {
            GameData.Instance.addCoins(costPrice);
        }
    }

    /// <summary>
    /// Waits until the end of the current frame before the hint is placed against the target's
    /// RectTransform.
    /// </summary>
    private IEnumerator delayedTextHint(GameObject target, Vector2 relativeOffset)
    {
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHintRelativePosition(target.GetComponent<RectTransform>(), relativeOffset);
    }

    /// <summary>
    /// Highlights on the next frame: the Weapons panel has just been shown, and its
    /// WeaponMenuUpdater collects the tiles among its children in Start, before the highlight
    /// lifts the tile out of the panel.
    /// </summary>
    private IEnumerator delayedHighlight(GameObject target)
    {
        yield return null;
        TutorialManager.Instance.HighlightUIElement(target);
    }

    private IEnumerator delayedHandMovement(GameObject target)
    {
        // The hand is moved after the current frame has finished, in the same way as the hint.
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHand(target);
    }

    /// <summary>
    /// Each sender sends its named event, then pushes the user attributes, then removes itself from
    /// tutorialEventWeaponMenu, so a later raise does not send the event again.
    /// </summary>
    private void SendEventTutorialWeaponsOpen()
    {
        SWRVE.SendEvent("tutorial.weaponsMenuOpen", null);
        SWRVE.SendUserAttributes();
        tutorialEventWeaponMenu -= SendEventTutorialWeaponsOpen;
    }

    private void SendEventTutorialWeaponsUpgrade()
    {
        SWRVE.SendEvent("tutorial.weaponsUpgrade", null);
        SWRVE.SendUserAttributes();
        tutorialEventWeaponMenu -= SendEventTutorialWeaponsUpgrade;
    }

    private void SendEventThirdMission()
    {
        SWRVE.SendEvent("tutorial.thirdMissionStart", null);
        SWRVE.SendUserAttributes();
        tutorialEventWeaponMenu -= SendEventThirdMission;
    }

    private void SendEventTutorialWeaponsPlay()
    {
        SWRVE.SendEvent("tutorial.weaponsPlay", null);
        SWRVE.SendUserAttributes();
        tutorialEventWeaponMenu -= SendEventTutorialWeaponsPlay;
    }
}
