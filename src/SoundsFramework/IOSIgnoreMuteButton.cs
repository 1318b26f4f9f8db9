using UnityEngine;

namespace SoundsFramework
{
    /// <summary>
    /// Lets the app's sound play while an iPhone's mute switch is on. That is an iOS audio-session
    /// setting made by a native plugin; on other platforms the hardware switch does not silence
    /// apps, so there is nothing to do.
    /// </summary>
    public static class IOSIgnoreMuteButton
    {
        public static void SetIgnoreMuteButton()
        {
            if (Application.platform != RuntimePlatform.IPhonePlayer)
            {
                return;
            }

            Debug.Log("IOSIgnoreMuteButton: the iOS audio-session plugin is not part of this build");
        }
    }
}
