/*
 * Base for drop targets; Compare decides whether an item id fits.
 */
using UnityEngine;

public abstract class AbstractDragAndDropTarget<T> : MonoBehaviour
{
    public abstract bool Compare(T id);
}
