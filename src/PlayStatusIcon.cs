/*
 * Tags an icon with an inspector-set friend type, which callers read through PlayStatus.
 */
using UnityEngine;

public class PlayStatusIcon : MonoBehaviour
{
    [SerializeField] private FriendTypeId _type;

    public FriendTypeId PlayStatus => _type;
}
