using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Utils;
using Localization;
using Localization.Data;
using SoundsFramework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

public class SoundAndLocalizationTests
{
    [Fact]
    public void SoundManagerPlaysStopsFadesReleasesPreloadsAndMusicChains()
    {
        EngineHost.Reset();
        var container = CreateContext();
        var sounds = container.Resolve<SoundManager>();
        var ended = 0;

        sounds.PlaySfx("ui_click", "ui", () => ended++);
        var source = Playing(sounds).Single().GetComponent<AudioSource>();
        Assert.True(sounds.IsPlayed("ui_click") && sounds.IsPlayedTag("ui") && source.isPlaying);
        Assert.Equal("Sfx", source.outputAudioMixerGroup.name);
        sounds.ChangeSoundVolume(SoundKeyType.tag, "ui", 0.5f, 0f);
        Assert.Equal(0.5f, source.volume);
        sounds.StopSound(SoundKeyType.key, "ui_click");
        Assert.False(sounds.IsPlayed("ui_click"));
        Assert.Empty(Playing(sounds));

        sounds.PlaySfx("ui_click", "ui", () => ended++);
        sounds.StopSound(SoundKeyType.tag, "ui", 0.5f);
        EngineHost.RunSeconds(0.3f);
        Assert.True(sounds.IsPlayedTag("ui"));
        EngineHost.RunSeconds(0.3f);
        Assert.False(sounds.IsPlayedTag("ui"));
        sounds.PlaySfx("ui_click", "ui", () => ended++);
        EngineHost.RunSeconds(1.2f);
        Assert.False(sounds.IsPlayed("ui_click"));
        Assert.Equal(1, ended);

        container.Resolve<LevelChanger>().StartLoadLevel(LevelId.Garage, false);
        var cached = GameBoot.GetField<Dictionary<SoundItem, AudioClip>>(sounds, "_clipsData").Keys.Select(a => a.SoundId).ToList();
        Assert.Contains("s_heliAssemble_partInstalled", cached);
        Assert.DoesNotContain("s_mainMenu_loupe", cached);

        container.InstantiatePrefabForComponent<BGMusicController>(TestSupport.CreatePrefab<BGMusicController>("Music").gameObject);
        EngineHost.RunSeconds(0.6f);
        var first = Playing(sounds).Single().SoundKey;
        EngineHost.RunSeconds(1f);
        var second = Playing(sounds).Single().SoundKey;
        Assert.StartsWith("bgMusic", first);
        Assert.StartsWith("bgMusic", second);
        Assert.NotEqual(first, second);
        Assert.Equal("Music", Playing(sounds).Single().GetComponent<AudioSource>().outputAudioMixerGroup.name);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PoolGrowsWhenAllAreBusyAndASceneChangeReleasesAllButDontDestroyOnLoadSounds()
    {
        EngineHost.Reset();
        var container = CreateContext();
        var sounds = container.Resolve<SoundManager>();

        sounds.PlaySfx("ui_click", "ui", null, true, true);
        for (var i = 0; i < 5; i++)
        {
            sounds.PlaySfx("s_loading", "", null, true);
        }
        Assert.Equal(6, Playing(sounds).Count);
        container.Resolve<LevelChanger>().StartLoadLevel(LevelId.MainMenu, false);
        Assert.Equal("ui_click", Playing(sounds).Single().SoundKey);
        sounds.StopAll();
        for (var i = 0; i < 6; i++)
        {
            sounds.PlaySfx("s_loading");
        }

        Assert.Equal(6, sounds.GetComponentsInChildren<SoundItemPoolObject>(true).Length);
        Assert.Equal(6, Playing(sounds).Count);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void SettingsSoundSwitchesTurnTheirGroupOffAndOnAndTheStateIsKept()
    {
        GameBoot.Boot();
        Assert.True(GameBoot.PlayLogo(30));
        var sounds = GameBoot.Container.Resolve<SoundManager>();
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.SettingsButton));
        EngineHost.RunSeconds(0.5f);
        var panel = GameBoot.Container.Resolve<PopupManager>().GetComponentInChildren<PopupSettings>().transform.Find("Panel");
        SwitchSoundGroupButton Switch(string group) => panel.Find("Switch" + group).GetComponent<SwitchSoundGroupButton>();
        bool Shows(string group, string state) => panel.Find($"Switch{group}/{state}").gameObject.activeSelf;
        int[] Prefs() => new[] { "IS_SFX_ENABLED", "IS_MUSIC_ENABLED", "IS_VOICE_ENABLED" }.Select(a => PlayerPrefs.GetInt(a, 1)).ToArray();
        Assert.True(Shows("Music", "On") && !Shows("Music", "Off"));

        foreach (var group in new[] { "Sfx", "Music", "Voice" })
        {
            Assert.True(GameBoot.Tap(Switch(group)));
        }

        Assert.Equal(new[] { 0, 0, 0 }, Prefs());
        Assert.True(sounds.MasterMixer.GetFloat("MusicVolume", out var musicVolume));
        Assert.Equal(-80f, musicVolume);
        Assert.True(Shows("Music", "Off") && !Shows("Music", "On"));
        Assert.True(sounds.IsPlayed("ui_click"));
        Assert.False(GameBoot.Container.Instantiate<SoundSavedSettings>().VoiceEnabled);

        Assert.True(GameBoot.Tap(Switch("Music")));
        Assert.Equal(new[] { 0, 1, 0 }, Prefs());
        sounds.MasterMixer.GetFloat("MusicVolume", out musicVolume);
        Assert.Equal(0f, musicVolume);
        Assert.True(Shows("Music", "On") && Shows("Sfx", "Off"));
        Assert.Empty(EngineHost.Exceptions);

        // A restart starts muted where it was left.
        GameBoot.Boot(keepPrefs: true);
        Assert.True(GameBoot.PlayLogo(30));
        sounds = GameBoot.Container.Resolve<SoundManager>();
        Assert.True(sounds.MasterMixer.GetFloat("SfxVolume", out var sfxVolume));
        Assert.Equal(-80f, sfxVolume);
        Assert.True(GameBoot.Tap(GameScenes.MainMenu.SettingsButton));
        EngineHost.RunSeconds(0.5f);
        panel = GameBoot.Container.Resolve<PopupManager>().GetComponentInChildren<PopupSettings>().transform.Find("Panel");
        Assert.True(Shows("Sfx", "Off") && Shows("Music", "On") && Shows("Voice", "Off"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LanguageButtonSwitchesTextsSpritesObjectsAndVoiceClips()
    {
        EngineHost.Reset();
        var container = CreateContext();
        var localization = container.Resolve<ILocalizationController>();
        var sounds = container.Resolve<SoundManager>();
        var changes = new List<string>();
        localization.OnLocalizationChange += changes.Add;
        var button = CreateLanguageButton(container, "ru");
        var label = CreateLabel(container, "Common.Yes");
        var sprite = CreateSprite(container, "Logo");
        var objects = CreateLanguageObjects(container, "ru");
        sounds.PlayVoice("v_dedus_1");
        Assert.Equal("Yes", localization.GetText("Common.Yes"));
        Assert.Equal("Yes", label.text);
        Assert.Equal("Logo_en", sprite.CurrentSpriteName);
        Assert.Same(Resources.Load<AudioClip>("Sounds/en/v_dedus_1"), sounds.GetClip("v_dedus_1"));
        Assert.True(objects.Find("Default").gameObject.activeSelf && !objects.Find("ru").gameObject.activeSelf);
        Assert.False(button.transform.Find("Active").gameObject.activeSelf);
        Assert.True(sounds.IsPlayed("v_dedus_1"));

        Assert.True(GameBoot.Tap(button));

        Assert.Equal(new[] { "ru" }, changes);
        Assert.Equal("ru", localization.CurrentLanguageCode);
        Assert.Equal("ru", PlayerPrefs.GetString("Localization.LanguageCode"));
        Assert.Equal(localization.GetText("Common.Yes"), label.text);
        Assert.NotEqual("Yes", label.text);
        Assert.Equal("Logo_ru", sprite.CurrentSpriteName);
        Assert.True(objects.Find("ru").gameObject.activeSelf && !objects.Find("Default").gameObject.activeSelf);
        Assert.True(button.transform.Find("Active").gameObject.activeSelf);
        Assert.False(sounds.IsPlayed("v_dedus_1"));
        Assert.Same(Resources.Load<AudioClip>("Sounds/ru/v_dedus_1"), sounds.GetClip("v_dedus_1"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void UnsupportedLanguageCodesFallBackToTheDeviceOrDefaultLanguageAndDefaultObjects()
    {
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            EngineHost.Reset();
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            Assert.Equal("ru", CreateContext("de").Resolve<ILocalizationController>().CurrentLanguageCode);

            EngineHost.Reset();
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            var container = CreateContext("de");
            var localization = container.Resolve<ILocalizationController>();
            var changes = new List<string>();
            localization.OnLocalizationChange += changes.Add;
            var objects = CreateLanguageObjects(container, "de");
            EngineHost.RegisterResource("Badge", EngineHost.CreatePrefab("Badge"));
            EngineHost.RegisterResource("Badge_ru", EngineHost.CreatePrefab("Badge_ru"));
            var badgePrefab = TestSupport.CreatePrefab<LocalizationPrefab>("BadgeHolder");
            GameBoot.SetField(badgePrefab, "_key", "Badge");
            var badge = container.InstantiatePrefabForComponent<LocalizationPrefab>(badgePrefab.gameObject).transform;
            Assert.Equal("en", localization.CurrentLanguageCode);
            Assert.Equal("Badge(Clone)", badge.GetChild(0).name);

            Assert.True(GameBoot.Tap(CreateLanguageButton(container, "de")));
            Assert.Equal("en", localization.CurrentLanguageCode);
            Assert.Empty(changes);
            Assert.Equal(string.Empty, localization.GetText("No.Such.Key"));
            Assert.True(objects.Find("Default").gameObject.activeSelf && !objects.Find("de").gameObject.activeSelf);

            Assert.True(GameBoot.Tap(CreateLanguageButton(container, "ru")));
            EngineHost.RunFrame();
            Assert.Equal("Badge_ru(Clone)", badge.GetChild(0).name);
            Assert.Equal(1, badge.childCount);
            Assert.True(objects.Find("Default").gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void CachedSheetTextsOverlayTheShippedOnesAndADamagedCacheIsDropped()
    {
        EngineHost.Reset();
        FileManager.Save("Localization/en.json", new LocalizationLanguage("en", new Dictionary<string, string> { { "Common.Yes", "Yep" } }));
        FileManager.Save("Localization/ru.json", "{ broken");
        var localization = CreateContext().Resolve<ILocalizationController>();

        Assert.Equal("Yep", localization.GetText("Common.Yes"));
        Assert.Equal("No", localization.GetText("Common.No"));
        Assert.False(FileManager.IsFileExists("Localization/ru.json"));
        localization.LocalizationChange("ru");
        Assert.NotEqual(string.Empty, localization.GetText("Common.Yes"));
        Assert.NotEqual("Yep", localization.GetText("Common.Yes"));
    }

    private static LocalizationChangerButton CreateLanguageButton(DiContainer container, string code)
    {
        var prefab = TestSupport.CreatePrefab<LocalizationChangerButton>("Language_" + code);
        GameBoot.SetField(prefab, "_localizationCode", code);
        GameBoot.SetField(prefab, "_activeStateObjects", new List<GameObject> { TestSupport.AddChild(prefab.gameObject, "Active") });
        GameBoot.SetField(prefab, "_inativeStateObjects", new List<GameObject>());
        return container.InstantiatePrefabForComponent<LocalizationChangerButton>(prefab.gameObject);
    }

    private static TMPro.TextMeshPro CreateLabel(DiContainer container, string key)
    {
        var prefab = TestSupport.CreatePrefab<LocalizationLabel>("Label");
        GameBoot.SetField(prefab, "_key", key);
        GameBoot.SetField(prefab, "_labels", new List<TMPro.TMP_Text> { prefab.gameObject.AddComponent<TMPro.TextMeshPro>() });
        return container.InstantiatePrefabForComponent<LocalizationLabel>(prefab.gameObject).GetComponent<TMPro.TextMeshPro>();
    }

    private static tk2dSprite CreateSprite(DiContainer container, string key)
    {
        var prefab = TestSupport.CreatePrefab<LocalizationSprite>("Sprite");
        var universal = prefab.gameObject.AddComponent<Common.UniversalSprites.tk2dUniversalSprite>();
        GameBoot.SetField(universal, "_tk2dBaseSprite", prefab.gameObject.AddComponent<tk2dSprite>());
        GameBoot.SetField(prefab, "_key", key);
        GameBoot.SetField(prefab, "_sprites", new List<UniversalSprite> { universal });
        return container.InstantiatePrefabForComponent<LocalizationSprite>(prefab.gameObject).GetComponent<tk2dSprite>();
    }

    /// <summary>A LocalizationGameObject with a "Default" child and a hidden child shown for the given language.</summary>
    private static Transform CreateLanguageObjects(DiContainer container, string code)
    {
        var prefab = TestSupport.CreatePrefab<LocalizationGameObject>("LanguageObjects");
        var dataType = typeof(LocalizationGameObject).GetNestedType("GameObjectLocalizationData", System.Reflection.BindingFlags.NonPublic);
        var data = System.Activator.CreateInstance(dataType, true);
        GameBoot.SetField(data, "_languageCode", code);
        var languageObject = TestSupport.AddChild(prefab.gameObject, code);
        languageObject.SetActive(false);
        GameBoot.SetField(data, "_gameObject", languageObject);
        var list = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(dataType));
        list.Add(data);
        GameBoot.SetField(prefab, "_objectsData", list);
        GameBoot.SetField(prefab, "_defaultObject", TestSupport.AddChild(prefab.gameObject, "Default"));
        return container.InstantiatePrefabForComponent<LocalizationGameObject>(prefab.gameObject).transform;
    }

    private static List<SoundItemPoolObject> Playing(SoundManager sounds)
    {
        return sounds.GetComponentsInChildren<SoundItemPoolObject>().ToList();
    }

    /// <summary>
    /// A project context with localization and sound joined as GlobalInstaller joins them, the
    /// pooled sound prefab registered, and the saved language choice (English unless given).
    /// </summary>
    private static DiContainer CreateContext(string savedLanguage = "en")
    {
        SceneManager.LoadScene(LevelId.Logo.ToString());
        PlayerPrefs.SetString("Localization.LanguageCode", savedLanguage);
        var pooled = TestSupport.CreatePrefab<SoundItemPoolObject>("SoundItemPoolObject");
        GameBoot.SetField(pooled, "_audioSource", pooled.gameObject.AddComponent<AudioSource>());
        EngineHost.RegisterResource("Sounds/SoundItemPoolObject", pooled.gameObject);
        return DelegateInstaller.CreateProjectContext(c =>
        {
            c.Install<LocalizationInstaller<GoogleSheetsLocalizationController>>();
            SoundInstaller.Install(c, false);
            c.Bind<LevelChanger>().AsSingle().NonLazy();
        });
    }
}
