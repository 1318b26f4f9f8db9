/*
 * A tree obstacle that plays a sound and attaches a fresh copy of the branch prefab at each of the
 * helicopter's branch points whenever a collider enters.
 */
using UnityEngine;
using Zenject;

public class TreeObstacle : SimpleObstacle
{
    [Inject] private readonly SoundManager _soundManager;


    private HeliFlying _heli;

    [SerializeField]
    private Transform _branch;

    public override void Init(HeliFlying heliFlying)
    {
        _heli = heliFlying;
    }

    /// <summary>
    /// No tag check: any entering collider adds branches, each entry adds more copies, and Init
    /// must have set _heli first.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        _soundManager.PlaySfx("s_simpleObstacle_tree");
        foreach (var point in _heli.PlayerHeli.BranchPoints)
        {
            Transform newBranch = Instantiate(_branch, point);
            newBranch.localPosition = Vector3.zero;
            newBranch.localEulerAngles = Vector3.zero;
        }
    }
}
