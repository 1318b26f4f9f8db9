/*
 * Paper plane obstacle. Execute starts the base movement plus an endless 15-degree rocking. When
 * hit, it disables its collider, stops its tweens, spins and drops the plane, calls _zhuchka.Fall,
 * and destroys itself after 2 seconds.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PaperPlaneObstacle : SimpleObstacle
{
    [SerializeField] private ZhuchkaController _zhuchka;
    [SerializeField] private Transform _plane;

    public override void Execute()
    {
        base.Execute();
        _plane.DOLocalRotate(Vector3.forward * 15, 1f).SetEase(Ease.InOutCubic).SetLoops(-1, LoopType.Yoyo);
    }

    protected override void Kill()
    {
        Collider.enabled = false;
        
        StartCoroutine(ShowKillAnim());
    }
    
    void DestroyIfNotKilled()
    {
        Destroy(gameObject);
    }

    private IEnumerator ShowKillAnim()
    {
        CancelInvoke(nameof(DestroyIfNotKilled));
        
        transform.DOKill();
        _plane.DOKill();
        
        _plane.DOLocalRotate(Vector3.forward * 50, .3f);
        _plane.DOLocalMoveY(-20, .8f).SetEase(Ease.InCubic);
        
        _zhuchka.Fall();

        yield return new WaitForSeconds(2f);
        
        Destroy(gameObject);
    }
}
