/*
 * Connection settings for a spreadsheet source, read from JSON; both fields default to empty
 * strings.
 */
using Newtonsoft.Json;

namespace Localization.Data
{
    public class LocalizationConnectionSettingsData
    {
        [JsonProperty] public string SpreadsheetApiKey = string.Empty;
        [JsonProperty] public string SpreadsheetSheetName = string.Empty;
    }
}
