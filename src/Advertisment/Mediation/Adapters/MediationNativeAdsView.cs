/*
 * Hosts the native ad views on one canvas and switches between them by ad type and network. Awake
 * scales the banner and interstitial roots to the screen height and moves the banner root when the
 * device is an iPhone X. Show and Hide keep at most one current banner view and one current
 * interstitial view. After either call, the whole object is active exactly when one of those views
 * is set.
 */
using Advertisment.Mediation.Adapters.Crosspromo;
using Advertisment.Mediation.Adapters.FacebookAudience;
using UnityEngine;
using UnityEngine.UI;

namespace Advertisment.Mediation.Adapters
{
    public class MediationNativeAdsView : MonoBehaviour
    {
        /// <summary>
        /// Screen height at which the roots keep scale 1; Awake divides the actual height by it.
        /// </summary>
        private const float ReferenceScreenHeight = 1536.0f;
        /// <summary>
        /// Anchored Y given to the banner root when DeviceInfo.IsIphoneX is true.
        /// </summary>
        private const float IPhoneXOffset = 54.0f;
        
        [Header("Canvas:")]
        [SerializeField] private Canvas _canvas;
        public Canvas Canvas => _canvas;
        [SerializeField] private CanvasScaler _canvasScaler;

        [Header("Root objects:")]
        [SerializeField] private Transform _bannersRoot;
        [SerializeField] private Transform _interstitialsRoot;

        [Header("Views:")]
        [SerializeField] private FacebookAudienceNativeBannerView _facebookAudienceBannerView;
        [SerializeField] private CrosspromoNativeBannerView _crosspromoBannerView;
        [SerializeField] private CrosspromoNativeInterstitialView _crosspromoInterstitialView;

        private AbstractNativeAdsView _currentBannerView;
        private AbstractNativeAdsView _currentInterstitialView;

        private void Awake()
        {
            // Sets the reference resolution to the current screen size. The Vector3 converts
            // implicitly to the Vector2 property, which drops z.
            _canvasScaler.referenceResolution = new Vector3(Screen.width, Screen.height);
            // Float division gives the root scale. For example, a screen 768 pixels high gives 0.5
            // and one 3072 high gives 2; z stays 1, so depth is unchanged.
            var screenScaleFactor = Screen.height / ReferenceScreenHeight;
            _bannersRoot.localScale = new Vector3(screenScaleFactor, screenScaleFactor, 1);
            _interstitialsRoot.localScale = new Vector3(screenScaleFactor, screenScaleFactor, 1);
            
            if (DeviceInfo.IsIphoneX)
            {
                //Готовимся к отображению на айфоне X
                var bannerTransform = (RectTransform)_bannersRoot;
                // Only Y is replaced; the root keeps its current X.
                bannerTransform.anchoredPosition = new Vector2(bannerTransform.anchoredPosition.x, IPhoneXOffset);
            }
        }

        /// <summary>
        /// Ad types other than banner and interstitial change no view but still refresh the active
        /// state.
        /// </summary>
        public void Show(AdType adType, MediationNetwork mediationNetwork, params object[] args)
        {
            switch (adType)
            {
                case AdType.Banner:
                    ShowBanner(mediationNetwork, args);
                    break;
                case AdType.Interstitial:
                    ShowInterstitial(mediationNetwork, args);
                    break;
            }

            gameObject.SetActive(_currentBannerView != null || _currentInterstitialView != null);
        }

        /// <summary>
        /// Only FacebookAudience and Crosspromo have native banners; any other network hides the
        /// current banner without showing anything.
        /// </summary>
        private void ShowBanner(MediationNetwork mediationNetwork, params object[] args)
        {
            // The previous banner is hidden first, so switching networks does not leave the old
            // banner visible.
            if (_currentBannerView != null)
                _currentBannerView.Hide();

            switch (mediationNetwork)
            {
                case MediationNetwork.FacebookAudience:
                    _currentBannerView = _facebookAudienceBannerView;
                    break;
                case MediationNetwork.Crosspromo:
                    _currentBannerView = _crosspromoBannerView;
                    break;
                default:
                    _currentBannerView = null;
                    break;
            }

            if (_currentBannerView == null)
            {
                return;
            }

            _currentBannerView.Show(args);
        }

        /// <summary>
        /// Only Crosspromo has a native interstitial view; other networks clear the reference
        /// without showing anything. The previous interstitial view is not hidden in this method.
        /// </summary>
        private void ShowInterstitial(MediationNetwork mediationNetwork, params object[] args)
        {
            switch (mediationNetwork)
            {
                case MediationNetwork.Crosspromo:
                    _currentInterstitialView = _crosspromoInterstitialView;
                    break;
                default:
                    _currentInterstitialView = null;
                    break;
            }

            if (_currentInterstitialView == null)
            {
                return;
            }

            _currentInterstitialView.Show(args);
        }

        /// <summary>
        /// Hiding a type that has no current view does nothing except refresh the active state.
        /// Clearing the reference lets the next Show pick a view afresh.
        /// </summary>
        public void Hide(AdType adType)
        {
            switch (adType)
            {
                case AdType.Banner:
                    if (_currentBannerView != null)
                    {
                        _currentBannerView.Hide();
                        _currentBannerView = null;
                    }

                    break;
                case AdType.Interstitial:
                    if (_currentInterstitialView != null)
                    {
                        _currentInterstitialView.Hide();
                        _currentInterstitialView = null;
                    }

                    break;
            }

            gameObject.SetActive(_currentBannerView != null || _currentInterstitialView != null);
        }
    }
}
