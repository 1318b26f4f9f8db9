/*
 * Registers shared services in the Zenject container, each as a single instance, and stops the
 * screen from sleeping. Most are built on first injection; those marked NonLazy, such as the
 * graphics controller and the debug service, are built when the container starts.
 */
using System.Linq;
using UnityEngine;
using Zenject;

public class CommonSubmoduleInstaller: Installer<CommonSubmoduleInstaller>
{
    public override void InstallBindings()
    {
        InstallSystemDialogs();
        InstallDebug();
        // Keeps the screen from dimming during play.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Container
            .Bind<COPPA>()
            .AsSingle();

        Container
            .BindInterfacesAndSelfTo<DeviceInfo>()
            .AsSingle();

        Container
            .BindInterfacesAndSelfTo<AppTimeCounterService>()
            .FromNewComponentOnNewGameObject()
            .AsSingle();

        Container
            .Bind<IOSNativeReview>()
            .FromNew()
            .AsSingle();

        Container
            .BindInterfacesAndSelfTo<MobileTextInput>()
            .AsSingle();

        Container
            .BindInterfacesAndSelfTo<GraphicPlatformController>()
            .AsSingle()
            .NonLazy();
    }

    private void InstallSystemDialogs()
    {
        Container.Bind<ISystemDialogService>()
            .To<AndroidSystemDialogService>()
            .AsSingle();
    }

    private void InstallDebug()
    {
        // Binds DebugService under IDebugService and under every interface that IDebugService
        // inherits, all resolving to the same instance.
        Container.Bind(new[]
            {
                typeof(IDebugService)
            }.Concat(typeof(IDebugService).GetInterfaces()))
            .To<DebugService>()
            .AsSingle()
            .NonLazy();

        // The on-screen FPS display is created only in debug builds.
        if (!Debug.isDebugBuild)
        {
            return;
        }

        Container.Bind<ApplicationDebug>()
            .FromNewComponentOnNewGameObject()
            .AsSingle()
            .NonLazy();
    }
}
