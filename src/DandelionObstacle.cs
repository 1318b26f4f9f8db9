/*
 * Dandelion obstacle that loops along a Catmull-Rom path through the given points until it is hit.
 * Kill stops the path tween, plays a sound, drops the trunk while drifting it sideways, and starts
 * one coroutine per part. Each part rises and tilts, then falls and sways, and the first coroutine
 * to reach its end destroys the whole object.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

public class DandelionObstacle : SimpleObstacle
{
    [Inject] private readonly SoundManager _soundManager;
    [SerializeField] private List<Transform> _parts = new List<Transform>();
    [SerializeField] private Transform _trunk;
    [SerializeField] private List<Transform> _path = new List<Transform>();

    private void Start()
    {
        // World positions are read once here, so moving the path points later does not change the
        // running tween.
        var realPath = _path.Select(a => a.position).ToArray();
        
        transform.DOPath(realPath, 10f, PathType.CatmullRom).SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart);
    }

    protected override void Kill()
    {
        Collider.enabled = false;
        transform.DOKill();
        _soundManager.PlaySfx("s_simpleObstacle_dandelion_kill", "", null, false, false);
        _trunk.DOLocalMoveY(_trunk.localPosition.y - 20, 2f).SetEase(Ease.InCubic);
        _trunk.DOLocalMoveX(_trunk.localPosition.x + 2, .5f).SetEase(Ease.OutSine);
        
        foreach (var part in _parts)
        {
            StartCoroutine(ShowKillAnim(part));
        }
    }
    
    private IEnumerator ShowKillAnim(Transform part)
    {
        var riseTime = Random.Range(0.8f, 1.2f);
        part.DOLocalMove(part.localPosition + part.up * 1.5f, riseTime).SetEase(Ease.OutCubic);
        var angle = Random.Range(15f, 30f) * (Random.Range(0, 2) == 0 ? -1 : 1);
        part.DOLocalRotate(Vector3.forward * angle, riseTime).SetEase(Ease.Linear);
        
        yield return new WaitForSeconds(riseTime-0.2f);

        part.DOLocalMoveY(part.localPosition.y - 20f, Random.Range(3, 5f)).SetEase(Ease.InCubic);
        
        yield return new WaitForSeconds(.2f);
        
        // Flipping the sign makes the endless yoyo swing from the current tilt to the opposite
        // side, e.g. from 20 to -20 degrees and back.
        angle *= -1;
        part.DOLocalRotate(Vector3.forward * angle, Random.Range(0.5f, 1f)).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(4f);
        
        // Destroying the object ends every part coroutine; rise times of 0.8 to 1.2 s put this 4.8
        // to 5.2 s after Kill, so the part with the shortest rise decides.
        Destroy(gameObject);
    }
}
