/*
 * Loads game configuration from JSON text assets under Resources in Awake and exposes it to other
 * components. Heli part progress is the one set that is persisted, stored as JSON in PlayerPrefs.
 * Awake must finish before readers use the data, and Init is rerun on every heli part after each
 * load or save.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

public class GameData : MonoBehaviour
{
    [Inject]
    private readonly CheatPanel _cheatPanel;

    [Inject]
    private readonly SoundManager _sndManager;

    public List<RewardHeliJson> HeliPartsData => _heliPartsData;

    public FriendsData FriendsData => _friendsData;

    public SettingsData SettingsData => _settingsData;

    public VocalizeData VocalizeData => _vocalizeData;

    [SerializeField]
    private List<RewardHeliJson> _heliPartsData = new List<RewardHeliJson>();

    [SerializeField]
    private SettingsData _settingsData;

    [SerializeField]
    private List<MiniGame> _miniGamesData;

    [SerializeField]
    private FriendsData _friendsData;

    [SerializeField]
    private VocalizeData _vocalizeData;

    private void Awake()
    {
        // LEVELS DATA
        var json = Resources.Load<TextAsset>("Configs/MiniGamesData").text;
        // Resources.Load returns null for a missing asset, so an absent config fails with a null
        // reference at .text instead of leaving empty data.
        _miniGamesData = JsonConvert.DeserializeObject<List<MiniGame>>(json);
        _miniGamesData.ForEach(obj => obj.NameSetter());

        // HELI PARTS DATA
        if (!PlayerPrefs.HasKey("Game.HeliPartsData"))
        {
            json = Resources.Load<TextAsset>("Configs/HeliPartsData").text;
            _heliPartsData = JsonConvert.DeserializeObject<List<RewardHeliJson>>(json);
            _heliPartsData.ForEach(heli => heli.Init());
        }
        else
        {
            // A saved PlayerPrefs string takes priority over the bundled config, so progress
            // survives restarts; the config is read only when the key is absent.
            _heliPartsData = JsonConvert.DeserializeObject <List<RewardHeliJson>>(PlayerPrefs.GetString("Game.HeliPartsData"));
            _heliPartsData.ForEach(heli => heli.Init());
        }

        // FRIENDS DATA
        json = Resources.Load<TextAsset>("Configs/FriendsData").text;
        _friendsData = JsonConvert.DeserializeObject<FriendsData>(json);
        _friendsData.Init();

        // SETTINGS DATA
        json = Resources.Load<TextAsset>("Configs/SettingsData").text;
        _settingsData = JsonConvert.DeserializeObject<SettingsData>(json);

        // Vocalize DATA
        json = Resources.Load<TextAsset>("Configs/VocalizeData").text;
        _vocalizeData = JsonConvert.DeserializeObject<VocalizeData>(json);
        _vocalizeData.Init(_sndManager);
    }

    public void SaveHeliPartsData()
    {
        // Serialized before Init runs again, so the stored JSON reflects the list as callers left
        // it.
        PlayerPrefs.SetString("Game.HeliPartsData", JsonConvert.SerializeObject(_heliPartsData));
        _heliPartsData.ForEach(heli => heli.Init());
    }
}
