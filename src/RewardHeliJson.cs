/*
 * A serializable description of a reward helicopter. The part progress dictionary is not
 * serialized. Init rebuilds it from the three progress fields, so it must run after loading.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RewardHeliJson
{
    public string Name;
    public int CabineProgress;
    public int NoseProgress;
    public int TailProgress;
    public int PalletesCount;
    public bool IsVipHelicopter;
    [NonSerialized] public Dictionary<HeliPartId, int> Parts = new Dictionary<HeliPartId, int>();

    public void Init()
    {
        // Clearing first stops repeated Init calls from throwing on duplicate keys.
        Parts.Clear();
        Parts.Add(HeliPartId.Cabine, CabineProgress);
        Parts.Add(HeliPartId.Nose, NoseProgress);
        Parts.Add(HeliPartId.Tail, TailProgress);
    }
}
