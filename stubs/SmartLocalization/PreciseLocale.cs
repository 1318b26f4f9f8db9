// Stand-in for SmartLocalization's PreciseLocale (the real one asks the device's locale): the region
// comes from the current culture of this machine (CultureInfo.CurrentCulture), falling back to
// RegionInfo.CurrentRegion when that culture names no country.
using System;
using System.Globalization;

namespace SmartLocalization
{
    public static class PreciseLocale
    {
        /// <summary>Two-letter ISO country code, e.g. "US".</summary>
        public static string GetRegion()
        {
            var culture = CultureInfo.CurrentCulture;
            if (!culture.IsNeutralCulture && !string.IsNullOrEmpty(culture.Name))
            {
                try
                {
                    return new RegionInfo(culture.Name).TwoLetterISORegionName;
                }
                catch (ArgumentException)
                {
                }
            }
            return RegionInfo.CurrentRegion.TwoLetterISORegionName;
        }
    }
}
