/*
 * Turns mediation data into ad controllers. For each ad type it builds one zone object per zone
 * entry, picking the concrete class from the zone's network. Those zones are handed to the banner,
 * interstitial or rewarded controller, which the Zenject container creates. The container injects
 * the other dependencies, and the zone list or zone data is passed in as an extra argument. A
 * network that has no zone class for the requested ad type throws NotImplementedException, so one
 * bad entry makes the whole controller creation fail.
 */
using System;
using System.Collections.Generic;
using Advertisment.Mediation.Adapters.AdMob;
using Advertisment.Mediation.Adapters.AppLovin;
using Advertisment.Mediation.Adapters.Crosspromo;
using Advertisment.Mediation.Adapters.FacebookAudience;
using Advertisment.Mediation.Adapters.UnityAds;
using Advertisment.Mediation.Adapters.Yandex;
using Advertisment.Mediation.Data;
using Zenject;

namespace Advertisment.Mediation
{
    public class MediationFactory
    {
        /// <summary>
        /// All zones and controllers come from this container, so each zone gets its network
        /// adapter and other bindings injected.
        /// </summary>
        [Inject] private readonly DiContainer _diContainer;

        [Inject] private readonly IDebugService _debugService;

        public MediationBanner CreateMediationBanner(MediationAdTypeData adTypeData)
        {
            // The zones stay in the order the data lists them.
            List<IAdsZone> bannerZones = new List<IAdsZone>();

            foreach (MediationZoneData zoneData in adTypeData.ZonesData)
            {
                IBannerZone bannerZone = CreateBannerZone(zoneData);

                if (bannerZone != null)
                {
                    bannerZones.Add(bannerZone);
                } 
            }

            // The list is passed as an extra argument, so the container fills the matching
            // MediationBanner constructor parameter from it and resolves the rest from its
            // bindings.
            return _diContainer.Instantiate<MediationBanner>(new object[] {bannerZones});
        }

        public MediationInterstitial CreateMediationInterstitial(MediationAdTypeData adTypeData)
        {
            List<IAdsZone> interstitialZones = new List<IAdsZone>();

            foreach (MediationZoneData zoneData in adTypeData.ZonesData)
            {
                IInterstitialZone interstitialZone = CreateInterstitialZone(zoneData);

                if (interstitialZone != null)
                {
                    interstitialZones.Add(interstitialZone);
                }
            }

            return _diContainer.Instantiate<MediationInterstitial>(new object[] {interstitialZones});
        }

        public MediationReward CreateMediationReward(MediationAdTypeData adTypeData)
        {
            List<IAdsZone> rewardZones = new List<IAdsZone>();

            foreach (MediationZoneData zoneData in adTypeData.ZonesData)
            {
                IRewardZone rewardZone = CreateRewardZone(zoneData);

                if (rewardZone != null)
                {
                    rewardZones.Add(rewardZone);
                }
            }
            
            return _diContainer.Instantiate<MediationReward>(new object[] {rewardZones});
        }

        /// <summary>
        /// Banners are supported for Yandex, AdMob, FacebookAudience and Crosspromo; AppLovin or
        /// UnityAds banner entries, for example, reach the throw below.
        /// </summary>
        private IBannerZone CreateBannerZone(MediationZoneData zoneData)
        {
            switch (zoneData.Network)
            {
                case MediationNetwork.Yandex:
                    return _diContainer.Instantiate<YandexBannerZone>(new object[] {zoneData});
                case MediationNetwork.AdMob:
                    return _diContainer.Instantiate<AdMobBannerZone>(new object[] {zoneData});
                case MediationNetwork.FacebookAudience:
                    // For FacebookAudience the banner class depends on a static adapter setting,
                    // not on the zone data. A setting that is neither Banner nor NativeBanner
                    // falls through to the throw below.
                    switch (FacebookAudienceAdapterSettings.BannerType)
                    {
                        case FacebookAudienceBannerType.Banner:
                            return _diContainer.Instantiate<FacebookAudienceBannerZone>(new object[] {zoneData});
                        case FacebookAudienceBannerType.NativeBanner:
                            return _diContainer.Instantiate<FacebookAudienceNativeBannerZone>(new object[] {zoneData});
                    }
                    break;
                case MediationNetwork.Crosspromo:
                    return _diContainer.Instantiate<CrosspromoBannerZone>(new object[] {zoneData});
            }
            
            ThrowNotImplementedException(zoneData.Network, AdType.Banner);
            // Never reached, because the previous call always throws; it only satisfies the return
            // type.
            return null;
        }

        private IInterstitialZone CreateInterstitialZone(MediationZoneData zoneData)
        {
            switch (zoneData.Network)
            {
                case MediationNetwork.Yandex:
                    return _diContainer.Instantiate<YandexInterstitialZone>(new object[] {zoneData});
                case MediationNetwork.AdMob:
                    return _diContainer.Instantiate<AdMobInterstitialZone>(new object[] {zoneData});
                case MediationNetwork.AppLovin:
                    return _diContainer.Instantiate<AppLovinInterstitialZone>(new object[] {zoneData});
                case MediationNetwork.FacebookAudience:
                    return _diContainer.Instantiate<FacebookAudienceInterstitialZone>(new object[] {zoneData});
                case MediationNetwork.UnityAds:
                    return _diContainer.Instantiate<UnityAdsInterstitialZone>(new object[] {zoneData});
                case MediationNetwork.Crosspromo:
                    return _diContainer.Instantiate<CrosspromoInterstitialZone>(new object[] {zoneData});
            }
            
            ThrowNotImplementedException(zoneData.Network, AdType.Interstitial);
            return null;
        }

        /// <summary>
        /// Rewarded zones are supported only for AdMob, AppLovin, FacebookAudience and UnityAds, so
        /// Yandex or Crosspromo entries throw.
        /// </summary>
        private IRewardZone CreateRewardZone(MediationZoneData zoneData)
        {
            switch (zoneData.Network)
            {
                case MediationNetwork.AdMob:
                    return _diContainer.Instantiate<AdMobRewardZone>(new object[] {zoneData});
                case MediationNetwork.AppLovin:
                    return _diContainer.Instantiate<AppLovinRewardZone>(new object[] {zoneData});
                case MediationNetwork.FacebookAudience:
                    return _diContainer.Instantiate<FacebookAudienceRewardZone>(new object[] {zoneData});
                case MediationNetwork.UnityAds:
                    return _diContainer.Instantiate<UnityAdsRewardZone>(new object[] {zoneData});
            }
            
            ThrowNotImplementedException(zoneData.Network, AdType.Rewarded);
            return null;
        }

        /// <summary>
        /// Builds a message that includes the network and ad type, e.g. "Yandex not supported
        /// Rewarded ad type!".
        /// </summary>
        private void ThrowNotImplementedException(MediationNetwork network, AdType adType)
        {
            throw new NotImplementedException(
                $"{network} not supported {adType} ad type!");
        }
    }
}
