/*
 * Shared base for mediated ad types, holding a circular list of ad zones. Load runs only on
 * Android and iPhone. It walks the ring from the current position and starts loading up to
 * LoadZonesCount zones that are neither loaded nor already loading. Subclasses pick a zone with
 * GetAdsZone and record it with SetLastAdsZone, so the next pick prefers a different loaded zone.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Advertisment.Mediation
{
    public abstract class AbstractMediationAds
    {
        [Inject] private readonly IDebugService _debugService;

        protected readonly CircularList<IAdsZone> _zones;

        private IAdsZone _lastAdsZone;
        protected abstract int LoadZonesCount { get; }

        public AbstractMediationAds(List<IAdsZone> zones)
        {
            _zones = new CircularList<IAdsZone>(zones);
        }

        public void Load()
        {
            if (Application.platform != RuntimePlatform.Android &&
                Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return;
            }

            var zonesForLoad = GetAdsZonesForLoad();
            if (zonesForLoad.IsNullOrEmpty())
                return;

            zonesForLoad.ForEach(a =>
            {
                _debugService.Log("DEBUG_ADS", $"Load {a.ZoneData.Network}<{a.ZoneData.ZoneId}>");
                a.Load();
            });
        }

        private List<IAdsZone> GetAdsZonesForLoad()
        {
            var result = new List<IAdsZone>();

            var firstZone = _zones.GetCurrent();
            var zone = firstZone;
            // The current zone is checked first, and the walk stops after a full lap or once
            // enough zones are collected. Example: with five zones, LoadZonesCount 3, and zones 1
            // and 3 loaded, it picks zones 2, 4 and 5.
            do
            {
                if (!zone.IsLoaded && !zone.IsLoadingInProgress)
                {
                    result.Add(zone);
                }

                zone = _zones.GetNext();
            }
            while (zone != firstZone && result.Count < LoadZonesCount);

            return result;
        }

        public bool IsAvailable()
        {
            return _zones.Any(a => a.IsLoaded);
        }

        protected void SetLastAdsZone(IAdsZone adsZone)
        {
            _lastAdsZone = adsZone;
        }

        protected IAdsZone GetAdsZone()
        {
            var zone = _zones.FirstOrDefault(a => a.IsLoaded);

            // Skips the last shown zone when another loaded zone exists; if only one zone is
            // loaded, that zone is reused.
            if (_lastAdsZone != null && zone != null &&
                _lastAdsZone.ZoneData.ZoneId == zone.ZoneData.ZoneId)
            {
                var nextZone = _zones.FirstOrDefault(a => a.IsLoaded && a.ZoneData.ZoneId != zone.ZoneData.ZoneId);
                if (nextZone != null)
                {
                    return nextZone;
                }
            }

            return zone;
        }
    }
}
