/*
 * Builds the circuit board as a 3x2 tile grid laid out from a scheme string, which differs from
 * the previous session's where possible. Each position not marked '0' gets a prefab instantiated
 * through Zenject from a randomly chosen preset variant. The in and out plugs are then attached to
 * edge tiles and connections are generated. The finished tiles end up in the public list the
 * controller reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

public class Plate : MonoBehaviour
{
    [Inject] private readonly DiContainer _diContainer;
    [Inject] private readonly CheatPanel _cheatPanel;
    [Inject] private readonly LevelChanger _levelChanger;

    [SerializeField] private Transform _inPlug;
    [SerializeField] private Transform _outPlug;
    [SerializeField] private Transform _tileParent;
    
    private List<UniversalPlateTile> _plateTiles = new List<UniversalPlateTile>();
    private FixingData _plateDataBase;

    private UniversalPlateTile[,] _tilesArray = new UniversalPlateTile[3, 2];
    private float _tileSize = 4.28f;

    private List<PlateJson> _jsonPlates = new List<PlateJson>();

    /// <summary>
    /// Reading this property has a side effect: it records the preset it picks. It prefers presets
    /// not yet used on this plate, falls back to any preset once all are taken, and returns the
    /// resource path of a random variant.
    /// </summary>
    private string GetRandomTileFromBase
    {
        get
        {
            var plate = _plateDataBase.Plates.Where(p => !_jsonPlates.Contains(p)).ToList().GetRandomItem();
            _jsonPlates.Add(plate ?? _plateDataBase.Plates.GetRandomItem());

            return "MiniGameFixing/Board/" + _jsonPlates[_jsonPlates.Count - 1].Variants.GetRandomItem();
        }
    }

    public List<UniversalPlateTile> Tiles => _plateTiles;
    public void GeneratePlate(FixingData fixingData)
    {
        _plateDataBase = fixingData;
        
        // Rerolls until the scheme differs from the last session's, while the list holds another.
        var lastScheme = PlayerPrefs.GetString("MiniGame.LastScheme");
        var newScheme = lastScheme;
        while (newScheme == lastScheme && _plateDataBase.Shemes.Exists(sheme => sheme != lastScheme))
            newScheme = _plateDataBase.Shemes.GetRandomItem();
        
        // Saved so the next session avoids repeating this scheme.
        PlayerPrefs.SetString("MiniGame.LastScheme", newScheme);

        CreateTiles(newScheme);
        GeneratePlugs();
        CalcConnects();
    }
    
    /// <summary>
    /// All tiles get random connections before any is joined to the plugs, and only then are they
    /// collected, row by row from the bottom.
    /// </summary>
    private void CalcConnects()
    {
        for (var y = 0; y < _tilesArray.GetLength(1); y++)
        {
            for (var x = 0; x < _tilesArray.GetLength(0); x++)
            {
                if (_tilesArray[x,y] == null)
                    continue;
                // The row index y is passed first and the column x second.
                _tilesArray[x, y].GenerateRandomConnections(y, x, _tilesArray);
            }
        }
        
        for (var y = 0; y < _tilesArray.GetLength(1); y++)
        {
            for (var x = 0; x < _tilesArray.GetLength(0); x++)
            {
                if (_tilesArray[x,y] == null)
                    continue;
                _tilesArray[x, y].ConnectToPlug();
            }
        }
        
        for (var y = 0; y < _tilesArray.GetLength(1); y++)
        {
            for (var x = 0; x < _tilesArray.GetLength(0); x++)
            {
                if (_tilesArray[x,y] == null)
                    continue;
                _plateTiles.Add(_tilesArray[x,y]);
            }
        }
    }
    
    private void CreateTiles(string sheme)
    {
        // The scheme is read row-major, one character per cell, so it needs at least six
        // characters: index = row*3 + column. For "110111" the third character is '0', leaving
        // cell [2,0] empty.
        var y = _tilesArray.GetLength(1);
        var x = _tilesArray.GetLength(0);
        var tileTypeId = 0;
        
        for (var i = 0; i < y; i++)
        {
            for (var j = 0; j < x; j++)
            {
                if (sheme[tileTypeId] != '0')
                {
                    var newTile = _diContainer.InstantiatePrefabResourceForComponent<UniversalPlateTile>(
                        GetRandomTileFromBase,
                        _tileParent);
                    // Tiles are spaced 4.28 units apart, growing right and up from the parent.
                    newTile.transform.localPosition = new Vector3(j*_tileSize, i*_tileSize, newTile.transform.localPosition.z);
                    
                    _tilesArray[j, i] = newTile;
                }

                tileTypeId++;
            }
        }
    }

    private void GeneratePlugs()
    {
        // The inlet sits left of row 0, or row 1 when [0,0] is empty. The outlet sits below the
        // rightmost filled cell of row 0. With "110111", [2,0] is empty and [1,0] is filled, so
        // the outlet goes under column 1. The chosen cells must hold tiles, or setting the flags
        // throws.
        var leftPlug = 0;
        if (_tilesArray[0, 0] == null)
            leftPlug = 1;
        
        var downPlug = 2;
        if (_tilesArray[2, 0] == null)
        {
            downPlug = 1;
            if (_tilesArray[1, 0] == null)
            {
                downPlug = 0;   
            }
        }

        downPlug.ToString().LogEditor(Color.cyan);
        
        _tilesArray[0, leftPlug].LeftPlugConnect = true;
        _tilesArray[downPlug, 0].DownPlugConnect = true;
        
        // Both plugs sit one tile outside the grid.
        _inPlug.transform.localPosition = new Vector3(-_tileSize, leftPlug*_tileSize, 0);
        _outPlug.transform.localPosition = new Vector3(downPlug*_tileSize, -_tileSize, 0);
    }
    
    private void OnGUI()
    {
        // Debug builds only: a button placed 1.5 button heights below the cheat panel's custom
        // button reloads the current level, which builds a new plate. Its font size is written
        // into the shared Button style.
        if (!Debug.isDebugBuild)
            return;

        GUIStyle buttonStyle = GUI.skin.GetStyle("Button");
        buttonStyle.fontSize = _cheatPanel.FontSize;
        
        if (GUI.Button(new Rect(_cheatPanel.CustomButtonPos.x, _cheatPanel.CustomButtonPos.y + _cheatPanel.CustomButtonPos.height * 1.5f, _cheatPanel.CustomButtonPos.width, _cheatPanel.CustomButtonPos.height),
                "Generate\nplate", buttonStyle))
        {
            _levelChanger.StartLoadLevel(_levelChanger.CurrentLevel);
        }
    }
}
