using System;

namespace Advertisment
{
    /// <summary>
    /// The ad provider the AdvertismentController drives (MediationAdBehavior). Every event passes
    /// the id of the behavior or zone that raised it first.
    /// </summary>
    public interface IAdBehavior
    {
        /// <summary>True once the ad configuration has been received.</summary>
        bool Initiated { get; }

        event Action<string> OnAdvertismentInit;

        event Action<string, AdType> OnLoaded;

        /// <summary>The last argument is the error message.</summary>
        event Action<string, AdType, string> OnFailedLoad;

        event Action<string, AdType> OnClosed;

        event Action<string, AdType> OnFinished;

        event Action<string, AdType> OnShowed;

        event Action<string, AdType> OnFailedShowed;

        event Action<string, AdType> OnClicked;

        /// <summary>The second argument is the tag given to Show.</summary>
        event Action<string, string> OnRewardRecieved;

        void Init();

        bool IsAvailable(AdType adType);

        void Show(AdType adType, string tag = "");

        void Hide(AdType adType);
    }
}
