using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;

namespace InAppPurchasing
{
    /// <summary>
    /// The product table: each InAppProduct with its store id (SKU) and the data object that keeps
    /// its purchase state and prices. The subscription data is made through the container, because
    /// it needs the injected debug and time services to judge whether a subscription is active.
    /// The table is built on first use, once the container has injected this object.
    /// </summary>
    public class InAppDictionary
    {
        private const string FullVersionId = "full_version";
        private const string DisableAdsId = "disable_ads";
        private const string SubscriptionWeekId = "full_version_subscription_week";
        private const string SubscriptionMonthId = "full_version_subscription_month";
        private const string SubscriptionYearId = "full_version_subscription_year";

        [Inject] private readonly DiContainer _container;

        private List<AbstractProductData> _products;

        private List<AbstractProductData> Products => _products ?? (_products = CreateProducts());

        private List<AbstractProductData> CreateProducts()
        {
            return new List<AbstractProductData>
            {
                new NonConcumableProductData(InAppProduct.FullVersion, FullVersionId, null),
                new NonConcumableProductData(InAppProduct.DisableAds, DisableAdsId, null),
                CreateSubscription(InAppProduct.FullVersionSubscription_week, SubscriptionWeekId, TimeSpan.FromDays(7)),
                CreateSubscription(InAppProduct.FullVersionSubscription_month, SubscriptionMonthId, TimeSpan.FromDays(30)),
                CreateSubscription(InAppProduct.FullVersionSubscription_year, SubscriptionYearId, TimeSpan.FromDays(365))
            };
        }

        private SubscriptionProductData CreateSubscription(InAppProduct inApp, string inAppId, TimeSpan length)
        {
            // The extra arguments fill the constructor by type; the purchase action is an empty
            // one (not null) so that it can be matched by its type.
            Action onPurchaseAction = () => { };
            return _container.Instantiate<SubscriptionProductData>(new object[] {inApp, inAppId, onPurchaseAction, length});
        }

        /// <summary>
        /// The data of a product. Every InAppProduct is in the table.
        /// </summary>
        public AbstractProductData GetObject(InAppProduct inApp)
        {
            var productData = Products.FirstOrDefault(a => a.InApp == inApp);
            if (productData == null)
            {
                throw new KeyNotFoundException($"No product data for {inApp}");
            }

            return productData;
        }

        /// <summary>
        /// The data of the product with this store id, or null when the id is not in the table.
        /// </summary>
        public AbstractProductData GetProductDataByInAppId(string inAppId)
        {
            return Products.FirstOrDefault(a => a.InAppId == inAppId);
        }

        /// <summary>
        /// The data of a product as its own data class, or null when it is of another class.
        /// </summary>
        public T GetProductData<T>(InAppProduct inApp) where T : AbstractProductData
        {
            return GetObject(inApp) as T;
        }

        public IEnumerable<AbstractProductData> GetProductDataList()
        {
            return Products;
        }

        /// <summary>
        /// Refreshes every subscription from its stored periods, then tells whether any of them is
        /// active now.
        /// </summary>
        public bool IsAnySubscriptionActive()
        {
            var subscriptions = Products.OfType<SubscriptionProductData>().ToList();
            subscriptions.ForEach(a => a.Refresh());
            return subscriptions.Any(a => a.IsSubscriptionActive);
        }
    }
}
