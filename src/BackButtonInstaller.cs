/*
 * Binds the inspector-assigned back and close-app buttons under the ids BackButtonController
 * injects, and only when they are set, so unset buttons arrive as null through optional injection.
 */
using UnityEngine;
using Zenject;

public class BackButtonInstaller : MonoInstaller
{
    [SerializeField]
    protected tk2dUIItem _backButton = null;
    [SerializeField]
    protected tk2dUIItem _closeAppButton = null;

    public override void InstallBindings()
    {
        if (_backButton != null)
            Container.Bind<tk2dUIItem>().WithId("BackButton").FromInstance(_backButton).AsSingle();
        if (_closeAppButton != null)
            Container.Bind<tk2dUIItem>().WithId("CloseAppButton").FromInstance(_closeAppButton).AsSingle();
        // NonLazy creates the controller at install time so it starts ticking without anyone
        // requesting it.
        Container.BindInterfacesAndSelfTo<BackButtonController>().AsSingle().NonLazy();
    }
}
