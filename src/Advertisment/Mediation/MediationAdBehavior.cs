/*
 * Runs mediated advertising: it loads the mediation data through the loader, builds one banner,
 * interstitial and rewarded controller from it through the factory, and then keeps refreshing
 * their ads in an endless loop. Callers query and show ads by AdType. The zone code reports
 * results back through the public callback methods, which raise the matching events. Init must run
 * first: until the loader calls back with data, every controller field is null, so IsAvailable
 * returns false and Show and Hide do nothing. The tag passed to Show for interstitial or rewarded
 * ads is kept and later replaces the tag reported with the next reward.
 */
using System;
using System.Collections;
using Advertisment.Mediation.Loader;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation
{
    public class MediationAdBehavior : MonoBehaviour, IAdBehavior
    {
        /// <summary>
        /// The pause between caching passes in seconds; the test suite also shows it as the limit
        /// of its cache timer.
        /// </summary>
        public const float CacheRepeatTime = 5f;
    
        public bool Initiated => MediationData != null;
        public Data.MediationData MediationData { get; private set; }

        /// <summary>
        /// Every event starts with an empty handler, so the Invoke calls below need no null check
        /// even when nothing has subscribed.
        /// </summary>
        public event Action<string> OnAdvertismentInit = adBehaviorId => { };

        public event Action<string, AdType> OnLoaded = (adBehaviorId, adType) => { };

        public event Action<string, AdType, string>
            OnFailedLoad = (adBehaviorId, adType, error) => { };

        public event Action<string, AdType> OnClosed = (adBehaviorId, adType) => { };

        public event Action<string, AdType> OnFinished = (adBehaviorId, adType) => { };

        public event Action<string, AdType> OnShowed = (adBehaviorId, adType) => { };

        public event Action<string, AdType> OnFailedShowed = (adBehaviorId, adType) => { };

        public event Action<string, AdType> OnClicked = (adBehaviorId, adType) => { };

        public event Action<string, string> OnRewardRecieved = (adBehaviorId, tag) => { };

        public event Action OnCache = () => { };

        public bool IsTestMode => false;
        /// <summary>
        /// Reads through the banner controller with no null check, so it needs a banner controller
        /// to exist.
        /// </summary>
        public IBannerZone CurrentBanner => _mediationBanner.ShowedBannerZone;

        [Inject] private readonly IDebugService _debugService;

        [Inject] private readonly IInternetConnection _internetConnection;

        [Inject] private readonly Common.ContentService.IContentService _contentService;
    
        [Inject] private readonly MediationFactory _mediationFactory;

        [Inject] private readonly MediationLoader _mediationLoader;
    
        private MediationBanner _mediationBanner;
        private MediationInterstitial _mediationInterstitial;
        private MediationReward _mediationReward;
    
        /// <summary>
        /// Holds the tag of the last interstitial or rewarded Show until RewardRecieved uses it.
        /// </summary>
        private string _cachedRewardTag = string.Empty;

        public void Init()
        {
            // The loader calls InitMediation back with null on failure, which is handled there.
            StartCoroutine(_mediationLoader.LoadMediationData(InitMediation));
        }

        private void InitMediation(Data.MediationData mediationData)
        {
            if (mediationData == null)
            {
                _debugService.Log("DEBUG_ADS", 
                    "Mediation: failed init".Color(Color.red));
                return;
            }
        
            _debugService.Log("DEBUG_ADS", "Mediation: Init");
        
            MediationData = mediationData;
        
            // Each ad type in the data gets one controller; if the same AdType appears twice, the
            // later entry replaces the earlier one. A network the factory cannot build throws here
            // and ends initialisation before the loop and the init event.
            foreach (Data.MediationAdTypeData adTypeData in MediationData.AdTypesData)
            {
                switch (adTypeData.AdType)
                {
                    case AdType.Banner:
                        _mediationBanner = _mediationFactory.CreateMediationBanner(adTypeData);
                        break;
                    case AdType.Interstitial:
                        _mediationInterstitial = _mediationFactory.CreateMediationInterstitial(adTypeData);
                        break;
                    case AdType.Rewarded:
                        _mediationReward = _mediationFactory.CreateMediationReward(adTypeData);
                        break;
                }
            }

            // The caching loop starts before listeners hear about the init, so the first load pass
            // has already been requested when OnAdvertismentInit fires.
            StartCoroutine(LoadCoroutine());
            OnAdvertismentInit.Invoke("MediationAdBehavior");
        }

        /// <summary>
        /// Runs for the life of this component; one pass every CacheRepeatTime seconds, e.g. 5 s
        /// gives 12 passes a minute.
        /// </summary>
        private IEnumerator LoadCoroutine()
        {
            while (true)
            {
                _debugService.Log("DEBUG_ADS", "Mediation: Caching ads");
                // While offline no load is requested at all, but OnCache below is still raised, so
                // the test suite's cache timer resets on every pass.
                if (_internetConnection.IsInternetExists)
                {
                    // Only banners depend on the content service's AdsEnabled flag; interstitial
                    // and rewarded ads load whatever its value.
                    if (_contentService.AdsEnabled && _mediationBanner != null)
                    {
                        _mediationBanner.Load();   
                    }

                    if (_mediationInterstitial != null)
                    {
                        _mediationInterstitial.Load();
                    }

                    if (_mediationReward != null)
                    {
                        _mediationReward.Load();
                    }
                }
                OnCache.Invoke();
                yield return new WaitForSeconds(CacheRepeatTime);
            }
        }

        public bool IsAvailable(AdType adType)
        {
            switch (adType)
            {
                case AdType.Banner:
                    return _mediationBanner != null && _mediationBanner.IsAvailable();
                case AdType.Interstitial:
                    return _mediationInterstitial != null && _mediationInterstitial.IsAvailable();
                case AdType.Rewarded:
                    return _mediationReward != null && _mediationReward.IsAvailable();
                default:
                    return false;
            }
        }

        public void Show(AdType adType, string tag = "")
        {
            switch (adType)
            {
                case AdType.Banner:
                    if (_mediationBanner != null)
                    {
                        _mediationBanner.Show();
                    }

                    break;
                case AdType.Interstitial:
                    if (_mediationInterstitial != null)
                    {
                        // The tag is stored even for interstitials, so a reward reported after an
                        // interstitial also picks up this tag.
                        _cachedRewardTag = tag;
                        _mediationInterstitial.Show(tag);
                    }

                    break;
                case AdType.Rewarded:
                    if (_mediationReward != null)
                    {
                        _cachedRewardTag = tag;
                        _mediationReward.Show(tag);
                    }

                    break;
            }
        }

        public void Hide(AdType adType)
        {
            // Only banners can be hidden; any other ad type returns at once.
            if (adType != AdType.Banner || _mediationBanner == null)
                return;
        
            _mediationBanner.Hide();
        }

        public void Loaded(string adBehaviorId, AdType adType)
        {
            OnLoaded.Invoke(adBehaviorId, adType);
        }

        public void FailedLoad(string adBehaviorId, AdType adType, string error)
        {
            OnFailedLoad.Invoke(adBehaviorId, adType, error);
        }

        public void Closed(string adBehaviorId, AdType adType)
        {
            OnClosed.Invoke(adBehaviorId, adType);
        }

        public void Finished(string adBehaviorId, AdType adType)
        {
            OnFinished.Invoke(adBehaviorId, adType);
        }

        public void Showed(string adBehaviorId, AdType adType)
        {
            OnShowed.Invoke(adBehaviorId, adType);
        }

        public void FailedShowed(string adBehaviorId, AdType adType)
        {
            OnFailedShowed.Invoke(adBehaviorId, adType);
        }

        public void Clicked(string adBehaviorId, AdType adType)
        {
            OnClicked.Invoke(adBehaviorId, adType);
        }

        /// <summary>
        /// Called when a zone reports a reward; the stored Show tag wins over the zone's own tag
        /// and is then cleared. For example, Show(Rewarded, "coins") followed by a report with "x"
        /// raises "coins", and a second report with "x" raises "x".
        /// </summary>
        public void RewardRecieved(string adBehaviorId, string tag)
        {
            if (!string.IsNullOrEmpty(_cachedRewardTag))
            {
                tag = _cachedRewardTag;
                _cachedRewardTag = string.Empty;
            }

            OnRewardRecieved.Invoke(adBehaviorId, tag);
        }
    }
}
