using UnityEngine;

namespace Localization
{
    /// <summary>
    /// Loads Resources assets that have a version per language. The localization controller keeps
    /// CurrentLanguageCode up to date.
    /// </summary>
    public static class LocalizedResourcesExtensions
    {
        public static string CurrentLanguageCode { get; set; } = string.Empty;

        /// <summary>
        /// The prefab "{key}_{language}" from Resources (named like LocalizationSprite's sprites),
        /// or the prefab "{key}" when the language has none; null when neither exists.
        /// </summary>
        public static GameObject GetGameObject(this string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            GameObject prefab = null;
            if (!string.IsNullOrEmpty(CurrentLanguageCode))
            {
                prefab = Resources.Load<GameObject>(string.Format("{0}_{1}", key, CurrentLanguageCode));
            }

            return prefab != null ? prefab : Resources.Load<GameObject>(key);
        }
    }
}
