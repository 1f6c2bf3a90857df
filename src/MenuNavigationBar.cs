/*
 * Keeps one navigation button active at a time and slides a Ribbon marker to it with an iTween
 * value tween. It keeps skill and shop notification badges in step with GameData, and sends a
 * menu.enterMain analytics event with user attributes through an event raised in OnEnable. Start
 * activates the first listed button and, once the daily rewards tutorial is done, sets up free
 * chests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuNavigationBar : MonoBehaviour {
    public List<NavigationButton> NavigationButtons;
    public RectTransform Ribbon;
    public RectTransform RibbonImage;
    public List<SkillsNotificationHandler> NotificationHandlers;
    public ShopNotificationHandler ShopNotificationHandler;
    public FreeChestsHandler FreeChestsHandler;
    private NavigationButton currentActiveButton;
    /// <summary>
    /// Holds SendEventEnterMain from Awake until OnDisable removes it; OnEnable raises it only
    /// while it has a handler.
    /// </summary>
    private event Action menuEventEnterMain;

    private void Awake() {
        menuEventEnterMain += SendEventEnterMain;
    }

    public void Start() {
        currentActiveButton = NavigationButtons.First();
        currentActiveButton.Activate();

        if (GameData.Instance.tutorialDailyRewardsCompleted) {
            this.FreeChestsHandler.InitFreeChests();
        }
    }


    public void ScheduleUpdateNotifications(int timeInSeconds){
        // Invoke finds UpdateNotificationsStatus by name, so renaming that method breaks this call
        // without a compile error.
        Invoke("UpdateNotificationsStatus", timeInSeconds);
    }

    public void UpdateNotificationsStatus()
    {
        for(int i = 0; i < NotificationHandlers.Count; i++)
        {
            NotificationHandlers[i].UpdateNotificationStatus();
        }  

        this.ShopNotificationHandler.UpdateNotificationStatus();
    }

    public void HideActiveButtonHighlight() {
        Ribbon.gameObject.SetActive(false);
    }

    public void ChangeActiveButton(NavigationButton navigationButton) {
        Ribbon.gameObject.SetActive(true);

        // Tapping the button that is already active only re-shows the ribbon.
        if (currentActiveButton != navigationButton) {

            for (int i = 0; i < NavigationButtons.Count; i++) {
                if (NavigationButtons[i] == navigationButton) {
                    if (Ribbon.gameObject.activeSelf) {
                        NavigationButtons[i].Activate();
                        // Any running ribbon tween is stopped first, so a quick second tap does
                        // not leave two tweens moving the ribbon at once.
                        iTween.Stop(gameObject);
                        // iTween calls updateRibbonPosition by name with each interpolated y value
                        // over 0.25 seconds.
                        iTween.ValueTo(gameObject, iTween.Hash("from", Ribbon.localPosition.y,
                                "to", NavigationButtons[i].transform.localPosition.y,
                                "time", 0.25f, "easeType", iTween.EaseType.easeOutExpo,
                                "onupdate", "updateRibbonPosition"));
                    } else {
                        Ribbon.localPosition = new Vector3(0f, NavigationButtons[i].transform.localPosition.y);
                    }
                } else {
                    NavigationButtons[i].Deactivate();
                }
            }

            currentActiveButton = navigationButton;
        }
    }

    private void updateRibbonPosition(float value) {
        Ribbon.localPosition = new Vector3(0, value);
    }

    private void OnEnable() {
        if (menuEventEnterMain != null) {
            menuEventEnterMain();
        }
    }
    
    void Update () {
       
        // Polled every frame, but the badges are refreshed only when the shop badge's visibility
        // disagrees with free chest availability.
        if (this.ShopNotificationHandler.NotificationObject.activeSelf != GameData.Instance.IsFreeChestAvailable())
		{
			UpdateNotificationsStatus();
        }

    }

    private void OnDisable() {
        menuEventEnterMain -= SendEventEnterMain;
    }

    private void SendEventEnterMain() {
        SWRVE.SendEvent("menu.enterMain");
        SWRVE.SendUserAttributes();
    }
}
