/*
 * Serves the app's texts by key in the current language, with the default language as a fallback.
 * The constructor reads both settings files and fills a gap in each. It then builds one text table
 * per supported language from shipped and cached files, and picks and sets the language. When a
 * sheet is configured and the device is reachable, a coroutine downloads it; ApplySheet writes
 * each language column to the cache, rebuilds that table and raises OnLocalizationChange so
 * listeners re-read their texts. Each language change is also copied into
 * LocalizedResourcesExtensions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Utils;
using GSImporter;
using Localization.Data;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Localization
{
    /// <summary>
    /// Texts kept in a Google Sheets table: a "Key" column, then one column per language code.
    /// At start every supported language is read from the texts shipped in Resources, overlaid
    /// with the copy cached from the last download; then, when its settings name a sheet and the
    /// device is online, the sheet is downloaded, cached and applied.
    /// The language is the user's last choice, else the device language (when auto-detect is on
    /// and it is supported), else the default one.
    /// </summary>
    public class GoogleSheetsLocalizationController : ILocalizationController
    {
        private const string ConnectionSettingsPath = "Localization/LocalizationConnectionSettings.json";
        private const string LanguagesSettingsPath = "Localization/LocalizationLanguagesSettings.json";
        private const string ResourcesLanguagePathFormat = "Localization/Languages/{0}.json";
        /// <summary>
        /// Relative path handed to FileManager for the cached copy of one language; ApplySheet
        /// writes it and LoadCachedLanguage reads or deletes it, so both format the same code into
        /// it.
        /// </summary>
        private const string CacheLanguagePathFormat = "Localization/{0}.json";
        private const string SheetUrlFormat = "https://docs.google.com/spreadsheets/d/{0}/gviz/tq?tqx=out:json&sheet={1}";
        private const string SavedLanguageKey = "Localization.LanguageCode";
        private const string ArabicLanguageCode = "ar";
        private const string FallbackLanguageCode = "en";
        /// <summary>
        /// Seconds, as UnityWebRequest.timeout counts them; a reply slower than this ends as an
        /// error and the loaded texts stay.
        /// </summary>
        private const int RequestTimeout = 5;

        private readonly LocalizationConnectionSettingsData _connectionSettings;
        private readonly LocalizationLanguagesSettingsData _languagesSettings;
        /// <summary>
        /// One table per supported language code, filled by LoadLanguage and replaced whole when a
        /// downloaded column is applied.
        /// </summary>
        private readonly Dictionary<string, LocalizationLanguage> _languages = new Dictionary<string, LocalizationLanguage>();
        /// <summary>
        /// Keys already warned about, so a missing key logs once rather than on every GetText call;
        /// cleared after a sheet is applied because the new texts may contain it.
        /// </summary>
        private readonly HashSet<string> _reportedMissingKeys = new HashSet<string>();

        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event Action<string> OnLocalizationChange = languageCode => { };

        public string CurrentLanguageCode { get; private set; }

        public bool IsArabic
        {
            get { return CurrentLanguageCode == ArabicLanguageCode; }
        }

        private List<string> SupportedLanguages
        {
            get { return _languagesSettings.SupportedLanguages; }
        }

        public GoogleSheetsLocalizationController()
        {
            _connectionSettings = FileManager.LoadFromResources<LocalizationConnectionSettingsData>(ConnectionSettingsPath) ??
                                  new LocalizationConnectionSettingsData();
            _languagesSettings = FileManager.LoadFromResources<LocalizationLanguagesSettingsData>(LanguagesSettingsPath) ??
                                 new LocalizationLanguagesSettingsData();
            // When loading yields null a new data object is used, so these two gaps are filled
            // here: without a default code the fallback lookup in GetText has nothing to try, and
            // without a supported language SelectLanguage would index an empty list.
            if (string.IsNullOrEmpty(_languagesSettings.DefaultLanguageCode))
            {
                _languagesSettings.DefaultLanguageCode = FallbackLanguageCode;
            }
            if (_languagesSettings.SupportedLanguages.IsNullOrEmpty())
            {
                _languagesSettings.SupportedLanguages = new List<string> { _languagesSettings.DefaultLanguageCode };
            }

            // Tables are built before the constructor returns, because GetText may be called right
            // after it; SelectLanguage itself reads only the settings and PlayerPrefs.
            SupportedLanguages.ForEach(LoadLanguage);
            SetLanguage(SelectLanguage());

            // Reachability only decides whether to try; the request itself can still fail, which
            // leaves the shipped and cached texts in place.
            if (IsSheetNamed && Application.internetReachability != NetworkReachability.NotReachable)
            {
                StartDownload();
            }
        }

        public string GetText(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            string text;
            // Current language first, then the default one: with current "ru" and default "en", a
            // key that only the "en" table holds returns the English text instead of an empty
            // label.
            if (TryGetText(CurrentLanguageCode, key, out text) || TryGetText(_languagesSettings.DefaultLanguageCode, key, out text))
            {
                return text;
            }

            if (_reportedMissingKeys.Add(key))
            {
                Debug.LogWarningFormat("Localization: no text for key {0}", key);
            }
            return string.Empty;
        }

        public void LocalizationChange(string languageCode)
        {
            // An unsupported code leaves the language, the saved choice and the listeners
            // untouched; a supported one raises the event even when it equals the current
            // language.
            if (!SupportedLanguages.Contains(languageCode))
            {
                Debug.LogWarningFormat("Localization: language {0} is not supported", languageCode);
                return;
            }

            // The choice is kept, so the next start opens in the same language.
            PlayerPrefs.SetString(SavedLanguageKey, languageCode);
            PlayerPrefs.Save();
            SetLanguage(languageCode);
            OnLocalizationChange(languageCode);
        }

        private void SetLanguage(string languageCode)
        {
            CurrentLanguageCode = languageCode;
            LocalizedResourcesExtensions.CurrentLanguageCode = languageCode;
        }

        private string SelectLanguage()
        {
            // Empty when nothing was saved; an empty or no longer supported saved code falls
            // through to the next rule.
            var savedLanguage = PlayerPrefs.GetString(SavedLanguageKey, string.Empty);
            if (SupportedLanguages.Contains(savedLanguage))
            {
                return savedLanguage;
            }

            if (_languagesSettings.AutoDetectLanguage)
            {
                var deviceLanguage = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                if (SupportedLanguages.Contains(deviceLanguage))
                {
                    return deviceLanguage;
                }
            }

            // With supported ["en", "ru"], nothing saved, auto-detect on and device language "de",
            // the default is returned when it is in the list; a default "fr" that is not listed
            // gives "en", the first entry.
            return SupportedLanguages.Contains(_languagesSettings.DefaultLanguageCode)
                ? _languagesSettings.DefaultLanguageCode
                : SupportedLanguages[0];
        }

        private bool TryGetText(string languageCode, string key, out string text)
        {
            text = null;
            LocalizationLanguage language;
            // A key present with a null value counts as missing, so GetText moves on to the
            // default language.
            return languageCode != null &&
                   _languages.TryGetValue(languageCode, out language) &&
                   language.TextValues.TryGetValue(key, out text) &&
                   text != null;
        }

        #region Shipped and cached texts

        /// <summary>
        /// The shipped texts, with the cached download laid over them, so keys added in a newer
        /// build are there even when the cache is older.
        /// </summary>
        private void LoadLanguage(string languageCode)
        {
            var textValues = new Dictionary<string, string>();

            var shipped = FileManager.LoadFromResources<LocalizationLanguage>(string.Format(ResourcesLanguagePathFormat, languageCode));
            AddTexts(textValues, shipped);
            // Later writes win, so for a key in both files the cached text replaces the shipped
            // one, while keys found only in the shipped file remain.
            AddTexts(textValues, LoadCachedLanguage(languageCode));

            _languages[languageCode] = new LocalizationLanguage(languageCode, textValues);
        }

        private static LocalizationLanguage LoadCachedLanguage(string languageCode)
        {
            var cachePath = string.Format(CacheLanguagePathFormat, languageCode);
            if (!FileManager.IsFileExists(cachePath))
            {
                return null;
            }

            try
            {
                return FileManager.Load<LocalizationLanguage>(cachePath);
            }
            catch (Exception e)
            {
                // A damaged cache is dropped; the shipped texts stay.
                Debug.LogWarningFormat("Localization: cached {0} texts unreadable: {1}", languageCode, e.Message);
                FileManager.DeleteFile(cachePath);
                return null;
            }
        }

        private static void AddTexts(Dictionary<string, string> textValues, LocalizationLanguage language)
        {
            if (language == null || language.TextValues == null)
            {
                return;
            }

            // Overwrites by key, so the order of the two AddTexts calls decides which source wins.
            foreach (var pair in language.TextValues)
            {
                textValues[pair.Key] = pair.Value;
            }
        }

        #endregion

        #region Sheet download

        private bool IsSheetNamed
        {
            get
            {
                return !string.IsNullOrEmpty(_connectionSettings.SpreadsheetApiKey) &&
                       !string.IsNullOrEmpty(_connectionSettings.SpreadsheetSheetName);
            }
        }

        private string SheetUrl
        {
            get
            {
                // Both values are escaped because they go into the path and the query of the URL;
                // SpreadsheetApiKey fills the first slot, the sheet name the second.
                return string.Format(SheetUrlFormat,
                    Uri.EscapeDataString(_connectionSettings.SpreadsheetApiKey),
                    Uri.EscapeDataString(_connectionSettings.SpreadsheetSheetName));
            }
        }

        /// <summary>
        /// This class is no component, so the request runs as a coroutine of a small object of its
        /// own that lives across scenes and is removed when the download ends.
        /// </summary>
        private void StartDownload()
        {
            var runnerObject = new GameObject(typeof(GoogleSheetsLocalizationController).Name);
            // Kept across scene loads so a scene change during the request does not destroy the
            // runner and stop the coroutine.
            UnityEngine.Object.DontDestroyOnLoad(runnerObject);
            var runner = runnerObject.AddComponent<CoroutineRunner>();
            runner.StartCoroutine(DownloadSheet(() => UnityEngine.Object.Destroy(runnerObject)));
        }

        private IEnumerator DownloadSheet(Action onEnd)
        {
            // The using block disposes the request once the reply is handled, before onEnd removes
            // the runner object.
            using (var request = UnityWebRequest.Get(SheetUrl))
            {
                request.timeout = RequestTimeout;

                yield return request.SendWebRequest();

                // On either error the texts already loaded are kept and nothing is cached or
                // raised.
                if (request.isNetworkError || request.isHttpError)
                {
                    Debug.LogWarningFormat("Localization: sheet not loaded ({0}), the saved texts stay", request.error);
                }
                else
                {
                    ApplySheet(request.downloadHandler.text);
                }
            }

            onEnd();
        }

        private void ApplySheet(string response)
        {
            List<LocalizationLanguage> languages;
            try
            {
                // Any failure to find or read the table aborts the whole apply, so an unreadable
                // reply never overwrites a cache file.
                languages = ParseSheet(response);
            }
            catch (Exception e)
            {
                Debug.LogWarningFormat("Localization: sheet unreadable: {0}", e.Message);
                return;
            }

            // An empty result means no column header matched a supported code; the cache is left
            // as it is.
            if (languages.Count == 0)
            {
                Debug.LogWarning("Localization: the sheet has no supported language column");
                return;
            }

            foreach (var language in languages)
            {
                // The column is saved first and the table then rebuilt through LoadLanguage, so it
                // becomes the shipped texts overlaid with this fresh copy; supported languages
                // missing from the sheet keep their old tables.
                FileManager.Save(string.Format(CacheLanguagePathFormat, language.LanguageCode), language);
                LoadLanguage(language.LanguageCode);
            }

            _reportedMissingKeys.Clear();
            // Labels and sounds refresh with the new texts.
            OnLocalizationChange(CurrentLanguageCode);
        }

        /// <summary>
        /// The sheet comes as a Google Visualization reply: JSON wrapped in a script call. Column 0
        /// holds the keys, the other columns are headed by language codes; when the headers are not
        /// recognised as such, the first row holds them.
        /// </summary>
        private List<LocalizationLanguage> ParseSheet(string response)
        {
            // For a reply shaped like "prefix({...});" the JSON runs from the first "{" to the
            // last "}", hence the length end - start + 1.
            var start = response.IndexOf('{');
            var end = response.LastIndexOf('}');
            if (start < 0 || end <= start)
            {
                throw new FormatException("no JSON in the reply");
            }

            var spreadsheet = JsonConvert.DeserializeObject<Spreadsheet>(response.Substring(start, end - start + 1));
            if (spreadsheet == null || spreadsheet.table == null || spreadsheet.table.cols == null || spreadsheet.table.rows == null)
            {
                throw new FormatException("no table in the reply");
            }

            var headers = spreadsheet.table.cols.Select(a => a.label == null ? string.Empty : a.label.Trim()).ToList();
            var rows = spreadsheet.table.rows.Where(a => a.c != null).ToList();
            // Column labels serve as language codes only when at least one of them is supported;
            // otherwise the first data row is taken as the header row and dropped from the data.
            if (!headers.Any(SupportedLanguages.Contains) && rows.Count > 0)
            {
                headers = rows[0].c.Select(a => a.IsNullOrEmpty() ? string.Empty : a.v.Trim()).ToList();
                rows.RemoveAt(0);
            }

            var languages = new List<LocalizationLanguage>();
            // Column 0 holds the keys, so language columns start at 1; a column whose header is
            // not a supported code is skipped.
            for (var column = 1; column < headers.Count; column++)
            {
                var languageCode = headers[column];
                if (!SupportedLanguages.Contains(languageCode))
                {
                    continue;
                }

                var textValues = new Dictionary<string, string>();
                foreach (var row in rows)
                {
                    // Rows with no cells or an empty key cell carry no text and are skipped.
                    if (row.c.Count == 0 || row.c[0].IsNullOrEmpty())
                    {
                        continue;
                    }

                    // A row can be shorter than the header; a missing or empty cell leaves the key
                    // out of this language, so GetText falls back to the default language for it.
                    var cell = column < row.c.Count ? row.c[column] : null;
                    if (!cell.IsNullOrEmpty())
                    {
                        // Keys are trimmed but texts are kept as typed; a key repeated in a later
                        // row takes that row's text.
                        textValues[row.c[0].v.Trim()] = cell.v;
                    }
                }

                languages.Add(new LocalizationLanguage(languageCode, textValues));
            }

            return languages;
        }

        /// <summary>
        /// Runs the download coroutine.
        /// </summary>
        private class CoroutineRunner : MonoBehaviour
        {
        }

        #endregion
    }
}
