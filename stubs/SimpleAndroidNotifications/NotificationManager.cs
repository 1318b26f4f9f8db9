// Stand-in for the "Simple Android Notifications" plugin (the real one schedules Android alarms): it
// keeps every scheduled notification in NotificationManager.Scheduled, and CancelAll empties it.
using System;
using System.Collections.Generic;
using SdkStandIns;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Bell,
        Clock,
        Event,
        Heart,
        Message,
        Star,
        notifyiconsmall
    }

    /// <summary>One scheduled notification.</summary>
    public class ScheduledNotification
    {
        public int Id;
        public TimeSpan Delay;
        /// <summary>Local time it fires at: the time of scheduling plus the delay.</summary>
        public DateTime FireTime;
        public string Title;
        public string Message;
        public Color SmallIconColor;
        public NotificationIcon SmallIcon;
    }

    public static class NotificationManager
    {
        private static int _lastId;

        static NotificationManager()
        {
            SdkFrames.OnReset(() =>
            {
                Scheduled.Clear();
                _lastId = 0;
            });
        }

        /// <summary>Host view: the notifications scheduled and not cancelled.</summary>
        public static readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon = NotificationIcon.Bell)
        {
            var notification = new ScheduledNotification
            {
                Id = ++_lastId,
                Delay = delay,
                FireTime = DateTime.Now + delay,
                Title = title,
                Message = message,
                SmallIconColor = smallIconColor,
                SmallIcon = smallIcon
            };
            Scheduled.Add(notification);
            return notification.Id;
        }

        public static void CancelAll()
        {
            Scheduled.Clear();
        }
    }
}
