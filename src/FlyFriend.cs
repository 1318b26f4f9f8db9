/*
 * Holds the inspector-assigned references for one friend character: its id, hand, hand IK target,
 * weapon position and animator. It exposes them read-only to other code.
 */
using UnityEngine;

public class FlyFriend : MonoBehaviour
{
    [SerializeField] private Transform _handIk;
    [SerializeField] private FixiFriendId _fiendId;
    [SerializeField] private Transform _hand;
    [SerializeField] private Transform _weaponPosition;
    [SerializeField] private Animator _animator;

    public FixiFriendId FriendId => _fiendId;
    
    public Transform Hand => _hand;
    
    public Transform WeaponPosition => _weaponPosition;

    public Animator Animator => _animator;
    
    public Transform HandIk => _handIk;
}
