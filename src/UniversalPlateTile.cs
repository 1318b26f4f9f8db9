/*
 * A circuit board tile whose four sides each carry a list of connector objects, switched on or off
 * to link with neighbours in a grid. GenerateRandomConnections looks at the neighbour on each
 * side. If that neighbour has already generated, this side copies its facing side so both edges
 * match; if it exists but has not, this side is randomized. At the grid edge or next to an empty
 * cell the side is cleared, and because of IsConnectionInstalled, earlier tiles fix the edges of
 * later ones. ConnectToPlug then overrides the left or down side where a plug attaches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class UniversalPlateTile : MonoBehaviour
{
    [SerializeField] private List<GameObject> _upConnectors;
    [SerializeField] private List<GameObject> _downConnectors;
    [SerializeField] private List<GameObject> _leftConnectors;
    [SerializeField] private List<GameObject> _rightConnectors;
    [SerializeField] private List<RadioComponent> _radioComponents;
    [NonSerialized] public bool LeftPlugConnect;
    [NonSerialized] public bool DownPlugConnect;
    /// <summary>
    /// Set at the end of generation; later neighbours read it to copy this tile's edges instead of
    /// randomizing their own.
    /// </summary>
    [NonSerialized] public bool IsConnectionInstalled;

    public List<GameObject> UpConnectors => _upConnectors;
    public List<GameObject> DownConnectors => _downConnectors;
    public List<GameObject> LeftConnectors => _leftConnectors;
    public List<GameObject> RightConnectors => _rightConnectors;
    public List<RadioComponent> RadioComponents => _radioComponents;

    /// <summary>
    /// The array is indexed [j, i]: j runs along dimension 0 (left/right) and i along dimension 1,
    /// with i + 1 meaning up. Example: a 3 by 4 array gives maxJ 2 and maxI 3, so the tile at i 3,
    /// j 0 gets empty up and left sides.
    /// </summary>
    public void GenerateRandomConnections(int i, int j, UniversalPlateTile[,] tilesArray)
    {
        var maxI = tilesArray.GetLength(1) - 1;
        var maxJ = tilesArray.GetLength(0) - 1;
        if (i + 1 <= maxI)
        {
            // Copies the neighbour's Down list into this Up list index by index, so the lists must
            // be equally long or longer on this side.
            if (tilesArray[j, i + 1] != null && tilesArray[j, i + 1].IsConnectionInstalled)
                CopyConnectionsFrom(tilesArray[j, i + 1].DownConnectors, UpConnectors);
            else if (tilesArray[j, i + 1] != null)
                SetRandomConnections(_upConnectors);
            else
                SetEmptyConnections(_upConnectors);
        }
        else
            SetEmptyConnections(_upConnectors);

        if (i - 1 >= 0)
        {
            if (tilesArray[j, i - 1] != null && tilesArray[j, i - 1].IsConnectionInstalled)
                CopyConnectionsFrom(tilesArray[j, i - 1].UpConnectors, DownConnectors);
            else if (tilesArray[j, i - 1] != null)
                SetRandomConnections(_downConnectors);
            else
                SetEmptyConnections(_downConnectors);
        }
        else
            SetEmptyConnections(_downConnectors);

        if (j + 1 <= maxJ)
        {
            if (tilesArray[j + 1, i] != null && tilesArray[j + 1, i].IsConnectionInstalled)
                CopyConnectionsFrom(tilesArray[j + 1, i].LeftConnectors, RightConnectors);
            else if (tilesArray[j + 1, i] != null)
                SetRandomConnections(RightConnectors);
            else
                SetEmptyConnections(RightConnectors);
        }
        else
            SetEmptyConnections(RightConnectors);

        if (j - 1 >= 0)
        {
            if (tilesArray[j - 1, i] != null && tilesArray[j - 1, i].IsConnectionInstalled)
                CopyConnectionsFrom(tilesArray[j - 1, i].RightConnectors, LeftConnectors);
            else if (tilesArray[j - 1, i] != null)
                SetRandomConnections(LeftConnectors);
            else
                SetEmptyConnections(LeftConnectors);
        }
        else
            SetEmptyConnections(LeftConnectors);

        IsConnectionInstalled = true;
    }

    public void ConnectToPlug()
    {
        // Must run after GenerateRandomConnections, which would otherwise overwrite these sides.
        if (LeftPlugConnect)
            PlugAngleConnections(_leftConnectors);

        if (DownPlugConnect)
            PlugAngleConnections(_downConnectors);
    }

    /// <summary>
    /// Random.Range(0, 4) returns 0 to 3, so each connector is on with probability 3/4.
    /// </summary>
    private void SetRandomConnections(List<GameObject> connectors)
    {
        for (var index = 0; index < connectors.Count; index++)
            connectors[index].SetActive(Random.Range(0, 4) > 0);
    }

    private void SetEmptyConnections(List<GameObject> connectors)
    {
        for (var index = 0; index < connectors.Count; index++)
            connectors[index].SetActive(false);
    }

    /// <summary>
    /// Iterates over the source list's count; extra target entries keep their current state.
    /// </summary>
    private void CopyConnectionsFrom(List<GameObject> fromConnectors, List<GameObject> toConnectors)
    {
        for (var index = 0; index < fromConnectors.Count; index++)
            toConnectors[index].SetActive(fromConnectors[index].activeSelf);
    }

    /// <summary>
    /// Only indices 2 and 3 are switched on; a five-connector side becomes off, off, on, on, off.
    /// </summary>
    private void PlugAngleConnections(List<GameObject> connectors)
    {
        for (var index = 0; index < connectors.Count; index++)
            connectors[index].SetActive(index >= 2 && index <= 3);
    }
}
