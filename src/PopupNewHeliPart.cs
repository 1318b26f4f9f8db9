/*
 * A window popup that shows a single newly won helicopter part. Zenject injects the part id, the
 * reward data and the palette. On show, the part prefab is loaded from Resources into the window,
 * given the palette and raised 0.65 units. Music-tagged sounds are faded to silence during the
 * congratulation sound, and its completion callback brings them back to full volume.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

public class PopupNewHeliPart : PopupScreenWindow
{
    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly GameData _gameData;
    [Inject] private readonly SoundManager _soundManager;
    private RewardHeliJson _heliJson;
    private int _currentPallete;
    private HeliPartId _heliPart;

    protected override void OnShow(System.Action callback)
    {
        base.OnShow(callback);
        ShowNewHeliPart();
        ChangeSoundVolume(0);
        _soundManager.PlaySfx("s_popupGrats", "", () =>
        {
            ChangeSoundVolume(1);
        }, false);
    }
    
    private void ChangeSoundVolume(float volume)
    {
        _soundManager.ChangeSoundVolume(SoundKeyType.tag, SoundManager.MusicTag, volume, 0.2f);
    }
    
    /// <summary>
    /// Runs at injection, so the three fields are set before OnShow builds the part.
    /// </summary>
    [Inject]
    private void SetHeliPartId(HeliPartId newHeliPart, RewardHeliJson newHeliJson, int newPallete)
    {
        _heliJson = newHeliJson;
        _currentPallete = newPallete;
        _heliPart = newHeliPart;
    }

    private void ShowNewHeliPart()
    {
        ShowOneHeliPart(_heliJson, _heliPart, _currentPallete);
    }

    private void ShowOneHeliPart(RewardHeliJson heli, HeliPartId partId, int pallete)
    {
        var part = UnityEngine.Object.Instantiate(Resources.Load<HeliPart>(GeneratePath(heli.Name, partId.ToString())),
            _window);
        part.Custom.SetPallete(pallete);
        // The part sits directly under the window rather than on a heli node, so its position is
        // set by hand, 0.65 above the window's centre.
        part.transform.localPosition = new Vector3(0, 0.65f, 0);
        part.gameObject.SetLayerRecursively("Popups");
        part.SetColliderState(false);
    }

    private string GeneratePath(string heliName, string part)
    {
        return "HeliParts/" + heliName + "/" + part;
    }
}
