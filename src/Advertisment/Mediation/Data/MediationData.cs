/*
 * Root of the mediation JSON that MediationLoader downloads or reads from the cache or Resources:
 * adapter settings plus one entry per ad type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Advertisment.Mediation.Data
{
    public class MediationData
    {
        [JsonProperty]
        public MediationAdaptersData AdaptersData { get; private set; }

        [JsonProperty]
        public List<MediationAdTypeData> AdTypesData
        {
            get;
            private set;
        }
    }
}
