using System.Collections.Generic;
using Common.Utils;

namespace SoundsFramework
{
    public static class SoundConfigLoader
    {
        /// <summary>
        /// Path is relative to a Resources folder, extension included.
        /// </summary>
        private const string SoundsConfigFilePath = "Sounds/SoundsConfig.json";

        /// <summary>
        /// Get sound items from config file
        /// </summary>
        /// <returns>Available sound items</returns>
        public static List<SoundItem> LoadConfig()
        {
            // A missing or unreadable config yields an empty list, so callers never receive null.
            return FileManager.LoadFromResources<List<SoundItem>>(SoundsConfigFilePath, null) ??
                   new List<SoundItem>();
        }
    }
}
