/*
 * Terms-of-use step, shown in non-premium builds while its TERMSOFUSE_ANSWERED flag is true.
 */
namespace Logo.DefaultScreens {
    using UnityEngine;

    public class WindowsTermsOfUse : AbstractLogoWindow {
        #region Fields
        [SerializeField] private GameObject _window;

        private readonly SerializedPrefsBool _needToShow = new SerializedPrefsBool("TERMSOFUSE_ANSWERED", true);
        #endregion Fields

        #region Properties
        public override bool NeedToShow {
            get { return (_contentService.BuildType != BuildType.Premium) && (_needToShow.Value); }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// The window starts hidden, and only Show makes it visible.
        /// </summary>
        private void Awake() {
            _window.SetActive(false);
        }

        public override void Show() {
            _window.SetActive(true);
        }

        public override void Hide() {
            // End calls Hide, so finishing the step clears the flag and NeedToShow returns false
            // from then on.
            _needToShow.Value = false;
            _window.SetActive(false);
        }
        #endregion Methods
    }
}
