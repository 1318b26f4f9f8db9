/*
 * JSON-mapped adapter settings, holding one SDK key string.
 */
using Newtonsoft.Json;

namespace Advertisment.Mediation.Data
{
    public class MediationAdaptersData
    {
        [JsonProperty] 
        public string AppLovinSdkKey { get; private set; }
    }
}
