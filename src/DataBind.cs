/*
 * Read-only record that Json.NET fills from the "Id" and "Description" keys.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class DataBind
{
    [JsonProperty("Id")] private int _id;
    [JsonProperty("Description")] private string _description;

    [JsonIgnore] public int Id => _id;
    [JsonIgnore] public string Description => _description;
}
