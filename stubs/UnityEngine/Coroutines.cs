// Stand-in for Unity's coroutine machinery (Unity cannot run here): Coroutine, YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame, CustomYieldInstruction and the AsyncOperation base, plus the scheduler
// that steps coroutines and Invoke calls on the engine's simulated frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Yielding one suspends the coroutine while <see cref="keepWaiting"/> is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    /// <summary>An operation that completes later; a coroutine that yields it waits until <see cref="isDone"/>.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public virtual bool isDone => _isDone;

        /// <summary>
        /// In this stub, progress stays 0 until SetDone and then jumps to 1, unlike Unity, where a
        /// running operation reports values in between.
        /// </summary>
        public virtual float progress => _isDone ? 1f : 0f;

        /// <summary>Stand-ins finish the operation with this.</summary>
        protected internal void SetDone()
        {
            _isDone = true;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal Coroutine NestedParent;
        internal Coroutine NestedChild;
        internal bool Done;

        // What the coroutine waits for.
        internal int ResumeFrame;
        internal double ResumeTime = double.NegativeInfinity;
        internal bool EndOfFrame;
        internal int EndOfFrameFrame;
        internal Coroutine WaitingOn;
        internal AsyncOperation Operation;
        internal CustomYieldInstruction Custom;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
        }
    }

    /// <summary>Steps the coroutines and Invoke calls; driven by the engine's frame loop.</summary>
    internal static class CoroutineScheduler
    {
        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public float Rate;
            public int ScheduledFrame;
            public bool Cancelled;
        }

        private static readonly List<Coroutine> Running = new List<Coroutine>();
        private static readonly List<InvokeEntry> Invokes = new List<InvokeEntry>();

        public static void Clear()
        {
            foreach (Coroutine c in Running) c.Done = true;
            Running.Clear();
            Invokes.Clear();
        }

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine, Coroutine nestedParent)
        {
            var coroutine = new Coroutine(owner, routine) { NestedParent = nestedParent };
            if (nestedParent != null) nestedParent.NestedChild = coroutine;
            Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine c)
        {
            if (c.Done) return;
            c.WaitingOn = null;
            c.Operation = null;
            c.Custom = null;
            c.EndOfFrame = false;
            c.ResumeTime = double.NegativeInfinity;
            bool more;
            try
            {
                more = c.Routine.MoveNext();
            }
            catch (Exception e)
            {
                // Besides logging the exception as Unity does, this stub also adds it to
                // EngineHost.Exceptions; either way the coroutine then ends.
                EngineRuntime.ReportException(e);
                more = false;
            }
            if (!more || c.Done)
            {
                Finish(c);
                return;
            }
            SetWait(c, c.Routine.Current);
        }

        private static void SetWait(Coroutine c, object yielded)
        {
            int frame = Time.frameCount;
            c.ResumeFrame = frame + 1;
            switch (yielded)
            {
                case null:
                    break;
                case WaitForSeconds w:
                    c.ResumeTime = EngineRuntime.ScaledTime + w.Seconds;
                    break;
                case WaitForEndOfFrame _:
                    c.EndOfFrame = true;
                    c.EndOfFrameFrame = EngineRuntime.InFrame && !EngineRuntime.InEndOfFrame ? frame : frame + 1;
                    break;
                case Coroutine other:
                    if (!other.Done) c.WaitingOn = other;
                    break;
                case AsyncOperation op:
                    c.Operation = op;
                    break;
                case CustomYieldInstruction custom:
                    c.Custom = custom;
                    break;
                case IEnumerator nested:
                    Coroutine child = Start(c.Owner, nested, c);
                    if (!child.Done) c.WaitingOn = child;
                    break;
            }
        }

        private static void Finish(Coroutine c)
        {
            c.Done = true;
            Running.Remove(c);
            if (c.NestedChild != null && !c.NestedChild.Done) Stop(c.NestedChild);
            if (c.NestedParent != null && c.NestedParent.NestedChild == c) c.NestedParent.NestedChild = null;
        }

        private static bool IsReady(Coroutine c)
        {
            if (c.Done || c.EndOfFrame) return false;
            if (c.WaitingOn != null) return c.WaitingOn.Done;
            if (c.Operation != null) return c.Operation.isDone;
            if (c.Custom != null)
            {
                try
                {
                    return !c.Custom.keepWaiting;
                }
                catch (Exception e)
                {
                    EngineRuntime.ReportException(e);
                    Finish(c);
                    return false;
                }
            }
            if (Time.frameCount < c.ResumeFrame) return false;
            return EngineRuntime.ScaledTime >= c.ResumeTime - 1e-6;
        }

        private static bool OwnerGone(Coroutine c)
        {
            if (c.Owner == null || c.Owner.IsDestroyed || c.Owner.gameObject == null || !c.Owner.gameObject.IsRunning)
            {
                Finish(c);
                return true;
            }
            return false;
        }

        /// <summary>The coroutine step of a frame: each waiting coroutine resumes at most once.</summary>
        public static void StepCoroutines()
        {
            var stepped = new HashSet<Coroutine>();
            for (int pass = 0; pass < 100; pass++)
            {
                bool progress = false;
                foreach (Coroutine c in Running.ToArray())
                {
                    if (c.Done || stepped.Contains(c) || OwnerGone(c)) continue;
                    if (!IsReady(c)) continue;
                    stepped.Add(c);
                    Step(c);
                    progress = true;
                }
                if (!progress) break;
            }
        }

        /// <summary>Resumes the coroutines that yielded WaitForEndOfFrame.</summary>
        public static void StepEndOfFrame()
        {
            int frame = Time.frameCount;
            foreach (Coroutine c in Running.ToArray())
            {
                if (c.Done || !c.EndOfFrame || c.EndOfFrameFrame > frame || OwnerGone(c)) continue;
                Step(c);
            }
        }

        public static void Stop(Coroutine c)
        {
            if (c == null || c.Done) return;
            Finish(c);
        }

        public static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine c in Running.ToArray())
            {
                if (c.Owner == owner && ReferenceEquals(c.Routine, routine) && c.NestedParent == null) Stop(c);
            }
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in Running.ToArray())
            {
                if (c.Owner == (object)owner) Stop(c);
            }
        }

        // ---------------------------------------------------------------- Invoke

        public static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
        {
            Invokes.Add(new InvokeEntry
            {
                Owner = owner,
                Method = method,
                Due = EngineRuntime.ScaledTime + Math.Max(0f, delay),
                Rate = rate,
                ScheduledFrame = EngineRuntime.InFrame ? Time.frameCount : Time.frameCount - 1,
            });
        }

        public static void CancelInvoke(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in Invokes)
            {
                if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method)) e.Cancelled = true;
            }
            Invokes.RemoveAll(e => e.Cancelled);
        }

        public static bool IsInvoking(MonoBehaviour owner, string method) =>
            Invokes.Any(e => !e.Cancelled && ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method));

        /// <summary>Calls the Invoke entries that are due (by scaled time).</summary>
        public static void StepInvokes()
        {
            int frame = Time.frameCount;
            foreach (InvokeEntry e in Invokes.ToArray())
            {
                if (e.Cancelled) continue;
                if (e.Owner == null || e.Owner.IsDestroyed)
                {
                    e.Cancelled = true;
                    continue;
                }
                if (frame <= e.ScheduledFrame || EngineRuntime.ScaledTime < e.Due - 1e-6) continue;
                if (e.Rate > 0f) e.Due += e.Rate;
                else if (e.Rate == 0f) e.Due = EngineRuntime.ScaledTime;
                else e.Cancelled = true;
                e.ScheduledFrame = frame;
                if (MessageDispatcher.Find(e.Owner.GetType(), e.Method, 0) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
                    e.Cancelled = true;
                    continue;
                }
                MessageDispatcher.Send(e.Owner, e.Method);
            }
            Invokes.RemoveAll(e => e.Cancelled);
        }
    }
}
