// Stand-in for DOTween's Tween, Tweener and Sequence (the real DG.Tweening library cannot run
// here): a tween keeps its settings and a playhead; the engine's frames move the playhead (see
// TweenManager), and the tween renders its value for that time with its ease and loops.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Callback without arguments, used for OnStart, OnComplete and sequence callbacks.</summary>
    public delegate void TweenCallback();

    /// <summary>A tween or a sequence.</summary>
    public abstract class Tween
    {
        internal const double Epsilon = 1e-5;

        /// <summary>The callback set with OnComplete (null if none).</summary>
        public TweenCallback onComplete;

        internal TweenCallback onStart;
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal AnimationCurve easeCurve;
        internal bool isSpeedBased;

        /// <summary>False once killed (or completed and auto-killed).</summary>
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool isSequenced;

        /// <summary>Duration of one loop (for speed-based tweens: the speed until the tween starts).</summary>
        internal float duration;

        /// <summary>Time since the tween's own start (delay included).</summary>
        internal double position;
        internal bool startupDone;
        private bool _startCalled;
        private int _loop = -1;

        /// <summary>Delay plus all loops; infinite for endless loops.</summary>
        internal double FullDuration => loops < 0 ? double.PositiveInfinity : delay + (double)duration * Math.Max(loops, 1);

        /// <summary>Captures start values; false if the tween cannot run.</summary>
        internal abstract bool Startup();

        /// <summary>Shows the state at <paramref name="loopTime"/> seconds into loop <paramref name="loopIndex"/>.</summary>
        internal abstract void Render(int loopIndex, double loopTime);

        /// <summary>Moves the playhead to <paramref name="time"/> and renders; fires OnStart/OnComplete on the way.</summary>
        internal void Goto(double time)
        {
            if (!active)
            {
                return;
            }
            if (isComplete && time >= FullDuration - Epsilon)
            {
                return;
            }
            isComplete = false;
            position = time;
            if (time < delay)
            {
                if (startupDone)
                {
                    Render(0, 0);
                }
                return;
            }
            if (!startupDone)
            {
                startupDone = true;
                if (!Startup())
                {
                    TweenManager.Kill(this);
                    return;
                }
            }
            if (!_startCalled)
            {
                _startCalled = true;
                Invoke(onStart);
                if (!active)
                {
                    return;
                }
            }
            double elapsed = time - delay;
            int loopCount = loops == 0 ? 1 : loops;
            if (loopCount > 0 && (duration <= 0f || elapsed >= (double)duration * loopCount - Epsilon))
            {
                FinishLoopsBefore(loopCount - 1);
                if (!active)
                {
                    return;
                }
                _loop = loopCount - 1;
                Render(loopCount - 1, duration);
                isComplete = true;
                Invoke(onComplete);
                return;
            }
            if (duration <= 0f)
            {
                Render(0, 0);
                return;
            }
            int loopIndex = (int)Math.Floor(elapsed / duration);
            FinishLoopsBefore(loopIndex);
            if (!active)
            {
                return;
            }
            _loop = loopIndex;
            Render(loopIndex, elapsed - (double)loopIndex * duration);
        }

        /// <summary>A loop left behind in this step is first played to its end (its last values and callbacks).</summary>
        private void FinishLoopsBefore(int loopIndex)
        {
            if (_loop >= 0 && _loop < loopIndex)
            {
                Render(_loop, duration);
            }
        }

        /// <summary>Back to the start, for a sequence loop that restarts.</summary>
        internal virtual void Rewind()
        {
            isComplete = false;
            position = 0;
            _loop = -1;
            if (startupDone)
            {
                Render(0, 0);
            }
        }

        /// <summary>Eased progress for a linear progress 0..1.</summary>
        internal float EaseValue(float progress)
        {
            if (easeCurve != null)
            {
                return easeCurve.Evaluate(progress);
            }
            return EaseFunctions.Evaluate(easeType, progress);
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback != null)
            {
                callback();
            }
        }
    }

    /// <summary>A tween of one value from its start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        /// <summary>Captures the start value and returns the distance to the end (for speed-based tweens).</summary>
        internal abstract float CaptureStart();

        /// <summary>Sets the value for an eased progress (0 = start, 1 = end; more for incremental loops).</summary>
        internal abstract void Apply(float easedProgress);

        internal override bool Startup()
        {
            float distance = CaptureStart();
            if (isSpeedBased)
            {
                // The duration given was a speed (units per second).
                duration = duration > 0f ? distance / duration : 0f;
            }
            return true;
        }

        internal override void Render(int loopIndex, double loopTime)
        {
            if (target is UnityEngine.Object unityTarget && unityTarget == null)
            {
                return;
            }
            float progress = duration > 0f ? (float)Math.Min(1.0, Math.Max(0.0, loopTime / duration)) : 1f;
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1)
            {
                progress = 1f - progress;
            }
            float eased = EaseValue(progress);
            Apply(loopType == LoopType.Incremental ? loopIndex + eased : eased);
        }
    }

    /// <summary>Tween of a value read and written through a getter and a setter.</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _endValue;
        private readonly Func<T, T, float, T> _lerpUnclamped;
        private readonly Func<T, T, float> _distance;
        private T _startValue;

        public ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> lerpUnclamped, Func<T, T, float> distance)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            this.duration = duration;
            _lerpUnclamped = lerpUnclamped;
            _distance = distance;
        }

        internal override float CaptureStart()
        {
            _startValue = _getter();
            return _distance(_startValue, _endValue);
        }

        internal override void Apply(float easedProgress)
        {
            _setter(_lerpUnclamped(_startValue, _endValue, easedProgress));
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks played in order.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public double Time;
            public Tween Tween;
            public TweenCallback Callback;
            public bool Fired;
        }

        private readonly List<Item> _items = new List<Item>();
        private int _lastLoop = -1;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal void AddTween(double atTime, Tween tween)
        {
            TweenManager.Adopt(tween);
            tween.isSequenced = true;
            _items.Add(new Item { Time = atTime, Tween = tween });
            duration = (float)Math.Max(duration, atTime + tween.FullDuration);
        }

        internal void AddCallback(double atTime, TweenCallback callback)
        {
            _items.Add(new Item { Time = atTime, Callback = callback });
            duration = (float)Math.Max(duration, atTime);
        }

        internal void AddInterval(float interval)
        {
            duration += interval;
        }

        internal IEnumerable<Tween> Children()
        {
            foreach (Item item in _items)
            {
                if (item.Tween != null)
                {
                    yield return item.Tween;
                }
            }
        }

        internal override bool Startup()
        {
            return true;
        }

        internal override void Rewind()
        {
            base.Rewind();
            RewindChildren();
            _lastLoop = -1;
        }

        private void RewindChildren()
        {
            for (int i = _items.Count - 1; i >= 0; i--)
            {
                _items[i].Fired = false;
                if (_items[i].Tween != null && _items[i].Tween.position > 0)
                {
                    _items[i].Tween.Rewind();
                }
            }
        }

        internal override void Render(int loopIndex, double loopTime)
        {
            bool backwards = loopType == LoopType.Yoyo && loopIndex % 2 == 1;
            double time = backwards ? duration - loopTime : loopTime;
            if (loopIndex != _lastLoop)
            {
                if (_lastLoop >= 0 && loopType != LoopType.Yoyo)
                {
                    RewindChildren();
                }
                _lastLoop = loopIndex;
            }
            foreach (Item item in _items.ToArray())
            {
                if (!active)
                {
                    return;
                }
                if (item.Callback != null)
                {
                    if (backwards)
                    {
                        item.Fired = time >= item.Time;
                    }
                    else if (!item.Fired && time >= item.Time - Epsilon)
                    {
                        item.Fired = true;
                        Invoke(item.Callback);
                    }
                    continue;
                }
                double local = time - item.Time;
                if (local >= 0)
                {
                    item.Tween.Goto(Math.Min(local, item.Tween.FullDuration));
                }
                else if (item.Tween.position > 0)
                {
                    item.Tween.Goto(0);
                }
            }
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Reads the value a DOTween.To tween animates.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes the value a DOTween.To tween animates.</summary>
    public delegate void DOSetter<in T>(T value);

    // HeliFlying.cs imports this namespace; the two delegates above are its only members here.
}
