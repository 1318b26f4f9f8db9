/*
 * Drives the banner ad: once Show has been called and the ad behavior reports it is initialized, a
 * coroutine raises OnBannerChange every 33 seconds, then shows the banner if one is available and
 * hides it if not. Initialize subscribes to the content service's unlock-all and ads-disabled
 * events, which stop rotation and hide the banner. It also subscribes to the optional test suite's
 * stop and start events, and Dispose removes the same handlers. Rotation can start from Show or
 * from the ad behavior's init event. It needs both _initiated and _masterAdBehavior.Initiated, so
 * whichever of these comes last starts it.
 */
using Common.ContentService;
using System;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Advertisment.Additional
{
	public class AdvertismentBannerController : MonoBehaviour, IInitializable, IDisposable
	{
		public const float BannerRotationTime = 33f;

		public event Action OnBannerChange = () => { };

		[Inject] private readonly IDebugService _debugService;
		[Inject] private readonly IContentService _contentService;
		[Inject] private readonly IAdBehavior _masterAdBehavior;

		[InjectOptional] private readonly Mediation.TestSuite.MediationTestSuiteController _testSuiteController;

		private bool _initiated;
		public bool RotationEnabled { get; private set; }

		#region Initialize

		public void Initialize()
		{
			_debugService.Log("DEBUG_ADS", "AdvertismentBannerController start initialize");

			_contentService.OnUnlockAll += HideBanners;
			_contentService.OnAdsDisabled += HideBanners;

			_masterAdBehavior.OnAdvertismentInit += AdvertismentInitHandler;

			if (_testSuiteController != null)
			{
				_testSuiteController.OnStopBannerRotation += StopBannerRotationHandler;
				_testSuiteController.OnStartBannerRotation += StartBannerRotationHandler;
			}
		}

		public void Dispose()
		{
			_contentService.OnUnlockAll -= HideBanners;
			_contentService.OnAdsDisabled -= HideBanners;

			_masterAdBehavior.OnAdvertismentInit -= AdvertismentInitHandler;

			if (_testSuiteController != null)
			{
				_testSuiteController.OnStopBannerRotation -= StopBannerRotationHandler;
				_testSuiteController.OnStartBannerRotation -= StartBannerRotationHandler;
			}
		}

		#endregion Initialize

		private void AdvertismentInitHandler(string adBehaviorId)
		{
			StartBannerRotationHandler();
		}

		public void Show()
		{
			// Premium builds, disabled ads, unlock-all or a repeat call leave the banner off.
			// _initiated is set only here and is never cleared, so HideBanners does not undo it.
			if (_contentService.BuildType == BuildType.Premium ||
				!_contentService.AdsEnabled ||
				_contentService.IsUnlockAll ||
				_initiated)
				return;

			_debugService.Log("DEBUG_ADS", "Banner show", Color.red);
			_initiated = true;

			StartBannerRotationHandler();
		}

		private IEnumerator BannerRotationCoroutine()
		{
			while (true)
			{
				OnBannerChange();

				if (_masterAdBehavior.IsAvailable(AdType.Banner))
				{
					_masterAdBehavior.Show(AdType.Banner, "");
				}
				else
				{
					_masterAdBehavior.Hide(AdType.Banner);
				}

				yield return new WaitForSeconds(BannerRotationTime);
			}
		}

		private void HideBanners()
		{
			if (RotationEnabled)
			{
				RotationEnabled = false;
				// RotationEnabled is cleared so that a later start call can run the loop again.
				StopAllCoroutines();
			}

			_debugService.Log("DEBUG_ADS", "Banner hide", Color.red);
			_masterAdBehavior.Hide(AdType.Banner);
		}

		private void StopBannerRotationHandler()
		{
			_debugService.Log("DEBUG_ADS", "Banner rotation stoped", Color.red);
			HideBanners();
		}

		private void StartBannerRotationHandler()
		{
			// RotationEnabled prevents a second loop from running at the same time.
			if (!_initiated || RotationEnabled || !_masterAdBehavior.Initiated)
				return;

			_debugService.Log("DEBUG_ADS", "Banner rotation statred", Color.red);

			RotationEnabled = true;
			StartCoroutine(BannerRotationCoroutine());
		}
	}
}
