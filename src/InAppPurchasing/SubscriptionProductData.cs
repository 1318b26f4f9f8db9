/*
 * Subscription record: it keeps the list of purchase and expiration periods in PlayerPrefs as JSON
 * and works out from the global UTC time whether one of them is current. The result is kept in a
 * flag that Refresh can only turn on, and FakePurchase sets it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;

namespace InAppPurchasing
{
    public class SubscriptionProductData : AbstractProductData
    {
        /// <summary>
        /// Both are used by IsSubscriptionActiveReal, so Refresh needs them to be injected first.
        /// </summary>
        [Inject] protected readonly IDebugService _debugService;
        [Inject] protected readonly TimeService _timeService;

        private const string SavePrefsFormat = "{0}_SUBSCRIPTIONS_DATA";

        private string PrefsName => string.Format(SavePrefsFormat, InAppId);

        private List<SubscriptionPeriodData> periodsData = new List<SubscriptionPeriodData>();

        public TimeSpan SubscriptionLenght { get; }

        /// <summary>
        /// Once true, this class never sets it back to false.
        /// </summary>
        private bool _subscriptionActive;

        public bool IsSubscriptionActive => _subscriptionActive;

        /// <summary>
        /// A period counts if it started no more than five minutes in the future and has not yet
        /// expired. Example: purchase 10:00, expiry 10:05; at 09:57 it is active, at 10:05 it is
        /// not. A null or empty list gives false.
        /// </summary>
        private bool IsSubscriptionActiveReal
        {
            get
            {
                if (periodsData != null && periodsData.Count > 0)
                {
                    // Logs every stored period each time the state is worked out.
                    periodsData.ForEach(obj =>
                        _debugService.Log($"Purchase date: {obj.PurchaseDate}, expiration date: {obj.ExpirationDate}"));
                    var currentTime = _timeService.GlobalUtcTime;
                    return periodsData.Any(a => a.PurchaseDate.AddMinutes(-5) <= currentTime && a.ExpirationDate > currentTime);
                }

                return false;
            }
        }

        public SubscriptionProductData(InAppProduct inApp, string inAppId, Action onPurchaseAction, TimeSpan subscriptionLenght) : base(inApp, inAppId, onPurchaseAction)
        {
            ProductType = ProductType.Subscription;
            SubscriptionLenght = subscriptionLenght;

            // Loads periods saved by an earlier Refresh(periods); without saved data the list
            // stays empty.
            var json = PlayerPrefs.GetString(PrefsName, string.Empty);
            if (!string.IsNullOrEmpty(json))
                periodsData = JsonConvert.DeserializeObject<List<SubscriptionPeriodData>>(json);
        }

        /// <summary>
        /// Turns the flag on without any period, so nothing is saved to PlayerPrefs.
        /// </summary>
        public void FakePurchase()
        {
            _subscriptionActive = true;
        }

        /// <summary>
        /// Recomputes only while inactive, so an active subscription stays active even after its
        /// periods expire.
        /// </summary>
        public void Refresh()
        {
            if (!_subscriptionActive)
                _subscriptionActive = IsSubscriptionActiveReal;
        }

        /// <summary>
        /// Replaces and saves the whole list before recomputing; a null list is saved too and then
        /// counts as no periods.
        /// </summary>
        public void Refresh(List<SubscriptionPeriodData> periods)
        {
            periodsData = periods;
            PlayerPrefs.SetString(PrefsName, JsonConvert.SerializeObject(periodsData));
            Refresh();
        }
    }
}
