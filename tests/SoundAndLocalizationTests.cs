/*
 * Tests the SoundManager and the localization controller in a game booted to the main menu. On the
 * sound side they cover music chaining, sound effects with stop, fade and volume by key or tag,
 * pool growth and release on scene change, clip preloading for the next level, and the settings
 * switches that mute mixer groups and persist to PlayerPrefs. On the localization side they cover
 * language switching for texts, sprites, objects, prefabs and voice clips, fallback for
 * unsupported codes, the Arabic letter fixer, and cached sheet texts. The helpers build localized
 * components by setting private fields through reflection, then instantiate them through the
 * container so they are injected like scene objects. A sound counts as playing when its pool
 * object is active under the manager.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Utils;
using Localization;
using Localization.Data;
using SoundsFramework;
using UnityEngine;
using Xunit;

public class SoundAndLocalizationTests
{
    [Fact]
    public void SoundManagerPlaysStopsFadesReleasesPreloadsAndMusicChains()
    {
        var sounds = BootToMenu();
        // Counts completion callbacks. Three sounds get this counter and two of them are stopped
        // early, yet the total must be exactly one once the last click runs out.
        var ended = 0;

        // The menu's music: a track half a second after the menu starts, then another as it ends.
        EngineHost.RunSeconds(0.6f);
        // The two reads are a second apart, so the chain must already have moved on to a different
        // bgMusic track.
        var first = Music(sounds).SoundKey;
        EngineHost.RunSeconds(1f);
        var second = Music(sounds).SoundKey;
        Assert.StartsWith("bgMusic", first);
        Assert.StartsWith("bgMusic", second);
        Assert.NotEqual(first, second);
        Assert.Equal("Music", Source(Music(sounds)).outputAudioMixerGroup.name);

        // A sound effect goes to the Sfx mixer group, and a volume change by tag with zero
        // duration applies at once.
        sounds.PlaySfx("ui_click", "ui", () => ended++);
        var source = Source(Playing(sounds).Single(a => a.SoundKey == "ui_click"));
        Assert.True(sounds.IsPlayed("ui_click") && sounds.IsPlayedTag("ui") && source.isPlaying);
        Assert.Equal("Sfx", source.outputAudioMixerGroup.name);
        sounds.ChangeSoundVolume(SoundKeyType.tag, "ui", 0.5f, 0f);
        Assert.Equal(0.5f, source.volume);
        // Stopping by key takes effect immediately and the pool object is released, so it no
        // longer appears among the active ones.
        sounds.StopSound(SoundKeyType.key, "ui_click");
        Assert.False(sounds.IsPlayed("ui_click"));
        Assert.DoesNotContain(Playing(sounds), a => a.SoundKey == "ui_click");

        sounds.PlaySfx("ui_click", "ui", () => ended++);
        // A 0.5 s fading stop by tag keeps the sound alive at 0.3 s and ends it by 0.6 s.
        sounds.StopSound(SoundKeyType.tag, "ui", 0.5f);
        EngineHost.RunSeconds(0.3f);
        Assert.True(sounds.IsPlayedTag("ui"));
        EngineHost.RunSeconds(0.3f);
        Assert.False(sounds.IsPlayedTag("ui"));
        // A fade cut short by a stop at once leaves the object to the next sound that takes it.
        sounds.PlaySfx("ui_click", "ui");
        sounds.StopSound(SoundKeyType.tag, "ui", 0.5f);
        sounds.StopSound(SoundKeyType.key, "ui_click");
        // The loading sound, started right after the cut-short fade, must still be playing past
        // the 0.5 s that fade would have run.
        sounds.PlaySfx("s_loading", "", null, true);
        EngineHost.RunSeconds(0.6f);
        Assert.True(sounds.IsPlayed("s_loading"));
        sounds.StopSound(SoundKeyType.key, "s_loading");
        sounds.PlaySfx("ui_click", "ui", () => ended++);
        EngineHost.RunSeconds(1.2f);
        Assert.False(sounds.IsPlayed("ui_click"));
        Assert.Equal(1, ended);

        GameBoot.Container.Resolve<LevelChanger>().StartLoadLevel(LevelId.Garage, false);
        // The clip cache is read right after the load starts, with no time advanced. It already
        // holds a clip for the target level and no longer holds the main-menu one.
        var cached = GameBoot.GetField<Dictionary<SoundItem, AudioClip>>(sounds, "_clipsData").Keys.Select(a => a.SoundId).ToList();
        Assert.Contains("s_heliAssemble_partInstalled", cached);
        Assert.DoesNotContain("s_mainMenu_loupe", cached);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void PoolGrowsWhenAllAreBusyAndASceneChangeReleasesAllButDontDestroyOnLoadSounds()
    {
        var sounds = BootToMenu();
        Assert.Empty(Playing(sounds));
        // The pool starts with five objects, all inactive.
        Assert.Equal(5, sounds.GetComponentsInChildren<SoundItemPoolObject>(true).Length);

        // The click is played with both trailing flags set; it is the one expected to survive the
        // reload, while the five loading sounds are released.
        sounds.PlaySfx("ui_click", "ui", null, true, true);
        for (var i = 0; i < 5; i++)
        {
            sounds.PlaySfx("s_loading", "", null, true);
        }
        // Five loading sounds plus the click need six objects, so the pool grew past its initial
        // five.
        Assert.Equal(6, Playing(sounds).Count);
        GameBoot.Container.Resolve<LevelChanger>().StartLoadLevel(LevelId.MainMenu, false);
        Assert.Equal("ui_click", Playing(sounds).Single().SoundKey);
        sounds.StopAll();
        // After StopAll, six new sounds reuse the six existing objects, and the pool does not grow
        // again.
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
        var sounds = BootToMenu();
        var panel = TestSupport.OpenSettings();
        SwitchSoundGroupButton Switch(string group) => panel.Find("Switch" + group).GetComponent<SwitchSoundGroupButton>();
        bool Shows(string group, string state) => panel.Find($"Switch{group}/{state}").gameObject.activeSelf;
        // Reads the saved switches with a default of 1, so a key that was never written counts as
        // on.
        int[] Prefs() => new[] { "IS_SFX_ENABLED", "IS_MUSIC_ENABLED", "IS_VOICE_ENABLED" }.Select(a => PlayerPrefs.GetInt(a, 1)).ToArray();
        Assert.True(Shows("Music", "On") && !Shows("Music", "Off"));

        foreach (var group in new[] { "Sfx", "Music", "Voice" })
        {
            Assert.True(GameBoot.Tap(Switch(group)));
        }

        Assert.Equal(new[] { 0, 0, 0 }, Prefs());
        // Muting is done in the mixer: the group's exposed volume drops to -80.
        Assert.True(sounds.MasterMixer.GetFloat("MusicVolume", out var musicVolume));
        Assert.Equal(-80f, musicVolume);
        Assert.True(Shows("Music", "Off") && !Shows("Music", "On"));
        // The tap click is still started while the Sfx group is muted.
        Assert.True(sounds.IsPlayed("ui_click"));
        // A freshly instantiated SoundSavedSettings reads Voice as disabled from the prefs just
        // written.
        Assert.False(GameBoot.Container.Instantiate<SoundSavedSettings>().VoiceEnabled);

        Assert.True(GameBoot.Tap(Switch("Music")));
        // Turning Music back on rewrites only its own key and restores its mixer volume to 0,
        // leaving the other switches off.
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
        panel = TestSupport.OpenSettings();
        Assert.True(Shows("Sfx", "Off") && Shows("Music", "On") && Shows("Voice", "Off"));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void LanguageButtonSwitchesTextsSpritesObjectsAndVoiceClips()
    {
        var sounds = BootToMenu();
        var localization = GameBoot.Container.Resolve<ILocalizationController>();
        var changes = new List<string>();
        localization.OnLocalizationChange += changes.Add;
        // Builds localized helpers for this test: a sprite keyed Logo and objects with a ru entry.
        var sprite = CreateSprite("Logo");
        var objects = CreateLanguageObjects("ru");
        var languages = OpenLanguages();
        var settings = GameBoot.Container.Resolve<PopupManager>().GetComponentInChildren<PopupSettings>(true);
        var label = GameBoot.GetField<List<TMPro.TextMeshPro>>(settings, "_textes")[0];
        Assert.Equal(new[] { "Language_en", "Language_ru" }, languages.GetComponentsInChildren<LocalizationChangerButton>().Select(b => b.name));
        var button = languages.Find("Language_ru").GetComponent<LocalizationChangerButton>();
        // A voice is started before the switch so the test can check that a language change stops
        // it.
        sounds.PlayVoice("v_dedus_1");
        Assert.Equal("Helicopter Workshop", localization.GetText("Common.AppName"));
        Assert.Equal("Helicopter Workshop", label.text);
        Assert.Equal("Logo_en", sprite.CurrentSpriteName);
        Assert.Same(Resources.Load<AudioClip>("Sounds/en/v_dedus_1"), sounds.GetClip("v_dedus_1"));
        Assert.True(objects.Find("Default").gameObject.activeSelf && !objects.Find("ru").gameObject.activeSelf);
        Assert.False(button.transform.Find("Active").gameObject.activeSelf);
        Assert.True(sounds.IsPlayed("v_dedus_1"));

        // One tap must raise a single change event with ru and save the code under
        // Localization.LanguageCode. It must also swap the sprite suffix and the shown object, and
        // move the Active marker between the buttons.
        Assert.True(GameBoot.Tap(button));

        Assert.Equal(new[] { "ru" }, changes);
        Assert.Equal("ru", localization.CurrentLanguageCode);
        Assert.Equal("ru", PlayerPrefs.GetString("Localization.LanguageCode"));
        Assert.Equal("Logo_ru", sprite.CurrentSpriteName);
        Assert.True(objects.Find("ru").gameObject.activeSelf && !objects.Find("Default").gameObject.activeSelf);
        Assert.True(button.transform.Find("Active").gameObject.activeSelf);
        Assert.False(languages.Find("Language_en/Active").gameObject.activeSelf);
        // The voice playing in the old language is stopped, and its clip is now loaded from the ru
        // folder.
        Assert.False(sounds.IsPlayed("v_dedus_1"));
        Assert.Same(Resources.Load<AudioClip>("Sounds/ru/v_dedus_1"), sounds.GetClip("v_dedus_1"));
        // The settings under the languages popup show the new texts when they come back.
        Assert.True(GameBoot.Tap(languages.parent.Find("CloseButton")));
        EngineHost.RunSeconds(0.7f);
        Assert.Equal(localization.GetText("Common.AppName"), label.text);
        Assert.NotEqual("Helicopter Workshop", label.text);
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void UnsupportedLanguageCodesFallBackToTheDeviceOrDefaultLanguageAndDefaultObjects()
    {
        var culture = CultureInfo.CurrentUICulture;
        try
        {
            // With a saved code of de, the language falls back to the device culture when that
            // language is supported (ru-RU gives ru).
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            GameBoot.Boot(() => PlayerPrefs.SetString("Localization.LanguageCode", "de"));
            Assert.Equal("ru", GameBoot.Container.Resolve<ILocalizationController>().CurrentLanguageCode);

            // With an unsupported device culture as well, the fallback is en.
            CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
            BootToMenu(() => PlayerPrefs.SetString("Localization.LanguageCode", "de"));
            var localization = GameBoot.Container.Resolve<ILocalizationController>();
            var changes = new List<string>();
            localization.OnLocalizationChange += changes.Add;
            var objects = CreateLanguageObjects("de");
            EngineHost.RegisterResource("Badge", EngineHost.CreatePrefab("Badge"));
            EngineHost.RegisterResource("Badge_ru", EngineHost.CreatePrefab("Badge_ru"));
            var badgePrefab = TestSupport.CreatePrefab<LocalizationPrefab>("BadgeHolder");
            GameBoot.SetField(badgePrefab, "_key", "Badge");
            var badge = GameBoot.Container.InstantiatePrefabForComponent<LocalizationPrefab>(badgePrefab.gameObject).transform;
            Assert.Equal("en", localization.CurrentLanguageCode);
            Assert.Equal("Badge(Clone)", badge.GetChild(0).name);

            // The languages popup has a button a supported language only; the controller turns others down.
            localization.LocalizationChange("de");
            Assert.Equal("en", localization.CurrentLanguageCode);
            Assert.Empty(changes);
            Assert.Equal(string.Empty, localization.GetText("No.Such.Key"));
            Assert.True(objects.Find("Default").gameObject.activeSelf && !objects.Find("de").gameObject.activeSelf);

            // Switching to ru swaps the badge's instantiated child for Badge_ru one frame later,
            // leaving exactly one child. The objects, which have no ru entry, keep showing
            // Default.
            Assert.True(GameBoot.Tap(OpenLanguages().Find("Language_ru").GetComponent<LocalizationChangerButton>()));
            EngineHost.RunFrame();
            Assert.Equal("Badge_ru(Clone)", badge.GetChild(0).name);
            Assert.Equal(1, badge.childCount);
            Assert.True(objects.Find("Default").gameObject.activeSelf);
            Assert.Empty(EngineHost.Exceptions);
        }
        finally
        {
            // Restores the culture that the test changed, even when an assertion fails.
            CultureInfo.CurrentUICulture = culture;
        }
    }

    [Fact]
    public void ArabicFixerJoinsTheLettersOfEachLabelInItsOwnText()
    {
        GameBoot.Boot();
        var prefab = TestSupport.CreatePrefab<ArabicFixerLabel>("ArabicLabels");
        var labels = new List<TMPro.TMP_Text>();
        // Arabic letters must be joined into contextual presentation forms: two beh letters become
        // the initial and final forms. Latin text stays unchanged, and each label is fixed within
        // its own text.
        foreach (var text in new[] { "\u0628\u0628", "OK" })
        {
            labels.Add(TestSupport.AddChild(prefab.gameObject, text).AddComponent<TMPro.TextMeshPro>());
            labels[labels.Count - 1].text = text;
        }
        GameBoot.SetField(prefab, "_labels", labels);
        var fixer = GameBoot.Container.InstantiatePrefabForComponent<ArabicFixerLabel>(prefab.gameObject);
        Assert.Equal(new[] { "\uFE91\uFE90", "OK" }, fixer.GetComponentsInChildren<TMPro.TextMeshPro>().Select(a => a.text));
        Assert.Empty(EngineHost.Exceptions);
    }

    [Fact]
    public void CachedSheetTextsOverlayTheShippedOnesAndADamagedCacheIsDropped()
    {
        GameBoot.Boot(() =>
        {
            // Writes cache files before the boot: an en sheet overriding one key, and a ru file
            // that cannot be parsed.
            FileManager.Save("Localization/en.json", new LocalizationLanguage("en", new Dictionary<string, string> { { "Common.Yes", "Yep" } }));
            FileManager.Save("Localization/ru.json", "{ broken");
        });
        var localization = GameBoot.Container.Resolve<ILocalizationController>();

        // The cached value overlays the shipped one for its key only; other keys keep their
        // shipped texts.
        Assert.Equal("Yep", localization.GetText("Common.Yes"));
        Assert.Equal("No", localization.GetText("Common.No"));
        // The unreadable ru cache is deleted during boot, so ru shows shipped texts rather than
        // the en override.
        Assert.False(FileManager.IsFileExists("Localization/ru.json"));
        localization.LocalizationChange("ru");
        Assert.NotEqual(string.Empty, localization.GetText("Common.Yes"));
        Assert.NotEqual("Yep", localization.GetText("Common.Yes"));
    }

    /// <summary>The start, played to the main menu (after the given setup of a fresh install); its sound manager.</summary>
    private static SoundManager BootToMenu(System.Action afterReset = null)
    {
        // afterReset runs after the fresh-install reset and before the boot, so saved prefs or
        // files are in place when the game starts.
        TestSupport.BootToMenu(afterReset);
        return GameBoot.Container.Resolve<SoundManager>();
    }

    /// <summary>The languages popup opened from the menu's settings, as a player does; its panel with a button a language.</summary>
    private static Transform OpenLanguages()
    {
        Assert.True(GameBoot.Tap(TestSupport.OpenSettings().Find("Languages").GetComponent<PopupOpenButton>()));
        EngineHost.RunSeconds(0.7f);
        return GameBoot.Container.Resolve<PopupManager>().GetComponentInChildren<PopupLanguages>().transform.Find("Panel");
    }

    private static tk2dSprite CreateSprite(string key)
    {
        var prefab = TestSupport.CreatePrefab<LocalizationSprite>("Sprite");
        // The localization sprite drives a tk2d universal sprite that wraps a plain tk2dSprite;
        // the returned tk2dSprite exposes the applied CurrentSpriteName.
        var universal = prefab.gameObject.AddComponent<Common.UniversalSprites.tk2dUniversalSprite>();
        GameBoot.SetField(universal, "_tk2dBaseSprite", prefab.gameObject.AddComponent<tk2dSprite>());
        GameBoot.SetField(prefab, "_key", key);
        GameBoot.SetField(prefab, "_sprites", new List<UniversalSprite> { universal });
        return GameBoot.Container.InstantiatePrefabForComponent<LocalizationSprite>(prefab.gameObject).GetComponent<tk2dSprite>();
    }

    /// <summary>A LocalizationGameObject with a "Default" child and a hidden child shown for the given language.</summary>
    private static Transform CreateLanguageObjects(string code)
    {
        var prefab = TestSupport.CreatePrefab<LocalizationGameObject>("LanguageObjects");
        // The data type is a private nested type, so it is found and created through reflection.
        var dataType = typeof(LocalizationGameObject).GetNestedType("GameObjectLocalizationData", System.Reflection.BindingFlags.NonPublic);
        var data = System.Activator.CreateInstance(dataType, true);
        GameBoot.SetField(data, "_languageCode", code);
        var languageObject = TestSupport.AddChild(prefab.gameObject, code);
        languageObject.SetActive(false);
        GameBoot.SetField(data, "_gameObject", languageObject);
        // The list must be a List of that private type to fit the field, so it is built with
        // MakeGenericType and filled through the non-generic IList.
        var list = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(dataType));
        list.Add(data);
        GameBoot.SetField(prefab, "_objectsData", list);
        GameBoot.SetField(prefab, "_defaultObject", TestSupport.AddChild(prefab.gameObject, "Default"));
        return GameBoot.Container.InstantiatePrefabForComponent<LocalizationGameObject>(prefab.gameObject).transform;
    }

    private static List<SoundItemPoolObject> Playing(SoundManager sounds)
    {
        // Without includeInactive this returns only active pool objects, which are the ones
        // currently playing.
        return sounds.GetComponentsInChildren<SoundItemPoolObject>().ToList();
    }

    private static AudioSource Source(SoundItemPoolObject sound) => GameBoot.GetField<AudioSource>(sound, "_audioSource");

    /// <summary>
    /// Single throws unless exactly one active object carries the music tag.
    /// </summary>
    private static SoundItemPoolObject Music(SoundManager sounds) => Playing(sounds).Single(a => a.SoundTag == SoundManager.MusicTag);
}
