/*
 * Holds one DragItem reference, set from outside.
 */
using UnityEngine;

public class ItemSlot : MonoBehaviour
{
    public DragItem DragItem;
}
