/*
 * Caches a product's localized price in PlayerPrefs as JSON under "<inAppId>_PRICES_DATA", so it
 * survives restarts.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace InAppPurchasing
{
	public sealed class ProductPricesData
	{
		private const string SavePrefsFormat = "{0}_PRICES_DATA";

		/// <summary>
		/// The id and key are JsonIgnore fields, so only the three price properties are saved.
		/// </summary>
		[JsonIgnore] private string PrefsName => string.Format(SavePrefsFormat, inAppId);

		[JsonProperty] public string LocalizedPriceString { get; private set; }
		[JsonProperty] public float LocalizedPrice { get; private set; }
		[JsonProperty] public string IsoCurrencyCode { get; private set; }

		[JsonIgnore] private readonly string inAppId;
		/// <summary>
		/// True once prices were loaded from PlayerPrefs or set by RefreshData; false means nothing
		/// is known yet.
		/// </summary>
		[JsonIgnore] public bool HasPrice;

		public ProductPricesData(string inAppId)
		{
			this.inAppId = inAppId;
			// No saved JSON leaves the price fields at their defaults and HasPrice false.
			var json = PlayerPrefs.GetString(PrefsName, string.Empty);
			if (string.IsNullOrEmpty(json))
				return;

			// The values are copied from a separately deserialized object, since a constructor
			// cannot replace this instance.
			var deserialized = JsonConvert.DeserializeObject<ProductPricesData>(json);
			LocalizedPriceString = deserialized.LocalizedPriceString;
			LocalizedPrice = deserialized.LocalizedPrice;
			IsoCurrencyCode = deserialized.IsoCurrencyCode;
			HasPrice = true;
		}

		/// <summary>
		/// Sets all three values and saves them at once, so the next construction for this id loads
		/// them.
		/// </summary>
		public void RefreshData(string localizedPriceString, float localizedPrice, string isoCurrencyCode)
		{
			LocalizedPriceString = localizedPriceString;
			LocalizedPrice = localizedPrice;
			IsoCurrencyCode = isoCurrencyCode;
			HasPrice = true;

			PlayerPrefs.SetString(PrefsName, JsonConvert.SerializeObject(this));
		}
	}
}
