// Stand-in for UnityEngine.Behaviour and UnityEngine.MonoBehaviour (Unity cannot run here): the `enabled` flag,
// coroutines, Invoke by method name, and the lifecycle messages (Awake, OnEnable, Start, Update, ...) that the
// engine finds by name through reflection on the most-derived type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool _enabled = true;

        /// <summary>Awake has been sent.</summary>
        internal bool Awoken;

        /// <summary>Start has been sent.</summary>
        internal bool Started;

        /// <summary>OnEnable has been sent and OnDisable not yet: the behaviour is running.</summary>
        internal bool EnabledFired;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!IsDestroyed && gameObject != null) EngineRuntime.RefreshBehaviour(this);
            }
        }

        /// <summary>Instantiate copies the flag before the copy is wired up.</summary>
        internal void SetEnabledSilently(bool value) { _enabled = value; }

        public bool isActiveAndEnabled => _enabled && gameObject != null && !IsDestroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // ---------------------------------------------------------------- coroutines

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new ArgumentNullException(nameof(routine));
            if (IsDestroyed || gameObject == null || !gameObject.IsRunning)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (gameObject != null ? gameObject.name : "?") + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine, null);
        }

        public void StopCoroutine(IEnumerator routine) => CoroutineScheduler.Stop(this, routine);

        public void StopCoroutine(Coroutine routine) => CoroutineScheduler.Stop(routine);

        public void StopAllCoroutines() => CoroutineScheduler.StopAll(this);

        // ---------------------------------------------------------------- invoke by name

        public void Invoke(string methodName, float time) => CoroutineScheduler.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) =>
            CoroutineScheduler.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => CoroutineScheduler.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => CoroutineScheduler.CancelInvoke(this, methodName);

        public bool IsInvoking(string methodName) => CoroutineScheduler.IsInvoking(this, methodName);
    }

    /// <summary>Finds and calls message methods by name (any access, inherited, most-derived first).</summary>
    internal static class MessageDispatcher
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> Cache = new Dictionary<(Type, string, int), MethodInfo>();

        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The method named <paramref name="name"/> taking <paramref name="argCount"/> arguments (or none).</summary>
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            lock (Cache)
            {
                if (Cache.TryGetValue(key, out MethodInfo cached)) return cached;
            }
            MethodInfo found = null;
            MethodInfo fallback = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int count = m.GetParameters().Length;
                    if (count == argCount) { found = m; break; }
                    if (count == 0 && fallback == null) fallback = m;
                }
                if (found != null) break;
            }
            found ??= fallback;
            lock (Cache)
            {
                Cache[key] = found;
            }
            return found;
        }

        public static bool Has(Behaviour target, string name) => Find(target.GetType(), name, 0) != null;

        /// <summary>Sends a message; exceptions are logged (like the engine does) and recorded for the host.</summary>
        public static bool Send(Behaviour target, string name, params object[] args)
        {
            if (target == null || target.IsDestroyed) return false;
            MethodInfo method = Find(target.GetType(), name, args?.Length ?? 0);
            if (method == null) return false;
            Call(target, method, args);
            return true;
        }

        /// <summary>SendMessage: passes the value when the method takes one parameter.</summary>
        public static bool SendWithValue(Behaviour target, string name, object value)
        {
            MethodInfo method = Find(target.GetType(), name, 1);
            if (method == null) return false;
            Call(target, method, new[] { value });
            return true;
        }

        private static void Call(Behaviour target, MethodInfo method, object[] args)
        {
            int count = method.GetParameters().Length;
            object[] actual = count == 0 ? null : args;
            if (count > 0 && (args == null || args.Length != count))
            {
                actual = new object[count];
                if (args != null) Array.Copy(args, actual, Math.Min(args.Length, count));
            }
            object result;
            try
            {
                result = method.Invoke(target, actual);
            }
            catch (TargetInvocationException e)
            {
                EngineRuntime.ReportException(e.InnerException ?? e);
                return;
            }
            catch (ArgumentException e)
            {
                EngineRuntime.ReportException(e);
                return;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.IsRunning)
            {
                CoroutineScheduler.Start(mb, routine, null);
            }
        }
    }
}
