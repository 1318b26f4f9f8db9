/*
 * Shared store logic: subclasses start purchases and report results through the protected raise
 * helpers, which fire the public events. ComplitePurchase turns a store product id into its
 * product record from the injected InAppDictionary, updates ownership or subscription state for
 * that product type, runs the product's callback and finally raises OnPurchaseSuccesses.
 */
using System;
using Zenject;

namespace InAppPurchasing
{
	public abstract class AbstractStore : IStore
	{
		[Inject] protected readonly InAppDictionary _inAppDictionary;

		/// <summary>
		/// Each event starts with an empty handler, so the raise helpers can call Invoke without a
		/// null check.
		/// </summary>
		public event Action OnProductListReceived = () => { };
		public event Action<InAppProduct> OnPurchaseSuccesses = (inAppProduct) => { };
		public event Action OnPurchaseCancel = () => { };
		public event Action<bool> OnConnectionStateChange = (state) => { };

		public abstract void PurchaseProduct(InAppProduct productType);

		public abstract void RestorePurchases();

		private StoreType _storeType;

		public virtual StoreType StoreType
		{
			get => _storeType;
			protected set => _storeType = value;
		}

		public virtual void Connection()
		{
		}

		/// <summary>
		/// The lookup goes by store id, not by InAppProduct. Consumable products match no case, so
		/// only the callback and the success event run for them.
		/// </summary>
		public virtual void ComplitePurchase(string productId)
		{
			var abstractData = _inAppDictionary.GetProductDataByInAppId(productId);
			
			switch (abstractData.ProductType)
			{
				case UnityEngine.Purchasing.ProductType.NonConsumable:
					(abstractData as NonConcumableProductData)?.SetPurchased();
					break;
				case UnityEngine.Purchasing.ProductType.Subscription:
					RefreshSubscriptionsData();
					break;
			}

			// Runs after the state update, so the callback already sees a non-consumable as
			// purchased.
			abstractData.OnPurchaseAction?.Invoke();
			PurchaseSuccesses(abstractData.InApp);
		}

		/// <summary>
		/// No-op here; subclasses may override it to reload subscription state.
		/// </summary>
		public virtual void RefreshSubscriptionsData()
		{
		}

		protected void ProductListReceived()
		{
			OnProductListReceived.Invoke();
		}

		protected void PurchaseSuccesses(InAppProduct productType)
		{
			OnPurchaseSuccesses.Invoke(productType);
		}

		protected void PurchaseCancel()
		{
			OnPurchaseCancel.Invoke();
		}

		protected void ConnectionStateChange(bool state)
		{
			OnConnectionStateChange.Invoke(state);
		}
	}
}
