/*
 * Runs a daily reward tutorial: open the store, open the free chest, wait for its animation,
 * answer a push notification popup, then press play. Most steps chain through end buttons. Step
 * three runs 4 seconds after the chest click, and the popup's answer moves on to step four.
 * Finishing marks the tutorial complete, saves player data, sends analytics, shows the
 * leaderboards panel and turns on the internet connection check. Both analytics events are added
 * in Start and removed in OnDisable.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using UnityEngine.UI;

public class TutorialDailyReward: MonoBehaviour
{

    public GameObject StoreNavigationButton;
    public GameObject FreeChestButton;
    public GameObject PlayNavigationButton;
    public PopupHandler PopupHandler;
    public GameObject Chest3DTexture;
    public LeaderboardsMiniPanel LeaderboardsMiniPanel;

    /// <summary>
    /// Each event has one handler, added in Start. The null checks skip sending once OnDisable has
    /// removed it.
    /// </summary>
    private event Action tutorialEventRewardChest;
    private event Action tutorialEventFinish;

    protected virtual void Start()
    {
        TutorialStep step1_clickStore = new TutorialStep();
        TutorialStep step2_openFreeChest = new TutorialStep();
        TutorialStep step3_waitForAnimation = new TutorialStep();
        TutorialStep step4_popupDailyRewardsPushes = new TutorialStep();

        tutorialEventRewardChest += SendEventTutorialRewardChest;
        tutorialEventFinish += SendEventTutorialFinish;

        TutorialManager.Instance.BackgroundFade.gameObject.SetActive(true);
        TutorialManager.Instance.FadeBackgroundIn();

        step1_clickStore.AddOnExecuteAction(() =>
        {
            step1_clickStore.SetEndButton(this.StoreNavigationButton.GetComponent<UnityEngine.UI.Button>(), () =>
            {
                step2_openFreeChest.Execute();
            });

            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            StartCoroutine(delayedHandMovement(this.StoreNavigationButton));
            TutorialManager.Instance.HighlightUIElement(this.StoreNavigationButton);
        });
        
        step2_openFreeChest.AddOnExecuteAction(() =>
        {
            step2_openFreeChest.SetEndButton(this.FreeChestButton.GetComponent<UnityEngine.UI.Button>(), () =>
            {
                // Hides the hand and waits 4 s so the chest animation can play before the popup
                // appears.
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);
                StartCoroutine(delayedTutorialStep(step3_waitForAnimation, 4f));
            });

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            TutorialManager.Instance.HighlightUIElement(this.FreeChestButton);
            // The 3D chest texture is highlighted along with the button.
            TutorialManager.Instance.HighlightUIElement(this.Chest3DTexture);
            StartCoroutine(delayedHandMovement(FreeChestButton));
        });

        step3_waitForAnimation.AddOnExecuteAction(() =>
        {
            if (tutorialEventRewardChest != null)
            {
                tutorialEventRewardChest();
            }

            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            // Both answers execute step four, so the tutorial goes on either way. Only Yes
            // registers for push notifications and sets allowedNotifications. Each answer sends
            // menu.pushPopup with allowed set to its choice.
            PopupHandler.ShowPopup(Localizer.text("PUSH_POPUP_HEADER"),
               Localizer.text("PUSH_POPUP_INFO"), "DailyRewardsNotificationsPopup", Localizer.text("YES"), Localizer.text("NO"),
               string.Empty, string.Empty, false, false, false, () =>
               {
                   PushNotificationsManager.Register();
                   GameData.Instance.allowedNotifications = true;
                   step4_popupDailyRewardsPushes.Execute();
                   SWRVE.EventBuilder eventParams = new SWRVE.EventBuilder();
                   eventParams.AddParam ("allowed", true);
                   SWRVE.SendEvent("menu.pushPopup", eventParams);
                   SWRVE.SendUserAttributes();
               }, () =>
               {
                   step4_popupDailyRewardsPushes.Execute();
                   SWRVE.EventBuilder eventParams = new SWRVE.EventBuilder();
                   eventParams.AddParam ("allowed", false);
                   SWRVE.SendEvent("menu.pushPopup", eventParams);
                   SWRVE.SendUserAttributes();
               }, null);
            // The popup background is hidden here; step four turns it back on.
            PopupHandler.BackgroundImage.enabled = false;
        });

        step4_popupDailyRewardsPushes.AddOnExecuteAction(() =>
        {
            step4_popupDailyRewardsPushes.SetEndButton(this.PlayNavigationButton.GetComponent<UnityEngine.UI.Button>(), () =>
            {
                TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
                TutorialManager.Instance.BackgroundFade.gameObject.SetActive(false);
                TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(false);

                // Completion is saved at once, before the finish event and the panel update.
                GameData.Instance.completeTutorial();
                GameData.Instance.savePlayerData();
                if (tutorialEventFinish != null)
                {
                    tutorialEventFinish();
                }

                // Shows and refreshes the leaderboards mini panel, then enables the first
                // CheckInternetConnection found.
                LeaderboardsMiniPanel.gameObject.SetActive(true);
                LeaderboardsMiniPanel.updatePanel();
                (FindObjectOfType<CheckInternetConnection>() as CheckInternetConnection).enabled = true;
            });
            PopupHandler.BackgroundImage.enabled = true;

            TutorialManager.Instance.TutorialHandHandler.gameObject.SetActive(true);
            TutorialManager.Instance.RemoveAllUIElementsFromHightlight();
            StartCoroutine(delayedHandMovement(PlayNavigationButton));
            TutorialManager.Instance.HighlightUIElement(this.PlayNavigationButton);
        });

        step1_clickStore.Execute();
    }

    /// <summary>
    /// Removes the two handlers that Start added.
    /// </summary>
    private void OnDisable()
    {
        tutorialEventRewardChest -= SendEventTutorialRewardChest;
        tutorialEventFinish -= SendEventTutorialFinish;
    }

    private IEnumerator delayedHandMovement(GameObject target)
    {
        yield return new WaitForEndOfFrame();
        TutorialManager.Instance.SetTutorialHand(target);
    }

    /// <summary>
    /// Delay used to run step three after the chest click.
    /// </summary>
    private IEnumerator delayedTutorialStep(TutorialStep step, float delay)
    {
        yield return new WaitForSeconds(delay);
        step.Execute();
    }

    private void SendEventTutorialRewardChest()
    {
        SWRVE.SendEvent("tutorial.openRewardChest", null);
        SWRVE.SendUserAttributes();
    }

    private void SendEventTutorialFinish()
    {
        SWRVE.SendEvent("tutorial.finish", null);
        SWRVE.SendUserAttributes();
    }
}
