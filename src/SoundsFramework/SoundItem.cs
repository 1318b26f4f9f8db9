using System.Collections.Generic;
using Logo;
using Newtonsoft.Json;

namespace SoundsFramework
{
    /// <summary>
    /// One entry of the sounds config, filled by Newtonsoft.Json through the private setters marked
    /// JsonProperty.
    /// </summary>
    public class SoundItem
    {
        /// <summary>
        /// Used in code for get sound
        /// </summary>
        [JsonProperty]
        public string SoundId { get; private set; }

        /// <summary>
        /// Used in code for set volume
        /// </summary>
        [JsonProperty]
        public float Volume { get; private set; }

        /// <summary>
        /// Serialized privately so outside code cannot change the scene list.
        /// </summary>
        [JsonProperty]
        private List<LevelId> _scenes = new List<LevelId>();
        /// <summary>
        /// Each read returns a fresh copy; edits to it do not reach the item.
        /// </summary>
        [JsonIgnore]
        public List<LevelId> Scenes { get { return new List<LevelId>(_scenes); } }

        /// <summary>
        /// Used in code for get clip by path
        /// </summary>
        [JsonProperty]
        public string ClipResourcesPath { get; private set; }

        public SoundItem()
        {
            SoundId = "";
            // Full volume unless the config overrides it.
            Volume = 1f;
            ClipResourcesPath = "";
            _scenes = new List<LevelId>();
        }

        public SoundItem(string soundId)
        {
            SoundId = soundId;
            Volume = 1f;
            ClipResourcesPath = "";
            _scenes = new List<LevelId>();
        }
    }
}
