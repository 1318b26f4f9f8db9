/*
 * Registers the sound services: saved sound settings as a single instance under itself and its
 * interfaces, and SoundManager as a single component on a new GameObject.
 */
using Zenject;

namespace SoundsFramework
{
    /// <summary>
    /// Use example:
    /// protected override void Install()
    /// {
    ///     SoundInstaller.Install(Container, iosIgnoreMuteButton);
    /// }
    /// </summary>
    public class SoundInstaller : InstallerBase
    {
        public static void Install(DiContainer container, bool iosIgnoreMuteButton)
        {
            // Instantiating through the container lets the installer receive the container before
            // its bindings are installed.
            container.Instantiate<SoundInstaller>().InstallBindings();

            // The iOS mute-button option is applied only when requested, and only after the
            // bindings are in place.
            if (iosIgnoreMuteButton)
            {
                IOSIgnoreMuteButton.SetIgnoreMuteButton();
            }
        }

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<SoundSavedSettings>().AsSingle();
            Container.Bind<SoundManager>().FromNewComponentOnNewGameObject().AsSingle();
        }
    }
}
