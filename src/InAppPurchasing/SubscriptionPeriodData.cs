/*
 * One subscription period, stored as JSON in SubscriptionProductData's PlayerPrefs list.
 */
using System;
using Newtonsoft.Json;

namespace InAppPurchasing
{
    public class SubscriptionPeriodData
    {
        /// <summary>
        /// Private setters with JsonProperty let Newtonsoft.Json restore the dates when loading.
        /// </summary>
        [JsonProperty] public DateTime PurchaseDate { get; private set; }
        [JsonProperty] public DateTime ExpirationDate { get; private set; }

        public SubscriptionPeriodData(DateTime purchaseDate, DateTime expirationDate)
        {
            PurchaseDate = purchaseDate;
            ExpirationDate = expirationDate;
        }
    }
}
