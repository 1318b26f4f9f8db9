/*
 * Uses the base helicopter choice and a random palette index from 0 below that helicopter's count.
 */
using TutorialsysNS;
using UnityEngine;

public class SimpleSlotDetail : BaseSlotDetail
{
    protected override void SpawnYield(RewardHeliJson newHeliJson, string path)
    {
        CurrentHeliPart.Custom.SetPallete(Random.Range(0, newHeliJson.Parts[HeliPartId]));
        SpawnComplete(newHeliJson, path);
    }
}
