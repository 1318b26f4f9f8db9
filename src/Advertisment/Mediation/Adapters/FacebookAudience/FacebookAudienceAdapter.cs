/*
 * Facebook Audience Network adapter. On Awake it marks ads as child-directed and, in test mode,
 * registers the configured test devices. It also gives each zone a listener GameObject keyed by
 * zone id.
 */
using System.Collections.Generic;
using AudienceNetwork;
using UnityEngine;

namespace Advertisment.Mediation.Adapters.FacebookAudience
{
    public class FacebookAudienceAdapter : AbstractMediationNetworkAdapter
    {
        private Dictionary<string, GameObject> _adListeners = new Dictionary<string, GameObject>();
        public override MediationNetwork Network => MediationNetwork.FacebookAudience;


        void Awake()
        {
            AdSettings.SetIsChildDirected(true);
            
            if (_mediationAdBehavior.IsTestMode)
            {
                FacebookAudienceAdapterSettings.TestDevices.ForEach(AdSettings.AddTestDevice);
            }
        }

        /// <summary>
        /// A repeated zone id returns the same child GameObject, so each reload of a zone registers
        /// against one listener instead of creating another. New listeners are parented under this
        /// adapter.
        /// </summary>
        public GameObject GetAdListenerGameObject(string zoneId)
        {
            if (_adListeners.ContainsKey(zoneId))
            {
                return _adListeners[zoneId];
            }

            var go = new GameObject(zoneId);
            go.transform.SetParent(transform);
            _adListeners.Add(zoneId, go);
            
            return go;
        }
    }
}
