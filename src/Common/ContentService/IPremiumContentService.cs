using System;

namespace Common.ContentService
{
    /// <summary>
    /// The older name of the content service contract: the same service, plus one event raised for
    /// any unlock (all content or ads off).
    /// </summary>
    public interface IPremiumContentService : IContentService
    {
        event Action OnUnlockVersion;
    }
}
