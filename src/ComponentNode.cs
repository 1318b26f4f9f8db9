/*
 * Socket point for one component type; it counts as free while nothing is parented under it.
 */
using UnityEngine;

public class ComponentNode : MonoBehaviour
{
    [SerializeField] private ComponentId _componentId;
    public bool IsContainBreakComponent;
    public bool IsFree => transform.childCount == 0;

    public ComponentId Type
    {
        get => _componentId;
        set => _componentId = value;
    }
}
