/*
 * Static wrapper for local notifications: scheduling sends one with the app icon, a bell and a
 * colour from the colour config, but only if the player allows notifications; cancelling clears
 * all pending ones.
 */
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

public class PushNotificationsManager
{

    public PushNotificationsManager()
    {
    }

    public static void ScheduleLocalNotification(TimeSpan delay, string title, string message)
    {
        if (GameData.Instance.allowedNotifications)
        {
            NotificationManager.SendWithAppIcon(delay, title, message, ListConfig<ColorSpecs, ColorIds>.getSpecs(ColorIds.COLOR_GALACTIC).color, NotificationIcon.Bell);
        }
    }

    public static void Register()
    {
    }

    public static void CancelAllNotifications()
    {
        NotificationManager.CancelAll();
    }
}
