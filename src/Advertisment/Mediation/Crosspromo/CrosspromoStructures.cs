/*
 * JSON shapes of cross-promotion data: per ad type a default zone and custom zones, each with an
 * image, a link and a close action. Newtonsoft fills the private setters through JsonProperty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Advertisment.Mediation.Crosspromo
{
    public class CrosspromoAdTypeData
    {
        [JsonProperty] public AdType AdType { get; private set; }
        [JsonProperty] public CrosspromoZoneData DefaultZone { get; private set; }
        /// <summary>
        /// Defaults to an empty list when the field is absent from the JSON.
        /// </summary>
        [JsonProperty] public List<CrosspromoZoneData> CustomZones { get; private set; } = new List<CrosspromoZoneData>();
    }

    public class CrosspromoCloseActionData
    {
        [JsonProperty] public CrosspromoCloseActionType ActionType { get; private set; }
        /// <summary>
        /// Holds a link or an in-app id depending on ActionType.
        /// </summary>
        [JsonProperty] public string Url { get; private set; }
    }

    public class CrosspromoData
    {
        [JsonProperty] public List<CrosspromoAdTypeData> AdTypes { get; private set; }
    }
    
    public class CrosspromoZoneData
    {
        [JsonProperty] public string ZoneId { get; private set; }
        [JsonProperty] public string ImageUrl { get; private set; }
        [JsonProperty] public string Url { get; private set; }
        [JsonProperty] public CrosspromoCloseActionData CloseAction { get; private set; }
    }
}
