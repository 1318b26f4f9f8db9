/*
 * Drives the helicopter wash as a chain of phases, each keyed by the ToolId value held in
 * _currentPhase. NextPhase advances one value, puts that phase's single tool from HeliWashData on
 * the ToolBar and sets up its effect. EndPhase releases the tools and calls NextPhase after 0.5 s,
 * and DecrementBranch calls EndPhase once the branch count reaches zero. Past AirBlower the clean
 * effect plays, and End hands control to _miniGameController. Awake calls _heliWashData.Init
 * before NextPhase because the tool lookup reads the dictionary Init fills.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class HeliWashController : FixingPlateController
{
    [Inject] private readonly PopupManager _popupManager;
    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly SoundManager _soundManager;
    [Inject] private readonly GameData _gameData;

    [Header("Дочерние параметры")]
    [SerializeField] PlayerHeli _playerHeli;
    [SerializeField] HeliWashData _heliWashData;
    [SerializeField] FixiNpcAnimations _npcAnimations;
    [SerializeField] SoapSudsHeliCooper _soapSuds;
    [SerializeField] WaterHelicooper _water;
    [SerializeField] FoamHeliCooper _foam;
    [SerializeField] MiniGameController _miniGameController;
    [SerializeField] List<ParticleSystem> _cleanEffect = new();

    [Header("Не забыть убрать сериализацию")]
    [SerializeField] List<BaseBreakable> _branches;
    [SerializeField] int _branckCount;

    /// <summary>
    /// Starts one below the first phase value. With branches, the first NextPhase yields 10;
    /// without them, Awake adds one more, so it yields 11.
    /// </summary>
    private int _currentPhase = 9;    
    private bool _phaseStarted;

    public WaterHelicooper Water => _water;

    private void Awake()
    {
        _playerHeli.LoadDetails();
        _playerHeli.HeliDirt.ShowDirt(0);

        if (!_cycleController.CurrentHeli.PollutedByBranches)
            _currentPhase++;
        else
            SpawnBranches();

        _heliWashData.Init();
        
        NextPhase();
    }

    public void NextPhase()
    {
        // No NPC reaction before the first phase, whether it is the branches' or the soap's.
        if(_phaseStarted)
            _npcAnimations.Action();        
        _phaseStarted = true;
               
        _currentPhase++;
        
        // Past the air blower all tools are done: the active tool is released, the toolbar cleared,
        // and End runs after 4 s to let the effect play.
        if (_currentPhase > (int)ToolId.AirBlower)
        {
            _gameData.FriendsData.SetDateTime(_cycleController.CurrentFixiFriend);
            _water.SetColliderState(false);
            // Slot 0 holds the AirBlower tool here, since each phase spawns a one-item list.
            ToolBar.Slots[0].DragItem.GetComponent<BaseFixingTool>().Release();
            ToolBar.SpawnItems(null);
            ShowCleanEffect();
            Invoke(nameof(End), 4);
            return;
        }            
        else
        {
            // Tools throws KeyNotFoundException if this phase's ToolId was not listed in the
            // data's _allTools.
            var tools = new List<DragItem> { _heliWashData.Tools[(ToolId)_currentPhase] };             
            ToolBar.SpawnItems(tools);
        }

        switch ((ToolId)_currentPhase)
        {
            case ToolId.Soap:
                _soapSuds = Instantiate(_heliWashData.SoapSuds, _playerHeli.transform);
                _soapSuds.transform.localPosition = new Vector3(-0.9f, -0.1f, -3.1f);
                _soapSuds.Init(Camera, this);
                break;

            case ToolId.WashSponge:                 
                _foam = Instantiate(_heliWashData.Foam, _playerHeli.transform);
                _foam.Init(Camera, this);
                _foam.transform.SetLocalZ(-3.2f);

                List<MeshRenderer> meshes = new()
                {                   
                    _playerHeli.Parts[HeliPartId.Cabine].Custom.BaseMeshRenderer,
                    _playerHeli.Parts[HeliPartId.Nose].Custom.BaseMeshRenderer,
                    _playerHeli.Parts[HeliPartId.Roof].Custom.BaseMeshRenderer,
                    _playerHeli.Parts[HeliPartId.Tail].Custom.BaseMeshRenderer
                };

                if (meshes.Count == 4)
                    _foam.SetMeshes(meshes);
                break;

            case ToolId.Kercher:
                _playerHeli.HeliDirt.HideDirt(5);
                // Delayed by 1 s so that the Kercher tool spawned above is in slot 0 when
                // SendKercherCollider reads its WaterCollider.
                Invoke(nameof(SendKercherCollider), 1f);
                // Hides the suds made in the Soap phase and adds water whose collider stays off
                // until AirBlower.
                _soapSuds.gameObject.SetActive(false);
                _water = Instantiate(_heliWashData.Water, _playerHeli.transform);
                _water.transform.localPosition = new Vector3(-0.9f, -0.1f, -3.1f);
                _water.Init(Camera, this);
                _water.SetColliderState(false);
                _water.transform.SetLocalZ(-3f);
                break;

            case ToolId.AirBlower:
                _foam.gameObject.SetActive(false);                
                // Hides the foam made in the WashSponge phase; the water collider is on only
                // during the air blower phase.
                _water.SetColliderState(true);
                break;
        }
    }

    private void ShowCleanEffect()
    {
        _soundManager.PlaySfx("s_cleanEffect");
        
        // _cleanEffect needs at least four particle systems. Each emits from one part's mesh
        // surface, and writes to a ShapeModule go straight to its particle system.
        var shape = _cleanEffect[0].shape;
        shape.meshRenderer = _playerHeli.Parts[HeliPartId.Cabine].Custom.BaseMeshRenderer;
        
        shape = _cleanEffect[1].shape;
        shape.meshRenderer = _playerHeli.Parts[HeliPartId.Nose].Custom.BaseMeshRenderer;
        
        shape = _cleanEffect[2].shape;
        shape.meshRenderer = _playerHeli.Parts[HeliPartId.Tail].Custom.BaseMeshRenderer;
        
        shape = _cleanEffect[3].shape;
        shape.meshRenderer = _playerHeli.Parts[HeliPartId.Roof].Custom.BaseMeshRenderer;
        
        _cleanEffect.ForEach(a =>
        {
            a.Play();
        });
    }

    private void SendKercherCollider()
    {
        _foam.SetCollider(ToolBar.Slots[0].DragItem.GetComponent<KercherTool>().WaterCollider);
    }
    private void OnPopupClose(PopupId popupId)
    {
        if (popupId == PopupId.Congratulations)
        {
            _popupManager.OnPopupClose -= OnPopupClose;
            // Marks every action in the game cycle finished before PlayNextAction is called.
            foreach (var action in _cycleController.GameCycle)            
                action.Value.State = ActionState.Finished;            

            _cycleController.PlayNextAction();
        }
    }

    public void DecrementBranch()
    {
        // _branckCount is serialized, so any inspector value adds to the count that SpawnBranches
        // builds.
        _branckCount--;

        if (_branckCount <= 0)
        {
            MoveTrashBox(false);
            EndPhase();
        }
    }

    public void EndPhase()
    {
        // Slots without an item, and items without a BaseFixingTool, are skipped.
        foreach (var slot in ToolBar.Slots)
        {
            if (slot.DragItem != null)
            {
                var tool = slot.DragItem.GetComponent<BaseFixingTool>();
                
                if (tool != null)
                {
                    tool.Release();
                    tool.SetColliderState(false);
                }
            }
        }

        Invoke(nameof(NextPhase), .5f);
    }

    private void SpawnBranches()
    {
        foreach (var branchPoint in _playerHeli.BranchPoints)
        {
            // Each branch uses the first Dirts entry, sits at its branch point with zero local
            // offset and rotation, and adds one to _branckCount.
            _branches.Add(Instantiate(_heliWashData.Dirts[0], branchPoint));
            _branches[_branches.Count - 1].transform.localPosition = Vector3.zero;
            _branches[_branches.Count - 1].transform.localEulerAngles = Vector3.zero;
            _branches[_branches.Count - 1].Init(Camera, this);
             _branckCount++;
        }
    }

    public override void RefreshState()
    {
        
    }

    private void End()
    {
        ToolBar.SpawnItems(null);
        _miniGameController.End();
    }

    /// <summary>
    /// This empty override keeps the base Update from running.
    /// </summary>
    protected override void Update()
    {
        
    }
}
