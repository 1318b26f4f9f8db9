/*
 * Stores on/off switches for sound effects, music and voice in prefs, each defaulting to on. The
 * switches are applied to the master mixer on Initialize and after every change.
 */
using Common.Utils;
using UnityEngine;
using Zenject;

namespace SoundsFramework
{
    public class SoundSavedSettings : IInitializable
    {
        private const string SfxStatePrefsName = "IS_SFX_ENABLED";
        private const string MusicStatePrefsName = "IS_MUSIC_ENABLED";
        private const string VoiceStatePrefsName = "IS_VOICE_ENABLED";

        private readonly SerializedPrefsBool _soundsEnabledPrefs = new SerializedPrefsBool(SfxStatePrefsName, true);
        private readonly SerializedPrefsBool _musicEnabledPrefs = new SerializedPrefsBool(MusicStatePrefsName, true);
        private readonly SerializedPrefsBool _voiceEnabledPrefs = new SerializedPrefsBool(VoiceStatePrefsName, true);

        [Inject] private readonly SoundManager _soundManager;

        /// <summary>
        /// Each setter saves its value and then re-applies all three channels to the mixer.
        /// </summary>
        public bool SfxEnabled { get { return _soundsEnabledPrefs.Value; } set { _soundsEnabledPrefs.Value = value; RefreshMixer(); } }
        public bool MusicEnabled { get { return _musicEnabledPrefs.Value; } set { _musicEnabledPrefs.Value = value; RefreshMixer(); } }
        public bool VoiceEnabled { get { return _voiceEnabledPrefs.Value; } set { _voiceEnabledPrefs.Value = value; RefreshMixer(); } }

        public void Initialize()
        {
            RefreshMixer();
        }

        /// <summary>
        /// Each enabled channel gets 0 dB and each disabled one -80 dB on the named mixer
        /// parameters. Nothing is applied while the manager has no mixer, so a change made then
        /// takes effect only on a later refresh.
        /// </summary>
        private void RefreshMixer()
        {
            if (_soundManager.MasterMixer == null)
            {
                return;
            }

            _soundManager.MasterMixer.SetFloat("SfxVolume", SfxEnabled ?
                0f : -80f);
            _soundManager.MasterMixer.SetFloat("MusicVolume", MusicEnabled ?
                0f : -80f);
            _soundManager.MasterMixer.SetFloat("VoiceVolume", VoiceEnabled ?
                0f : -80f);
        }
    }
}
