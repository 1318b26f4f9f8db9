/*
 * Fills a native Audience Network banner layout from a NativeBannerAd passed to Show. Showing
 * activates the view and, after a 0.1 s delay, registers interaction areas, copies the ad's texts
 * into the labels and starts downloading the AdChoices image, which replaces the previous sprite
 * when it arrives. Hide deactivates the view.
 */
using System.Collections;
using AudienceNetwork;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Advertisment.Mediation.Adapters.FacebookAudience
{
    public class FacebookAudienceNativeBannerView : AbstractNativeAdsView
    {
        [Header("Banner:")]
        [SerializeField]
        private Transform _banner;
        [SerializeField]
        private Button _bannerTransitionButton;
        [Header("Text:")]
        [SerializeField]
        private TextMeshProUGUI _advertiserNameLabel;
        [SerializeField]
        private TextMeshProUGUI _socialContextLabel;
        [SerializeField]
        private TextMeshProUGUI _sponsoredLabel;
        [SerializeField]
        private TextMeshProUGUI _callToActionButtonLabel;
        [Header("Images:")]
        [SerializeField]
        private GameObject _iconImage;
        [Header("Ad Choices:")]
        [SerializeField]
        private Image _choicesImage;
        [SerializeField]
        private TextMeshProUGUI _choicesLabel;
        [SerializeField]
        private CanvasGroup _choicesCanvasGroup;
        /// <summary>
        /// Set from the ad each time it is filled; null until the first fill, and AdChoicesTapped
        /// passes it straight to OpenURL.
        /// </summary>
        private string _choicesLinkUrl;
        private NativeBannerAd _nativeBannerAd;
        private Sprite _choicesSprite;

        public override void Show(params object[] args)
        {
            // The first argument must be a NativeBannerAd; an empty array or another type throws
            // before the view is activated.
            _nativeBannerAd = (NativeBannerAd)args[0];

            gameObject.SetActive(true);

            // Only the ad reference is stored now; nothing from the ad is read until the delayed
            // fill runs.
            Invoke(nameof(ShowDelayed), 0.1f);
        }

        private void ShowDelayed()
        {
            // The third argument is null, so only the icon and _bannerTransitionButton are
            // registered for interaction.
            _nativeBannerAd.RegisterGameObjectsForInteraction((RectTransform)_iconImage.transform, (RectTransform)_bannerTransitionButton.transform, null);

            _advertiserNameLabel.text = _nativeBannerAd.AdvertiserName;
            _socialContextLabel.text = _nativeBannerAd.SocialContext;
            _sponsoredLabel.text = _nativeBannerAd.SponsoredTranslation;
            _callToActionButtonLabel.text = _nativeBannerAd.CallToAction;

            AdChoicesInit(_nativeBannerAd);
        }

        private void AdChoicesInit(NativeBannerAd banner)
        {
            _choicesLabel.text = banner.AdChoicesText;
            _choicesLinkUrl = banner.AdChoicesLinkURL;

            _choicesCanvasGroup.alpha = 1;
            _choicesCanvasGroup.interactable = true;

            StartCoroutine(LoadAdChoicesImage(banner.AdChoicesImageURL));
        }

        private IEnumerator LoadAdChoicesImage(string choicesImageUrl)
        {
            // A 4x4 placeholder that LoadImageIntoTexture resizes to the downloaded image; e.g. a
            // 40x20 image gives a sprite rect of (0, 0, 40, 20) with a centered pivot.
            Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);

            WWW www = new WWW(choicesImageUrl);
            yield return www;

            www.LoadImageIntoTexture(texture);
            www.Dispose();

            // Unity's object test: false only if the texture is null or has been destroyed.
            if (texture)
            {
                // The sprite of the last show and its texture are released before new ones replace
                // them.
                if (_choicesSprite != null)
                {
                    Destroy(_choicesSprite.texture);
                    Destroy(_choicesSprite);
                }

                _choicesImage.sprite = _choicesSprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f));
            }
        }

        public void AdChoicesTapped()
        {
            Application.OpenURL(_choicesLinkUrl);
        }

        public override void Hide()
        {
            // Stops a pending fill and AdChoices image download so neither touches the ad after the
            // view is hidden.
            CancelInvoke(nameof(ShowDelayed));
            StopAllCoroutines();

            gameObject.SetActive(false);
        }
    }
}
