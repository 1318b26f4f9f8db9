/*
 * Storm obstacle. Init hides the fog, the flash and the lightning bolt and keeps the helicopter.
 * Execute starts looping rain, fades its volume from 0 to 0.4 and fades the fog in. When the
 * player enters the trigger, the helicopter gets dirt and a contusion, and a coroutine flickers
 * the full-screen flash around a short bolt. The coroutine then moves the cabin particles onto the
 * helicopter with a sparks sound, and a second later stops the rain and fades the fog out.
 */
using System.Collections;
using UnityEngine;
using Zenject;

public class LightingObstacle : SimpleObstacle
{
    [Inject] private readonly SoundManager _soundManager;
    [SerializeField] private GameObject _lightingStroke;
    [SerializeField] private SpriteRenderer _fog;
    [SerializeField] private GameObject _flashFullScreen;

    [SerializeField] private ParticleSystem _particleCabine;
    [SerializeField] private ParticleSystem _particleNose;
    [SerializeField] private ParticleSystem _particleTail;

    private HeliFlying _heli;

    public override void Init(HeliFlying heli)
    {
        _fog.SetAlpha(0f, 0f);
        _heli = heli;
        _flashFullScreen.SetActive(false);
        _lightingStroke.SetActive(false);
    }

    public override void Execute()
    {
        _soundManager.PlaySfx("s_simpleObstacle_storm_rain", "", null, true, false);
        _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_simpleObstacle_storm_rain", 0, 0);
        _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_simpleObstacle_storm_rain", .4f, 2.5f);
        _fog.SetAlpha(1, 1);
    }
    
    /// <summary>
    /// Needs Init to have run first, because both this handler and Stroke use _heli.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;
        
        _heli.PlayerHeli.HeliDirt.ShowDirt(6);
        StartCoroutine(Stroke());
    }

    private IEnumerator Stroke()
    {
        _soundManager.PlaySfx("s_simpleObstacle_storm_lightning", "", null, false, false);
        _heli.HeliContusion(1f);
        // Timeline: one 0.05 s flash, then the bolt appears and stays 0.4 s while the flash blinks
        // three more times; the whole sequence takes 0.5 s.
        _flashFullScreen.SetActive(true);
        yield return new WaitForSeconds(.05f);
        _flashFullScreen.SetActive(false);
        yield return new WaitForSeconds(.05f);
        _lightingStroke.SetActive(true);
        yield return new WaitForSeconds(.1f);
        _flashFullScreen.SetActive(true);
        yield return new WaitForSeconds(.05f);
        _flashFullScreen.SetActive(false);
        yield return new WaitForSeconds(.05f);
        _flashFullScreen.SetActive(true);
        yield return new WaitForSeconds(.05f);
        _flashFullScreen.SetActive(false);
        yield return new WaitForSeconds(.05f);
        _flashFullScreen.SetActive(true);
        yield return new WaitForSeconds(.05f);
        _flashFullScreen.SetActive(false);
        yield return new WaitForSeconds(.05f);
        _lightingStroke.SetActive(false);
        
        // Reparenting at local zero makes the cabin particles travel with the helicopter instead
        // of staying with this obstacle.
        _particleCabine.transform.SetParent(_heli.transform);
        _particleCabine.transform.localPosition = Vector3.zero;
        SetParticleMesh();
        
        _particleCabine.Play();
        // Sparks loop at 0.3 volume; WiresActionObstacle stops this same sound key when its wires
        // are fixed.
        _soundManager.PlaySfx("s_sparkles", "", null, true, false);
        _soundManager.ChangeSoundVolume(SoundKeyType.key, "s_sparkles", .3f, 0f);
        
        yield return new WaitForSeconds(1f);
        _soundManager.StopSound(SoundKeyType.key, "s_simpleObstacle_storm_rain", 1.5f);
        _fog.SetAlpha(0f, 1);
    }

    /// <summary>
    /// Points the emission shape of each system at the base mesh renderer of the matching
    /// helicopter part, so particles come off the real cabin, nose and tail; only the cabin system
    /// is played.
    /// </summary>
    private void SetParticleMesh()
    {
        var shape = _particleCabine.shape;
        shape.meshRenderer = _heli.PlayerHeli.Parts[HeliPartId.Cabine].Custom.BaseMeshRenderer;
        
        shape = _particleNose.shape;
        shape.meshRenderer = _heli.PlayerHeli.Parts[HeliPartId.Nose].Custom.BaseMeshRenderer;
        
        shape = _particleTail.shape;
        shape.meshRenderer = _heli.PlayerHeli.Parts[HeliPartId.Tail].Custom.BaseMeshRenderer;
    }
}
