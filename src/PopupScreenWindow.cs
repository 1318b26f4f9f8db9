/*
 * Window popup that slides its window between hidden and shown local positions, each with its own
 * ease and duration. It can play a sound effect and invokes the callback when the move completes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class PopupScreenWindow : AbstractPopupScreen {
	/// <summary>
	/// Optional injection, so this may be null; each sound plays only when its flag is set and the
	/// manager exists.
	/// </summary>
	[InjectOptional] protected readonly SoundManager _soundManager;

    [SerializeField] protected Transform _window;
    [SerializeField] protected Vector3 _showedPos = new Vector3(0.0f, 0.0f, 0.0f);
	[SerializeField] protected Ease _showEase = Ease.OutBack;
	[SerializeField] protected float _showTime = 0.2f;
	
    [SerializeField] protected Vector3 _hiddenPos = new Vector3(0.0f, -20.48f, 0.0f);
	[SerializeField] protected Ease _hideEase = Ease.InBack;
	[SerializeField] protected float _hideTime = 0.2f;
	
	[SerializeField] protected bool _isShowSound;
	[SerializeField] protected bool _isHideSound;
    
    protected virtual void Awake() {
		// Starts at the hidden position so the first show slides in from there.
		_window.localPosition = _hiddenPos;
	}

	protected override void OnShow(Action callback) {
		if (_isShowSound && _soundManager != null)
		{
			_soundManager.PlaySfx("ui_popupShow");
		}
		
		_window.DOLocalMove(_showedPos, _showTime).SetEase(_showEase).OnComplete (()=>{
			callback?.Invoke();
		});
	}

	protected override void OnHide(Action callback) {
		if (_isHideSound && _soundManager != null)
		{
			_soundManager.PlaySfx("ui_popupHide");
		}
		
		_window.DOLocalMove (_hiddenPos, _hideTime).SetEase(_hideEase).OnComplete (()=>{
			callback?.Invoke();
		});
	}
}
