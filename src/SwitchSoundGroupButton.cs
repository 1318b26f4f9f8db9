/*
 * Toggle button for one or more sound groups. Pressing it flips each listed group's state in
 * SoundManager. The on and off visuals are refreshed on Awake and after each press.
 */
using System.Collections.Generic;
using SoundsFramework;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

public class SwitchSoundGroupButton : AbstractButton
{
    [Inject] private readonly SoundManager _soundManager;

    [FormerlySerializedAs("groups")]
    [SerializeField]
    private List<SoundGroup> _groups = new List<SoundGroup>();

    [FormerlySerializedAs("activatedSprite")]
    [SerializeField]
    private List<GameObject> _activatedSprite = new List<GameObject>();

    [FormerlySerializedAs("deactivatedSprite")]
    [SerializeField]
    private List<GameObject> _deactivatedSprite = new List<GameObject>();

    protected override void Awake()
    {
        base.Awake();

        Refresh();
    }

    protected override void ButtonAction()
    {
        // Each group is flipped on its own, so groups that start in different states stay
        // different.
        _groups.ForEach(a => _soundManager.SwitchSoundGroupState(a));

        Refresh();
    }

    private void Refresh()
    {
        // With no groups configured, the visuals are left exactly as they were.
        if (_groups.IsNullOrEmpty())
        {
            return;
        }

        // Only the first group decides which visuals show; for example, with music on and voice
        // off, the activated visuals show.
        var state = _soundManager.GetSoundGroupState(_groups[0]);

        _activatedSprite.ForEach(a => a.SetActive(state));
        _deactivatedSprite.ForEach(a => a.SetActive(!state));
    }
}
