/*
 * Runs a foam layer that is cleaned in two stages. Sponge damage lowers life and raises the sprite
 * alpha. SetMeshes shapes four particle systems and starts a loop that, every 0.5 s, replays
 * stopped systems and caps their particles by the life lost. At zero life the sponge stage stops
 * the loop and the particles, requests the next phase after 0.3 s, refills life after 1 s and
 * changes FixingToolId. From then on water damage goes to Washing, which ends the phase once few
 * particles remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class FoamHeliCooper : BaseBreakable
{
    [SerializeField]
    private float _maxlifePoints;
    [SerializeField]
    private List<SVGImporter.SVGRenderer> _sprite;
    [SerializeField]
    private ParticleSystem _cabine;

    [SerializeField]
    private ParticleSystem _nose;

    [SerializeField]
    private ParticleSystem _roof;

    [SerializeField]
    private ParticleSystem _tail;
    private int _maxParticles = 150;

    /// <summary>
    /// Needs at least four renderers, in cabin, nose, roof, tail order. Each ShapeModule is a view
    /// that writes straight to its system, so reusing the local is fine.
    /// </summary>
    public void SetMeshes(List<MeshRenderer> meshes)
    {
        ParticleSystem.ShapeModule shape = _cabine.shape;
        shape.meshRenderer = meshes[0];
        shape = _nose.shape;
        shape.meshRenderer = meshes[1];
        shape = _roof.shape;
        shape.meshRenderer = meshes[2];
        shape = _tail.shape;
        shape.meshRenderer = meshes[3];
        FoamSpawner();
    }

    public void SetCollider(BoxCollider boxCollider)
    {
        _cabine.trigger.SetCollider(0, boxCollider);
        _nose.trigger.SetCollider(0, boxCollider);
        _roof.trigger.SetCollider(0, boxCollider);
        _tail.trigger.SetCollider(0, boxCollider);
    }

    protected override void Awake()
    {
        base.Awake();
        SetState(BreakState.Clear);
        IsFreeze = true;
        CurrentLifePoints = _maxlifePoints;
    }

    public override void Damage(float damagePoints)
    {
        if (FixingToolId == ToolId.WashSponge)
        {
            AddSoap(damagePoints);
        }
        else if (FixingToolId == ToolId.Kercher)
        {
            Washing(damagePoints);
        }
    }

    private void FoamSpawner()
    {
        Play(_cabine);
        Play(_nose);
        Play(_roof);
        Play(_tail);

        // The cap is the lost share of life times 150: with a max of 10 and current life of 4, 0.6
        // × 150 = 90, and at full life the cap is 0.
        _cabine.maxParticles = (int)((_maxlifePoints - CurrentLifePoints) / _maxlifePoints * _maxParticles);
        _nose.maxParticles = (int)((_maxlifePoints - CurrentLifePoints) / _maxlifePoints * _maxParticles);
        _roof.maxParticles = (int)((_maxlifePoints - CurrentLifePoints) / _maxlifePoints * _maxParticles);
        _tail.maxParticles = (int)((_maxlifePoints - CurrentLifePoints) / _maxlifePoints * _maxParticles);

        Invoke(nameof(FoamSpawner), 0.5f);
    }

    private void Play(ParticleSystem ps)
    {
        // Running systems are skipped so that the 0.5 s loop doesn't restart them on each tick;
        // the 30 s lifetime keeps foam visible well after emission.
        if (ps.isPlaying)
        {
            return;
        }
        ParticleSystem.MainModule main = ps.main;
        main.startLifetime = 30f;
        ps.Play();
    }

    private void AddSoap(float soapPower)
    {
        "AddSoap".LogEditor(Color.yellow);
        if (CurrentLifePoints > 0)
        {
            CurrentLifePoints -= soapPower;
            foreach (SVGImporter.SVGRenderer renderer in _sprite)
            {
                renderer.color = new Color(renderer.color.r, renderer.color.g, renderer.color.b, (_maxlifePoints - CurrentLifePoints) / _maxlifePoints);
            }
        }
        else
        {
            "AND".LogEditor(Color.red);
            // The spawner would play the systems again within 0.5 s.
            CancelInvoke(nameof(FoamSpawner));
            _cabine.Stop();
            _nose.Stop();
            _roof.Stop();
            _tail.Stop();
            Invoke(nameof(End), 0.3f);
            Invoke(nameof(RestoreLifePoints), 1f);
            // Later Damage calls now go to Washing instead of AddSoap.
            FixingToolId = ToolId.Kercher;
        }
    }

    private void RestoreLifePoints()
    {
        CurrentLifePoints = _maxlifePoints;
    }

    private void Washing(float waterPower)
    {
        // Water gets the negative live share of 600 particles: for example, 300 particles alive
        // gives -0.5.
        int particleCount = _cabine.particleCount + _nose.particleCount + _roof.particleCount + _tail.particleCount;
        (FixingController as HeliWashController).Water.Damage(-(float)particleCount / (_maxParticles * 4));
        (-(float)particleCount / (_maxParticles * 4)).ToString().LogEditor(Color.blue);
        // The phase ends only at 10 or fewer particles; zero life and a disabled collider then
        // stop further hits.
        if (particleCount > 10)
        {
            return;
        }

        CurrentLifePoints = 0;
        SetColliderState(false);
        (FixingController as HeliWashController).EndPhase();
    }

    private void End()
    {
        (FixingController as HeliWashController).NextPhase();
    }
}
