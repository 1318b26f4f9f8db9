/*
 * Abstract base for obstacles; each one must implement Execute to start its behavior.
 */
using UnityEngine;

public abstract class IObstacle : MonoBehaviour
{
    public abstract void Execute();
}
