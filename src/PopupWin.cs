/*
 * A win window that fades music-tagged sounds to zero while the congratulation sound plays and
 * restores them when it ends. It also pulses one item to 1.1 scale forever. Its hide override only
 * plays the hide sound, if enabled, and calls back at once, without calling the base hide.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PopupWin : PopupScreenWindow
{
    [SerializeField] private Transform _pulseItem;
    
    protected override void OnHide(Action callback)
    {
        if (_isHideSound && _soundManager != null)
        {
            _soundManager.PlaySfx("ui_popupHide");
        }

        callback?.Invoke();
    }

    private void Start()
    {
        ChangeSoundVolume(0);
        _soundManager.PlaySfx("s_popupGrats", "", () =>
        {
            ChangeSoundVolume(1);
        }, false);
        _pulseItem.DOScale(Vector3.one *1.1f, 0.7f).SetLoops(-1, LoopType.Yoyo);
    }
    
    private void ChangeSoundVolume(float volume)
    {
        _soundManager.ChangeSoundVolume(SoundKeyType.tag, SoundManager.MusicTag, volume, 0.2f);
    }
}
