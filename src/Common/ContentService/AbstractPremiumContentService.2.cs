using Zenject;

namespace Common.ContentService
{
    public abstract class AbstractPremiumContentService : IPremiumContentService
    {
        [Inject]
        protected readonly ContentServiceData _contentServiceData;


        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check.
        /// </summary>
        public event System.Action OnUnlockVersion = () => { };

        public abstract BuildType BuildType { get; }

        public abstract bool IsUnlockAll { get; }
        public abstract bool AdsEnabled { get; }
        public abstract bool InAppsEnabled { get; }

        /// <summary>
        /// Unlocking and ad removal raise the same event, so subscribers must re-read the flags.
        /// </summary>
        public virtual void UnlockAll()
        {
            OnUnlockVersion();
        }

        public virtual void AdsDisabled()
        {
            OnUnlockVersion();
        }
    }
}
