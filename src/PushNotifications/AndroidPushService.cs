/*
 * Schedules Android local notifications through the notification plugin, turning an absolute fire
 * time into a delay from now.
 */
using System;
using Assets.SimpleAndroidNotifications;
using UnityEngine;

namespace PushNotifications
{
    public sealed class AndroidPushService : IPushService
    {
        public void CreateLocalPush(string title, string body, DateTime fireTime)
        {
            // Fire times at or before now are dropped; a time ten seconds ahead becomes a
            // ten-second delay.
            if (DateTime.Compare(fireTime, DateTime.Now) <= 0)
            {
                return;
            }

            NotificationManager.SendWithAppIcon((fireTime - DateTime.Now), title, body, Color.gray, NotificationIcon.notifyiconsmall);
        }

        public void CancelAllLocalNotifications()
        {
            NotificationManager.CancelAll();
        }
    }
}
