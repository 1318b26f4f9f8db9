/*
 * Slot whose part follows the cabin already on the carcass. It picks a random non-VIP helicopter
 * that has this part and isn't the one stored as last rewarded in PlayerPrefs. If a cabin is
 * placed and its helicopter has this part, that helicopter is used instead and its cabin palette
 * may be copied. The one exception is when the stored reward matches both this part id and the
 * cabin's helicopter, in which case the random pick is kept.
 */
using System.Linq;
using Newtonsoft.Json;
using TutorialsysNS;
using UnityEngine;

public class FittingsSlotDetail : BaseSlotDetail
{
    private bool _compareWithRewarded;

    protected override RewardHeliJson GetNeedNameOfCustomHeli()
    {
        var result = GameData.HeliPartsData
            .Where(h =>
                !h.IsVipHelicopter && h.Parts[HeliPartId] > 0 && h.Name != PlayerPrefs.GetString("LastRewardedHeliName"))
            .ToList()
            .GetRandomItem();

        if (result == null)
            result = GameData.HeliPartsData[0];

        // True marks a pick not tied to the cabin; only the cabin branch below clears it.
        _compareWithRewarded = true;
        if (HeliCarkas.Parts[HeliPartId.Cabine] != null)
        {
            var heli = GameData.HeliPartsData
                .Where(h => h.Name == HeliCarkas.Parts[HeliPartId.Cabine].RewardHeli.Name)
                .Where(h => h.Parts[this.HeliPartId] > 0)
                .ToList()
                .GetRandomItem();
            
            if (heli == null)
                return result;
            
            if (PlayerPrefs.GetInt("RewardHeliExist") == 1 &&
                JsonConvert.DeserializeObject<HeliPartId>(PlayerPrefs.GetString("LastRewardedHeliPartId")) ==
                HeliPartId &&
                HeliCarkas.Parts[HeliPartId.Cabine].RewardHeli.Name ==
                PlayerPrefs.GetString("LastRewardedHeliName"))
            {
                return result;
            }

            _compareWithRewarded = false;
            result = HeliCarkas.Parts[HeliPartId.Cabine].RewardHeli;
        }

        return result;
    }

    protected override void SpawnYield(RewardHeliJson newHeliJson, string path)
    {
        // The cabin's palette is copied only for a cabin-matched pick whose palette count for this
        // part is at least its cabin count. For example, 4 fittings palettes against 3 cabin
        // palettes copies; otherwise a random index from 0 to count minus 1 is used.
        if (HeliCarkas.Parts[HeliPartId.Cabine] != null && newHeliJson.Parts[HeliPartId] >=
            newHeliJson.Parts[HeliPartId.Cabine] && !_compareWithRewarded)
        {
            CurrentHeliPart.Custom.SetPallete(HeliCarkas.Parts[HeliPartId.Cabine].Custom.CurrentPallete);
        }
        else
        {
            CurrentHeliPart.Custom.SetPallete(Random.Range(0, newHeliJson.Parts[HeliPartId]));
            "FittingsSlotDetail Set Random".LogEditor(Color.black);
        }
        
        SpawnComplete(newHeliJson, path);
    }
}
