using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a serialized action list but no logic of its own.
/// </summary>
public class Cycle : MonoBehaviour
{
    [SerializeField] private List<BaseGameAction> _baseGameActions;

    // Start is called before the first frame update
    private void Start()
    {
        
    }

    // Update is called once per frame
    private void Update()
    {
        
    }
}
