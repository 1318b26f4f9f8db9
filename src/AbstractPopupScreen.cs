/*
 * Base for popup screens. Show records the popup data and shown state, sets the shared popup
 * camera's scaling by aspect ratio, points this screen's anchors at the popup camera and schedules
 * the close button, then hands the callback to the subclass's OnShow. Hide clears the flag and
 * defers to OnHide, so the subclass decides when the callback runs. IsShown changes at once,
 * before any animation ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

/// <summary>
/// Inspector-editable per-popup settings; Show picks one of the two fit modes by aspect ratio.
/// </summary>
[Serializable]
public class PopupScreenSettings
{
	[SerializeField] private PopupType _popupType;

	public PopupType PopupType => _popupType;
    
    [SerializeField] private tk2dCameraResolutionOverride.AutoScaleMode _cameraFit = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
    [SerializeField] private tk2dCameraResolutionOverride.AutoScaleMode _cameraFit2x1 = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;

    public tk2dCameraResolutionOverride.AutoScaleMode CameraFit => _cameraFit;
    public tk2dCameraResolutionOverride.AutoScaleMode CameraFit2x1 => _cameraFit2x1;
}

public abstract class AbstractPopupScreen : MonoBehaviour {
    [Inject] private readonly PopupManager _popupManager;
    
    [SerializeField] PopupScreenSettings _settings;
    [SerializeField] private List<tk2dCameraAnchor> _anchors = new List<tk2dCameraAnchor>();
    [Range(0, 10)]
    [SerializeField] private float _closeButtonShowTime = 3.5f;
    [SerializeField] Transform _closeButton;

    public PopupData PopupData { get; private set; }
	public bool IsShown { get; private set; }

	public PopupScreenSettings Settings => _settings;

	public void Show(PopupData popupData, Action callback) {
		PopupData = popupData;
		IsShown = true;
		
		// A screen of 2x1 or wider selects the 2x1 fit; narrower ones use the default fit.
		_popupManager.PopupCamera.Tk2dCamera.CurrentResolutionOverride.autoScaleMode = (DeviceInfo.DeviceAspectRatio >= DeviceAspectRatio.ratio_2x1) ? 
            _settings.CameraFit2x1 : _settings.CameraFit;
		// Re-points every listed anchor at the popup camera each time the screen is shown.
		_anchors.ForEach(a=> a.AnchorCamera = _popupManager.PopupCamera.Camera);
		
		CloseButtonShow();
		
		OnShow(callback);
	}
	
	private void CloseButtonShow()
	{
		if (_closeButton == null)
		{
			return;
		}
		// Zero shows the button at full scale at once. Otherwise it starts hidden and grows over
		// 0.5 s after the delay, so the default 3.5 grows it from 3.5 s to 4.0 s.
		if (_closeButtonShowTime == 0)
		{
			_closeButton.localScale = Vector3.one;
			return;
		}
		
		_closeButton.localScale = Vector3.zero;
		_closeButton.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).SetDelay(_closeButtonShowTime);
	}

	public void Hide(Action callback) {
		IsShown = false;
		
		OnHide(callback);
	}
	
	protected abstract void OnShow(Action callback);
	protected abstract void OnHide(Action callback);
}
