/*
 * Plays, stops and caches localized audio clips for sound items loaded from a config. Each level
 * load returns pooled sounds not marked DontDestroyOnLoad and drops cached clips the next level
 * does not list; the end of the load preloads that level's clips. Playback takes an object from a
 * pool, while stop, volume and group-state changes go out only as events. Clip paths are localized
 * by language code, and a language change stops voices and reloads every cached clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine;
using UnityEngine.Audio;
using Localization;
using SoundsFramework;

public class SoundManager : MonoBehaviour
{
    public const string MusicTag = "music";
    public const string SoundsFolderPath = "Resources/Sounds";

    private const string SoundItemObjectPrefabPath = "Sounds/SoundItemPoolObject";
    private const string MasterMixerPath = "Sounds/MasterMixer";

    /// <summary>
    /// These start with empty delegates, so the Stop and Change methods below invoke them with no
    /// null check even when nobody subscribes.
    /// </summary>
    public event Action OnStopAllSounds = delegate { };
    public event Action<SoundGroup> OnStopSoundGroup = delegate { };
    public event Action<SoundKeyType, string, float> OnStopSound = delegate { };
    public event Action<SoundGroup, bool> OnChangeSoundGroupState = delegate { };
    public event Action<SoundKeyType, string, float, float> OnChangeSoundVolume = delegate { };

    /// <summary>
    /// Each group flag reads and writes the saved settings, and every write raises
    /// OnChangeSoundGroupState with the new value.
    /// </summary>
    private bool SoundsEnabled
    {
        get => _savedSettings.SfxEnabled;
        set
        {
            _savedSettings.SfxEnabled = value;
            OnChangeSoundGroupState?.Invoke(SoundGroup.Sfx, value);
        }
    }

    private bool MusicEnabled
    {
        get => _savedSettings.MusicEnabled;
        set
        {
            _savedSettings.MusicEnabled = value;
            OnChangeSoundGroupState?.Invoke(SoundGroup.Music, value);
        }
    }

    private bool VoiceEnabled
    {
        get => _savedSettings.VoiceEnabled;
        set
        {
            _savedSettings.VoiceEnabled = value;
            OnChangeSoundGroupState?.Invoke(SoundGroup.Voice, value);
        }
    }

    public AudioMixer MasterMixer { get; private set; }

    [Inject] private readonly DiContainer _diContainer;
    [Inject] private readonly ILocalizationController _localizationController;
    [Inject] private readonly LevelChanger _levelChanger;
    [Inject] private readonly SoundSavedSettings _savedSettings;

    protected List<SoundItem> _soundItems = new List<SoundItem>();
    /// <summary>
    /// Clips are cached per sound item. Entries come and go with level loads, and clips that fail
    /// to load are not stored.
    /// </summary>
    private Dictionary<SoundItem, AudioClip> _clipsData = new Dictionary<SoundItem, AudioClip>();
    private GenericPool<SoundItemPoolObject> _soundItemPool;

    private void OnEnable()
    {
        _localizationController.OnLocalizationChange += LocalizationChangeHandler;
        _levelChanger.OnStartLoad += StartLoadHandler;
        _levelChanger.OnEndLoad += EndLoadHandler;
    }

    private void OnDisable()
    {
        _localizationController.OnLocalizationChange -= LocalizationChangeHandler;
        _levelChanger.OnStartLoad -= StartLoadHandler;
        _levelChanger.OnEndLoad -= EndLoadHandler;
    }

    private void Awake()
    {
        _soundItems = SoundConfigLoader.LoadConfig();
        _soundItemPool = _diContainer.Instantiate<GenericPool<SoundItemPoolObject>>(new object[] { Resources.Load(SoundItemObjectPrefabPath) as GameObject, 5, transform });
        MasterMixer = Resources.Load<AudioMixer>(MasterMixerPath);
    }

    private void LocalizationChangeHandler(string languageCode)
    {
        // Voices stop, then every cached clip is reloaded from its path for the new language.
        StopSoundGroup(SoundGroup.Voice);
        RefreshSounds();
    }

    private void StartLoadHandler(LevelId levelId)
    {
        // Only sounds not flagged DontDestroyOnLoad are returned to the pool.
        _soundItemPool.GetAllActiveObjects().Where(a => !a.DontDestroyOnLoad).ToList().ForEach(a => a.ReleaseObject());

        List<SoundItem> nextSceneSounds = _soundItems.Where(a => a.Scenes.Contains(levelId)).ToList();

        // Copying to a list first lets entries be removed without changing the dictionary while it
        // is enumerated. For example, with clips cached for items A and B and only B listed for
        // the next level, just B is left.
        _clipsData.Where(a => !nextSceneSounds.Contains(a.Key)).ToList().ForEach(a => _clipsData.Remove(a.Key));
    }

    private void EndLoadHandler(LevelId levelId)
    {
        // Preloads every clip the loaded level lists, skipping ones already cached.
        _soundItems.Where(a => a.Scenes.Contains(levelId)).ToList().ForEach(LoadSound);
    }

    private void LoadSound(SoundItem soundItem)
    {
        // A clip that fails to load is not cached, so the next call tries again.
        if (_clipsData.ContainsKey(soundItem))
            return;

        AudioClip clip = LoadAudioClip(soundItem);

        if (clip == null)
            return;

        _clipsData.Add(soundItem, clip);
    }

    private void RefreshSounds()
    {
        Dictionary<SoundItem, AudioClip> newDictionary = new Dictionary<SoundItem, AudioClip>();

        // The same items are reloaded into a fresh dictionary, which then replaces the cache.
        foreach (KeyValuePair<SoundItem, AudioClip> data in _clipsData)
            newDictionary.Add(data.Key, LoadAudioClip(data.Key));

        _clipsData = newDictionary;
    }

    /// <summary>
    /// Loads on demand; returns null for an unknown key or a clip that fails to load.
    /// </summary>
    public AudioClip GetClip(string key)
    {
        var soundItem = _soundItems.FirstOrDefault(a => a.SoundId == key);

        if (soundItem == null)
            return null;

        LoadSound(soundItem);

        if (!_clipsData.TryGetValue(soundItem, out AudioClip clip))
            return null;
        else
            return clip;
    }

    private SoundItemPoolObject GetActiveSound(string key)
    {
        List<SoundItemPoolObject> soundsInPool = _soundItemPool.GetAllActiveObjects();

        if (soundsInPool.IsNullOrEmpty())
            return null;

        return soundsInPool.FirstOrDefault(a => a.SoundKey == key);
    }

    /// <summary>
    /// An empty or unknown key plays nothing and never invokes the callback; otherwise the clip is
    /// cached before a pooled object is given the sound item.
    /// </summary>
    public void PlaySound(string key, SoundGroup soundGroup, string tag, bool isLoop, bool dontDestroyOnLoad, Action callback)
    {
        if(string.IsNullOrEmpty(key))
            return;
        var soundItem = _soundItems.FirstOrDefault(a => a.SoundId == key);

        if (soundItem == null)
            return;

        if (!_clipsData.ContainsKey(soundItem))
            LoadSound(soundItem);

        _soundItemPool.GetObjectFromPool().Play(soundItem, soundGroup, tag, isLoop, dontDestroyOnLoad, callback);
    }

    /// <summary>
    /// Voice never loops and music always loops under MusicTag; only sfx may persist across loads.
    /// </summary>
    public virtual void PlaySfx(string key, string tag = "", Action callback = null, bool isLoop = false, bool dontDestroyOnLoad = false) => PlaySound(key, SoundGroup.Sfx, tag, isLoop, dontDestroyOnLoad, callback);

    public virtual void PlayVoice(string key, string tag = "", Action callback = null) => PlaySound(key, SoundGroup.Voice, tag, false, false, callback);

    public virtual void PlayMusic(string key) => PlaySound(key, SoundGroup.Music, MusicTag, true, false, null);

    public void StopAll() => OnStopAllSounds();

    public void StopSoundGroup(SoundGroup soundGroup) => OnStopSoundGroup(soundGroup);

    public void StopSound(SoundKeyType keyType, string key, float time = 0) => OnStopSound(keyType, key, time);

    /// <summary>
    /// Flips the group's saved flag and returns the new state; an unlisted group changes nothing
    /// and returns true.
    /// </summary>
    public bool SwitchSoundGroupState(SoundGroup group)
    {
        switch (group)
        {
            case SoundGroup.Sfx:
                SoundsEnabled = !SoundsEnabled;
                return SoundsEnabled;
            case SoundGroup.Music:
                MusicEnabled = !MusicEnabled;
                return MusicEnabled;
            case SoundGroup.Voice:
                VoiceEnabled = !VoiceEnabled;
                return VoiceEnabled;
            default:
                return true;
        }
    }

    public void ChangeSoundVolume(SoundKeyType keyType, string key, float volume, float time) => OnChangeSoundVolume(keyType, key, volume, time);

    /// <summary>
    /// True while any active pooled object holds this key.
    /// </summary>
    public bool IsPlayed(string key) => GetActiveSound(key) != null;

    public bool IsPlayedTag(string tag)
    {
        List<SoundItemPoolObject> soundsInPool = _soundItemPool.GetAllActiveObjects();

        if (soundsInPool.IsNullOrEmpty())
            return false;

        return soundsInPool.FirstOrDefault(a => a.SoundTag == tag) != null;
    }

    /// <summary>
    /// Returns 0 when no active sound has this key.
    /// </summary>
    public float GetClipLength(string key)
    {
        SoundItemPoolObject soundInPoolObject = GetActiveSound(key);

        if (soundInPoolObject != null)
            return soundInPoolObject.ClipLength;
        else
            return 0;
    }

    public bool GetSoundGroupState(SoundGroup group)
    {
        switch (group)
        {
            case SoundGroup.Sfx:
                return SoundsEnabled;
            case SoundGroup.Music:
                return MusicEnabled;
            case SoundGroup.Voice:
                return VoiceEnabled;
            default:
                return true;
        }
    }

    public bool IsClipExists(string key)
    {
        SoundItem soundItem = _soundItems.FirstOrDefault(a => a.SoundId == key);

        if (soundItem == null)
            return false;

        // Loads straight from Resources, bypassing the cache and not filling it.
        return LoadAudioClip(soundItem) != null;
    }

    public void ReleaseSound(SoundItemPoolObject soundItemObject)
    {
        // Objects the pool does not know are ignored.
        if (!_soundItemPool.IsObjectExistInPool(soundItemObject))
            return;

        _soundItemPool.ReleaseObject(soundItemObject);
    }

    /// <summary>
    /// Swaps the "/ru/" path segment for the current language code. With code "en",
    /// "Sounds/ru/intro" becomes "Sounds/en/intro", and paths without that segment load unchanged.
    /// </summary>
    private AudioClip LoadAudioClip(SoundItem soundItem) => Resources.Load<AudioClip>(soundItem.ClipResourcesPath.Replace("/ru/", $"/{_localizationController.CurrentLanguageCode}/"));
}
