/*
 * Derives unlock and ad state from the injected in-app dictionary, and sorts purchased products
 * into those that unlock content and those that remove ads.
 */
using InAppPurchasing;
using UnityEngine;

namespace Common.ContentService
{
    public class ContentServiceData
    {
        [Zenject.Inject]
        readonly InAppDictionary _inAppDictionary;


        public bool IsParentalControllForcedOn => false;

        /// <summary>
        /// Ads stay on until a subscription is active or FullVersion or DisableAds is purchased.
        /// </summary>
        public bool IsAdsEnabled => !IsUnlockAll && !_inAppDictionary.GetProductData<NonConcumableProductData>(InAppProduct.FullVersion).IsPurchased
            && !_inAppDictionary.GetProductData<NonConcumableProductData>(InAppProduct.DisableAds).IsPurchased;
        /// <summary>
        /// Any active subscription unlocks everything, and through IsAdsEnabled it also turns ads
        /// off.
        /// </summary>
        public bool IsUnlockAll => _inAppDictionary.IsAnySubscriptionActive();


        public bool IsInAppFullVersion(InAppProduct inAppProduct)
        {
            return inAppProduct == InAppProduct.FullVersionSubscription_week ||
                   inAppProduct == InAppProduct.FullVersionSubscription_month ||
                   inAppProduct == InAppProduct.FullVersionSubscription_year;
        }

        /// <summary>
        /// The one-time FullVersion and DisableAds products remove ads, and so does each
        /// full-version subscription; a yearly subscription, for example, returns true here and in
        /// IsInAppFullVersion.
        /// </summary>
        public bool IsInAppDisableAds(InAppProduct inAppProduct)
        {
            return (inAppProduct == InAppProduct.FullVersion) || (inAppProduct == InAppProduct.DisableAds) || IsInAppFullVersion(inAppProduct);
        }
    }
}
