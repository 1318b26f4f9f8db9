/*
 * Product record for non-consumables, which keeps its purchased flag in PlayerPrefs under keys
 * built from the store id.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing;

namespace InAppPurchasing
{
	public sealed class NonConcumableProductData : AbstractProductData
	{
		/// <summary>
		/// For store id "x" the key is "x_PURCHASED".
		/// </summary>
		private string PrefsName => string.Format("{0}_PURCHASED", InAppId);
		private string OldPrefsName => string.Format("{0}_ADD", Convert.ToBase64String(Encoding.UTF8.GetBytes(InAppId)));

		public bool IsPurchased
		{
			// Either key set to 1 counts as purchased, so ownership stored under the older
			// Base64-based key is still honoured. The setter writes only the newer key.
			get => PlayerPrefs.GetInt(OldPrefsName, 0) == 1 || PlayerPrefs.GetInt(PrefsName, 0) == 1;
			private set => PlayerPrefs.SetInt(PrefsName, value ? 1 : 0);
		}

		public NonConcumableProductData(InAppProduct inApp, string inAppId, Action onPurchaseAction) :
			base(inApp, inAppId, onPurchaseAction)
		{
			ProductType = ProductType.NonConsumable;
		}

		/// <summary>
		/// Called by AbstractStore.ComplitePurchase; the flag is saved to PlayerPrefs at once.
		/// </summary>
		public void SetPurchased()
		{
			IsPurchased = true;
		}
	}
}
