/*
 * A storm zone. Init hides the sky overlay and stops the particles. When the Player-tagged
 * collider enters, it starts a looping rain sound that fades up to 0.4, shows the sky, shakes the
 * helicopter for 2 s and dirties it for 6 s. On exit the rain fades out over 1.5 s and the sky is
 * hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class StormObstacle : SimpleObstacle
{
    [Inject] private readonly SoundManager _soundManager;

    [SerializeField]
    private SpriteRenderer _sky;

    [SerializeField]
    private List<ParticleSystem> _particles;

    private HeliFlying _heli;

    public override void Init(HeliFlying heli)
    {
        _sky.SetAlpha(0, 0);
        // Init must run before any trigger, because OnTriggerEnter uses _heli.
        _heli = heli;

        foreach (var particle in _particles)
        {
            particle.Stop();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }

        _soundManager.PlaySfx("s_simpleObstacle_storm_rain", "", null, true);
        _soundManager.ChangeSoundVolume(SoundKeyType.key,"s_simpleObstacle_storm_rain",0f,0f);
        _soundManager.ChangeSoundVolume(SoundKeyType.key,"s_simpleObstacle_storm_rain",0.4f,2.5f);

        _sky.SetAlpha(1, 1);
        _heli.HeliContusion(2f);
        _heli.PlayerHeli.HeliDirt.ShowDirt(6f);
    }

    private void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player"))
        {
            return;
        }
        
        _soundManager.StopSound(SoundKeyType.key,"s_simpleObstacle_storm_rain",1.5f);
        _sky.SetAlpha(0, 1);
    }
}
