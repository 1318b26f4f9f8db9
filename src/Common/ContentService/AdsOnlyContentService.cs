/*
 * Fixed capabilities for an ad-supported build: ads on, in-app purchases off, nothing unlocked.
 */
using Zenject;

namespace Common.ContentService
{
	public class AdsOnlyContentService : AbstractPremiumContentService
	{
		[Inject] private readonly ContentServiceData _contentServiceData;

		public override BuildType BuildType => BuildType.AdsOnly;
		public override bool IsUnlockAll => false;
		public override bool AdsEnabled => true;
		public override bool InAppsEnabled => false;
	}
}
