/*
 * Swaps the idle body for the falling one, plays the fall sound and drops the object 20 units in
 * local y over 2 s with an accelerating ease.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

public class ZhuchkaController : MonoBehaviour
{
    [Inject] private readonly SoundManager _soundManager;


    [SerializeField]
    private GameObject _bodyIdle;

    [SerializeField]
    private GameObject _bodyFalling;

    public void Fall()
    {
        _bodyIdle.SetActive(false);
        _bodyFalling.SetActive(true);
        _soundManager.PlaySfx("s_simpleObstacle_zhuchkaFall");
        transform.DOLocalMoveY(transform.localPosition.y - 20f, 2f).SetEase(Ease.InCubic);
    }
}
