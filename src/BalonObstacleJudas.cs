/*
 * Crow variant that hangs from a balloon: it starts in the idle pose, and its kill animation
 * bursts the balloon, swaps to the flying pose and drops that pose out of view.
 */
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
        
        // Falls 20 units below where it hangs.
        _judasFly.transform.DOLocalMoveY(_judasFly.transform.localPosition.y - 20, 2f).SetEase(Ease.InQuart);
    }
}
