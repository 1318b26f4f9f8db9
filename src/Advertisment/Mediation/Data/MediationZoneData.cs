/*
 * JSON-mapped description of one zone: its network, a project id, and the zone id that zones and
 * adapters use to load ads and label events.
 */
using Newtonsoft.Json;

namespace Advertisment.Mediation.Data
{
    public class MediationZoneData 
    {
        [JsonProperty] 
        public MediationNetwork Network { get; private set; }
        
        [JsonProperty] 
        public string ProjectId { get; private set; }
        
        [JsonProperty] 
        public string ZoneId { get; private set; }
    }
}
