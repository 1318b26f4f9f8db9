// Stand-in only (no Unity counterpart): wires the engine periphery stand-ins (physics, input, GUI, screen,
// keyboard, movies, audio listener) to the EngineHost frame and reset events when the assembly loads, so they
// work without the host doing anything.
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PeripheryHooks
    {
#pragma warning disable CA2255 // a stand-in library hooks its own frame events once, on load
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Install()
        {
            PhysicsWorld.Hook();
            Input.Hook();
            GUI.Hook();
            Screen.Hook();
            Handheld.Hook();
            TouchScreenKeyboard.Hook();
            AudioListener.Hook();
        }
    }
}
