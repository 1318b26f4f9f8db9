/*
 * Keeps the last-play time and profit type for each friend. Init loads the times from JSON in
 * PlayerPrefs. If no save exists, it gives every enum value a fixed past date. It then parses the
 * string profit types into enum values. SetDateTime stamps one friend with the current local time
 * and saves the whole dictionary back under the same key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class FriendsData
{
    /// <summary>
    /// JsonIgnore keeps these out of this object's JSON. The times are stored separately under
    /// their own PlayerPrefs key, and the types are rebuilt from ProfitTypesString.
    /// </summary>
    [JsonIgnore] public Dictionary<FixiFriendId, DateTime> LastPlayDateTime = new();
    [JsonIgnore] public Dictionary<FixiFriendId, FriendTypeId> ProfitTypes = new();
    public int FriendRestTime;
    public Dictionary<FixiFriendId, string> ProfitTypesString;

    public void Init()
    {
        if (PlayerPrefs.HasKey("Game.LastPlayDateTimes"))
              LastPlayDateTime =
                  JsonConvert.DeserializeObject<Dictionary<FixiFriendId, DateTime>>(
                      PlayerPrefs.GetString("Game.LastPlayDateTimes"));
          else
              foreach (var item in Enum.GetValues(typeof(FixiFriendId)).Cast<FixiFriendId>().ToList())
                  LastPlayDateTime?.Add(item, new DateTime(1993, 12, 10));
          LastPlayDateTime.ToString().LogEditor(Color.magenta);
          foreach (var item in ProfitTypesString)
              ProfitTypes.Add(item.Key, Enum.TryParse<FriendTypeId>(item.Value, out var result) ? result : FriendTypeId.Passive);
          
    }

    private void SaveDateTimes()
    {
        PlayerPrefs.SetString("Game.LastPlayDateTimes", JsonConvert.SerializeObject(LastPlayDateTime));
    }
    
    public void SetDateTime(FixiFriendId friendId)
    {
        LastPlayDateTime[friendId] = System.DateTime.Now;
        SaveDateTimes();
    }
}
