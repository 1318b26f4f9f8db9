/*
 * Price button for subscriptions: the localized price is put into a localized format string, for
 * example format "{0} / month" with price "$4.99" gives "$4.99 / month".
 */
using Localization;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Zenject;

namespace InAppPurchasing
{
    public class InAppPurchaseSubscribeButton2 : InAppPurchaseProductButton
    {
        [SerializeField] private string _localizedPriceFormatKey;

        protected override void SetPriceText(string formattedPrice)
        {
            // A missing or empty format key leaves the price labels as they were.
            var priceFormat = _localizationController.GetText(_localizedPriceFormatKey);
            if (string.IsNullOrEmpty(priceFormat))
                return;

            // For Arabic, both the format and the price string are adjusted, and labels are set
            // right-to-left; otherwise right-to-left is cleared.
            if (_localizationController.IsArabic)
                priceFormat = priceFormat.FixArabicString();
            var price = string.Format(
                priceFormat,
                _localizationController.IsArabic
                    ? _productData.PricesData.LocalizedPriceString.ArabicReverseText()
                    : _productData.PricesData.LocalizedPriceString);

            _priceTextMeshes.ForEach(obj =>
            {
                obj.isRightToLeftText = _localizationController.IsArabic;
                obj.text = price;
            });
        }
    }
}
