/*
 * Paid build: everything is unlocked and ads and in-app purchases are off, as fixed values that
 * ignore purchase data.
 */
namespace Common.ContentService
{
    /// <summary>
    ///     Премиум версия.
    /// </summary>
    public class PremiumContentService : AbstractPremiumContentService
    {
        public override BuildType BuildType => BuildType.Premium;

        public override bool IsUnlockAll => true;
        public override bool AdsEnabled => false;
        public override bool InAppsEnabled => false;
    }
}
