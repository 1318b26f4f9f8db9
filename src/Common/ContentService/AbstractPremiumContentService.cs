/*
 * Base for content services that expose build capabilities through abstract flags; subclasses call
 * UnlockAll or AdsDisabled, which raise the matching event and then OnUnlockVersion.
 */
using System;
using Zenject;

namespace Common.ContentService
{
	public abstract partial class AbstractPremiumContentService : IContentService
	{
		[Inject] protected readonly ContentServiceData contentServiceData;

		public bool IsParentalControlForcedOn => contentServiceData.IsParentalControllForcedOn;
		
		public abstract BuildType BuildType { get; }
		public abstract bool IsUnlockAll { get; }
		public abstract bool AdsEnabled { get; }
		public abstract bool InAppsEnabled { get; }

		/// <summary>
		/// Starts with an empty handler, so Invoke cannot hit a null delegate when nothing has
		/// subscribed.
		/// </summary>
		public event Action OnUnlockAll = () => { };

		public event Action OnAdsDisabled = () => { };

		protected void UnlockAll()
		{
			OnUnlockAll.Invoke();
			OnUnlockVersion();
		}
		
		protected void AdsDisabled()
		{
			OnAdsDisabled.Invoke();
			OnUnlockVersion();
		}
	}
}
