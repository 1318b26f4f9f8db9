/*
 * Component that schedules the app's local reminder notifications. On Awake, Init creates an
 * Android notification backend and clears pending notifications. While the app is paused, a fixed
 * set of reminders with localized bodies is scheduled, and they are cleared again when the app
 * resumes. Debug builds use a schedule measured in seconds, release builds one measured in days.
 * The public create and cancel calls do nothing until Init has created the backend.
 */
using System;
using System.Collections.Generic;
using Localization;
using UnityEngine;
using Zenject;

namespace PushNotifications
{
    public class PushController : MonoBehaviour, IPushService
    {
        [Inject]
        protected readonly ILocalizationController _localizationController;
        public event Action OnPushRequestConfirm;

        public bool IsInitiated { get { return _isInitiated; } }
        public bool IsAvailable { get { return true; } private set { } }

        /// <summary>
        /// Backend that the public push methods forward to; it stays null until Init runs.
        /// </summary>
        private IPushService _behavior;
        /// <summary>
        /// Set by Init and never cleared, so setup happens once per component.
        /// </summary>
        private bool _isInitiated = false;

        protected virtual void Awake()
        {
            Init();
        }
        
        public void PushRequestConfirm()
        {
            if (IsAvailable)
            {
                return;
            }

            IsAvailable = true;
            Init();
            CreatePushes();

            if (OnPushRequestConfirm != null)
            {
                OnPushRequestConfirm();
            }
        }

        protected void Init()
        {
            // Returning early once Init has run means repeated calls neither replace the backend
            // nor clear notifications again.
            if (!IsAvailable || _isInitiated)
            {
                return;
            }

            _isInitiated = true;
            _behavior = new AndroidPushService();

            // Clearing at start-up cancels notifications scheduled in an earlier session before
            // new ones are scheduled on pause.
            CancelAllLocalNotifications();
        }

        public void CreateLocalPush(string title, string body, DateTime fireTime)
        {
            if(_behavior == null || !IsAvailable)
            {
                return;
            }

            _behavior.CreateLocalPush(title, body, fireTime);
        }

        public void CancelAllLocalNotifications()
        {
            if (_behavior == null || !IsAvailable)
            {
                return;
            }

            _behavior.CancelAllLocalNotifications();
        }
        
        /// <summary>
        /// Pausing schedules the reminders for the time the app is in the background, and resuming
        /// cancels them. Nothing happens before Init has run.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            if (!_isInitiated)
            {
                return;
            }

            if (isPaused)
            {
                CreatePushes();
            }
            else
            {
                CancelAllLocalNotifications();
            }
        }

        protected virtual void CreatePushes()
        {
            if (Debug.isDebugBuild)
            {
                CreateTestPushes();
            }
            else
            {
                CreateWorkPushes();
            }
        }

        /// <summary>
        /// Passes the key chosen by GetRandomItem from the list to the localization controller and
        /// returns the translated text.
        /// </summary>
        protected string GetPushBody(List<string> keys)
        {
            return _localizationController.GetText(keys.GetRandomItem());
        }
        
        /// <summary>
        /// Debug schedule: a plain "test" push after 10 seconds, then the five reminder texts at
        /// 30, 60, 90, 120 and 150 seconds after the pause.
        /// </summary>
        protected virtual void CreateTestPushes()
        {
            Debug.Log("test push created");
            var title = _localizationController.GetText("Common.AppName");
            var body = "test";

            CreateLocalPush(title, body, DateTime.Now.AddSeconds(10));

            body = GetPushBody(new List<string>{"Service.Push.Day01_var1", "Service.Push.Day01_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddSeconds(30));

            body = GetPushBody(new List<string>{"Service.Push.Day03_var1", "Service.Push.Day03_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddSeconds(60));

            body = GetPushBody(new List<string>{"Service.Push.Day07_var1", "Service.Push.Day07_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddSeconds(90));

            body = GetPushBody(new List<string>{"Service.Push.Day14_var1", "Service.Push.Day14_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddSeconds(120));

            body = GetPushBody(new List<string>{"Service.Push.Day21_var1", "Service.Push.Day21_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddSeconds(150));
        }
        
        /// <summary>
        /// Release schedule: reminders 1, 3, 7, 14 and 21 days after the pause, each titled with
        /// the localized app name and using one of that day's two text keys.
        /// </summary>
        protected virtual void CreateWorkPushes()
        {
            var title = _localizationController.GetText("Common.AppName");
            var body = string.Empty;

            body = GetPushBody(new List<string>{"Service.Push.Day01_var1", "Service.Push.Day01_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddDays(1));

            body = GetPushBody(new List<string>{"Service.Push.Day03_var1", "Service.Push.Day03_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddDays(3));

            body = GetPushBody(new List<string>{"Service.Push.Day07_var1", "Service.Push.Day07_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddDays(7));

            body = GetPushBody(new List<string>{"Service.Push.Day14_var1", "Service.Push.Day14_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddDays(14));

            body = GetPushBody(new List<string>{"Service.Push.Day21_var1", "Service.Push.Day21_var2"});
            CreateLocalPush(title, body, DateTime.Now.AddDays(21));
        }
    }
}
