/*
 * Base MonoBehaviour for one ad network. Zones call its callback methods, and each one forwards
 * the event to the injected MediationAdBehavior with the ad type (or a reward tag) and a label
 * built from the network and zone. The callbacks only relay and keep no state of their own, so
 * every zone of the network can share one adapter.
 */
using Advertisment.Mediation.Data;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation.Adapters
{
    public abstract class AbstractMediationNetworkAdapter : MonoBehaviour
    {
        [Inject] protected readonly MediationAdBehavior _mediationAdBehavior;

        public abstract MediationNetwork Network { get; }

        /// <summary>
        /// Builds the label sent with each event. It is the network name alone when zoneData is
        /// null, otherwise the network followed by the zone id in angle brackets; for example,
        /// Yandex with zone id abc gives Yandex&lt;abc&gt;.
        /// </summary>
        private string GetZoneIdString(MediationZoneData zoneData)
        {
            var zoneId = Network.ToString();

            if (zoneData != null)
            {
                zoneId = $"{Network}<{zoneData.ZoneId}>";
            }

            return zoneId;
        }

        #region DefaultCallbacks

        public void Loaded(MediationZoneData zoneData, AdType adType)
        {
            _mediationAdBehavior.Loaded(GetZoneIdString(zoneData), adType);
        }

        public void FailedLoad(MediationZoneData zoneData, AdType adType, string error)
        {
            _mediationAdBehavior.FailedLoad(GetZoneIdString(zoneData), adType, error);
        }

        public void Closed(MediationZoneData zoneData, AdType adType)
        {
            _mediationAdBehavior.Closed(GetZoneIdString(zoneData), adType);
        }

        public void Finished(MediationZoneData zoneData, AdType adType)
        {
            _mediationAdBehavior.Finished(GetZoneIdString(zoneData), adType);
        }

        public void Showed(MediationZoneData zoneData, AdType adType)
        {
            _mediationAdBehavior.Showed(GetZoneIdString(zoneData), adType);
        }

        public void FailedShowed(MediationZoneData zoneData, AdType adType)
        {
            _mediationAdBehavior.FailedShowed(GetZoneIdString(zoneData), adType);
        }

        public void Clicked(MediationZoneData zoneData, AdType adType)
        {
            _mediationAdBehavior.Clicked(GetZoneIdString(zoneData), adType);
        }

        public void RewardRecieved(MediationZoneData zoneData, string tag)
        {
            _mediationAdBehavior.RewardRecieved(GetZoneIdString(zoneData), tag);
        }

        #endregion
    }
}
