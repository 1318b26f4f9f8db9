/*
 * Builds a helicopter from part prefabs placed under fixed mount transforms, keeps the chosen
 * parts and palettes in the current heli data held by the cycle controller, and animates rotor
 * spin-up with sound. Awake seeds the Parts map, and LoadDetails then fills it from stored
 * resource paths and palettes. StartRotate runs a roughly four-second eased spin-up whose tail
 * rotor tween calls RotateLoop on completion, which switches to constant loops. SetDetail swaps a
 * single part at runtime and writes its resource path and palette back to the heli data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Zenject;

public class PlayerHeli : MonoBehaviour
{
    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly SoundManager _soundManager;
    [InjectOptional] private readonly GarageWeldEffect _weldEffect;
    [SerializeField]private  Transform _nodeCabine;
    [SerializeField]private  Transform _nodeNose;
    [SerializeField]private  Transform _nodeTail;
    [SerializeField]private  Transform _nodeRoof;
    [SerializeField] private Transform _nodeChassis;
    [SerializeField] private SpriteRenderer _mainRotorWind;
    [SerializeField] private List<Transform> _branchPoints;
    [SerializeField] private HeliDirt _heliDirt;
    private float _rotorSpeed = 0.3f;
    private float _derivativeDelay = 4;
    public Dictionary<HeliPartId, HeliPart> Parts = new Dictionary<HeliPartId, HeliPart>();
    public List<Transform> BranchPoints => _branchPoints;
    public HeliDirt HeliDirt => _heliDirt;

    public void Awake()
    {
        StringExtensions.LogEditor(Parts.ToString());
        // When the map is empty, every HeliPartId value is added with a null part, so Parts has a
        // key for each id before any part loads.
        if (Parts.Count == 0)
        {
            foreach (var part in (HeliPartId[]) System.Enum.GetValues(typeof(HeliPartId)))
            {
                Parts.Add(part, null);
            }
        }
    }

    public void LoadDetails()
    {
        // Cabine, Nose and Tail come from paths stored in the current heli data, while Roof and
        // Chassis always load from fixed resource paths.
        Parts[HeliPartId.Cabine] = Instantiate(Resources.Load<HeliPart>(_cycleController.CurrentHeli.Parts[HeliPartId.Cabine]), _nodeCabine);
        Parts[HeliPartId.Nose] = Instantiate(Resources.Load<HeliPart>(_cycleController.CurrentHeli.Parts[HeliPartId.Nose]), _nodeNose);
        Parts[HeliPartId.Tail] = Instantiate(Resources.Load<HeliPart>(_cycleController.CurrentHeli.Parts[HeliPartId.Tail]), _nodeTail);
        Parts[HeliPartId.Roof] = Instantiate(Resources.Load<HeliPart>("HeliParts/Roofs/Roof"), _nodeRoof);
        Parts[HeliPartId.Chassis] = Instantiate(Resources.Load<HeliPart>("HeliParts/Chassis/Chassis"), _nodeChassis);
        foreach (var part in Parts)
        {
            part.Value.SetColliderState(false);
            // Roof and Chassis get no palette, matching SetDetail, which writes no palette for
            // them either.
            if (part.Key != HeliPartId.Roof && part.Key != HeliPartId.Chassis)
            {
                part.Value.Custom.SetPallete(_cycleController.CurrentHeli.Palletes[part.Key]);
            }
        }
    }

    public void StartRotate()
    {
        _mainRotorWind.gameObject.SetActive(true);
        Parts[HeliPartId.Tail].RotorWind?.gameObject.SetActive(true);
        StartCoroutine(PlayStartHeliSound());
        // Fades the main wind alpha from 0 to 0.5 over 3 seconds with InQuint easing, keeping its
        // RGB.
        DOTween.To(() => 0f, (a) => _mainRotorWind.color = new Color(_mainRotorWind.color.r, _mainRotorWind.color.g, _mainRotorWind.color.b, a), 0.5f, 3).SetEase(Ease.InQuint);
        // Three full turns (1080 degrees) over _derivativeDelay, which is 4 seconds, easing in so
        // the rotor starts slowly and speeds up.
        _mainRotorWind.transform.DOLocalRotate(Vector3.forward * 1080, _derivativeDelay, RotateMode.FastBeyond360).SetEase(Ease.InQuint);
        // The tail wind spins one turn every 0.4 seconds with no end, and this tween's target is
        // the transform.
        Parts[HeliPartId.Tail].RotorWind.transform.DOLocalRotate(Vector3.forward * 360, 0.4f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
        // The tail rotor's spin-up ends at 4 seconds, the same moment as the main wind's, and then
        // hands over to RotateLoop.
        Parts[HeliPartId.Tail].Rotor.DOLocalRotate(Vector3.forward * 1080, _derivativeDelay, RotateMode.FastBeyond360).SetEase(Ease.InQuint).OnComplete(RotateLoop);
        // The renderer is captured so the fade tween can use it as its SetTarget, which lets
        // RotateLoop's DOKill find it.
        var tailRotorWind = Parts[HeliPartId.Tail].RotorWind;
        // The tail wind fades in over 6 s (4 × 1.5), slower than the main wind's 3 s; RotateLoop
        // cuts the fade short at 4 s.
        DOTween.To(() => 0f, (a) => tailRotorWind.color = new Color(tailRotorWind.color.r, tailRotorWind.color.g, tailRotorWind.color.b, a), 0.5f, _derivativeDelay * 1.5f).SetEase(Ease.InQuint).SetTarget(tailRotorWind);
    }

    private IEnumerator PlayStartHeliSound()
    {
        // Within the spin-up, the sound starts at 2 seconds, its volume goes from 0 toward 1 with
        // a 2.5 argument, and a stop with a 3 argument is called at 4.5 seconds.
        yield return new WaitForSeconds(2);
        _soundManager.PlaySfx("s_heli_fly_weak", "", null, true, false);
        _soundManager.ChangeSoundVolume(SoundKeyType.key,"s_heli_fly_weak",0,0);
        _soundManager.ChangeSoundVolume(SoundKeyType.key,"s_heli_fly_weak",1,2.5f);
        yield return new WaitForSeconds(2.5f);
        _soundManager.StopSound(SoundKeyType.key,"s_heli_fly_weak", 3f);
    }

    public void RotateLoop()
    {
        _mainRotorWind.gameObject.SetActive(true);
        _mainRotorWind.color = new Color(_mainRotorWind.color.r, _mainRotorWind.color.g, _mainRotorWind.color.b, 0.5f);
        Parts[HeliPartId.Tail].RotorWind.gameObject.SetActive(true);
        // This kills tweens targeted at the renderer, which ends the unfinished alpha fade. The
        // 0.4 second spin loop targets the transform, so it keeps running.
        Parts[HeliPartId.Tail].RotorWind.DOKill();
        Parts[HeliPartId.Tail].RotorWind.color = new Color(Parts[HeliPartId.Tail].RotorWind.color.r, Parts[HeliPartId.Tail].RotorWind.color.g, Parts[HeliPartId.Tail].RotorWind.color.b, 0.5f);
        // After spin-up, the main wind and tail rotor each loop one turn every _rotorSpeed, which
        // is 0.3 seconds.
        _mainRotorWind.transform.DOLocalRotate(Vector3.forward * 360, _rotorSpeed, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
        Parts[HeliPartId.Tail].Rotor.DOLocalRotate(Vector3.forward * 360, _rotorSpeed, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
    }

    /// <summary>
    /// Maps a part id to its mount transform and returns null for any id not listed.
    /// </summary>
    public Transform GetDetailNode(HeliPartId partId)
    {
        switch (partId)
        {
            case HeliPartId.Cabine:
                return _nodeCabine;
            case HeliPartId.Chassis:
                return _nodeChassis;
            case HeliPartId.Nose:
                return _nodeNose;
            case HeliPartId.Roof:
                return _nodeRoof;
            case HeliPartId.Tail:
                return _nodeTail;
            default:
                return null;
        }
    }
        
    public void SetDetail(HeliPart heliPart)
    {
        // Only the first child of the mount is destroyed, and Unity defers that destruction to the
        // end of the frame.
        if (GetDetailNode(heliPart.HeliPartId).childCount > 0)
        {
            Destroy(GetDetailNode(heliPart.HeliPartId).GetChild(0).gameObject);
        }

        // SetParent keeps the world position by default, so the part stays where it was until
        // SetZero moves it onto the mount.
        heliPart.transform.SetParent(GetDetailNode(heliPart.HeliPartId));
        _soundManager.PlaySfx("s_heliAssemble_partInstalled", "", null, false, false);
        StartCoroutine(SetZero(heliPart));
        // Writes the part's resource path back so the next LoadDetails rebuilds this choice.
        _cycleController.CurrentHeli.Parts[heliPart.HeliPartId] = heliPart.ResourcePath;
        Parts[heliPart.HeliPartId] = heliPart;
        if (heliPart.HeliPartId != HeliPartId.Roof && heliPart.HeliPartId != HeliPartId.Chassis)
        {
            _cycleController.CurrentHeli.Palletes[heliPart.HeliPartId] = heliPart.Custom.CurrentPallete;
            StringExtensions.LogEditor($"Set pallete: {heliPart.HeliPartId} #{heliPart.Custom.CurrentPallete}",
                Color.yellow);
        }
        StartCoroutine(SetEffect(heliPart));
    }

    IEnumerator SetEffect(HeliPart heliPart)
    {
        yield return new WaitForSeconds(0.1f);
        
        // The weld effect is optional injection, so it may be absent. Chassis never gets it, and
        // the others trace the world positions of their contour points.
        if (_weldEffect != null && heliPart.HeliPartId != HeliPartId.Chassis)
        {
            _weldEffect.MoveByPath(heliPart.Custom.ContourPath.Select((a=>a.position)).ToArray());
        }
    }

    IEnumerator SetZero(HeliPart heliPart)
    {
        // The zeroing waits until the end of the frame, after the reparenting done in SetDetail.
        yield return new WaitForEndOfFrame();
        heliPart.transform.localPosition = Vector3.zero;
    }
}
