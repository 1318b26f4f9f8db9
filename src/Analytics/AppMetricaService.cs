/*
 * Sends analytics events to AppMetrica, gated on the COPPA age check. Initialize starts AppMetrica
 * at once when the user is not under age; otherwise, if no age is known yet, it waits for one age
 * update and decides then. Starting means writing settings into the prefab's AppMetrica component
 * and instantiating the prefab. LogEvent drops every event while the user counts as under age and
 * turns the parameter list into a nested dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;

namespace Analytics
{
    public class AppMetricaService : IAnalyticsService, IInitializable
    {
        [Inject] private readonly COPPA _coppa;
        [Inject] private readonly IDebugService _debugService;
        [Inject(Id = AppMetricaInstaller.AppMetricaPrefabName)]
        private readonly GameObject _appMetricaPrefab;

        public void Initialize()
        {
            // If the user is under age and an age already exists, AppMetrica is not started this
            // session.
            if (!_coppa.IsUnderAge)
                InitializeAppMetrica();
            else if (!_coppa.AgeExists)
                _coppa.OnAgeUpdate += CoppaAgeUpdatedHandler;
        }

        private void CoppaAgeUpdatedHandler()
        {
            // Unsubscribes first so the decision is taken on the first age update only.
            _coppa.OnAgeUpdate -= CoppaAgeUpdatedHandler;
            if (!_coppa.IsUnderAge) InitializeAppMetrica();
        }

        private void InitializeAppMetrica()
        {
            var appMetrica = _appMetricaPrefab.GetComponent<AppMetrica>();
            // Settings go into non-public instance fields by reflection, written on the prefab
            // before Object.Instantiate so the copy is made from the configured prefab.
            typeof(AppMetrica).GetField("ApiKey", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appMetrica, AppMetricaSettings.ApiKey);
            typeof(AppMetrica).GetField("ExceptionsReporting", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appMetrica, AppMetricaSettings.ExceptionsReporting);
            typeof(AppMetrica).GetField("SessionTimeoutSec", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appMetrica, AppMetricaSettings.SessionTimeoutSec);
            typeof(AppMetrica).GetField("LocationTracking", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appMetrica, AppMetricaSettings.LocationTracking);
            typeof(AppMetrica).GetField("Logs", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appMetrica, AppMetricaSettings.Logs);
            typeof(AppMetrica).GetField("HandleFirstActivationAsUpdate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appMetrica, AppMetricaSettings.HandleFirstActivationAsUpdate);
            typeof(AppMetrica).GetField("StatisticsSending", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(appMetrica, AppMetricaSettings.StatisticsSending && !_coppa.IsUnderAge);

            var appMetricaPrefabInstance = Object.Instantiate(_appMetricaPrefab);
            // Renaming drops Unity's "(Clone)" suffix and gives the instance the installer's name.
            appMetricaPrefabInstance.name = AppMetricaInstaller.AppMetricaPrefabName;
        }

        public void LogEvent(string message, List<string> parameters = default(List<string>))
        {
            if (_coppa.IsUnderAge) return;

            if (parameters == null || parameters.IsNullOrEmpty())
                AppMetrica.Instance.ReportEvent(message);
            else if (parameters.Count == 1)
            {
                // A single parameter becomes a key with an empty-string value.
                Dictionary<string, object> eventParameters = new Dictionary<string, object>
                {
                    {parameters[0], string.Empty}
                };

                AppMetrica.Instance.ReportEvent(message, eventParameters);
            }
            else
            {
                // The last entry is the innermost value and each earlier entry wraps it as a key:
                // [a, b, c, d] gives {a: {b: {c: d}}}. The last two entries are removed from the
                // caller's list along the way.
                var lastParameter = parameters.Last();
                parameters.RemoveAt(parameters.Count-1);

                Dictionary<string, object> eventParameters = new Dictionary<string, object>
                {
                    {parameters.Last(), lastParameter}
                };
                parameters.RemoveAt(parameters.Count - 1);

                if (!parameters.IsNullOrEmpty())
                {
                    if (parameters.Count > 0)
                    {
                        for (int i = parameters.Count - 1; i >= 0; i--)
                        {
                            var newDict = new Dictionary<string, object>();
                            newDict.Add(parameters[i], eventParameters);
                            eventParameters = newDict;
                        }
                    }
                }

                AppMetrica.Instance.ReportEvent(message, eventParameters);
            }
        }
    }
}
