// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, AudioMixer, AudioMixerGroup). It is a
// stand-in: no sound is made. A clip is a blank placeholder with a length (1 s unless set); a source is
// "playing" from Play until Stop or until the clip's length has passed in simulated time (unless it loops);
// a mixer keeps its float parameters and makes a group for any name it is asked for.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip()
        {
        }

        /// <summary>Length in seconds (default 1 s; the host may set it).</summary>
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public int samples { get { return (int)(length * frequency); } }
        public bool loadInBackground { get; set; }

        public bool LoadAudioData() { return true; }
        public bool UnloadAudioData() { return true; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                channels = channels,
                frequency = frequency,
                length = frequency > 0 ? (float)lengthSamples / frequency : 0f,
            };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }

        internal static void Hook()
        {
            EngineHost.Resetting += () =>
            {
                volume = 1f;
                pause = false;
            };
        }
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private float _startTime;
        [NonSerialized] private float _pausedPosition;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Clips passed to PlayOneShot, in order (host-readable).</summary>
        [field: NonSerialized]
        public List<AudioClip> OneShots { get; } = new List<AudioClip>();

        /// <summary>True after Play until Stop, or until the clip's length has passed in simulated time (not when looping).</summary>
        public bool isPlaying
        {
            get
            {
                if (!_playing || _paused)
                {
                    return false;
                }
                if (loop || clip == null)
                {
                    return clip != null;
                }
                if (Elapsed >= clip.length)
                {
                    _playing = false;
                }
                return _playing;
            }
        }

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get
            {
                if (!_playing)
                {
                    return 0f;
                }
                float elapsed = _paused ? _pausedPosition : Elapsed;
                if (clip != null && clip.length > 0f)
                {
                    return loop ? elapsed % clip.length : Math.Min(elapsed, clip.length);
                }
                return elapsed;
            }
            set
            {
                _pausedPosition = value;
                _startTime = Time.time - value / Math.Max(pitch, 0.0001f);
            }
        }

        private float Elapsed
        {
            get { return (Time.time - _startTime) * Math.Abs(pitch); }
        }

        public void Play()
        {
            _playing = true;
            _paused = false;
            _startTime = Time.time;
        }

        public void Play(ulong delay)
        {
            Play();
        }

        public void PlayDelayed(float delay)
        {
            _playing = true;
            _paused = false;
            _startTime = Time.time + delay;
        }

        public void PlayOneShot(AudioClip clip)
        {
            OneShots.Add(clip);
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            OneShots.Add(clip);
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            if (_playing && !_paused)
            {
                _pausedPosition = Elapsed;
                _paused = true;
            }
        }

        public void UnPause()
        {
            if (_playing && _paused)
            {
                _paused = false;
                _startTime = Time.time - _pausedPosition / Math.Max(Math.Abs(pitch), 0.0001f);
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    /// <summary>
    /// A mixer: float parameters by name and groups by name. "Master" always exists, and asking for any other
    /// name makes that group as a child of Master, so every SoundGroup name resolves.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> _groups = new List<AudioMixerGroup>();

        public AudioMixer()
        {
            GetOrCreateGroup("Master");
        }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return _parameters.TryGetValue(name, out value);
        }

        public bool ClearFloat(string name)
        {
            return _parameters.Remove(name);
        }

        /// <summary>Groups whose name or "Master/name" path contains the sub-path (case-insensitive); one is made when none does.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            string wanted = subPath ?? string.Empty;
            var found = new List<AudioMixerGroup>();
            foreach (AudioMixerGroup group in _groups)
            {
                if (Path(group).IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    found.Add(group);
                }
            }
            if (found.Count == 0)
            {
                string name = wanted.Contains("/") ? wanted.Substring(wanted.LastIndexOf('/') + 1) : wanted;
                found.Add(GetOrCreateGroup(name));
            }
            return found.ToArray();
        }

        private static string Path(AudioMixerGroup group)
        {
            return group.name == "Master" ? "Master" : "Master/" + group.name;
        }

        private AudioMixerGroup GetOrCreateGroup(string name)
        {
            foreach (AudioMixerGroup group in _groups)
            {
                if (group.name == name)
                {
                    return group;
                }
            }
            var created = new AudioMixerGroup { name = name, audioMixer = this };
            _groups.Add(created);
            return created;
        }
    }
}
