using Advertisment.Mediation.Data;

namespace Advertisment.Mediation
{
    /// <summary>
    /// One ad placement on one network. Implemented by AbstractAdsZone.
    /// </summary>
    public interface IAdsZone
    {
        MediationZoneData ZoneData { get; }

        bool IsLoaded { get; }

        bool IsLoadingInProgress { get; }

        void Load();
    }
}
