/*
 * Holds the fixing mini-game's catalog: tile prefabs grouped by TileId, tools keyed by ToolId, and
 * plate presets and scheme strings read from JSON in Resources. Init has to run before anything
 * reads these collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

public class FixingData : MonoBehaviour
{
    [SerializeField] private List<PlateJson> _plates;
    [SerializeField] private List<string> _shemes;
    [SerializeField] private List<PlateTile> _plateTiles;
    [SerializeField] private List<RadioComponent> _radioComponents;
    [SerializeField] private List<BaseBreakable> _dirts;
    [SerializeField] private List<BaseFixingTool> _allTools;
    
    private Dictionary<TileId, List<PlateTile>> _groupedTiles = new Dictionary<TileId, List<PlateTile>>();
    private Dictionary<ToolId, BaseFixingTool> _tools = new Dictionary<ToolId, BaseFixingTool>();
    
    public List<string> Shemes => _shemes;
    public List<PlateJson> Plates => _plates;
    public Dictionary<ToolId, BaseFixingTool> Tools => _tools;

    public Dictionary<TileId, List<PlateTile>> GroupTiles => _groupedTiles;
    public List<RadioComponent> Components => _radioComponents;
    public List<BaseBreakable> DirtBreakables => _dirts;
    
    public void Init()
    {
        // Every TileId value gets an entry, empty when no tile has that id. Add throws on an
        // existing key, so a second Init call or two tools with the same ToolId will throw.
        foreach (TileId id in Enum.GetValues(typeof(TileId)).Cast<TileId>())
        {
            _groupedTiles.Add(id, _plateTiles.Where(obj => obj.TileId == id).ToList());
        }

        foreach (var tile in _plateTiles)
        {
            tile.gameObject.SetActive(false);
        }
        
        foreach (var fixingTool in _allTools)
        {
            _tools.Add(fixingTool.ToolId, fixingTool);
        }

        var jsonFilePath = "Configs/PlatePresetsData";
        var loadedFileData = Resources.Load<TextAsset>(jsonFilePath).text;
        // The loaded JSON replaces whatever _plates and _shemes held from the inspector.
        _plates = JsonConvert.DeserializeObject<List<PlateJson>>(loadedFileData);

        jsonFilePath = "Configs/ShemesData";
        loadedFileData = Resources.Load<TextAsset>(jsonFilePath).text;
        _shemes = JsonConvert.DeserializeObject<List<string>>(loadedFileData);
    }
}
