/*
 * Manages the two free chest slots. It builds spawn intervals from a comma-separated attribute,
 * creates and replaces chest data in the saved game list, and hands each entry to its FreeChest
 * view. A new chest opens at the current time plus an interval picked by how many chests have been
 * created so far, so waits grow up to the last listed value. Refresh runs on enable, on disable
 * and after each click: it swaps opened slots for new chests, saves, and reschedules the menu and
 * push notifications. InitFreeChests must run before Refresh, because it fills _spawnTimes.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class FreeChestsHandler : MonoBehaviour
{
    public MenuNavigationBar menuNavigationBar;
    public FreeChest[] FreeChests;
    public Material readyChestMaterial, grayedChestMaterial;
    public GameObject NewShop;

    private List<int> _spawnTimes;
    private bool showNewShop = false;

    [HideInInspector]
    public bool IsOpening;

    void Awake()
    {
        // The material is copied before tinting, so the originally assigned material keeps its
        // color.
        grayedChestMaterial = new Material(grayedChestMaterial);
        grayedChestMaterial.color = new Color(0.23f, 0.62f, 0.60f);
        // The console command hides this panel to show the other shop; the flag stays set, so
        // every later OnEnable redirects again.
        ConsoleCommandManager.RegisterConsoleCommand("shownewshop", () =>
        {
            showNewShop = true;
            checkForNewShop();
        }, string.Empty);
    }

    private event Action menuEventStore;

    public void InitFreeChests()
    {
        // The leading 0 makes the first chest available at once; the default list then gives 5,
        // 15, 30, 60 and 240 minutes.
        _spawnTimes = new List<int> { 0 };
        var spawnTimesStr = SWRVE.GetResourceAttribute("FreeChests", "SpawnTimes", "5,15,30,60,240").Split(',');
        _spawnTimes.AddRange(Array.ConvertAll(spawnTimesStr, int.Parse));

        List<FreeChestData> fcl = GameData.Instance.GetFreeChests();
        // Fewer than two entries, or an unfinished tutorial, rebuilds both chests; the total
        // counter is reset before they are created, because each creation reads and then
        // increments it.
        if (fcl.Count < 2 || !GameData.Instance.tutorialDailyRewardsCompleted)
        {
            fcl.Clear();
            GameData.Instance.ResetTotalFreeChests();
            for (int i = 0; i < 2; i++)
            {
                fcl.Add(CreateNewChest());
            }

            GameData.Instance.savePlayerData();
        }

        // Refresh already schedules notifications when it replaces a slot, so they are scheduled
        // here only when it did not.
        if (!Refresh())
        {
            ScheduleNotifications();
        }

        FreeChests[0].FreeChestData = fcl[0];
        FreeChests[1].FreeChestData = fcl[1];
    }

    private void OnEnable()
    {
        IsOpening = false;

        GetComponent<CanvasGroup>().alpha = 1f;
        Refresh();

        // Subscribed on enable and removed on disable, so the store-entry event is sent once per
        // enable.
        menuEventStore += SendEventEnterStore;

        if (menuEventStore != null)
            menuEventStore();

        checkForNewShop();
    }

    private void checkForNewShop()
    {
        if(showNewShop)
        {
            NewShop.SetActive(true);
            gameObject.SetActive(false);
        }
    }

    private void OnDisable()
    {
        Refresh();

        menuEventStore -= SendEventEnterStore;
    }

    private void ScheduleNotifications()
    {
        int fastestFreeChestOpenTime = GameData.Instance.GetClosestFreeChestInSeconds();
        // When the value is zero or less, existing notifications are left unchanged.
        if (fastestFreeChestOpenTime <= 0)
        {
            return;
        }

        // The menu update is set one second after the open time and the push exactly at it;
        // earlier pushes are cancelled first.
        menuNavigationBar.ScheduleUpdateNotifications(fastestFreeChestOpenTime + 1);

        PushNotificationsManager.CancelAllNotifications();
        PushNotificationsManager.ScheduleLocalNotification(TimeSpan.FromSeconds(fastestFreeChestOpenTime), "Outer Pioneer", Localizer.text("FREE_CHEST_PUSH"));
    }

    public void ResetChestsRotation()
    {
        foreach (FreeChest fc in FreeChests)
        {
            fc.ResetChestRotation();
        }
    }

    public void ScaleOtherChests(float scale)
    {
        foreach (FreeChest fc in FreeChests)
        {
            // Chests that are opening keep the scale their coroutine is animating.
            if (false == fc.IsOpening)
            {
                fc.ChestAnimation.transform.localScale = new Vector3(scale, scale, scale);
            }
        }
    }

    public void RotateChestsTo(Vector3 rotationVector)
    {
        foreach (FreeChest fc in FreeChests)
        {
            iTween.RotateTo(fc.ChestAnimation.gameObject, new Hashtable
            {
                { "rotation", rotationVector },
                { "time", 1f },
                { "islocal", true }
            });
        }
    }

    public bool Refresh()
    {
        List<FreeChestData> fdl = GameData.Instance.GetFreeChests();
        bool haveOpenedChest = false;
        // Expects at least two list entries, which InitFreeChests guarantees.
        for (int i = 0; i < 2; i++)
        {
            if(fdl[i].isOpened == true)
            {
                // The saved list and the view both receive the new chest.
                FreeChests[i].FreeChestData = fdl[i] = CreateNewChest();
                haveOpenedChest = true;
            }
        }

        if (!haveOpenedChest)
        {
            return false;
        }

        GameData.Instance.savePlayerData();
        ScheduleNotifications();
        return true;
    }

    private FreeChestData CreateNewChest()
    {
        // The open time is the rounded current timestamp plus the interval for the number of
        // chests created so far; that number is incremented afterwards.
        FreeChestData fcd = new FreeChestData(System.Math.Round(Utils.getSystemTimestamp()) + GetTimeInterval(GameData.Instance.GetTotalFreeChests()));
        GameData.Instance.IncreaseTotalFreeChests();

        return fcd;
    }

    private int GetTimeInterval(int counter)
    {
        // Counts past the end reuse the last interval; with the defaults, a counter of 5 or more
        // gives 240 minutes, which is 14400 seconds.
        if (counter >= _spawnTimes.Count)
        {
            counter = _spawnTimes.Count - 1;
        }
        return _spawnTimes[counter] * 60;
    }

    private void SendEventEnterStore()
    {
        SWRVE.SendEvent("menu.store");
        SWRVE.SendUserAttributes();
    }
}
