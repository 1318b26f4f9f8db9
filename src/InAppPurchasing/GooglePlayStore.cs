/*
 * Real store built on UnityStore: restore does nothing here, and the purchasing configuration gets
 * the Google Play public key.
 */
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace InAppPurchasing
{
    public class GooglePlayStore : UnityStore
    {
        public override void RestorePurchases()
        {
        }

        /// <summary>
        /// Extends the base builder instead of replacing it, so the base product setup is kept.
        /// </summary>
        protected override ConfigurationBuilder GetConfigurationBuilder()
        {
            var builder = base.GetConfigurationBuilder();
            var googlePlayConfiguration = builder.Configure<IGooglePlayConfiguration>();
            googlePlayConfiguration.SetPublicKey(ServicesIds.GooglePlayRSAToken);
            return builder;
        }
    }
}
