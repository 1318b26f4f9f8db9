/*
 * A fullscreen full-version popup with a fading background pattern and looping icon animations. A
 * one-time PlayerPrefs flag, consumed in Awake, hides the paid subscribe buttons and centres the
 * trial button. Hiding first scales the elements to zero over half the hide time. It then fades
 * the main background and the pattern over the other half before calling back. While the popup is
 * enabled, an unlock-all event clears the popup stack and closes it.
 */
using System;
using System.Collections;
using Common.ContentService;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class PopupFullVersion : PopupScreenFullscreen
{
    [Inject] private readonly IContentService _contentService;
    [Inject] private readonly PopupManager _popupManager;

    [SerializeField] private SpriteRenderer _bgPattern;
    [SerializeField] private Transform _iconRays;
    [SerializeField] private Transform _iconShine;
    [SerializeField] private Transform _iconRibbons;
    [SerializeField] private Transform _trialSubscribeButton;
    [SerializeField] private GameObject _paidSubscribeButtons;

    protected override void Awake()
    {
        base.Awake();
        _bgPattern.SetAlpha(0);
        
        // The flag is reset to 0 straight away, so the paid buttons are hidden only on the first
        // Awake after the flag is set.
        if(PlayerPrefs.GetInt("Popup.FullVersion.NeedToHidePaidSubscribeButtons") == 1)
        {
            PlayerPrefs.SetInt("Popup.FullVersion.NeedToHidePaidSubscribeButtons", 0);
            _trialSubscribeButton.SetLocalX(0);
            _paidSubscribeButtons.SetActive(false);
        }
    }

    private void Start()
    {
        _iconRays.DOLocalRotate(Vector3.forward * -360,4,RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1,LoopType.Restart);
        _iconShine.DOScale(Vector3.one*1.7f,0.8f).SetEase(Ease.InOutSine).SetLoops(-1,LoopType.Yoyo);
        _iconRibbons.DOLocalMoveY(_iconRibbons.localPosition.y+0.1f,1.5f).SetEase(Ease.InOutSine).SetLoops(-1,LoopType.Yoyo);
    }
    
    protected override IEnumerator OnShowCoroutine(Action callback)
    {
        // Starts the pattern fade alongside the base show coroutine, so the pattern reaches full
        // alpha halfway through showTime.
        _bgPattern.SetAlpha(1, showTime/2);
        return base.OnShowCoroutine(callback);
    }
    
    protected override IEnumerator OnHideCoroutine(Action callback)
    {
        _elems.ForEach(a => { a.DOScale(Vector3.zero, hideTime/2); });
        yield return new WaitForSeconds(hideTime/2);
        if (mainBG != null)
            mainBG.SetAlpha(0, hideTime/2);
        _bgPattern.SetAlpha(0, hideTime/2);
        yield return new WaitForSeconds(hideTime/2);
        callback?.Invoke();
    }
    
    private void OnEnable()
    {
        _contentService.OnUnlockAll += UnlockAllHandler;
    }
    private void UnlockAllHandler()
    {
        _popupManager.RemoveAllFromStack();
        _popupManager.ClosePopup();
    }

    private void OnDisable()
    {
        _contentService.OnUnlockAll -= UnlockAllHandler;
    }
}
