/*
 * Adds injected purchase state and an unlock event whose empty default handler lets it be raised
 * without a null check.
 */
using Zenject;

namespace Common.ContentService
{
    public abstract partial class AbstractPremiumContentService : IPremiumContentService
    {
        [Inject]
        protected readonly ContentServiceData _contentServiceData;


        public event System.Action OnUnlockVersion = () => { };
    }
}
