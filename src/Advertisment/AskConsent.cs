/*
 * Provides two consent sources for ads. AskForConsent stores the answer in prefs-backed fields and
 * reports consent as existing and granted whenever the device region is outside its list, so the
 * stored values matter only for regions inside it. WithOutConsent always reports consent as
 * existing but refused, and it ignores answers.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace Advertisment
{
    public class AskForConsent : IAskForConsent
	{
		[Inject] private readonly PopupManager _popupManager;

		private readonly SerializedPrefsBool _consentExists = new SerializedPrefsBool("APPODEAL_CONSENT_EXISTS", false);
		private readonly SerializedPrefsBool _consentResult = new SerializedPrefsBool("APPODEAL_CONSENT_RESULT", false);
		private readonly List<string> _countryCodes = new List<string>()
		{
			"BE", "EL", "LT", "PT", "BG", "ES", "LU", "RO", "CZ", "FR", "HU", "SI", "DK", "HR", "MT", "SK", "DE", "IT", "NL", "FI", "EE",
			"CY", "AT", "SE", "IE", "LV", "PL", "GB", "CH", "NO", "IS", "LI", "GR", "US", "CA", "MX"
		};

		public event Action<bool> OnConsentAnswer = result => { };

		/// <summary>
		/// A region outside the list gives true without reading the prefs. Inside the list, the
		/// stored flag decides, and it stays false until SetConsentResult runs.
		/// </summary>
		public bool ConsentExists => !IsAskingNeeded() || _consentExists.Value;

		public bool ConsentResult => !IsAskingNeeded() || _consentResult.Value;

		public int UserAge => new SerializedPrefsInt("USER_AGE", 0).Value;

		public void Ask()
        {

        }

        public void SetConsentResult(bool consent)
        {
            // Both values are written before OnConsentAnswer fires, so handlers that read
            // ConsentExists or ConsentResult see the new answer.
            _consentExists.Value = true;
            _consentResult.Value = consent;
            OnConsentAnswer(consent);
        }

        public bool IsAskingNeeded()
        {
            return _countryCodes.Contains(SmartLocalization.PreciseLocale.GetRegion());
        }
	}

	public class WithOutConsent : IAskForConsent
	{
		public bool ConsentExists => true;

		public bool ConsentResult => false;

		public int UserAge => new SerializedPrefsInt("USER_AGE", 0).Value;

		public event Action<bool> OnConsentAnswer = result => { };

		public void Ask()
		{
		}

		public void SetConsentResult(bool consent)
		{
		}

		public bool IsAskingNeeded()
		{
			return false;
		}
	}
}
