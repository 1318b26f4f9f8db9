/*
 * Shows an appliance either cleaned or broken when its scene starts, depending on whether the
 * cycle's MiniGame action is Finished. Subclasses can override either state and add effects after
 * calling the base.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

public class BaseAppliance : MonoBehaviour
{
    #region Injects

    [Inject] private readonly CycleController _cycleController;
    [Inject] private readonly SoundManager _soundManager;

    #endregion

    [SerializeField] protected GameObject CleanState;
    
    [SerializeField] protected GameObject BreakState;

    [SerializeField] protected List<ParticleSystem> MuddParticles = new List<ParticleSystem>();

    [SerializeField] protected List<ParticleSystem> CleanParticles = new List<ParticleSystem>();

    // Start is called before the first frame update
    void Start()
    {
        // The state is read once at Start, so a later change to the MiniGame action does not
        // switch the visuals.
        if (_cycleController.GameCycle[GameActionId.MiniGame].State == ActionState.Finished)
            ShowCleanState();
        else
            ShowBreakState();
    }

    protected virtual void ShowCleanState()
    {
        CleanState.SetActive(true);
        BreakState.SetActive(false);
        CleanParticles.ForEach(particle => particle.Play());
        // Only the clean state plays a sound; the broken state is silent.
        _soundManager.PlaySfx("s_cleanEffect");
    }
    
    
    protected virtual void ShowBreakState()
    {
        CleanState.SetActive(false);
        BreakState.SetActive(true);
        MuddParticles.ForEach(particle => particle.Play());
    }

}
