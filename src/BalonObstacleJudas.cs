using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public class BalonObstacleJudas : Crow
{
    [SerializeField] private BalloonSample _balloon;
    [SerializeField] private GameObject _judasIdle;
    [SerializeField] private GameObject _judasFly;

    private void Start()
    {
        _judasIdle.SetActive(true);
        _judasFly.SetActive(false);
    }

    protected override void KillAnimation()
    {
        _balloon.Kill();
        _judasIdle.SetActive(false);
        _judasFly.SetActive(true);
        
        // The target uses the world Y as a local offset, so the fall depends on the parent's
        // position.
        _judasFly.transform.DOLocalMoveY(_judasFly.transform.position.y - 20, 2f).SetEase(Ease.InQuart);
    }
}
