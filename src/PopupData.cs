/*
 * Popup id and prefab resource path read from JSON; JsonProperty fills private setters.
 */
using Newtonsoft.Json;

public sealed class PopupData
{
    [JsonProperty]
    public PopupId PopupId { get; private set; }
    [JsonProperty]
    public string ResourcesPath { get; private set; }
}
