/*
 * JSON entry that pairs an ad type with its zones; Json.NET fills the private setters through
 * JsonProperty.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Advertisment.Mediation.Data
{
    public class MediationAdTypeData
    {
        [JsonProperty] 
        public AdType AdType { get; private set; }

        [JsonProperty] 
        public List<MediationZoneData> ZonesData { get; private set; }
    }
}
