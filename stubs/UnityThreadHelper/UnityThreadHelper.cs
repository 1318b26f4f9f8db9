// Stand-in for the "Unity Thread Helper" asset's UnityThreadHelper (the real one runs a hidden
// component that executes dispatched actions in Update): every dispatched action is queued and run on
// the main thread on the next engine frame (EngineHost.Tick), in the order dispatched, even when
// Dispatch is called from the main thread.
using System;
using SdkStandIns;

public static class UnityThreadHelper
{
    private static readonly ActionDispatcher _dispatcher = new ActionDispatcher();

    public static ActionDispatcher Dispatcher
    {
        get
        {
            return _dispatcher;
        }
    }

    public static void EnsureHelper()
    {
    }

    public class ActionDispatcher
    {
        internal ActionDispatcher()
        {
        }

        public void Dispatch(Action action)
        {
            if (action == null) return;
            SdkFrames.After(1, action);
        }
    }
}
