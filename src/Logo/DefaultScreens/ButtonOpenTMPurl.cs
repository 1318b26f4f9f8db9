namespace Logo.DefaultScreens {
    using TMPro;
    using UnityEngine;
    using Zenject;

    public class ButtonOpenTMPurl : AbstractButton {
        #region Injects
        [Inject] private readonly IInternetConnection _internetConnection;
        [Inject] private readonly PopupManager _popupManager;
        /// <summary>
        /// This is optional. Without a parental control, the link opens directly.
        /// </summary>
        [Inject(Optional = true)] private readonly IParentalControl _parentalControl;
        #endregion Injects

        [SerializeField] private string _url = null;
        [SerializeField] private TextMeshPro _tmp = null;
        [SerializeField] private LostInternetMessage _lostInternetMessage = LostInternetMessage.transition;

        private Color _color;

        #region Methods
        /// <summary>
        /// Flashes the label in inverted colours for 0.25 s as press feedback. For example, white
        /// (1,1,1) becomes black (0,0,0). Alpha is forced to 1 until the colour is restored; a press
        /// during the flash keeps the colour saved before it.
        /// </summary>
        protected override void ButtonAction() {
            if (!IsInvoking(nameof(RestoreColor)))
                _color = _tmp.color;
            _tmp.color = new Color(1 - _color.r, 1 - _color.g, 1 - _color.b); 

            Invoke(nameof(RestoreColor), 0.25f);

            _internetConnection.CheckConnection(
                InternetSuccesses, 
                InternetFailed,
                _lostInternetMessage
            );
        }

        private void RestoreColor() {
             _tmp.color = _color;
        }

        protected virtual void InternetFailed() { }

        protected virtual void InternetSuccesses() {
            if (_parentalControl == null) {
                Application.OpenURL(_url);
                return;
            }
            
            // The first callback opens the link when the check passes. The second shows the age
            // popup.
            _parentalControl.ControlTransition(
                () => Application.OpenURL(_url),
                () => _popupManager.ShowPopup(PopupId.PopupParentControlAge)
            );
        }
        #endregion Methods
    }
}
