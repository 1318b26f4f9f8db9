/*
 * Handles a VIP slot on top of BaseSlotDetail. Its icon hides once everything is unlocked, it
 * picks a VIP helicopter not already used in this phase, and it picks a palette that differs from
 * that helicopter's last one before handing on to SpawnComplete.
 */
using System;
using System.Linq;
using DG.Tweening;
using zalledex;
using UnityEngine;

public class VipSlotDetail : BaseSlotDetail
{
    [SerializeField] private GameObject _vipIcon;
    
    protected override void Awake()
    {
        base.Awake();
        
        UnlockAllHandler();
    }

    private void OnEnable()
    {
        ContentService.OnUnlockAll += UnlockAllHandler;
    }

    private void UnlockAllHandler()
    {
        _vipIcon.SetActive(!ContentService.IsUnlockAll);
    }

    private void OnDisable()
    {
        ContentService.OnUnlockAll -= UnlockAllHandler;
    }

    protected override RewardHeliJson GetNeedNameOfCustomHeli()
    {
        // This pick is always replaced by vipHeli below; only its fallback to index 0 can throw on
        // empty data.
        var lastCountNotVip = GameData.HeliPartsData.Where(h => !h.IsVipHelicopter && h.Parts[HeliPartId] > 0).ToList().GetRandomItem();

        if (lastCountNotVip == null)
        {
            lastCountNotVip = GameData.HeliPartsData[0];
        }
        
        // Unused VIP helicopters come first; when all are in VipDetails, any VIP one is reused.
        var vipHeli =
            GameData.HeliPartsData.Where(p =>
                    !PhaseController.VipDetails.Where(details => p == details).ToList().Any() &&
                    p.IsVipHelicopter)
                .ToList()
                .GetRandomItem();

        if (vipHeli == null)
        {
            vipHeli = GameData.HeliPartsData.Where(p => p.IsVipHelicopter).ToList().GetRandomItem();
        }

        lastCountNotVip = vipHeli;

        // Recorded in the shared PhaseController lists; -1 as the stored palette lets the first
        // draw below pass.
        PhaseController.VipDetails.Add(vipHeli);

        if (!PhaseController.VipDetailPalletes.ContainsKey(lastCountNotVip))
        {
            PhaseController.VipDetailPalletes.Add(vipHeli, -1);
        }

        return lastCountNotVip;
    }

    protected override void SpawnYield(RewardHeliJson newHeliJson, string path)
    {
        var palleteIndex = -1;
        var attempts = 200;

        // Up to 200 draws seek a palette unlike the stored one; with only one palette they all
        // repeat and the fallback takes 0.
        while (palleteIndex == -1 && attempts > 0)
        {
            var next = UnityEngine.Random.Range(0, newHeliJson.PalletesCount);

            if (PhaseController.VipDetailPalletes[newHeliJson] == next)
            {
                attempts--;
            }
            else
            {
                palleteIndex = next;
            }
        }

        if (palleteIndex == -1)
        {
            palleteIndex = UnityEngine.Random.RandomRange(0, newHeliJson.PalletesCount);
        }

        CurrentHeliPart.Custom.SetPallete(palleteIndex);

        // Stored so the next showing of this helicopter avoids this palette.
        PhaseController.VipDetailPalletes[newHeliJson] = palleteIndex;

        SpawnComplete(newHeliJson, path);
    }
}
