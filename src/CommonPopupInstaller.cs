/*
 * Binds one shared PopupFactory under its own type and all its interfaces.
 */
using Zenject;

public class CommonPopupInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.BindInterfacesAndSelfTo<PopupFactory>().AsSingle();
    }
}
