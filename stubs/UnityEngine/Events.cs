// Stand-in for UnityEngine.Events' UnityEvent (the UnityAction delegates are in SceneManagement.cs). It is a
// stand-in: a plain list of listeners invoked in order, after the persistent (inspector) ones: a method of a
// target object called by name, which Instantiate copies with the object, pointed at the copy of its target.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        [Serializable]
        private sealed class PersistentCall
        {
            public Object Target;
            public string MethodName;
        }

        private readonly List<PersistentCall> _persistentCalls = new List<PersistentCall>();

        /// <summary>Host: wires the event to the target's method (one without parameters) as the editor does.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            _persistentCalls.Add(new PersistentCall { Target = target, MethodName = methodName });
        }

        protected void InvokePersistent()
        {
            foreach (PersistentCall call in _persistentCalls.ToArray())
            {
                call.Target.GetType().GetMethod(call.MethodName, Type.EmptyTypes).Invoke(call.Target, null);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public int ListenerCount { get { return _listeners.Count; } }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent();
            foreach (UnityAction<T0> listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
