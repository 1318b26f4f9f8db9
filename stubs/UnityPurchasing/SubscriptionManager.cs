// Stand-in for Unity IAP's SubscriptionManager and SubscriptionInfo (the real Unity IAP cannot run
// here). With no receipt it throws, as the real one does; for any receipt it reports a subscription
// that expired long ago, because the stand-in cannot verify one: it never reports an active
// subscription.
using System;

namespace UnityEngine.Purchasing
{
    public class ReceiptParserException : Exception
    {
        public ReceiptParserException(string message) : base(message)
        {
        }
    }

    public class NullReceiptException : ReceiptParserException
    {
        public NullReceiptException() : base("The product has no receipt.")
        {
        }
    }

    public class SubscriptionManager
    {
        private static readonly DateTime LongAgo = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly Product _product;
        private readonly string _introductoryPriceJson;

        public SubscriptionManager(Product product, string intro_json)
        {
            _product = product;
            _introductoryPriceJson = intro_json;
        }

        public SubscriptionInfo getSubscriptionInfo()
        {
            if (_product == null || string.IsNullOrEmpty(_product.receipt))
            {
                throw new NullReceiptException();
            }
            return new SubscriptionInfo(_product.definition.storeSpecificId, LongAgo, LongAgo);
        }
    }

    public class SubscriptionInfo
    {
        private readonly DateTime _purchaseDate;
        private readonly DateTime _expireDate;

        public SubscriptionInfo(string productId, DateTime purchaseDate, DateTime expireDate)
        {
            ProductId = productId;
            _purchaseDate = purchaseDate;
            _expireDate = expireDate;
        }

        public string ProductId { get; }

        public DateTime getPurchaseDate()
        {
            return _purchaseDate;
        }

        public DateTime getExpireDate()
        {
            return _expireDate;
        }
    }
}
