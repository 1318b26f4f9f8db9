/*
 * Logo animation step that is always shown. Show enables the animator's object and starts a
 * coroutine that ends the window after about 0.1 s plus _logoDelay, for example 2.1 s for a delay
 * of 2.
 */
namespace Logo.DefaultScreens {
    using System.Collections;
    using UnityEngine;

    public class WindowLogoAnimation : AbstractLogoWindow {
        [SerializeField] private Animator _mainAnimation;
        [SerializeField] private tk2dSpriteAnimator _spriteAnimation;
        [SerializeField] private float _logoDelay;

        #region Properties
        public override bool NeedToShow {
            get { return true; }
        }
        #endregion Properties

        #region Methods
        private IEnumerator ShowLogo() {
            yield return new WaitForSeconds(0.1f);

            _mainAnimation.SetTrigger("showLogo");
            _spriteAnimation.Play("Circle");

            yield return new WaitForSeconds(_logoDelay);

            // End raises OnEnd synchronously, so the next window is already shown before the
            // animator object is switched off below.
            End();

            _mainAnimation.gameObject.SetActive(false);
        }

        public override void Show() {
            _mainAnimation.gameObject.SetActive(true);
            StartCoroutine(ShowLogo());
        }

        public override void Hide() { }
        #endregion Methods
    }
}
