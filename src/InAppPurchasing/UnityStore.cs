using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Zenject;
using Debug = UnityEngine.Debug;


namespace InAppPurchasing
{
    public abstract class UnityStore : AbstractStore, IStoreListener
    {
        [Inject]
        protected readonly IDebugService _debugService;
        protected IStoreController _controller;
        protected IExtensionProvider _extensions;
        protected CrossPlatformValidator _validator;
        private readonly Dictionary<AppStore, StoreType> _storeCorrespond = new Dictionary<AppStore, StoreType>
                                                                            {
                                                                                {AppStore.AppleAppStore, StoreType.AppStore},
                                                                                {AppStore.GooglePlay, StoreType.GooglePlay},
                                                                                {AppStore.AmazonAppStore, StoreType.Amazon}
                                                                            };


        protected UnityStore()
        {
            var module = StandardPurchasingModule.Instance();
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    StoreType = StoreType.AppStore;
                    break;
                case RuntimePlatform.Android:
                    StoreType = _storeCorrespond[module.appStore];
                    break;
            }
        }

        public override void Connection()
        {
            _debugService.Log("DEBUG_INAPP", "Unity IAP started");
            var builder = GetConfigurationBuilder();
            InitValidator();
            UnityPurchasing.Initialize(this, builder);
        }


        protected virtual ConfigurationBuilder GetConfigurationBuilder()
        {
            var configurationBuilder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (var item in _inAppDictionary.GetProductDataList())
            {
                configurationBuilder.AddProduct(item.InAppId, item.ProductType); 
            }

            #if UNITY_ANDROID
            if (Debug.isDebugBuild)
            {
                configurationBuilder
                    .Configure<IAmazonConfiguration>()
                    .WriteSandboxJSON(configurationBuilder.products);

            }
            #endif
            return configurationBuilder;
        }

        private void InitValidator()
        {
            _validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        }

        /// <summary>
        ///     Called when Unity IAP has successfully initialized.
        /// </summary>
        public virtual void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            if (controller == null || extensions == null)
            {
                _debugService.Log("DEBUG_INAPP",
                    $"OnInitialized failed with error: {(controller == null ? "contreller is null" : string.Empty)} {(extensions == null ? "extensions is null" : string.Empty)}");
                return;
            }

            _controller = controller;
            _extensions = extensions;

            //Если нет доступных items, то выходим
            if (controller.products.all == null || controller.products.all.Length == 0)
            {
                return;
            }

            _debugService.Log("DEBUG_INAPP", "Available items:");

            foreach (var item in controller.products.all)
            {
                if (item?.metadata != null && item.definition != null
                                           && !string.IsNullOrEmpty(item.metadata.localizedPriceString))
                {
                    _debugService.Log("DEBUG_INAPP",
                        $"{item.definition.id} / {item.metadata.localizedPriceString}");

                    var productData = _inAppDictionary.GetProductDataByInAppId(item.definition.id);
                    if (productData == null)
                    {
                        _debugService.Log("DEBUG_INAPP", "Not found product data for SKU: " + item.definition.id);
                        continue;
                    }

                    productData.PricesData.RefreshData(
                        item.metadata.localizedPriceString.Replace(",00", ""),
                        (float)item.metadata.localizedPrice,
                        item.metadata.isoCurrencyCode);
                }
            }

            RefreshSubscriptionsData();
            ProductListReceived();
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _debugService.Log("DEBUG_INAPP", $"Initialize failed: {error.ToString()}");
        }


        /// <summary>
        ///     [содержит код начала покупки]
        /// </summary>
        public override void PurchaseProduct(InAppProduct productId)
        {
            if (_controller == null || _extensions == null)
            {
                return;
            }
            ConnectionStateChange(true);
            UnityThreadHelper.Dispatcher.Dispatch(() =>
                {
                    _debugService.Log("DEBUG_INAPP", $"Start purchase with id {productId}");
                    var item = _inAppDictionary.GetObject(productId);
                    _controller.InitiatePurchase(item.InAppId);
                });
        }

        /// <summary>
        ///     [содержит коды отмены]
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason purchaseFailureReason)
        {
            ConnectionStateChange(false);

            if (purchaseFailureReason == PurchaseFailureReason.DuplicateTransaction)
            {
                var productData = _inAppDictionary.GetProductDataByInAppId(product.definition.id);
                if (productData.ProductType == ProductType.Subscription)
                {
                    ((SubscriptionProductData) productData).FakePurchase();
                }
                ComplitePurchase(product.definition.id);
                return;
            }

            PurchaseCancel();
            _debugService.Log("DEBUG_INAPP", $"Purchase failed with id {product.definition.id}, reason: {purchaseFailureReason.ToString()}");
        }

        /// <summary>
        ///     [содержит код окончания покупки]
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            ConnectionStateChange(false);
            var module = StandardPurchasingModule.Instance();


            #if UNITY_ANDROID
            //Для Android-магазинов, кроме Google Play, пропускаем валидацию
            if (Application.platform == RuntimePlatform.Android && module.appStore != AppStore.GooglePlay)
            {
                ComplitePurchase(e.purchasedProduct.definition.id);
                return PurchaseProcessingResult.Complete;
            }
            #endif


            try
            {
                var result = _validator.Validate(e.purchasedProduct.receipt);
                OnValidateSuccess(result);
            }
            catch (IAPSecurityException)
            {
                OnValidateFailed();
                return PurchaseProcessingResult.Complete;
            }

            ComplitePurchase(e.purchasedProduct.definition.id);
            return PurchaseProcessingResult.Complete;
        }

        public virtual void OnValidateSuccess(IPurchaseReceipt[] result)
        {
            _debugService.Log("DEBUG_INAPP", "Receipt is valid.");
        }

        public virtual void OnValidateFailed()
        {
            _debugService.Log("DEBUG_INAPP", "Unity IAP: Invalid receipt, not unlocking content");
            PurchaseCancel();
        }

        /// <summary>
        /// Статус подписки обновляется по документации Unity https://docs.unity3d.com/Manual/UnityIAPSubscriptionProducts.html
        /// </summary>
        public override void RefreshSubscriptionsData()
        {
            base.RefreshSubscriptionsData();
            foreach (var subscription in _controller.products.all.ToList())
            {
                var inappProduct = _inAppDictionary.GetProductDataByInAppId(subscription.definition.id);

                if (inappProduct.ProductType != ProductType.Subscription)
                    continue;

                var subscriptionData = inappProduct as SubscriptionProductData;
                if (subscriptionData == null || subscription.definition.type != ProductType.Subscription)
                    continue;

                if (!subscription.hasReceipt)
                {
                    subscriptionData.Refresh(new List<SubscriptionPeriodData>());
                }
                else if (checkIfProductIsAvailableForSubscriptionManager(subscription.receipt))
                {
                    var introductoryInfoDict = string.Empty;
                    if (introductory_info_dict != null && introductory_info_dict.ContainsKey(subscription.definition.storeSpecificId))
                    {
                        introductoryInfoDict = introductory_info_dict[subscription.definition.storeSpecificId];
                    }

                    var subscriptionManager = new SubscriptionManager(subscription, introductoryInfoDict);
                    var info = subscriptionManager.getSubscriptionInfo();
                    _debugService.Log("DEBUG_INAPP", $"Subscription info: subscription {subscriptionData.InAppId} has purchase date: {info.getPurchaseDate().ToString(CultureInfo.InvariantCulture)} and expiration date: {info.getExpireDate().ToString(CultureInfo.InvariantCulture)} ");

                    subscriptionData.Refresh(new List<SubscriptionPeriodData>
                                             {
                                                 new SubscriptionPeriodData(info.getPurchaseDate(), info.getExpireDate())
                                             });
                }
            }
        }

        protected Dictionary<string, string> introductory_info_dict
        {
            get
            {
                return _extensions.GetExtension<IAppleExtensions>().GetIntroductoryPriceDictionary();
            }
        }


        protected bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
        {
            var receipt_wrapper = (Dictionary<string, object>) MiniJson.JsonDecode(receipt);
            if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
            {
                _debugService.Log("The product receipt does not contain enough information");
                return false;
            }

            string store = (string) receipt_wrapper["Store"];
            string payload = (string) receipt_wrapper["Payload"];

            if (payload != null)
            {
                switch (store)
                {
                    case GooglePlay.Name:
                    {
                        var payload_wrapper = (Dictionary<string, object>) MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json"))
                        {
                            _debugService.Log("The product receipt does not contain enough information, the 'json' field is missing");
                            return false;
                        }
                        var original_json_payload_wrapper = (Dictionary<string, object>) MiniJson.JsonDecode((string) payload_wrapper["json"]);
                        if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
                        {
                            _debugService.Log("The product receipt does not contain enough information, the 'developerPayload' field is missing");
                            return false;
                        }
                        var developerPayload_json = (Dictionary<string, object>) MiniJson.JsonDecode((string) original_json_payload_wrapper["developerPayload"]);
                        if (developerPayload_json == null || !developerPayload_json.ContainsKey("is_free_trial") || !developerPayload_json.ContainsKey("has_introductory_price_trial"))
                        {
                            _debugService.Log("The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                            return false;
                        }
                        return true;
                    }
                    case AppleAppStore.Name:
                    case AmazonApps.Name:
                    case MacAppStore.Name:
                        return true;
                    default:
                        return false;
                }
            }

            return false;
        }
    }
}
