/*
 * Persistent per-type singleton. Instance creates a "~"-named game object with the component on
 * first access, Awake keeps the first instance across scene loads and destroys duplicates, and any
 * destruction sets a flag that stops further creation.
 */
using UnityEngine;
using Zenject;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    [Inject(Optional = true)]
    protected readonly DiContainer _diContainer;

    private static T _instance = null;
    private static bool _isDestroyed = false;

    public static T Instance
    {
        get
        {
            // Once _isDestroyed is set, access returns the current field value instead of spawning
            // a new object.
            if ( (_instance == null) && ! _isDestroyed) {
                GameObject obj = new GameObject( "~" + typeof(T).Name );
                // AddComponent runs Awake at once, and Awake assigns _instance to this same
                // component.
                _instance = obj.AddComponent<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if ( (_instance != null) && _instance != this) {
            Destroy(gameObject);
            return;
        }
        else {
            _instance = this as T;
        }

        DontDestroyOnLoad( this.gameObject );
        OnAwake();
    }

    protected virtual void OnDestroy()
    {
        _isDestroyed = true;
        OnReleaseResource();
    }

    protected virtual void OnAwake() { }

    protected virtual void OnReleaseResource() { }

    /// <summary>
    /// Returns null when the instance is not of subtype A.
    /// </summary>
    public static A GetInstanceAs<A>() where A : T => Instance as A;
}
