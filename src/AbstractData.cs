/*
 * Base record with an id and a description; Json.NET reads and writes the private fields, and the
 * public getters are kept out of JSON.
 */
using Newtonsoft.Json;
using System;

[Serializable]
public class AbstractData
{
    [JsonProperty] private int _id;
    [JsonProperty] private string _description = "";

    [JsonIgnore]
    public int Id => _id;
    [JsonIgnore]
    public string Description => _description;

    public AbstractData(int id, string description)
    {
        _id = id;
        _description = description;
    }
}
