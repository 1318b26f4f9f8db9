/*
 * Binds one shared LevelChanger. When a load screen prefab is supplied, it instantiates the prefab
 * and binds its T component.
 */
using Zenject;
using UnityEngine;

public class LevelChangerInstaller
{
    public static void Install<T>(DiContainer container, GameObject loadscreenPrefab = null) where T : LoadscreenManager
    {
        container.Bind<LevelChanger>()
            .AsSingle();

        if (loadscreenPrefab == null)
        {
            return;
        }

        // NonLazy creates the instance when the container starts, not on first request.
        container.Bind<T>()
            .FromComponentInNewPrefab(loadscreenPrefab)
            .AsSingle()
            .NonLazy();
    }
}
