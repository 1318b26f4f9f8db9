/*
 * Runs one round of the fixing mini-game. Awake loads the catalog, builds the plate, picks which
 * components start broken or dirty, and fills the toolbar. After each player action, RefreshState
 * locks the UI and recomputes the phase from the chosen components' states. A quarter second
 * later, SendTools hands out the matching tools or parts, which unlocks the UI. Once every chosen
 * component is Fixed, the round is marked finished and the next level loads. Update separately
 * pans the camera and background with the pointer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class FixingPlateController : MonoBehaviour
{
    [Inject] private readonly IDebugService _debug;
    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly LevelChanger _levelChanger;
    
    [Header("Базовые параметры")]
    [SerializeField] protected Camera Camera;
    [SerializeField] protected GameObject UiLocker;
    [SerializeField] private Plate _plate;
    [SerializeField] private FixingData _fixingData;
    [SerializeField] private int _breakComponentCount;
    [SerializeField] protected ToolBar ToolBar;
    [SerializeField] protected TrashBox TrashBox;
    [SerializeField] private List<RadioComponent> _radioComponents;
    [SerializeField] private List<ComponentNode> _activeNodes;

    [SerializeField] public Transform BrokenComponentsBucket;
    
    [SerializeField] private Transform _bg;
    
    public List<RadioComponent> RadioComponents => _radioComponents;
    public List<ComponentNode> ActiveNodes => _activeNodes;

    public FixingPhaseId FixingPhaseID;
    public bool FreezeCamMoving;

    private void Awake()
    {
        // Order matters here: the plate reads the presets and schemes that Init fills, and
        // InitComponents reads the tiles that GeneratePlate creates.
        _fixingData.Init();
        _plate.GeneratePlate(_fixingData);

        InitComponents();
        SendTools();

        FixingPhaseID = FixingPhaseId.Decomposition;
        UiLocker.SetActive(false);
        RestoreCameraPosition();
    }

    private void InitComponents()
    {
        // Screwdriver components and all others go into separate pools, so each pass below can
        // draw one from each.
        var plateComponents = new List<RadioComponent>();
        var socketComponents = new List<RadioComponent>();
        
        foreach (var tile in _plate.Tiles)
        {
            foreach (var component in tile.RadioComponents)
            {
                if (component.FixingToolId == ToolId.ScrewDriver)
                {
                    socketComponents.Add(component);
                    continue;
                }
                plateComponents.Add(component);
            }
        }
        
        // The loop ends once enough components have Break set, or once both pools are used up.
        // Each pick is removed from its pool, so no component is broken twice.
        while (_radioComponents.Count < _breakComponentCount && (socketComponents.Count > 0 || plateComponents.Count > 0))
        {
            // Each pass draws one from each pool, so the list can end one past
            // _breakComponentCount. The null checks let a pass go on when a pool yields nothing.
            var component = socketComponents.RemoveRandomItem();
            if (component != null && component.Break)
            {
                _radioComponents.Add(component);
                component.Init(Camera, this);
                _activeNodes.Add(component.SocketNode);
            }
            
            component = plateComponents.RemoveRandomItem();
            if (component != null && component.Break)
            {
                _radioComponents.Add(component);
                component.Init(Camera, this);
                _activeNodes.Add(component.SocketNode);
            }
        }
        
        // Afterwards, up to two still-unpicked plate components in the Fixed state are polluted
        // and added to the list, so CheckPhase also waits for them to be cleaned.
        for (var i = 0; i < 2; i++)
        {
            var component = plateComponents.Where(rc => rc.State == BreakState.Fixed).ToList().GetRandomItem();
            if (component != null)
            {
                component.Pollute();
                component.Init(Camera, this);
                RadioComponents.Add(component);
            }      
        }
    }
    
    public List<ComponentNode> GetSocketsByType(RadioComponent component)
    {
        // Only free nodes among the active ones whose Type matches the component.
        return _activeNodes.Where(socket => socket.Type == component.Type && socket.IsFree).ToList();
    }

    public virtual void RefreshState()
    {
        UiLock(true);
        
        CheckPhase();
        
        // SendTools unlocks the UI only if it has something to hand out.
        Invoke(nameof(SendTools), .25f);
    }
    
    /// <summary>
    /// Phase priority: any Broken or Dirty gives Decomposition; else any Installion gives Assembly;
    /// else anything not Fixed gives Fixing; else Complete. For example, states {Fixed, Installed}
    /// count nothing in the loop, but Installed is not Fixed, so the phase is Fixing. An empty list
    /// goes straight to Complete.
    /// </summary>
    protected virtual void CheckPhase()
    {
        var decomposed = 0;
        var polluted = 0;
        var assembly = 0;

        for (var i = 0; i < _radioComponents.Count; i++)
        {
            switch (_radioComponents[i].State)
            {
                case BreakState.Broken:
                    decomposed += 1;
                    continue;
                case BreakState.Dirty:
                    polluted += 1;
                    continue;
                case BreakState.Installion:
                    assembly += 1;
                    continue;
            }
        }
        
        if (decomposed > 0 || polluted > 0)
        {
            FixingPhaseID = FixingPhaseId.Decomposition;
            return;
        }
        if (assembly > 0)
        {
            FixingPhaseID = FixingPhaseId.Assembly;
            return;
        }

        foreach (var component in _radioComponents)
        {
            if (component.State != BreakState.Fixed)
            {
                FixingPhaseID = FixingPhaseId.Fixing;
                return;
            }
        }

        // On completion the UI stays locked, every MiniGame entry of the cycle is set to Finished,
        // and the next level loads after 2 s.
        FixingPhaseID = FixingPhaseId.Complete;
        UiLock(true);

        foreach (var pair in _cycleController.GameCycle)
        {
            if (pair.Key == GameActionId.MiniGame)
                pair.Value.State = ActionState.Finished;
        }
        
        _debug.Log("WIN WIN WIN YEAH ", Color.green);
        _debug.Log("WIN WIN WIN YEAH ", Color.green);
        _debug.Log("WIN WIN WIN YEAH ", Color.green);

        Invoke(nameof(NextLevel), 2f);
    }

    private void NextLevel()
    {
        _levelChanger.StartLoadLevel(LevelId.FixingItemPreview, true);
    }
    
    private void SendTools()
    {
        var dragItems = new List<DragItem>();

        // In Complete the toolbar receives an empty list.
        if (FixingPhaseID == FixingPhaseId.Complete)
        {
            ToolBar.SpawnItems(dragItems);
            return;
        }
        if (FixingPhaseID == FixingPhaseId.Decomposition || FixingPhaseID == FixingPhaseId.Fixing)
        {
            // Each tool is added once, however many components need it. For example, two broken
            // screwdriver parts and one dirty part needing another tool give two tools.
            for (int i = 0; i < _radioComponents.Count; i++)
            {
                if (dragItems.Contains(_fixingData.Tools[_radioComponents[i].FixingToolId]))
                    continue;
                
                if (_radioComponents[i].State == BreakState.Broken ||
                    _radioComponents[i].State == BreakState.Dirty || 
                    _radioComponents[i].State == BreakState.Installed)
                    dragItems.Add(_fixingData.Tools[_radioComponents[i].FixingToolId]);
            }
            
            if (dragItems.Count != 0)
            {
                ToolBar.SpawnItems(dragItems);
                UiLock(false);
            }
            else
            {
                // With nothing to hand out, the phase is recomputed. If it becomes Assembly, the
                // block below runs within this same call.
                CheckPhase();
            }
        }

        if (FixingPhaseID == FixingPhaseId.Assembly)
        {
            "Assembly".LogEditor(Color.blue);
            // In Assembly the components themselves are the drag items, so each is reactivated and
            // refreshed first.
            for (int i = 0; i < _radioComponents.Count; i++)
            {
                if (_radioComponents[i].State == BreakState.Installion)
                { 
                    dragItems.Add(_radioComponents[i]);
                    _radioComponents[i].gameObject.SetActive(true);
                    _radioComponents[i]?.Refresh();
                }
            }
            
            if (dragItems.Count != 0)
            {
                ToolBar.SpawnItems(dragItems);
                UiLock(false);
            }
            else
            {
                CheckPhase();
            }
        }
    }

    public void UiLock(bool state) => UiLocker.SetActive(state);
    
    public void MoveTrashBox(bool state)
    {
        TrashBox.Move(state);
        
        // Putting the trash box away starts the next refresh.
        if (!state)
            RefreshState();
    }

    protected virtual void Update()
    {
        if (FreezeCamMoving)
            return;
        
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            // Pointer height maps to -0.5 at the bottom and 0.5 at the top. The camera aims for
            // offset*4 clamped to [-2, 0], and the background for -offset/2 clamped to [0, 0.25],
            // both moving at 6 units per second. At the bottom the camera heads to y -2 and the
            // background to 0.25; anywhere in the upper half, both head to 0.
            var mouseYOffset = (Input.mousePosition.y / Screen.height) - .5f;
            
            Camera.transform.position = Vector3.MoveTowards(Camera.transform.position,
                new Vector3(Camera.transform.position.x, Mathf.Clamp(mouseYOffset * 4, -2, 0), Camera.transform.position.z),
                Time.deltaTime * 6);
            
            _bg.localPosition = Vector3.MoveTowards(_bg.localPosition, 
                new Vector3(_bg.localPosition.x, Mathf.Clamp((-mouseYOffset) / 2, 0, .25f), _bg.localPosition.z),
                Time.deltaTime * 6);
        }
    }

    public void RestoreCameraPosition()
    {
        // Panning is switched off here, and this class does not clear the flag again; other code
        // can, through the public field.
        FreezeCamMoving = true;
        Camera.transform.DOLocalMove(new Vector3(0, 0, Camera.transform.localPosition.z), .2f);
        _bg?.transform.DOLocalMove(new Vector3(0, 0, _bg.transform.localPosition.z), .2f);
    }
    
    public void OnToolBreak()
    {
        
    }
}
