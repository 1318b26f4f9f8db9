// Stand-in for Unity IAP's UnityPurchasing entry point, store listener and store controller (the real
// Unity IAP and the store behind it cannot run here). The store answers as for an unpaid user:
// Initialize calls OnInitialized on the next frame with one product per definition, each with price
// metadata (from UnityPurchasing.TestPrices or "$1.99" USD) and no receipt; InitiatePurchase fails on
// the next frame with PaymentDeclined. Only a test's own call to UnityPurchasing.TestApproveNextPurchase
// changes that: the next purchase then comes back through ProcessPurchase with a receipt that carries
// no valid signature (so receipt validation still decides). Nothing in the game reads these hooks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using SdkStandIns;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public static class UnityPurchasing
    {
        private static readonly JsonSerializerOptions ReceiptJson = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private static bool _approveNextPurchase;
        private static int _transactionCount;

        static UnityPurchasing()
        {
            SdkFrames.OnReset(() =>
            {
                TestPrices.Clear();
                PurchaseRequests.Clear();
                _approveNextPurchase = false;
                _transactionCount = 0;
                Controller = null;
            });
        }

        /// <summary>Host: price metadata per product id; products not listed cost "$1.99" (USD 1.99).</summary>
        public static readonly Dictionary<string, ProductMetadata> TestPrices = new Dictionary<string, ProductMetadata>();

        /// <summary>Host view: the product ids the game asked to buy, in order.</summary>
        public static readonly List<string> PurchaseRequests = new List<string>();

        /// <summary>Host view: the controller handed to the listener, once initialized.</summary>
        public static IStoreController Controller { get; private set; }

        /// <summary>
        /// Test hook: the next purchase is approved by the store (ProcessPurchase with a receipt)
        /// instead of declined. It applies to one purchase only.
        /// </summary>
        public static void TestApproveNextPurchase()
        {
            _approveNextPurchase = true;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var definitions = builder.products.ToArray();
            SdkFrames.After(1, () =>
            {
                var products = definitions.Select(d => new Product(d, MetadataFor(d.id))).ToArray();
                var controller = new StoreController(listener, new ProductCollection(products));
                Controller = controller;
                listener.OnInitialized(controller, new StandInExtensions());
            });
        }

        private static ProductMetadata MetadataFor(string id)
        {
            if (id != null && TestPrices.TryGetValue(id, out var metadata)) return metadata;
            return new ProductMetadata("$1.99", id, string.Empty, "USD", 1.99m);
        }

        internal static bool TakeApproval()
        {
            bool approve = _approveNextPurchase;
            _approveNextPurchase = false;
            return approve;
        }

        /// <summary>A receipt in Unity IAP's wrapper format; its Google signature is empty, so it is not valid.</summary>
        internal static string MakeReceipt(Product product, out string transactionId)
        {
            transactionId = "STANDIN." + (++_transactionCount);
            string json = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", transactionId },
                { "productId", product.definition.storeSpecificId },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                { "purchaseState", 0 }
            }, ReceiptJson);
            string payload = JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "json", json },
                { "signature", string.Empty }
            }, ReceiptJson);
            return JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "Store", GooglePlay.Name },
                { "TransactionID", transactionId },
                { "Payload", payload }
            }, ReceiptJson);
        }

        private sealed class StoreController : IStoreController
        {
            private readonly IStoreListener _listener;
            private bool _purchaseInProgress;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                InitiatePurchase(product?.definition?.id);
            }

            public void InitiatePurchase(string productId)
            {
                PurchaseRequests.Add(productId);
                var product = products.WithID(productId);

                if (product == null)
                {
                    var unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), MetadataFor(productId));
                    SdkFrames.After(1, () => _listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                if (_purchaseInProgress)
                {
                    SdkFrames.After(1, () => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending));
                    return;
                }

                _purchaseInProgress = true;
                bool approved = TakeApproval();
                SdkFrames.After(1, () =>
                {
                    _purchaseInProgress = false;
                    if (!approved)
                    {
                        _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }

                    product.receipt = MakeReceipt(product, out var transactionId);
                    product.transactionID = transactionId;
                    _listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }
    }
}
