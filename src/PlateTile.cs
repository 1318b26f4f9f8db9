/*
 * A board tile whose four connection flags can be rotated until they match a scheme cell, with the
 * tile turned on screen to the same angle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlateTile : MonoBehaviour
{
    [SerializeField] private TileId _tileId;
    [SerializeField] private List<ComponentNode> _componentNodes;
    private int _angle = 0;

    public List<ComponentNode> ComponentNodes => _componentNodes;
    public TileId TileId => _tileId;

    public TileType Nodes = new TileType();

    /// <summary>
    /// Each step turns the tile 90° clockwise: Right moves to Down, Down to Left, Left to Up and Up
    /// to Right, while the angle goes 0, 270, 180, 90. Four steps return to the start, so a tile
    /// that never matches gives up after 10 steps, logs, and is left at 180°.
    /// </summary>
    public void FastTurn(ShemeTile tile)
    {
        var turnsLeft = 10;
        
        while (true)
        {
            if (CompareTo(tile))
                break;

            _angle -= 90;
            if (_angle < 0)
                _angle = 270;

            var rightNode = Nodes.Right;
            Nodes.Right = Nodes.Up;
            Nodes.Up = Nodes.Left;
            Nodes.Left = Nodes.Down;
            Nodes.Down = rightNode;
            
            turnsLeft--;
            if (turnsLeft <= 0)
            {
                Debug.Log("HALAI MAHALAI, my name = " + gameObject.name);
                Debug.Log("_tileId = " + _tileId);
                break;
            }
        }

        transform.localEulerAngles = new Vector3(0, 0, _angle);
    }

    private bool CompareTo(ShemeTile tile)
    {
        return tile.RightConnect == Nodes.Right 
               && tile.LeftConnect == Nodes.Left 
               && tile.DownConnect == Nodes.Down
               && tile.UpConnect == Nodes.Up;
    }

    public bool IsFree()
    {
        // Returns true when no node holds a break component, including when the tile has no nodes
        // at all.
        for (int i = 0; i < _componentNodes.Count; i++)
        {
            if (_componentNodes[i].IsContainBreakComponent)
                return false;
        }

        return true;
    }
}

[Serializable]
public class TileType
{
    [SerializeField] public bool Right;
    [SerializeField] public bool Down;
    [SerializeField] public bool Left;
    [SerializeField] public bool Up;
}
