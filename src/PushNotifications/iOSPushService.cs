using System;
using UnityEngine;
#if UNITY_IOS
using UnityEngine.iOS;
#endif

namespace PushNotifications
{
    public class iOSPushService : IPushService
    {
        public iOSPushService()
        {
            
        }

        public void CreateLocalPush(string title, string body, DateTime fireTime)
        {
#if UNITY_IOS
            var localNotification = new LocalNotification();
            localNotification.fireDate = fireTime;
            localNotification.alertBody = body;
            localNotification.alertAction = body;
            localNotification.hasAction = true;
            localNotification.soundName = LocalNotification.defaultSoundName;
            localNotification.applicationIconBadgeNumber = 1;
            NotificationServices.ScheduleLocalNotification(localNotification);
#endif
        }

        public void CancelAllLocalNotifications()
        {
#if UNITY_IOS
            NotificationServices.ClearLocalNotifications();
#endif
        }
    }
}
