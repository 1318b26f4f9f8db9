/*
 * Registers AppMetricaService as one shared instance for its interfaces and itself, and binds the
 * prefab under the id the service injects it by.
 */
using UnityEngine;
using Zenject;

namespace Analytics
{
    public static class AppMetricaInstaller
    {
        public const string AppMetricaPrefabName = "AppMetrica";

        public static void Install(DiContainer container, GameObject appMetricaPrefab)
        {
            container.BindInterfacesAndSelfTo<AppMetricaService>().AsSingle();
            container.Bind<GameObject>().WithId(AppMetricaPrefabName).FromInstance(appMetricaPrefab);
        }
    }
}
