/*
 * Voice line keys grouped by NPC: Init turns the serialized string-keyed map into an NpcId-keyed
 * map, and PlayVocalize plays a random line for one NPC.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VocalizeData
{
    [NonSerialized] private SoundManager _sndManager;
    public Dictionary<string, List<string>> VocalizeStrings = new Dictionary<string, List<string>>();
    public Dictionary<string, List<VocalizeDuration>> Durations = new Dictionary<string, List<VocalizeDuration>>();
    [NonSerialized] public Dictionary<NpcId,List<string>> Vocalizes = new Dictionary<NpcId, List<string>>();


    public void Init(SoundManager sndManager)
    {
        _sndManager = sndManager;
        foreach (var vocalize in VocalizeStrings)
        {
            // Keys that do not parse as an NpcId are dropped; Init should run once, since adding
            // the same id again throws.
            if (Enum.TryParse(vocalize.Key, out NpcId vocalizeKey))
                Vocalizes.Add(vocalizeKey, vocalize.Value);
        }
    }

    public void PlayVocalize(NpcId npcId)
    {
        _sndManager.ToString().LogEditor(Color.gray);
        // An NpcId with no entry throws KeyNotFoundException from the indexer.
        _sndManager.PlayVoice(Vocalizes[npcId].GetRandomItem());
    }
}

[Serializable]
public class VocalizeDuration
{
    public string VocalizeKey;
    public float Duration;
}
