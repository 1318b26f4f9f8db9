using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Localization
{
    /// <summary>
    /// Puts the text of its key in its labels, and again after each language change. Arabic text is
    /// joined into its letter forms and shown right to left.
    /// </summary>
    public class LocalizationLabel : AbstractLocalizedObjects
    {
        [SerializeField] protected string _key;
        [SerializeField] protected List<TMP_Text> _labels = new List<TMP_Text>();

        protected override void Refresh(string languageCode)
        {
            var isArabic = _localizationController.IsArabic;
            var text = _localizationController.GetText(_key);
            if (isArabic)
            {
                text = text.FixArabicString();
            }

            _labels.ForEach(a =>
            {
                a.isRightToLeftText = isArabic;
                a.text = text;
            });
        }
    }
}
