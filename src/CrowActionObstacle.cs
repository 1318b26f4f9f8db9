/*
 * Crow variant of the action obstacle: it waits for every crow in its list to be killed. Crows
 * can't be hit until Execute enables them. Each OnTap lowers the count; at zero the handlers are
 * removed, End runs and the crows are hidden three seconds later.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class CrowActionObstacle : ActionObstacle
{
    [Header("Crows parameters")]
    [SerializeField] 
    private List<Crow> _crows;

    private int _crowCount;
    private bool _isToolSelected;
    
    private void Start()
    {
        // Counts down to zero as crows die; each crow raises OnTap once, since its collider goes
        // off in Kill.
        _crowCount = _crows.Count;
        _crows.ForEach(r => r.OnTap += OnTapCrowHandler);
        _crows.ForEach(r => r.SetColliderState(false));
    }
    
    private void OnTapCrowHandler(Crow obj)
    {
        _crowCount--;
        if (_crowCount <= 0)
        {
            _crows.ForEach(r => r.OnTap -= OnTapCrowHandler);
            // Colliders stay off, as Kill left them, so no crow can be hit again before it hides.
            _crows.ForEach(r => r.SetColliderState(false));
            
            // The three-second delay lets the clouds' lift-off play before the crows are
            // deactivated.
            Invoke(nameof(DeleteCrowsYield),3);
            End();
        }
    }
    
    private void DeleteCrowsYield()
    {
        _crows.ForEach(r => r.gameObject.SetActive(false));
    }
    
    public override void Execute()
    {
        base.Execute();
        // Runs after the base freeze, so crows become hittable only once the obstacle has started.
        _crows.ForEach(r => r.SetColliderState(true));
    }
}
