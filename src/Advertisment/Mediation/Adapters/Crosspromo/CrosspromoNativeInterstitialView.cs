/*
 * Cross-promo interstitial view that shows the controller's interstitial sprite, reveals its close
 * button after a delay, and on Hide runs the close callback passed to Show at most once.
 */
using Zenject;
using UnityEngine;
using Advertisment.Mediation.Crosspromo;
using UnityEngine.UI;
using DG.Tweening;

namespace Advertisment.Mediation.Adapters.Crosspromo
{
    public class CrosspromoNativeInterstitialView : AbstractNativeAdsView
    {
        [Inject]
        private readonly CrosspromoContoller _crosspromoContoller;
        [SerializeField]
        private Image _image;
        [SerializeField]
        private Transform _closeButton;
        private System.Action _closed;

        public override void Show(params object[] args)
        {
            gameObject.SetActive(true);
            // A missing or non-Action first argument leaves the callback null, so Hide then
            // reports nothing.
            _closed = args.Length > 0 ? args[0] as System.Action : null;

            _image.sprite = _crosspromoContoller.GetInterstitialSprite();

            CloseButtonShowing();
        }

        private void CloseButtonShowing()
        {
            // Killing earlier tweens makes reopening restart from zero: the button stays invisible
            // for 3 s, then grows to full size over 0.4 s.
            _closeButton.DOKill();
            _closeButton.localScale = Vector3.zero;
            _closeButton.DOScale(Vector3.one, 0.4f).SetDelay(3f).SetEase(Ease.OutBack);
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
            _closed?.Invoke();
            // Clearing the callback keeps a second Hide from reporting the close again.
            _closed = null;
        }

        #region UINetworkHandlers

        public void Click()
        {
            _crosspromoContoller.ClickBanner();
        }

        #endregion
    }
}
