/*
 * A fullscreen language popup whose background pattern starts transparent and fades in over half
 * the show time. On hide, the elements scale to zero over the first half of hideTime, then the
 * main background and the pattern fade over the second half. The callback runs after both halves.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class PopupLanguages : PopupScreenFullscreen
{
    [SerializeField] private SpriteRenderer _bgPattern;
    
    protected override void Awake()
    {
        base.Awake();
        _bgPattern.SetAlpha(0);
    }
    
    protected override IEnumerator OnShowCoroutine(Action callback)
    {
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
}
