using System;

namespace InAppPurchasing
{
    /// <summary>
    /// A store the InAppController buys through (the real store or the debug emulation store).
    /// Implemented by AbstractStore.
    /// </summary>
    public interface IStore
    {
        /// <summary>Raised once the store has sent its product list and prices.</summary>
        event Action OnProductListReceived;

        event Action<InAppProduct> OnPurchaseSuccesses;

        event Action OnPurchaseCancel;

        /// <summary>True while a purchase is talking to the store, false when it ends.</summary>
        event Action<bool> OnConnectionStateChange;

        /// <summary>Starts the connection to the store.</summary>
        void Connection();

        void PurchaseProduct(InAppProduct productType);

        void RestorePurchases();
    }
}
