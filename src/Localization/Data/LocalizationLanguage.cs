/*
 * One language's text table: its code plus a key-to-text dictionary. The setters are private, so
 * values come from the constructor or from JSON.NET through the JsonProperty attributes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Localization.Data
{
    public class LocalizationLanguage
    {
        [JsonProperty] public string LanguageCode { get; private set; }
        [JsonProperty] public Dictionary<string, string> TextValues { get; private set; }

        public LocalizationLanguage(string languageCode, Dictionary<string, string> textValues)
        {
            LanguageCode = languageCode;
            TextValues = textValues;
        }
    }
}
