/*
 * Tracks one wire made of several breakable segments. BreakRandomSegment breaks one segment that
 * is not already broken, gives it the wire obstacle's life points and listens for its fix. When a
 * fixed segment reports in and no segment is still breaking, the wire clears IsBreaking and raises
 * OnFixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SingleWire : MonoBehaviour
{
    [SerializeField] private List<WireBreak> _breakSegments;
    
    [SerializeField] private WiresActionObstacle _wiresActionObstacle;

    public List<WireBreak> BreakSegments => _breakSegments;

    public event Action OnFixed;

    public bool IsBreaking;

    public bool CanBreak
    {
        get
        {
            foreach (var s in _breakSegments)
            {
                if (!s.IsBreaking)
                    return true;
            }

            return false;
        }
    }

    public void BreakRandomSegment()
    {
        IsBreaking = true;
        // CanBreak should be true first; if every segment is already broken, the filtered list
        // passed to GetRandomItem is empty.
        var seg = _breakSegments.Where(s => !s.IsBreaking).ToList().GetRandomItem();
        seg.Init(_wiresActionObstacle.BreakWiresLifePoints);
        seg.OnFixed += OnFixedHandler;
    }

    private void OnFixedHandler(WireBreak fixedSegment)
    {
        // Unsubscribing here means a later break of the same segment adds exactly one handler
        // again.
        fixedSegment.OnFixed -= OnFixedHandler;

        foreach (var s in _breakSegments)
        {
            if (s.IsBreaking)
                return;
        }

        IsBreaking = false;
        OnFixed?.Invoke();
    }
}
