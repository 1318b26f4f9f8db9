/*
 * Freemium content service: unlock and ad state are read live from ContentServiceData, and
 * purchases that the injected InAppController reports as successful trigger the base class's
 * unlock or ad-removal steps. Zenject calls Initialize, which subscribes, and Dispose, which
 * unsubscribes, because the service is bound under IInitializable and IDisposable.
 */
using InAppPurchasing;
using UnityEngine;
using System;
using Zenject;

namespace Common.ContentService
{
    /// <summary>
    ///     Интернет версия.
    /// </summary>
    public class FreemiumContentService : AbstractPremiumContentService, IInitializable, IDisposable
    {
        [Inject]
        readonly InAppController _inAppController;


        public override BuildType BuildType => BuildType.Freemium;

        public override bool IsUnlockAll => _contentServiceData.IsUnlockAll;
        public override bool AdsEnabled  => _contentServiceData.IsAdsEnabled;
        public override bool InAppsEnabled => true;


        public void Initialize()
        {
            _inAppController.OnPurchaseSuccesses += PurchaseSuccessesHandler;
        }

        public void Dispose()
        {
            _inAppController.OnPurchaseSuccesses -= PurchaseSuccessesHandler;
        }


        /// <summary>
        /// The two checks are independent, so a subscription purchase both unlocks everything and
        /// disables ads.
        /// </summary>
        private void PurchaseSuccessesHandler(InAppProduct inAppProduct)
        {
            if (_contentServiceData.IsInAppFullVersion(inAppProduct))
            {
                UnlockAll();
            }

            if (_contentServiceData.IsInAppDisableAds(inAppProduct))
            {
                AdsDisabled();
            }
        }
    }
}
