using System;

namespace Common.ContentService
{
    /// <summary>
    /// What the current build and the player's purchases allow: ads, in-app purchases and the
    /// locked content. Implemented by AbstractPremiumContentService (Freemium, Premium, AdsOnly).
    /// </summary>
    public interface IContentService
    {
        BuildType BuildType { get; }

        /// <summary>True when all locked content is open (paid build or an active subscription).</summary>
        bool IsUnlockAll { get; }

        bool AdsEnabled { get; }

        bool InAppsEnabled { get; }

        /// <summary>Raised when a purchase unlocks all content.</summary>
        event Action OnUnlockAll;

        /// <summary>Raised when a purchase turns the ads off.</summary>
        event Action OnAdsDisabled;
    }
}
