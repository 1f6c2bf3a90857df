// Stand-in for Simple Android Notifications' NotificationManager and NotificationIcon (not the asset's): scheduled
// notifications are kept (delay, title, text) and logged; CancelAll clears them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell
    }

    public static class NotificationManager
    {
        private static readonly List<KeyValuePair<int, string>> _scheduled = new List<KeyValuePair<int, string>>();
        private static int _lastId;

        /// <summary>Schedules a notification after the delay; returns its id.</summary>
        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            int id = ++_lastId;
            string text = "in " + delay + ": " + title + " - " + message;
            _scheduled.Add(new KeyValuePair<int, string>(id, text));
            Debug.Log("Notification " + id + " scheduled " + text);
            return id;
        }

        public static void CancelAll()
        {
            Debug.Log("Notifications: " + _scheduled.Count + " cancelled");
            _scheduled.Clear();
        }
    }
}
