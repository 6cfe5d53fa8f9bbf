// Stand-in for the Simple Android Notifications plug-in: keeps the scheduled local notifications in a list.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public class NotificationParams
    {
        public int Id;
        public TimeSpan Delay;
        public string Title;
        public string Message;
        public Color SmallIconColor;
        public NotificationIcon SmallIcon;
    }

    public static class NotificationManager
    {
        // Test record: notifications scheduled and not cancelled.
        public static readonly List<NotificationParams> scheduled = new List<NotificationParams>();

        public static int SendCustom(NotificationParams notificationParams)
        {
            Cancel(notificationParams.Id);
            scheduled.Add(notificationParams);
            Debug.Log("Notification: \"" + notificationParams.Title + "\" in " + notificationParams.Delay);
            return notificationParams.Id;
        }

        public static void Cancel(int id)
        {
            scheduled.RemoveAll(p => p.Id == id);
        }
    }
}
