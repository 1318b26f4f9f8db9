/*
 * A window popup that previews a locked helicopter. Zenject injects the reward data and the
 * palette. On show, each part listed in the reward's Parts is loaded from Resources and placed on
 * the matching node of the player heli, followed by the standard roof and chassis. Every instance
 * is moved to its node's origin, put on the "Popups" layer and has its colliders turned off.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

public class PopupLockedHeliPart : PopupScreenWindow
{
    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly GameData _gameData;
    private RewardHeliJson _heliJson;
    [SerializeField] private PlayerHeli _playerHeli;
    private int _currentPallete;

    protected override void OnShow(System.Action callback)
    {
        base.OnShow(callback);
        ShowLockedHeliParts();
    }

    /// <summary>
    /// Zenject method injection fills the reward and palette that ShowLockedHeliParts reads, so
    /// injection has to happen before OnShow.
    /// </summary>
    [Inject]
    private void SetHeliPartId(HeliPartId newHeliPart, RewardHeliJson newHeliJson, int newPallete)
    {
        _heliJson = newHeliJson;
        _currentPallete = newPallete;
    }

    private void ShowLockedHeliParts()
    {
        // Parts is filled by RewardHeliJson.Init, so a reward that has not been initialised shows
        // only the roof and chassis.
        foreach (var keyPairValue in _heliJson.Parts)
            ShowOneHeliPart(_heliJson, keyPairValue.Key, _currentPallete);
        // The roof and chassis come from fixed paths and keep their prefab palette, since
        // SetPallete is not called on them.
        ShowMinorParts("HeliParts/Roofs/Roof", HeliPartId.Roof);
        ShowMinorParts("HeliParts/Chassis/Chassis", HeliPartId.Chassis);
    }

    private void ShowOneHeliPart(RewardHeliJson heli, HeliPartId partId, int pallete)
    {
        var part = UnityEngine.Object.Instantiate(Resources.Load<HeliPart>(GeneratePath(heli.Name, partId.ToString())),
            _playerHeli.GetDetailNode(partId));
        part.Custom.SetPallete(pallete);
        part.transform.localPosition = Vector3.zero;
        part.gameObject.SetLayerRecursively("Popups");
        part.SetColliderState(false);
    }

    private void ShowMinorParts(string path, HeliPartId partId)
    {
        var part = Instantiate(Resources.Load<HeliPart>(path),
            _playerHeli.GetDetailNode(partId));
        part.transform.localPosition = Vector3.zero;
        part.gameObject.SetLayerRecursively("Popups");
        part.SetColliderState(false);
    }

    private string GeneratePath(string heliName, string part)
    {
        // For example, a heli named Name and the part Nose give "HeliParts/Name/Nose".
        return "HeliParts/" + heliName + "/" + part;
    }
}
