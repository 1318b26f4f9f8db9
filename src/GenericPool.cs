using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

/// <summary>
/// A pool of copies of one prefab under a parent. Copies are made through the container, so their
/// [Inject] fields are filled; a free copy is inactive, a copy in use is active.
/// </summary>
public class GenericPool<T> where T : Component
{
    private readonly DiContainer _diContainer;
    private readonly GameObject _prefab;
    private readonly Transform _parent;

    private readonly List<T> _allObjects = new List<T>();
    private readonly List<T> _freeObjects = new List<T>();

    /// <summary>
    /// Made by the container: the prefab, the number of copies made at once and their parent come
    /// as extra arguments.
    /// </summary>
    public GenericPool(DiContainer diContainer, GameObject prefab, int initialCount, Transform parent)
    {
        _diContainer = diContainer;
        _prefab = prefab;
        _parent = parent;

        if (_prefab == null)
        {
            Debug.LogErrorFormat("GenericPool<{0}>: no prefab given", typeof(T).Name);
            return;
        }

        for (var i = 0; i < initialCount; i++)
        {
            _freeObjects.Add(CreateObject());
        }
    }

    /// <summary>
    /// A free copy, activated; a new copy is made when none is free. Null only without a prefab.
    /// </summary>
    public T GetObjectFromPool()
    {
        T poolObject;
        if (_freeObjects.Count > 0)
        {
            poolObject = _freeObjects[_freeObjects.Count - 1];
            _freeObjects.RemoveAt(_freeObjects.Count - 1);
        }
        else
        {
            if (_prefab == null)
            {
                return null;
            }
            poolObject = CreateObject();
        }

        poolObject.gameObject.SetActive(true);
        return poolObject;
    }

    /// <summary>
    /// Deactivates the copy and makes it free again. Releasing a free copy does nothing.
    /// </summary>
    public void ReleaseObject(T poolObject)
    {
        if (!IsObjectExistInPool(poolObject) || _freeObjects.Contains(poolObject))
        {
            return;
        }

        poolObject.gameObject.SetActive(false);
        _freeObjects.Add(poolObject);
    }

    /// <summary>
    /// Whether this pool made the object.
    /// </summary>
    public bool IsObjectExistInPool(T poolObject)
    {
        return poolObject != null && _allObjects.Contains(poolObject);
    }

    /// <summary>
    /// The copies in use, as a new list.
    /// </summary>
    public List<T> GetAllActiveObjects()
    {
        return _allObjects.Where(a => a != null && !_freeObjects.Contains(a)).ToList();
    }

    private T CreateObject()
    {
        var poolObject = _diContainer.InstantiatePrefabForComponent<T>(_prefab, _parent);
        poolObject.gameObject.SetActive(false);
        _allObjects.Add(poolObject);
        return poolObject;
    }
}
