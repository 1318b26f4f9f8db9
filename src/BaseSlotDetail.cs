/*
 * Shows one helicopter part per panel slot for the current phase and lets the player drag it onto
 * the carcass. Spawn lowers the slot to local Y 0. Once that tween completes, it picks a
 * helicopter with GetNeedNameOfCustomHeli, loads the prefab from HeliParts/{name}/{part id} and
 * passes it to SpawnYield. Subclasses set the palette there and call SpawnComplete, which
 * initialises the part, listens for its drop and raises the slot. Init must run before Spawn,
 * because the choice reads PhaseController.Slots; HeliCarkas and HeliPartId are assigned from
 * outside.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.ContentService;
using DG.Tweening;
using TutorialsysNS;
using UnityEngine;
using Zenject;

public class BaseSlotDetail : MonoBehaviour, ITutorialObject
{
    [Inject] protected readonly DiContainer DiContainer;
    [Inject] protected readonly CycleController CycleController;
    [Inject] protected readonly GameData GameData;
    [Inject] protected readonly IContentService ContentService;
    [Inject] protected readonly PopupManager PopupManager;
    [Inject] protected readonly SoundManager SndManager;
    
    [NonSerialized]
    public HeliPartId HeliPartId;
    [NonSerialized]
    public PlayerHeli HeliCarkas;
    /// <summary>
    /// Seconds the slot takes to rise to ShowPosition; Hide lowers it in half that, 0.25 s.
    /// </summary>
    protected const float ShowTime = 0.5f;
    /// <summary>
    /// Local Y the slot rises to once its part is ready; Spawn first moves it back to 0.
    /// </summary>
    protected const float ShowPosition = 3.36f;
    protected HeliPart CurrentHeliPart;
    protected PhaseController PhaseController;
    private Camera _camera;
    public Vector3 Position => transform.position;
    public TutorObjectType Type => TutorObjectType.Drag;
    public event Action OnSetDetail;

    public HeliPart GetCurrentHeliPart => CurrentHeliPart;

    /// <summary>
    /// Takes non-VIP helicopters whose count for this part is above 0, preferring ones not shown by
    /// other slots. For example, with A, B and C owned and A and B shown elsewhere, C is picked. If
    /// the filtered pick is null, a random owned helicopter is kept, and if that is also null,
    /// entry 0 of HeliPartsData is used.
    /// </summary>
    protected virtual RewardHeliJson GetNeedNameOfCustomHeli()
    {
        var ownHelis = GameData.HeliPartsData.Where(h => !h.IsVipHelicopter && h.Parts[HeliPartId] > 0).ToList();
        var result = ownHelis.GetRandomItem();
        var spawnedParts = GetListAlreadySpawnedParts();

        var filteredByOldSpawnedPart = ownHelis
            .Where(h =>
            {
                foreach (var spawnedPart in spawnedParts)
                {
                    if (spawnedPart.RewardHeli == h)
                        return false;
                }

                return true;
            })
            .ToList()
            .GetRandomItem();

        if (filteredByOldSpawnedPart != null)
            result = filteredByOldSpawnedPart;
        
        if (result == null)
            result = GameData.HeliPartsData[0];

        return result;
    }

    public virtual void Init(PhaseController phaseController, Camera camera)
    {
        _camera = camera;
        PhaseController = phaseController;
    }

    protected virtual void Awake()
    {
        transform.SetLocalY(0f);
    }

    public void ClearHeliPartsInChildren(bool destroySelf)
    {
        var parts = GetComponentsInChildren<HeliPart>();

        foreach (var part in parts)
        {
            // With true the current part is kept and only the other child parts are destroyed.
            if (destroySelf && part == CurrentHeliPart)
                continue;

            Destroy(part.gameObject);
        }
    }

    public void ShowTutorial(float holdTime)
    {
        // The part's hint is shortened to 90% of the hold time, so 2 s becomes 1.8 s.
        if (CurrentHeliPart != null)
            CurrentHeliPart.ShowTutorial(holdTime * 0.9f);
    }

    public void HideTutorial()
    {
        if (CurrentHeliPart != null)
            CurrentHeliPart.HideTutorial();
    }
    
    protected string GeneratePath(string heliName, string part)
    {
        return $"HeliParts/{heliName}/{part}";
    }

    public void Hide()
    {
        CurrentHeliPart.SetColliderState(false);
        transform.DOLocalMoveY(0, ShowTime / 2f);
    }

    private void ShowDetail()
    {
        // Runs right after Spawn(false) starts. CurrentHeliPart still refers to the dropped part
        // then, because the replacement is only created in the tween's OnComplete 0.375 s later.
        CurrentHeliPart.transform.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack);
        CurrentHeliPart.transform.DOLocalMoveZ(-1f, 0);
    }

    protected void OnDropDetailHandler()
    {
        // Unsubscribed first so each part triggers only one respawn; the replacement part
        // subscribes in SpawnComplete.
        CurrentHeliPart.OnDrop -= OnDropDetailHandler;
        Spawn(false);
        ShowDetail();
    }

    protected string GetNeedPathsOfParts(string newHeliName)
    {
        return GeneratePath(newHeliName, HeliPartId.ToString());
    }

    public void Spawn(bool destroyLastDetail)
    {
        ClearHeliPartsInChildren(true);

        // True on a phase change, which discards the shown part. False after a drop, which keeps
        // the dropped part and raises OnSetDetail instead.
        if (destroyLastDetail && CurrentHeliPart != null)
            Destroy(CurrentHeliPart.gameObject);

        if (!destroyLastDetail)
            OnSetDetail?.Invoke();
        transform.DOLocalMoveY(0f, 0.375f).OnComplete(() =>
        {
            // The helicopter choice and instantiation wait until the slot is down at Y 0.
            var newHeliJson = GetNeedNameOfCustomHeli();
            var path = GetNeedPathsOfParts(newHeliJson.Name);
            CurrentHeliPart = DiContainer.InstantiatePrefabResourceForComponent<HeliPart>(path, transform);
            // The collider stays off until the rise in SpawnComplete finishes, so the part can't
            // be dragged mid-animation.
            CurrentHeliPart.SetColliderState(false);
            SpawnYield(newHeliJson, path);
        });
    }

    /// <summary>
    /// Overrides set the part's palette and must call SpawnComplete. Otherwise the part is never
    /// initialised, never listens for OnDrop, and the slot stays lowered.
    /// </summary>
    protected virtual void SpawnYield(RewardHeliJson newHeliJson, string path)
    {
        
    }
    
    protected void SpawnComplete(RewardHeliJson newHeliJson, string path)
    {
        CurrentHeliPart.Init(newHeliJson, path, _camera, HeliCarkas);
        CurrentHeliPart.OnDrop += OnDropDetailHandler;
        transform.DOLocalMoveY(ShowPosition, ShowTime).OnComplete(() => { CurrentHeliPart.SetColliderState(true); });
    }

    protected List<HeliPart> GetListAlreadySpawnedParts()
    {
        var listParts = new List<HeliPart>();

        foreach (var slot in PhaseController.Slots)
        {
            // Skips empty slots and this slot itself, so only parts shown in other slots are
            // returned.
            if (slot.GetCurrentHeliPart == null || slot == this)
                continue;

            listParts.Add(slot.GetCurrentHeliPart);
        }

        return listParts;
    }
}
