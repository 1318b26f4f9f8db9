/*
 * Converts the listed labels for right-to-left Arabic display once, the first time the component
 * is enabled. Each label's text goes through FixArabicString, is marked right-to-left, and has its
 * alignment mirrored; unequal counts of angle brackets are logged as a likely broken rich-text
 * tag.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Zenject;

namespace Localization
{
    public class ArabicFixerLabel : MonoBehaviour
    {
        [Inject] private readonly IDebugService _debugService;
        [Inject] private readonly ILocalizationController _localizationController;

        [SerializeField] private List<TMP_Text> _labels;

        /// <summary>
        /// Set only after a successful pass, so re-enabling never converts already converted text
        /// again.
        /// </summary>
        private bool _alreadyFixed = false;

        private void OnEnable()
        {
            if (_alreadyFixed)
            {
                return;
            }
            if (_labels.IsNullOrEmpty())
            {
                _debugService.Log("ArabicFixerLabel: Labels is null".Color(Color.red));
                return;
            }
            Refresh();
            _alreadyFixed = true;
        }

        private void Refresh()
        {
            _labels.ForEach(label =>
            {
                var text = label.text;
                text = text.FixArabicString();
                label.isRightToLeftText = true;
                label.text = text;
                if (text.Count(obj => obj == '<') != text.Count(obj => obj == '>'))
                {
                    _debugService.Log("Localization error: tags commas not equals");
                }
                // Works on the enum name: for example TopLeft becomes TopRight and parses back,
                // while names without Left stay the same.
                _labels.ForEach(a => a.alignment = (TextAlignmentOptions)System.Enum.Parse(typeof(TextAlignmentOptions), a.alignment.ToString().Replace("Left", "Right")));
            });
        }
    }
}
