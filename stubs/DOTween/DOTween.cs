// Stand-in for DOTween's DOTween class and its update loop (the real DG.Tweening library cannot run
// here): DOTween.To and DOTween.Sequence create tweens, and TweenManager advances every running
// tween on each engine frame (EngineHost.Tick, by Time.deltaTime) and drops them all when the
// engine resets.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return TweenManager.Register(new ValueTweener<float>(getter, setter, endValue, duration,
                (a, b, t) => a + (b - a) * t,
                (a, b) => Math.Abs(b - a)));
        }

        /// <summary>The value is rounded to the nearest whole number at every step.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return TweenManager.Register(new ValueTweener<int>(getter, setter, endValue, duration,
                (a, b, t) => (int)Math.Round(a + (b - a) * (double)t, MidpointRounding.AwayFromZero),
                (a, b) => Math.Abs(b - a)));
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return TweenManager.Register(new ValueTweener<Color>(getter, setter, endValue, duration,
                (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t),
                (a, b) => (float)Math.Sqrt((b.r - a.r) * (b.r - a.r) + (b.g - a.g) * (b.g - a.g) + (b.b - a.b) * (b.b - a.b) + (b.a - a.a) * (b.a - a.a))));
        }

        /// <summary>An empty sequence; it starts playing on the next frame.</summary>
        public static Sequence Sequence()
        {
            return TweenManager.Register(new Sequence());
        }
    }

    /// <summary>Keeps the running top-level tweens and advances them every engine frame.</summary>
    internal static class TweenManager
    {
        private static readonly List<Tween> Running = new List<Tween>();
        private static bool _hooked;

        internal static T Register<T>(T tween) where T : Tween
        {
            Hook();
            Running.Add(tween);
            return tween;
        }

        /// <summary>A tween put into a sequence is played by the sequence, no longer on its own.</summary>
        internal static void Adopt(Tween tween)
        {
            Running.Remove(tween);
        }

        internal static void Kill(Tween tween)
        {
            if (tween == null || !tween.active)
            {
                return;
            }
            tween.active = false;
            tween.isPlaying = false;
            if (tween is Sequence sequence)
            {
                foreach (Tween child in sequence.Children())
                {
                    Kill(child);
                }
            }
            Running.Remove(tween);
        }

        /// <summary>Kills the top-level tweens whose target is <paramref name="target"/>.</summary>
        internal static int KillByTarget(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in Running.ToArray())
            {
                if (tween.active && ReferenceEquals(tween.target, target))
                {
                    if (complete)
                    {
                        Complete(tween);
                    }
                    Kill(tween);
                    count++;
                }
            }
            return count;
        }

        /// <summary>Jumps to the end (firing OnComplete) unless the tween loops forever.</summary>
        internal static void Complete(Tween tween)
        {
            if (!tween.active || tween.isComplete || tween.loops < 0)
            {
                return;
            }
            if (!tween.startupDone)
            {
                // Starts it first, so the start value is known and the speed-based duration computed.
                tween.Goto(tween.delay);
            }
            if (tween.active && !tween.isComplete)
            {
                tween.Goto(tween.FullDuration);
            }
        }

        private static void Hook()
        {
            if (_hooked)
            {
                return;
            }
            _hooked = true;
            EngineHost.Tick += Update;
            EngineHost.Resetting += Reset;
        }

        private static void Reset()
        {
            EngineHost.Tick -= Update;
            EngineHost.Resetting -= Reset;
            _hooked = false;
            foreach (Tween tween in Running.ToArray())
            {
                tween.active = false;
                tween.isPlaying = false;
            }
            Running.Clear();
        }

        /// <summary>One frame: every tween that was running before the frame moves on by the frame's time.</summary>
        private static void Update()
        {
            Step(Time.deltaTime);
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in Running.ToArray())
            {
                if (!tween.active || !tween.isPlaying)
                {
                    continue;
                }
                if (tween.target is UnityEngine.Object unityTarget && unityTarget == null)
                {
                    Kill(tween);
                    continue;
                }
                try
                {
                    tween.Goto(tween.position + deltaTime);
                }
                catch (Exception e)
                {
                    // Like DOTween's safe mode: a failing tween is logged (and recorded in
                    // EngineHost.Exceptions, as the engine does for messages) and killed; the others go on.
                    EngineRuntime.ReportException(e);
                    Kill(tween);
                    continue;
                }
                if (tween.isComplete)
                {
                    Kill(tween);
                }
            }
        }
    }
}
