/*
 * Installer with no bindings; installing it adds nothing to the container.
 */
using Zenject;

namespace PushNotifications
{
    public class GlobalPushNotificationInstaller : Installer<GlobalPushNotificationInstaller>
    {
        public override void InstallBindings()
        {
            
        }
    }
}
