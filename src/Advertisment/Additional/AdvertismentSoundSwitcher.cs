/*
 * Mutes the game while a non-banner ad is on screen: OnShowed sets AudioListener.volume to 0 and
 * OnClosed sets it back to 1. Banner events are skipped, so banners never change the sound.
 * Initialize must run before these events arrive, and Dispose unsubscribes.
 */
using UnityEngine;
using Zenject;

namespace Advertisment.Additional
{
    public sealed class AdvertismentSoundSwitcher : IInitializable, System.IDisposable
	{
		[Inject] private readonly IDebugService _debugService;
		[Inject] private readonly AdvertismentController _advertismentController;

		public void Initialize()
		{
			_advertismentController.OnClosed += OnClosedHandler;
			_advertismentController.OnShowed += OnShowedHandler;
		}

		public void Dispose()
		{
			_advertismentController.OnClosed -= OnClosedHandler;
			_advertismentController.OnShowed -= OnShowedHandler;
		}

		private void OnClosedHandler(string adBehaviorId, AdType adType)
		{
			if (adType == AdType.Banner)
				return;

			SetGameSound(true);
		}

		private void OnShowedHandler(string adBehaviorId, AdType adType)
		{
			if (adType == AdType.Banner)
				return;

			SetGameSound(false);
		}

		private void SetGameSound(bool isEnabled)
		{
			_debugService.Log("DEBUG_ADS", $"AdvertismentSoundSwitcher SetGameSound = {isEnabled}");
			AudioListener.volume = isEnabled ? 1f : 0f;
		}
}
}
