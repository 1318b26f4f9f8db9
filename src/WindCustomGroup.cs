/*
 * A group of visual variants: GenerateVariant picks one and returns its index, and SetVariant
 * applies a stored index. Here both do nothing, and 0 is returned.
 */
using UnityEngine;

public class WindCustomGroup : MonoBehaviour
{
    public virtual int GenerateVariant()
    {
        return 0;
    }

    public virtual void SetVariant(int number)
    {
    }
}
