/*
 * Barrier variant of the action obstacle: picking a tool also makes the barrier target hittable.
 * BarrierTarget calls OnQuestComplete once enough hits land; this lowers the barrier and runs the
 * shared End.
 */
using UnityEngine;
using DG.Tweening;
using Zenject;

public class BarrierActionObstacle : ActionObstacle
{
    [Inject]
    private readonly SoundManager _soundManager;
    
    [Header("Barrier parameters")]
    [SerializeField] 
    private BarrierTarget _target;
    [SerializeField] 
    private Transform _barrierRoot;

    /// <summary>
    /// Hits needed to finish; BarrierTarget compares its own counter with this value and scales its
    /// progress bar by it.
    /// </summary>
    public int HitCount;

    private bool _isToolSelected;
    
    public override void SelectTool(BaseObstacleWeapon tool)
    {
        base.SelectTool(tool);
        // The target's collider stays off until a tool is chosen, so no hit can count before then.
        _target.Collider.enabled = true;
    }

    public void OnQuestComplete()
    {
        _soundManager.PlaySfx("s_actionObstacle_barrierDown");
        _barrierRoot.DOLocalMoveY(-11f, 1f);
        End();
    }
}
