/*
 * A popup-opening button that stays visible only while the content service reports that not
 * everything is unlocked. It hides itself when the unlock-all event fires. It also runs three
 * endless DOTween loops on its icon parts: spinning rays, a pulsing shine and a bobbing screw.
 */
using Common.ContentService;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class ButtonSubscribe : PopupOpenButton
{
    [Inject] private IContentService _contentService;
    [SerializeField] private Transform _iconRays;
    [SerializeField] private Transform _iconShine;
    [SerializeField] private Transform _iconScrew;
    
    protected override void Awake()
    {
        base.Awake();
        // Runs in Awake as well as Start, so an unlocked state hides the button before its first
        // frame.
        gameObject.SetActive(!_contentService.IsUnlockAll);
    }
    
    private void Start()
    {
        _iconRays.DOLocalRotate(Vector3.forward * -360,4,RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1,LoopType.Restart);
        _iconShine.DOScale(Vector3.one*0.85f,0.8f).SetEase(Ease.InOutSine).SetLoops(-1,LoopType.Yoyo);
        // The screw rises 0.05 units in four 0.2-second yoyo steps and ends where it started. It
        // then rests for 1 second, and the whole sequence restarts forever.
        DOTween.Sequence().Append(_iconScrew.DOLocalMoveY(_iconScrew.localPosition.y+0.05f, 0.2f).SetEase(Ease.InOutCubic).SetLoops(4, LoopType.Yoyo)).AppendInterval(1f).SetLoops(-1, LoopType.Restart);
        gameObject.SetActive(!_contentService.IsUnlockAll);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _contentService.OnUnlockAll += UnlockAllHandler;
    }

    private void UnlockAllHandler()
    {
        gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        _contentService.OnUnlockAll -= UnlockAllHandler;
        base.OnDisable();
    }
}
