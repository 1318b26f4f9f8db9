/*
 * Wire-repair obstacle. Start breaks _brokenWiresCount random segments among the wires that can
 * still break and subscribes to each wire's fix event. Choosing the tape gun tints every broken
 * segment with the gun's color and enables its collider. Once a fix leaves no wire broken, it
 * unsubscribes, stops the sparks sound that Execute started, raises the wire parent and calls End
 * after one second.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class WiresActionObstacle : ActionObstacle
{
    [Inject] private readonly SoundManager _soundManager;

    [Header("Wires parameters")]
    [SerializeField] private int _breakWiresLifePoints;
    [SerializeField] private Transform _wireParent;

    [SerializeField] private List<SingleWire> _wires;
    [SerializeField] private int _brokenWiresCount;

    public int BreakWiresLifePoints
    {
        get { return _breakWiresLifePoints; }
    }
    
    void Start()
    {
        //create breaks
        while (_brokenWiresCount > 0)
        {
            // Candidates are filtered again on each pass, so a wire that can no longer break is
            // skipped on later picks; the loop counts _brokenWiresCount down to zero.
            var wires = _wires.Where(w => w.CanBreak).ToList();
            wires.GetRandomItem().BreakRandomSegment();
            _brokenWiresCount--;
        }

        foreach (var wire in _wires)
        {
            wire.OnFixed += OnWireFix;
        }
    }

    void OnWireFix()
    {
        //check for another broken wire
        foreach (var wire in _wires)
        {
            // Any wire still broken means the repair is not finished yet.
            if(wire.IsBreaking)
                return;
        }

        foreach (var wire in _wires)
        {
            // Unsubscribing here stops a later fix event from running the ending again.
            wire.OnFixed -= OnWireFix;
        }
        
        _soundManager.StopSound(SoundKeyType.key, "s_sparkles", 0.2f);
        _wireParent.DOLocalMoveY(25, 2f).SetDelay(0.5f);
        Invoke(nameof(End), 1f);
    }

    public override void SelectTool(BaseObstacleWeapon tool)
    {
        base.SelectTool(tool);

        if (tool is TapeGun)
        {
            foreach (var wire in _wires)
            {
                foreach (var breakSegment in wire.BreakSegments)
                {
                    if (breakSegment.IsBreaking)
                    {
                        breakSegment.SetColor(((TapeGun)tool).Color);
                        breakSegment.Collider.enabled = true;
                    }
                }
            }   
        }
    }

    public override void Execute()
    {
        base.Execute();
        
        _soundManager.PlaySfx("s_sparkles", "", null, true, false);
    }
}
