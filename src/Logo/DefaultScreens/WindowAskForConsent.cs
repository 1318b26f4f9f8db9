/*
 * Consent step of the logo sequence, shown only in non-premium builds while no consent answer
 * exists. Awake hides the window and resets it to its start page. ConsentGetResult swaps that page
 * for the agree or disagree page and hands the answer to the consent service. The class never
 * calls End itself, so answering alone does not advance the logo cycle.
 */
namespace Logo.DefaultScreens {
    using Advertisment;
    using UnityEngine;
    using Zenject;

    public class WindowAskForConsent : AbstractLogoWindow {
        #region Injects
        [Inject] private readonly IAskForConsent _askForConsent;
        #endregion Injects

        #region Fields
        [SerializeField] private GameObject _window;

        [SerializeField] private System.Collections.Generic.List<GameObject> _startPageObjs;
        [SerializeField] private System.Collections.Generic.List<GameObject> _agreePageObjs;
        [SerializeField] private System.Collections.Generic.List<GameObject> _disagreePageObjs;
        #endregion Fields

        #region Properties
        public override bool NeedToShow {
            get { return (_contentService.BuildType != BuildType.Premium) && (!_askForConsent.ConsentExists); }
        }
        #endregion Properties

        #region Methods
        public void ConsentGetResult(bool result) {
            // For example, a false result hides the start objects, shows the disagree objects and
            // keeps the agree objects hidden.
            _startPageObjs.ForEach( a => a.SetActive(false));
            _disagreePageObjs.ForEach(a => a.SetActive(!result));
            _agreePageObjs.ForEach(a => a.SetActive(result));
            _askForConsent.SetConsentResult(result);
        }

        private void Awake() {
            _window.SetActive(false);
            _startPageObjs.ForEach(a => a.SetActive(true));
            _disagreePageObjs.ForEach(a => a.SetActive(false));
            _agreePageObjs.ForEach(a => a.SetActive(false));
        }

        public override void Show() {
            _window.SetActive(true);
        }

        public override void Hide() {
            _window.SetActive(false);
        }
        #endregion Methods
    }
}
