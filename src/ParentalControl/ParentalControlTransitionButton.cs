/*
 * Button that becomes usable only after the numeric parental check succeeds. It starts locked on
 * Start and follows each result event to enable or disable its collider and swap the locked and
 * unlocked visuals. When pressed, it runs the check's stored transition action and then closes the
 * open popup.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ParentalControl
{
    public class ParentalControlTransitionButton : AbstractButton
    {
        [Inject] private readonly NumericParentalControl _parentalControl;
        [Inject] private readonly PopupManager _popupManager;

        [SerializeField]
        private List<GameObject> _unlockedObjects;

        [SerializeField]
        private List<GameObject> _lockedObjects;

        private void OnEnable()
        {
            base.OnEnable();
            _parentalControl.OnParentalControlResult += ParentalControlResultHandler;
        }

        private void OnDisable()
        {
            base.OnDisable();
            _parentalControl.OnParentalControlResult -= ParentalControlResultHandler;
        }

        private void Start()
        {
            // Locking in Start means the button cannot be pressed before any answer is given.
            Refresh(false);
        }

        protected override void ButtonAction()
        {
            // The null-conditional skips a missing transition, but the popup still closes.
            _parentalControl.Transition?.Invoke();
            _popupManager.ClosePopup(null);
        }

        private void ParentalControlResultHandler(bool result)
        {
            Refresh(result);
        }

        private void Refresh(bool state)
        {
            Collider.enabled = state;

            _unlockedObjects.ForEach(a => a.SetActive(state));
            _lockedObjects.ForEach(a => a.SetActive(!state));
        }
    }
}
