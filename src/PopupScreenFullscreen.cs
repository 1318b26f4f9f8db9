/*
 * Fullscreen popup that splits its show or hide time into two equal halves. Showing fades the
 * background in, then grows the listed elements; hiding shrinks them, then fades the background
 * out. The callback runs after both halves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class PopupScreenFullscreen : AbstractPopupScreen
{
    [SerializeField] protected UniversalSprite mainBG;
    [SerializeField] protected float bgAlphaValue = 1f;
    [SerializeField] protected float showTime = 0.4f;
    [SerializeField] protected float hideTime = 0.2f;

    [SerializeField]protected List<Transform> _elems = new List<Transform>();

    /// <summary>
    /// Makes the background transparent instantly so the first show fades in from zero.
    /// </summary>
    protected virtual void Awake() {
		if (mainBG != null) {
			mainBG.SetAlpha (0, 0);
		}
	}

	protected override void OnShow(Action callback) {
		_elems.ForEach(a => a.localScale = Vector3.zero);
		StartCoroutine(OnShowCoroutine(callback));
	}

	protected override void OnHide(Action callback) {
		
		StartCoroutine(OnHideCoroutine(callback));
	}

    protected virtual IEnumerator OnShowCoroutine(Action callback)
    {
        if (mainBG != null) {
            // With the default 0.4, the background fades over 0.2 s, elements grow over the next
            // 0.2 s, and the callback runs about 0.4 s after OnShow.
            mainBG.SetAlpha (bgAlphaValue, showTime / 2);
        }

        yield return new WaitForSeconds(showTime / 2);

        _elems.ForEach(a=> a.DOScale(Vector3.one, showTime / 2));

        yield return new WaitForSeconds(showTime / 2);

        callback?.Invoke();
    }

    protected virtual IEnumerator OnHideCoroutine(Action callback)
    {
        _elems.ForEach(a=> a.DOScale(Vector3.zero, hideTime / 2));

        yield return new WaitForSeconds(hideTime / 2);

        if (mainBG != null) {
            mainBG.SetAlpha (0, hideTime / 2);
        }

        yield return new WaitForSeconds(hideTime / 2);

        callback?.Invoke();
    }
}
