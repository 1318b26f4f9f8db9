/*
 * Registers parental-control type T as one shared instance, bound both to itself and to each
 * interface it implements.
 */
using Zenject;

namespace ParentalControl
{
    public class ParentalControlInstaller<T> : Installer<ParentalControlInstaller<T>> where T : IParentalControl
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<T>().AsSingle();
        }
    }
}
