/*
 * Runs one slot that slides down, swaps in a helicopter part picked for its slot type, and slides
 * back up so the player can drag it onto the helicopter. GetNeedNameOfCustomHeli picks the source
 * helicopter data, GetNeedPathsOfParts builds the resource path, and Spawn instantiates the part
 * and chooses its palette. Dropping the part raises OnSetDetail and spawns the next one.
 * PhaseController, HeliPartId and HeliCarkas must be set before Spawn, and VIP slots share
 * VipDetails and VipDetailPalletes in the phase controller to avoid repeating helicopters and
 * palettes.
 */
using System;
using System.Linq;
using Common.ContentService;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class SlotDetail : MonoBehaviour, ITutorialObject
{
    #region Fields

    [Inject] private readonly DiContainer _diContainer;
    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly GameData _gameData;
    [Inject] private readonly IContentService _content;
    [Inject] private readonly PopupManager _popupManager;
    [Inject] private readonly SoundManager _soundManager;

    [SerializeField] private SlotTypeId _slotType;
    [SerializeField] private GameObject _lockIcon;
    [SerializeField] private GameObject _vipIcon;
    [SerializeField] private Camera _camera;
    /// <summary>
    /// Each showing moves down in 0.75 × 0.5 = 0.375 s and up to local y 3.36 in 0.5 s.
    /// </summary>
    private readonly float _showTime = 0.5f;
    private readonly float _showPosition = 3.36f;
    
    private PhaseController _phaseController;
    private bool _state;
    private HeliPart _currentHeliPart;
    [NonSerialized] public HeliPartId HeliPartId;
    [NonSerialized] public PlayerHeli HeliCarkas;

    #endregion

    public PhaseController PhaseController
    {
        set => _phaseController = value;
    }

    #region Events

    public event Action OnSetDetail;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        // Starts lowered; UnlockAllHandler runs once here so the VIP icon is right before any
        // event arrives.
        transform.SetLocalY(0);
        UnlockAllHandler();
    }

    private void OnEnable()
    {
        _content.OnUnlockAll += UnlockAllHandler;
    }

    private void UnlockAllHandler()
    {
        // The VIP icon shows only on Vip slots while unlock-all is off.
        _vipIcon.SetActive(_slotType == SlotTypeId.Vip && !_content.IsUnlockAll);
    }

    private void OnDisable()
    {
        _content.OnUnlockAll -= UnlockAllHandler;
    }

    #endregion

    public void ClearHeliPartsInChildren()
    {
        var heliParts = GetComponentsInChildren<HeliPart>();
        foreach (var heliPart in heliParts)
        {
            Destroy(heliPart.gameObject);
        }
    }

    public void Spawn(bool destroyLastDetail)
    {
        // Every part child except the current one is destroyed; the current one goes too when
        // destroyLastDetail is set, so Spawn(false) keeps the just-dropped part.
        var heliParts = GetComponentsInChildren<HeliPart>();
        foreach (var heliPart in heliParts)
        {
            if (heliPart != _currentHeliPart)
            {
                Destroy(heliPart.gameObject);
            }
        }

        if (destroyLastDetail && _currentHeliPart != null)
        {
            Destroy(_currentHeliPart.gameObject);
        }

        // Only a drop (destroyLastDetail false) counts as placing a detail and raises OnSetDetail.
        if (!destroyLastDetail)
        {
            "SetDetailHandler".LogEditor(Color.red);
            OnSetDetail?.Invoke();
        }

        // The new part is built only after the slide down ends; until then _currentHeliPart still
        // points at the old part.
        transform.DOLocalMoveY(0, _showTime * 0.75f).OnComplete(() =>
        {
            _lockIcon.SetActive(_slotType == SlotTypeId.NextDetail);

            var newHeliJson = GetNeedNameOfCustomHeli();
            var path = GetNeedPathsOfParts(newHeliJson.Name);
            _currentHeliPart = _diContainer.InstantiatePrefabResourceForComponent<HeliPart>(path, transform);
            _currentHeliPart.SetColliderState(false);
            
            switch (_slotType)
            {
                case SlotTypeId.Fitting:
                    // Matches the cabin's palette when a cabin is placed and this part's count in
                    // the helicopter data is at least the cabin's; otherwise the palette is random
                    // in [0, count). Example: part count 3 and cabin count 2 copy the cabin
                    // palette.
                    if (HeliCarkas.Parts[HeliPartId.Cabine] != null &&
                        newHeliJson.Parts[HeliPartId] >= newHeliJson.Parts[HeliPartId.Cabine])
                    {
                        _currentHeliPart.Custom.SetPallete(HeliCarkas.Parts[HeliPartId.Cabine].Custom.CurrentPallete);
                    }
                    else
                        _currentHeliPart.Custom.SetPallete(
                            UnityEngine.Random.Range(0, newHeliJson.Parts[HeliPartId]));

                    break;
                
                case SlotTypeId.Vip:
                    var palleteIndex = -1;
                    var attempts = 200;

                    // Draws up to 200 times for a palette other than the one last stored for this
                    // helicopter; the stored -1 of a first use accepts any draw. With one palette,
                    // every later draw repeats, so the attempts run out and the fallback picks 0
                    // again.
                    while (palleteIndex == -1 && attempts > 0)
                    {
                        var next = UnityEngine.Random.Range(0, newHeliJson.PalletesCount);

                        if (_phaseController.VipDetailPalletes[newHeliJson] == next)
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

                    _currentHeliPart.Custom.SetPallete(palleteIndex);

                    _phaseController.VipDetailPalletes[newHeliJson] = palleteIndex;
                    
                    break;
                
                case SlotTypeId.NextDetail:
                    // Uses the part count as the palette index while it is a valid palette.
                    // Example: with 4 palettes, count 2 gives palette 2 and keeps the lock shown;
                    // count 4 gives palette 3 and hides the lock.
                    if (newHeliJson.Parts[HeliPartId] <= newHeliJson.PalletesCount - 1)
                    {
                        _currentHeliPart.Custom.SetPallete(newHeliJson.Parts[HeliPartId]);
                    }
                    else
                    {
                        _currentHeliPart.Custom.SetPallete(newHeliJson.PalletesCount - 1);
                        _lockIcon.SetActive(false);
                    }

                    break;
                
                case SlotTypeId.Simple:
                    _currentHeliPart.Custom.SetPallete(
                        UnityEngine.Random.Range(0, newHeliJson.Parts[HeliPartId]));
                    break;
            }

            _currentHeliPart.Init(newHeliJson, path, _camera, HeliCarkas);
            
            _currentHeliPart.transform.localScale = Vector3.one * 0.35f;
            _currentHeliPart.transform.SetLocalZ(-0.1f);
            // Subscribed per part and removed in OnDropDetailHandler, so each part triggers one
            // drop.
            _currentHeliPart.OnDrop += OnDropDetailHandler;
            
            // The collider turns on only after the rise ends, so the part can't be grabbed
            // mid-slide.
            transform.DOLocalMoveY(_showPosition, _showTime).OnComplete(() => { _currentHeliPart.SetColliderState(true); });
        });
    }

    public void Hide()
    {
        _currentHeliPart.SetColliderState(false);
        transform.DOLocalMoveY(0, 0.25f);
    }

    private void ShowDetail()
    {
        // Runs right after Spawn(false), before its slide ends, so it acts on the dropped part:
        // full scale with overshoot, then local z -1 at once.
        _currentHeliPart.transform
            .DOScale(Vector3.one, 0.4f)
            .SetEase(Ease.OutBack);

        _currentHeliPart.transform.DOLocalMoveZ(-1, 0);
    }

    private void OnDropDetailHandler()
    {
        _currentHeliPart.OnDrop -= OnDropDetailHandler;
        Spawn(false);
        ShowDetail();
    }

    private string GetNeedPathsOfParts(string newHeliName)
    {
        // Any other part id yields a null path. Example: Nose of a helicopter named H gives
        // HeliParts/H/Nose.
        switch (HeliPartId)
        {
            case HeliPartId.Cabine:
                return GeneratePath(newHeliName, "Cabine");
            case HeliPartId.Nose:
                return GeneratePath(newHeliName, "Nose");
            case HeliPartId.Tail:
                return GeneratePath(newHeliName, "Tail");
        }

        return null;
    }
    
    private RewardHeliJson GetNeedNameOfCustomHeli()
    {
        // Base pick: a random non-VIP helicopter that has this part; a Fitting slot also needs it
        // to be the placed cabin's helicopter. If the pick is null, the first data entry is used.
        var heli = _gameData.HeliPartsData
            .Where(h =>
            {
                if (h.IsVipHelicopter)
                {
                    return false;
                }
                
                if (_slotType == SlotTypeId.Fitting)
                {
                    if (h.Parts[HeliPartId] > 0 && HeliCarkas.Parts[HeliPartId.Cabine] != null &&
                        h == HeliCarkas.Parts[HeliPartId.Cabine].RewardHeli)
                        return true;
                }
                else
                {
                    if (h.Parts[HeliPartId] > 0)
                        return true;
                }

                return false;
            })
            .ToList().GetRandomItem();

        if (heli == null)
        {
            heli = _gameData.HeliPartsData[0];
        }

        switch (_slotType)
        {
            case SlotTypeId.Fitting:
                if (HeliCarkas.Parts[HeliPartId.Cabine] != null)
                {
                    // Fitting with a placed cabin switches to the cabin's own helicopter data when
                    // that helicopter, looked up by name, has this part.
                    var cabine = _gameData.HeliPartsData
                        .Where(h => h.Name == HeliCarkas.Parts[HeliPartId.Cabine].RewardHeli.Name)
                        .Where(h => h.Parts[HeliPartId] > 0).ToList().GetRandomItem();

                    if (cabine != null)
                    {
                        heli = HeliCarkas.Parts[HeliPartId.Cabine].RewardHeli;
                        heli.Name.LogEditor(Color.white);
                        heli.Parts[HeliPartId].ToString().LogEditor(Color.white);
                        "Set".LogEditor(Color.white);
                    }
                }

                break;

            case SlotTypeId.Vip:
                $"Vip getted by {name}".LogEditor(Color.green);

                // Prefers a VIP helicopter not yet in VipDetails, else any VIP one. It is recorded
                // so other VIP slots avoid it, and it gets -1 as its last palette on first use.
                var vipHeli =
                    _gameData.HeliPartsData.Where(p =>
                            !_phaseController.VipDetails.Where(details => p == details).ToList().Any() &&
                            p.IsVipHelicopter)
                        .ToList()
                        .GetRandomItem();

                if (vipHeli == null)
                {
                    ("temp == null IN " + name).LogEditor(Color.yellow);
                    vipHeli = _gameData.HeliPartsData.Where(p => p.IsVipHelicopter).ToList().GetRandomItem();
                }

                heli = vipHeli;

                heli.ToString().LogEditor(Color.cyan);

                _phaseController.VipDetails.Add(vipHeli);

                if (!_phaseController.VipDetailPalletes.ContainsKey(heli))
                {
                    _phaseController.VipDetailPalletes.Add(vipHeli, -1);
                }

                break;

            case SlotTypeId.NextDetail:
                // Takes the first helicopter in data order whose count for this part is below its
                // palette count; if none qualifies, the base pick is kept.
                foreach (var h in _gameData.HeliPartsData)
                {
                    foreach (var part in h.Parts)
                    {
                        if (part.Key == HeliPartId && part.Value < h.PalletesCount)
                        {
                            return h;
                        }
                    }
                }

                break;
        }

        return heli;
    }

    private string GeneratePath(string heliName, string part) => "HeliParts/" + heliName + "/" + part;

    #region ITutorialObject

    public TutorObjectType Type => TutorObjectType.Drag;

    public void ShowTutorial(float holdTime)
    {
        if (_currentHeliPart != null)
        {
            // The part gets 90% of the hold time, e.g. 1.8 s of 2 s.
            _currentHeliPart.ShowTutorial(holdTime * 0.9f);
        }
    }

    public void HideTutorial()
    {
        if (_currentHeliPart != null)
        {
            _currentHeliPart.HideTutorial();
        }
    }

    public Vector3 Position => transform.position;

    #endregion
}
