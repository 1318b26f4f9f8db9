// Stand-in for Unity IAP's product types (ProductType, ProductDefinition, ProductMetadata, Product,
// ProductCollection, PurchaseEventArgs, failure reasons, store names); the real Unity IAP cannot run
// here.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum AppStore
    {
        NotSpecified,
        GooglePlay,
        AmazonAppStore,
        CloudMoolah,
        SamsungApps,
        XiaomiMiPay,
        MacAppStore,
        AppleAppStore,
        WinRT,
        TizenStore,
        FacebookStore,
        fake
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    // Store names as they appear in the "Store" field of a Unity IAP receipt.
    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class AmazonApps
    {
        public const string Name = "AmazonAppStore";
    }

    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type)
        {
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        // Definitions are identified by their id, as in a store catalogue.
        public override bool Equals(object obj)
        {
            return obj is ProductDefinition other && other.id == id;
        }

        public override int GetHashCode()
        {
            return (id ?? string.Empty).GetHashCode();
        }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            // Every product is available to purchase here. In Unity IAP this comes from the
            // store's product listing and can be false.
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Product[] _products;

        internal ProductCollection(Product[] products)
        {
            _products = products;
        }

        public Product[] all => _products;

        public Product WithID(string id)
        {
            return Array.Find(_products, p => p.definition.id == id);
        }

        public Product WithStoreSpecificID(string id)
        {
            return Array.Find(_products, p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }
}
