/*
 * Native view for a cross-promo banner: showing activates it and fills the image from
 * CrosspromoContoller, and the two click handlers forward banner and close taps to that
 * controller.
 */
using UnityEngine;
using Zenject;
using Advertisment.Mediation.Crosspromo;
using UnityEngine.UI;

namespace Advertisment.Mediation.Adapters.Crosspromo
{
    public class CrosspromoNativeBannerView : AbstractNativeAdsView
    {
        [Inject]
        private readonly CrosspromoContoller _crosspromoContoller;
        [SerializeField]
        private Image _image;

        public override void Show(params object[] args)
        {
            gameObject.SetActive(true);

            // The sprite is fetched on every Show, so a changed banner sprite appears on the next
            // show.
            _image.sprite = _crosspromoContoller.GetBannerSprite();
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
        }

        #region UINetworkHandlers

        public void Click()
        {
            _crosspromoContoller.ClickBanner();
        }

        public void CloseBannerClick()
        {
            _crosspromoContoller.ClickCloseBanner();
        }

        #endregion
    }
}
