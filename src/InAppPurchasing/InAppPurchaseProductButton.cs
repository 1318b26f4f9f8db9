/*
 * Shows a store product's price on a button and starts the purchase when the button is pressed.
 * Start looks up the product data for the serialized product type and draws it. While enabled, the
 * button redraws when the controller reports a received product list or a successful purchase of
 * this product. An owned non-consumable or an active subscription shows the localized bought text
 * and turns the collider off. Otherwise the store price is shown, or the loading indicator while
 * no price is known.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Localization;
using Zenject;

namespace InAppPurchasing
{
    public class InAppPurchaseProductButton : AbstractButton
    {
        [Inject] protected readonly InAppController _inAppController;
        [Inject] protected readonly InAppDictionary _inAppDictionary;
        [Inject] protected readonly ILocalizationController _localizationController;

        [SerializeField] protected InAppProduct _productType;
        [SerializeField] protected List<TextMeshPro> _priceTextMeshes = new List<TextMeshPro>();
        [SerializeField] protected GameObject _priceObj;
        [SerializeField] protected GameObject _priceLoadingIndicator;
        /// <summary>
        /// Filled in Start from the dictionary; PriceRefresh reads it as soon as at least one price
        /// label exists.
        /// </summary>
        protected AbstractProductData _productData;

        protected override void OnEnable()
        {
            base.OnEnable();
            _inAppController.OnProductListReceived += PriceRefresh;
            _inAppController.OnPurchaseSuccesses += PurchaseComplete;
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _inAppController.OnProductListReceived -= PriceRefresh;
            _inAppController.OnPurchaseSuccesses -= PurchaseComplete;
        }

        private void Start()
        {
            _productData = _inAppDictionary.GetObject(_productType);
            PriceRefresh();
        }

        /// <summary>
        /// Purchase events for other products are ignored, so only the matching button redraws.
        /// </summary>
        private void PurchaseComplete(InAppProduct productType)
        {
            if (productType != _productType)
            {
                return;
            }
            PriceRefresh();
        }

        protected virtual void PriceRefresh()
        {
            // With no price labels there is nothing to draw, so the product state is not checked
            // and the collider stays as it is.
            if (_priceTextMeshes.IsNullOrEmpty())
            {
                return;
            }
            switch (_productData.ProductType)
            {
                case ProductType.NonConsumable:
                    if (((NonConcumableProductData)_productData).IsPurchased)
                    {
                        Collider.enabled = false;
                        SetPrice(true, _localizationController.GetText("Common.Bought"));
                        return;
                    }
                    break;
                case ProductType.Subscription:
                    if (((SubscriptionProductData)_productData).IsSubscriptionActive)
                    {
                        Collider.enabled = false;
                        SetPrice(true, _localizationController.GetText("Common.Bought"));
                        return;
                    }
                    break;
            }
            // Reached for consumables and for products not yet owned or subscribed; while HasPrice
            // is false the loading indicator is shown instead of the price object.
            SetPrice(_productData.PricesData.HasPrice, _productData.PricesData.LocalizedPriceString);
        }

        /// <summary>
        /// Price object and loading indicator are always set to opposite states, and the text is
        /// written whether or not a price exists.
        /// </summary>
        protected void SetPrice(bool hasPrice, string formattedPrice)
        {
            SetPriceTextState(hasPrice);
            SetPriceLoadingIndicatorState(!hasPrice);
            SetPriceText(formattedPrice);
        }

        /// <summary>
        /// Calls SetActive only when the state actually changes; a null indicator is skipped.
        /// </summary>
        protected void SetPriceLoadingIndicatorState(bool state)
        {
            if (_priceLoadingIndicator != null && _priceLoadingIndicator.activeSelf != state)
            {
                _priceLoadingIndicator.SetActive(state);
            }
        }

        private void SetPriceTextState(bool state)
        {
            if (_priceObj != null && _priceObj.activeSelf != state)
            {
                _priceObj.SetActive(state);
            }
        }

        protected virtual void SetPriceText(string formattedPrice)
        {
            _priceTextMeshes.ForEach(a => { a.text = formattedPrice; });
        }

        /// <summary>
        /// The button's display changes only later, through PurchaseComplete, when the controller
        /// raises OnPurchaseSuccesses for this product.
        /// </summary>
        protected override void ButtonAction()
        {
            _inAppController.PurchaseProduct(_productType, null);
        }
    }
}
