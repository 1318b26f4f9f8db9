/*
 * Ends a mini-game by granting one helicopter part palette. After the end delay, ShowPopup finds
 * the first helicopter not yet full and the first of its parts with the lowest progress. It shows
 * the NewHeliPart popup and records the reward in PlayerPrefs. 0.1 s later, SaveRewardConfig
 * repeats the same search to raise that part's progress and save it. The base end runs when that
 * popup closes. In the heli wash room it marks the cycle action finished and loads the item
 * preview instead.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;

public class MiniGameController : Games.BaseGameController
{
    [SerializeField] private MiniGameId _miniGame;
    [Inject] private readonly LevelChanger _levelChanger;
    [Inject] private readonly PopupManager _popupManager;
    [Inject] private readonly GameData _gameData;

    /// <summary>
    /// Delays the reward popup instead of ending at once; the base end runs once the popup closes,
    /// or at once when no helicopter has a part left to give.
    /// </summary>
    protected override void EndGame(float delayBeforeChangeLevel)
    {
        Invoke(nameof(ShowPopup), delayBeforeChangeLevel);
    }

    public void End()
    {
        // Public entry point that ends with a fixed 1 s delay before the popup.
        EndGame(1f);
    }

    private void ShowPopup()
    {
        if (_miniGame != MiniGameId.HeliWashRoom)
        {
            foreach (var heli in _gameData.HeliPartsData)
                if (!HeliIsFull(heli))
                {
                    // The lowest value among the parts picks the part. For example, Cabine 2, Tail
                    // 1 and Nose 1 give 1, and the first such part in Parts order wins.
                    var minPart = Mathf.Min(heli.Parts.Select(a => a.Value).ToArray());
                    foreach (var part in heli.Parts)
                        if (part.Value == minPart)
                        {
                            // The handler removes itself only when NewHeliPart closes, so other
                            // popups closing in between do not end the game.
                            _popupManager.OnPopupClose += OnPopupClose;
                            // The popup gets the part's value before the increment, which
                            // SaveRewardConfig applies afterwards.
                            _popupManager.ShowPopup(PopupId.NewHeliPart, null, part.Key, heli, part.Value);
                            PlayerPrefs.SetString("LastRewardedHeliName", heli.Name);
                            // The part id is stored as JSON text, next to the helicopter's name
                            // and the old palette value.
                            PlayerPrefs.SetString("LastRewardedHeliPartId", JsonConvert.SerializeObject(part.Key));
                            PlayerPrefs.SetInt("LastRewardedHeliPallete", part.Value);
                            PlayerPrefs.SetInt("RewardHeliExist", 1);
                            Invoke(nameof(SaveRewardConfig), 0.1f);
                            return;
                        }

                    PlayerPrefs.SetInt("RewardHeliExist", 0);
                }

            // Every helicopter is full: no part to give, so the game ends with no popup.
            PlayerPrefs.SetInt("RewardHeliExist", 0);
            base.EndGame(0f);
        }
        else
        {
            StringExtensions.LogEditor("ChangeLvl", Color.yellow);
            // The action is marked finished before the load starts.
            CycleController.GameCycle[GameActionId].State = ActionState.Finished;
            _levelChanger.StartLoadLevel(LevelId.FixingItemPreview, true);
        }
    }

    private void OnPopupClose(PopupId popupId)
    {
        if (popupId == PopupId.NewHeliPart)
        {
            _popupManager.OnPopupClose -= OnPopupClose;

            base.EndGame(0f);
        }
    }

    private void SaveRewardConfig()
    {
        // This search matches ShowPopup's only if the helicopter data is unchanged in the 0.1 s
        // between them; otherwise a different part is raised.
        foreach (var heli in _gameData.HeliPartsData)
            if (!HeliIsFull(heli))
            {
                var minPart = Mathf.Min(heli.Parts.Select(a => a.Value).ToArray());
                foreach (var part in heli.Parts)
                    if (part.Value == minPart)
                    {
                        StringExtensions.LogEditor(
                            "Rewarded Heli:" + heli.Name + ", Part:" + part.Key + ", new value " +
                            (part.Value + 1),
                            new Color(0.4f, 0.6f, 0.9f));
                        // Only the three listed part ids raise a progress counter; the data is
                        // saved and the search stops either way.
                        switch (part.Key)
                        {
                            case HeliPartId.Cabine:
                                heli.CabineProgress++;
                                break;
                            case HeliPartId.Tail:
                                heli.TailProgress++;
                                break;
                            case HeliPartId.Nose:
                                heli.NoseProgress++;
                                break;
                        }

                        _gameData.SaveHeliPartsData();
                        return;
                    }
            }
    }

    /// <summary>
    /// Full when every part has unlocked all its palettes; e.g. with PalletesCount 4 every part
    /// needs value 4. An empty Parts counts as full.
    /// </summary>
    private bool HeliIsFull(RewardHeliJson heli)
    {
        foreach (var part in heli.Parts)
            if (part.Value < heli.PalletesCount)
                return false;

        return true;
    }
}
