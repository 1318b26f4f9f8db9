/*
 * Base for one ad zone of a network. Zenject injects the debug service and the network adapter of
 * type T, and the constructor fixes the zone's configuration. Subclasses supply the ad type, the
 * load state and Load.
 */
using Advertisment.Mediation.Data;
using Zenject;

namespace Advertisment.Mediation.Adapters
{
    public abstract class AbstractAdsZone<T> : IAdsZone
    {
        #region InjectFields

        [Inject] protected readonly IDebugService _debugService;

        [Inject] protected readonly T _adapter;
        
        #endregion

        public MediationZoneData ZoneData { get; }
        
        public abstract AdType AdType { get; }

        public abstract bool IsLoaded { get; }

        public bool IsLoadingInProgress { get; protected set; }

        public AbstractAdsZone(MediationZoneData zoneData)
        {
            ZoneData = zoneData;
        }

        public abstract void Load();
    }
}
