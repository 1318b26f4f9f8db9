/*
 * Adds a per-day price label for subscriptions to the product button. After the base refresh, data
 * that is not a subscription leaves the label untouched.
 */
using TMPro;
using UnityEngine;
using Localization;
using Zenject;

namespace InAppPurchasing
{
    public class InAppPurchaseSubscribeButton : InAppPurchaseProductButton
    {
        [Inject] private readonly ILocalizationController _localizationController;

        [SerializeField] private TextMeshPro _pricePerDayLabel;

        protected override void PriceRefresh()
        {
            base.PriceRefresh();
            if (!(_productData is SubscriptionProductData data))
            {
                return;
            }
            // The localized price is divided by the length in days; for example 30 over a 30-day
            // length gives 1, written as "1.00".
            _pricePerDayLabel.text = string.Format(_localizationController.GetText("Store.Subscribe.Desc"), _localizationController.GetText("Store.Subscribe.Desc.Currency"), (data.PricesData.LocalizedPrice / data.SubscriptionLenght.TotalDays).ToString("#0.00"));
        }
    }
}
