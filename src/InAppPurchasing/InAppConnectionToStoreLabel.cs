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

        protected override void Refresh(string languageCode)
        {
            var s = _localizationController.GetText("Store.ConnectionToStore");
            if (_localizationController.IsArabic)
            {
                s = StringExtensions.FixArabicString(s);
                s = string.Format(s, StoreName.ArabicReverseText());
                _labels.ForEach(a =>
                {
                    a.isRightToLeftText = true;
                    a.text = s;
                });
            }
            else
            {
                var txt = string.Format(s, StoreName);
                _labels.ForEach(a =>
                {
                    a.isRightToLeftText = false;
                    a.text = txt;
                });
            }
        }
    }
}
