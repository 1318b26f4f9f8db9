/*
 * Label showing the localized "connecting to store" text with the store name put into its {0}
 * placeholder, on every label in _labels.
 */
using Localization;
using SmartLocalization;
using TMPro;
using Zenject;

namespace InAppPurchasing
{
    public class InAppConnectionToStoreLabel : LocalizationLabel
    {
        [Inject] private readonly ILocalizationController _localizationController;
        private string StoreName => "Google Play";

        /// <summary>
        /// The languageCode argument is not used; the text and the Arabic check both come from the
        /// injected localization controller.
        /// </summary>
        protected override void Refresh(string languageCode)
        {
            var text = _localizationController.GetText("Store.ConnectionToStore");
            // For Arabic, the format text is passed through FixArabicString, the store name is
            // reversed before it is inserted, and labels are set right-to-left. Other languages
            // insert the name as is and clear right-to-left.
            if (_localizationController.IsArabic)
            {
                text = StringExtensions.FixArabicString(text);
                text = string.Format(text, StoreName.ArabicReverseText());
                _labels.ForEach(a =>
                {
                    a.isRightToLeftText = true;
                    a.text = text;
                });
            }
            else
            {
                var formattedText = string.Format(text, StoreName);
                _labels.ForEach(a =>
                {
                    a.isRightToLeftText = false;
                    a.text = formattedText;
                });
            }
        }
    }
}
