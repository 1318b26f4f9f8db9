/*
 * Shows the parental-control question. The label is set from the injected check on Start, and
 * again whenever a result event reports a wrong answer, so it shows whatever question the check
 * holds after each failed attempt. A correct answer leaves the text unchanged.
 */
using UnityEngine;
using Zenject;

namespace ParentalControl
{
    public class ParentalControlQuestionLabel : MonoBehaviour
    {
        [Inject] private readonly IParentalControl _parentalControl;
        [SerializeField] private TMPro.TMP_Text _label;

        private void OnEnable()
        {           
            _parentalControl.OnParentalControlResult += ParentalControlResultHandler;
        }

        private void OnDisable()
        {           
            _parentalControl.OnParentalControlResult -= ParentalControlResultHandler;
        }

        private void Start()
        {
            RefreshLabel();
        }

        private void RefreshLabel()
        {
            _label.text = _parentalControl.Question;
        }

        private void ParentalControlResultHandler(bool result)
        {
            if (!result)
            {
                RefreshLabel();
            }
        }
    }
}
