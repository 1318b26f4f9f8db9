/*
 * A fullscreen settings popup with a background pattern fade and a scrolling list of authors.
 * After a frame, SetTexts stacks the texts downward by their rendered heights and places the end
 * marker below them. After another frame it starts a loop that scrolls the list up until the end
 * marker reaches the anchor. The loop then fades the texts out, resets the list and fades them
 * back in. Show and hide fade the pattern the same way as the other fullscreen popups.
 */
using UnityEngine;
using System;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using DG.Tweening;

public class PopupSettings : PopupScreenFullscreen
{
    [SerializeField] private Transform _authorsRoot;
    [SerializeField] private Transform _authorsEnd;
    [SerializeField] private Transform _anchoredEnd;
    [SerializeField] private List<TextMeshPro> _textes = new();
    [SerializeField] private SpriteRenderer _bgPattern;

    protected override void Awake()
    {
        base.Awake();
        _bgPattern.SetAlpha(0);
    }

    private void Start()
    {
        StartCoroutine(SetTexts());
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

    private IEnumerator ShowAuthorsAnim(float distance)
    {
        yield return new WaitForSeconds(2);
        _authorsRoot.DOMoveY(_authorsRoot.position.y + distance, 20).SetEase(Ease.Linear);
        // The 21 seconds cover the 20-second move plus a 1-second pause before the fade-out.
        yield return new WaitForSeconds(21);
        DOTween.To(() => 1f, newAlpha => { _textes.ForEach(a => a.SetAlpha(newAlpha)); }, 0f, 0.5f);
        yield return new WaitForSeconds(1f);
        _authorsRoot.localPosition = Vector3.zero;
        DOTween.To(() => 0f, newAlpha => { _textes.ForEach(a => a.SetAlpha(newAlpha)); }, 1f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        // Each cycle starts a fresh coroutine, which waits 2 seconds again before scrolling.
        StartCoroutine(ShowAuthorsAnim(distance));
    }

    private IEnumerator SetTexts()
    {
        var offset = 0f;
        var index = 0;
        // Waiting for the end of the frame lets TextMeshPro lay out the texts, so renderedHeight
        // holds real values.
        yield return new WaitForEndOfFrame();
        while (index < _textes.Count)
        {
            _textes[index].transform.localPosition = new Vector3(0, offset);
            // Each text adds its height plus a 0.3 gap. For example, heights 1.0 and 2.0 put the
            // texts at 0 and -1.3, and the end at -3.6.
            offset -= (_textes[index].renderedHeight + 0.3f);
            index++;
        }

        _authorsEnd.SetLocalY(offset);
        yield return new WaitForEndOfFrame();
        // The scroll distance is the world-space height from the end marker up to the anchor.
        StartCoroutine(ShowAuthorsAnim(_anchoredEnd.position.y - _authorsEnd.position.y));
    }
}
