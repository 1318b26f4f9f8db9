/*
 * Empty MonoBehaviour giving the tutorial pointer prefab its component type.
 */
using UnityEngine;

public class TutorialFinger : MonoBehaviour
{
    
    private void Start()
    {
        
    }

    private void Update()
    {
        
    }
}
