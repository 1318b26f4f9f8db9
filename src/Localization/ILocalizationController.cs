using System;

namespace Localization
{
    /// <summary>
    /// The app's texts in the current language, and the language choice.
    /// </summary>
    public interface ILocalizationController
    {
        /// <summary>
        /// Two-letter code of the current language, e.g. "en" or "ru".
        /// </summary>
        string CurrentLanguageCode { get; }

        /// <summary>
        /// Whether the current language is Arabic, which labels show right to left.
        /// </summary>
        bool IsArabic { get; }

        /// <summary>
        /// Raised with the new language code after the language or its texts change.
        /// </summary>
        event Action<string> OnLocalizationChange;

        /// <summary>
        /// The text for the key in the current language; an empty string for an unknown key.
        /// </summary>
        string GetText(string key);

        /// <summary>
        /// Switches to a supported language and raises OnLocalizationChange.
        /// </summary>
        void LocalizationChange(string languageCode);
    }
}
