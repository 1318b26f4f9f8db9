/*
 * Recolours a heli part's SVG sprite layers from a chosen palette, also in edit mode, and exposes
 * its mesh renderer, contour waypoints and layers. Each palette is a list of colours indexed by
 * layer.
 */
using System.Collections.Generic;
using SVGImporter;
using Smile.SharedLibraries.Utilities.Unity.Scripts.CollectionExtensions;
using UnityEngine;
using UnityEngine.Serialization;

[ExecuteInEditMode]
public class HeliPartCustom : MonoBehaviour
{
    public int PalletesCount => _palletes.Count;

    public MeshRenderer BaseMeshRenderer => _baseMeshRenderer;

    public List<Transform> ContourPath => _contourPath;

    public List<SvgSpriteGroup> Layers => _layers;

    public int CurrentPallete { get => _currentPallete; set => _currentPallete = value; }

    [Header("Текущая палитра")]
    [SerializeField]
    private int _currentPallete;

    [Header("Группы спрайтов")]
    [SerializeField]
    private List<SvgSpriteGroup> _layers;

    [Header("Палитры")]
    [SerializeField]
    private List<HeliPallete> _palletes;

    [Header("WPs for contour")]
    [SerializeField]
    private List<Transform> _contourPath = new List<Transform>();

    [Header("Группы спрайтов")]
    [SerializeField]
    private MeshRenderer _baseMeshRenderer;

    public void SetPallete(int palleteIndex)
    {
        if (palleteIndex == -1)
        {
            // The integer Random.Range excludes its upper bound, so -1 picks any index from 0 to
            // Count - 1.
            palleteIndex = Random.Range(0, _palletes.Count);
        }

        // Layer i takes palette colour i for all of its sprites, e.g. with colours [red, blue],
        // layer 0 turns fully red; a palette needs at least as many colours as there are layers.
        for (var i = 0; i < _layers.Count; i++)
        {
            for (var j = 0; j < _layers[i].Sprites.Count; j++)
            {
                _layers[i].Sprites[j].color = _palletes[palleteIndex].Colors[i];
            }
        }

        _currentPallete = palleteIndex;
    }
}

[System.Serializable]
public class HeliPallete
{
    [SerializeField]
    public List<Color> Colors;
}

[System.Serializable]
public class SvgSpriteGroup
{
    public List<SVGRenderer> Sprites { get { return _sprites; } }

    [SerializeField]
    private List<SVGRenderer> _sprites;
}
