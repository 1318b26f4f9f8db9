/*
 * Coordinates the slots through the assembly phases, one part id per phase. Awake wires each slot
 * and sizes the panel, and Init gives slots the carcass and spawns phase 0. SwitchPhase steps the
 * part id and respawns every slot. A slot's drop plays whoosh sounds and re-raises OnSetDetail 0.1
 * s later for the buttons. GotoCumFriend raises OnEndConstruct and lowers all slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class PhaseController : MonoBehaviour
{
    [Inject] private readonly GameData _gameData;
    [Inject] private readonly SoundManager _sndManager;

    [SerializeField] private List<BaseSlotDetail> _slots;
    [SerializeField] private Transform _slotPanelAnchor;
    [SerializeField] private PlayerHeli _heliCarkas;
    [SerializeField] private Camera _camera;

    private HeliPartId _currentPartId;

    private float _startPosY;
    private float _hidePosY;
    private float _partsCount;
    private float _showTime = 0.5f;
    private bool _isReady;

    public event Action OnEndConstruct;
    public event Action OnSetDetail;
    public event Action OnSwitchPhase;
    public List<RewardHeliJson> VipDetails = new List<RewardHeliJson>();
    
    public PlayerHeli HeliCarkas => _heliCarkas;
    public HeliPartId CurrentPhase => _currentPartId;
    public List<BaseSlotDetail> Slots => _slots;

    public Dictionary<RewardHeliJson, int> VipDetailPalletes = new Dictionary<RewardHeliJson, int>();
    private void Awake()
    {
        _slots.ForEach(s =>
        {
            s.OnSetDetail += OnSetDetailHandler;
            s.Init(this, _camera);
        });
        
        // Width/height below 1.5 puts the anchor at Y 1, otherwise 0. For example, 1024×768 (1.33)
        // gives 1 and 1920×1080 (1.78) gives 0.
        _slotPanelAnchor.SetLocalY((float)Screen.width / Screen.height < 1.5f ? 1f : 0f);
    }

    public void SwitchOffToolbar()
    {
        Invoke(nameof(SwitchOffToolbarYield), 0.5f);
    }

    private void SwitchOffToolbarYield()
    {
        _slotPanelAnchor.gameObject.SetActive(false);
    }

    private void OnSetDetailHandler()
    {
        _sndManager.PlaySfx("s_heliAssemble_bgWhoosh", "", null, false, false);
        Invoke(nameof(BackSoundWhoosh), 0.2f);
        // The second whoosh follows 0.2 s after the first; listeners of OnSetDetail get the event
        // 0.1 s after the drop.
        Invoke(nameof(SetDetailHandlerYield), 0.1f);
    }

    private void SetDetailHandlerYield()
    {
        OnSetDetail?.Invoke();
    }

    public void GotoCumFriend()
    {
        OnEndConstruct?.Invoke();
        _slots.ForEach(s => s.Hide());
    }

    public void Init()
    {
        _slots.ForEach(s => s.HeliCarkas = _heliCarkas);
        RespawnParts(false);
    }

    public void SwitchPhase(int nextPhaseIndex)
    {
        // Only a step below index 0 is rejected. From phase 0 with -1, nothing changes and no
        // event fires.
        if ((int)_currentPartId + nextPhaseIndex < 0)
            return;
        // Raised before the id changes, so synchronous listeners see the old phase.
        // RewardedSlotDetail resets its per-phase flag here before the respawn.
        OnSwitchPhase?.Invoke();
        _currentPartId = (HeliPartId)((int)_currentPartId + nextPhaseIndex);
        RespawnParts(true);
    }

    private void RespawnParts(bool needToPlayHideSounds)
    {
        if (needToPlayHideSounds)
            _sndManager.PlaySfx("s_heliAssemble_bgWhoosh", "", null, false, false);
        // The delayed whoosh plays even when the first one is skipped, as in Init.
        Invoke(nameof(BackSoundWhoosh), 0.2f);
        VipDetails.Clear();
        VipDetailPalletes.Clear();
        _slots.ForEach(s =>
        {
            // False destroys every child part, including the current one, before each slot gets
            // the new part id and respawns.
            s.ClearHeliPartsInChildren(false);
            s.HeliPartId = _currentPartId;
            s.Spawn(true);
        });
    }

    private void BackSoundWhoosh()
    {
        _sndManager.PlaySfx("s_heliAssemble_bgWhoosh", "", null, false, false);
    }

    private void OnDisable()
    {
        _slots.ForEach(s => { s.OnSetDetail -= OnSetDetailHandler; });
    }
}
