/*
 * Simulated store: a purchase is completed locally after a one-second delay, without any real
 * store.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;

namespace InAppPurchasing
{
    public class EditorStore : AbstractStore
    {
        [Inject] private readonly TimeService _timeService;

        public override void PurchaseProduct(InAppProduct productType)
        {
            // Raises connection true, waits one real second, then raises false and completes the
            // purchase with the product's store id, as a real store round trip would.
            DOTween.Sequence()
                .AppendCallback(() => { ConnectionStateChange(true); })
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    ConnectionStateChange(false);
                    ComplitePurchase(_inAppDictionary.GetObject(productType).InAppId);
                });
        }

        public override void RestorePurchases()
        {
        }

        /// <summary>
        /// For subscriptions it first records one period from the current global UTC time to five
        /// minutes later, so the product counts as active for about five minutes, then runs the
        /// shared completion.
        /// </summary>
        public override void ComplitePurchase(string productId)
        {
            var abstractData = _inAppDictionary.GetProductDataByInAppId(productId);
            if (abstractData.ProductType == ProductType.Subscription)
                (abstractData as SubscriptionProductData)?.Refresh(new List<SubscriptionPeriodData>
                    {new SubscriptionPeriodData(_timeService.GlobalUtcTime, _timeService.GlobalUtcTime.AddMinutes(5))});
            
            base.ComplitePurchase(productId);
        }
    }
}
