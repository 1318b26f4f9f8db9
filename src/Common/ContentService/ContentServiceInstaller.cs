/*
 * Registers one shared purchase-data instance and makes the freemium service the single content
 * service, created eagerly and bound under all its interfaces.
 */
using Zenject;
using UnityEngine;

namespace Common.ContentService
{
    public class ContentServiceInstaller : Installer<ContentServiceInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<ContentServiceData>().AsSingle();

            Container.BindInterfacesAndSelfTo<FreemiumContentService>()
                     .AsSingle()
                     .NonLazy();
        }
    }
}
