/*
 * Digit button for the numeric parental check. A tap disables the collider, shows the picked
 * visuals and passes the button's number to the check. The check's result event then either
 * re-enables the button and restores the unpicked visuals after a wrong answer, or keeps it
 * disabled after a correct one.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace ParentalControl
{
    public class NumericParentalControlButton : AbstractButton
    {
        [Inject] private readonly NumericParentalControl _parentalControl;

        [SerializeField]
        private List<GameObject> _unpickedObjects;

        [SerializeField]
        private List<GameObject> _pickedObjects;

        [SerializeField]
        private int _number;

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

        protected override void ButtonAction()
        {
            // Disabling the collider blocks repeat taps on the same digit until a result arrives.
            Collider.enabled = false;
            Refresh(true);
            _parentalControl.PickNumber(_number);
        }

        private void ParentalControlResultHandler(bool result)
        {
            if (!result)
            {
                Collider.enabled = true;
                Refresh(false);
            }
            else
            {
                Collider.enabled = false;
            }
        }

        private void Refresh(bool state)
        {
            // The two lists always show opposite states.
            _unpickedObjects.ForEach(a => a.SetActive(!state));
            _pickedObjects.ForEach(a => a.SetActive(state));
        }
    }
}
