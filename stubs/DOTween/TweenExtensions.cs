// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions (the real DG.Tweening library
// cannot run here): the chained settings (ease, loops, delay, callbacks, target), sequence
// building, and the control calls the game makes (Kill, IsPlaying, Duration).
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return Set(t, x => { x.easeType = ease; x.easeCurve = null; });
        }

        /// <summary>The curve maps the linear progress 0..1 to the eased progress.</summary>
        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            return Set(t, x => x.easeCurve = animCurve);
        }

        /// <summary>-1 loops forever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return Set(t, x => x.loops = loops);
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            return Set(t, x => { x.loops = loops; x.loopType = loopType; });
        }

        /// <summary>Waits this long before starting (and before reading the start value).</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            return Set(t, x => x.delay = delay);
        }

        /// <summary>The duration given to the tween becomes a speed: units (or degrees) per second.</summary>
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween
        {
            return Set(t, x => { if (!x.startupDone) x.isSpeedBased = isSpeedBased; });
        }

        /// <summary>Sets the object DOKill finds the tween by.</summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            return Set(t, x => x.target = target);
        }

        /// <summary>Runs when the tween starts, after its delay.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            return Set(t, x => x.onStart = action);
        }

        /// <summary>Runs when the tween reaches its end (not when it is killed); replaces an earlier one.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            return Set(t, x => x.onComplete = action);
        }

        /// <summary>Adds a tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && t != null)
            {
                s.AddTween(s.duration, t);
            }
            return s;
        }

        /// <summary>Adds an empty pause at the end of the sequence.</summary>
        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null)
            {
                s.AddInterval(interval);
            }
            return s;
        }

        /// <summary>Adds a callback at the end of the sequence.</summary>
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && callback != null)
            {
                s.AddCallback(s.duration, callback);
            }
            return s;
        }

        /// <summary>Path options: closePath joins the last waypoint back to the first; the axis locks are kept only.</summary>
        public static Tweener SetOptions(this Tweener t, bool closePath, AxisConstraint lockPosition = AxisConstraint.None, AxisConstraint lockRotation = AxisConstraint.None)
        {
            if (t is PathTweener path)
            {
                path.ClosePath = closePath;
            }
            return t;
        }

        /// <summary>Applies a chained setting to the tween, if there is one.</summary>
        private static T Set<T>(T t, System.Action<T> set) where T : Tween
        {
            if (t != null)
            {
                set(t);
            }
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween for good; with complete it first jumps to the end (firing OnComplete).</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.isSequenced)
            {
                return;
            }
            if (complete)
            {
                TweenManager.Complete(t);
            }
            TweenManager.Kill(t);
        }

        /// <summary>True while the tween is alive, not paused and not yet complete (its delay counts as playing).</summary>
        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.isPlaying && !t.isComplete;
        }

        /// <summary>Length of one loop, or of all loops (infinite for endless loops); the delay is not counted.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null)
            {
                return 0f;
            }
            if (!includeLoops)
            {
                return t.duration;
            }
            return t.loops < 0 ? float.PositiveInfinity : t.duration * System.Math.Max(t.loops, 1);
        }
    }
}
