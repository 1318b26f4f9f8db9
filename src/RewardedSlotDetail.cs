/*
 * Slot that, once per phase, shows the last rewarded helicopter's part with its saved palette. It
 * does this when PlayerPrefs record a reward for this part id; otherwise it uses the base choice
 * with a random palette. The highlight particle plays right away. If the NewHeliBySubscribe popup
 * is on top, it waits until that popup or FullVersion closes. OnSwitchPhase clears the per-phase
 * flag, so the reward can show again in a later phase.
 */
using System.Linq;
using Newtonsoft.Json;
using TutorialsysNS;
using UnityEngine;

public class RewardedSlotDetail : BaseSlotDetail
{
    [SerializeField] private ParticleSystem _particle;
    
    private int _rewardPallete;
    private bool _isFindRewardedPart;
    private bool _showedInCurrentPhase;
    private bool _needToShowParticleAfterClosePopup;

    protected override RewardHeliJson GetNeedNameOfCustomHeli()
    {
        var result = base.GetNeedNameOfCustomHeli();

        _isFindRewardedPart = false;

        // After the reward has shown once in this phase, later drops fall back to the base choice.
        if (!_showedInCurrentPhase && PlayerPrefs.GetInt("RewardHeliExist") == 1 && JsonConvert.DeserializeObject<HeliPartId>(PlayerPrefs.GetString("LastRewardedHeliPartId")) == HeliPartId)
        {
            // First requires a HeliPartsData entry with the stored name; with none it throws.
            result = GameData.HeliPartsData.Where(h =>
                h.Name == PlayerPrefs.GetString("LastRewardedHeliName")).ToList().First();

            _rewardPallete = PlayerPrefs.GetInt("LastRewardedHeliPallete");
            _isFindRewardedPart = true;
        }
        
        return result;
    }

    protected override void SpawnYield(RewardHeliJson newHeliJson, string path)
    {
        if (!_isFindRewardedPart)
        {
            CurrentHeliPart.Custom.SetPallete(Random.Range(0, newHeliJson.Parts[HeliPartId]));
        }
        else
        {
            if (PopupManager.IsAnyPopupsOpened && PopupManager.LastPopupId == PopupId.NewHeliBySubscribe)
            {
                // Deferred so the particle isn't played while the subscription popup covers the
                // slot.
                _needToShowParticleAfterClosePopup = true;
            }
            else
            {
                _particle.Play();
            }

            CurrentHeliPart.Custom.SetPallete(_rewardPallete);
            _showedInCurrentPhase = true;
        }

        SpawnComplete(newHeliJson, path);
    }

    public override void Init(PhaseController phaseController, Camera camera)
    {
        base.Init(phaseController, camera);
        // Relies on base.Init having set PhaseController; PhaseController.Awake calls Init on each
        // slot.
        PhaseController.OnSwitchPhase += SwitchPhaseHandler;
        PopupManager.OnPopupClose += PopupCloseHandler;
    }

    private void PopupCloseHandler(PopupId popupId)
    {
        if (_needToShowParticleAfterClosePopup)
        {
            if (popupId == PopupId.NewHeliBySubscribe || popupId == PopupId.FullVersion)
            {
                _needToShowParticleAfterClosePopup = false;
                _particle.Play();
            }
        }
    }
    
    private void SwitchPhaseHandler()
    {
        _showedInCurrentPhase = false;
    }

    private void OnDisable()
    {
        PhaseController.OnSwitchPhase -= SwitchPhaseHandler;
        PopupManager.OnPopupClose -= PopupCloseHandler;
    }
}
