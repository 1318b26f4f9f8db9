/*
 * Serializable pairing of a game id and a level, written to JSON through its private fields;
 * NameSetter copies the id into the unsaved Name.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class MiniGame
{
    [NonSerialized] public string Name;
    [JsonProperty] [SerializeField] private string _gameId;
    [JsonProperty] [SerializeField] private LevelId _levelId;

    public void NameSetter()
    {
        Name = _gameId;
    }
}
