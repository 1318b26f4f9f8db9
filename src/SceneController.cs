/*
 * Per-type static instance for a scene object. The first component to awaken claims Instance,
 * later duplicates destroy their own game object, and the holder clears Instance on destroy.
 * Without DontDestroyOnLoad, its lifetime follows the scene.
 */
using UnityEngine;

public class SceneController<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; } = null;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            Instance = this as T;
        }

        // Only the component that claimed Instance reaches OnAwake.
        OnAwake();
    }

    private void OnDestroy()
    {
        // A second instance destroyed in Awake leaves the first one in place.
        if (Instance == this)
        {
            Instance = null;
            OnReleaseResource();
        }
    }

    protected virtual void OnAwake() { }

    protected virtual void OnReleaseResource() { }
}
