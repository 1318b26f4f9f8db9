using System;

namespace PushNotifications
{
    /// <summary>
    /// Schedules and cancels local notifications. Implemented by AndroidPushService, iOSPushService
    /// and PushController (which forwards to one of them).
    /// </summary>
    public interface IPushService
    {
        void CreateLocalPush(string title, string body, DateTime fireTime);

        void CancelAllLocalNotifications();
    }
}
