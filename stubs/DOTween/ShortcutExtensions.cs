// Stand-in for DOTween's ShortcutExtensions (the real DG.Tweening library cannot run here): the
// Transform shortcuts the game calls (move, scale, rotate, path) as tweens whose target is the
// transform, and DOKill on any component.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ------------------------------------------------------------ move

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            // DOTween's move shortcuts also take an optional snapping flag that rounds values to
            // whole numbers; this stub has no such flag, so positions always change smoothly.
            return Vector(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 0, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.position, v => target.position = v, 1, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 0, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 1, endValue, duration);
        }

        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localPosition, v => target.localPosition = v, 2, endValue, duration);
        }

        // ------------------------------------------------------------ scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        /// <summary>Scales all three axes to the same value.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 0, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale, v => target.localScale = v, 1, endValue, duration);
        }

        // ------------------------------------------------------------ rotate

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Register(target, new RotationTweener(target, false, endValue, mode, duration));
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Register(target, new RotationTweener(target, true, endValue, mode, duration));
        }

        // ------------------------------------------------------------ paths

        /// <summary>Moves through the waypoints in world space, starting from the current position.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            // pathMode and gizmoColor are ignored in this stub, unlike DOTween, which uses
            // pathMode to orient the object along the path and gizmoColor to draw the path in the
            // editor.
            return Register(target, new PathTweener(target, false, path, pathType, resolution, duration));
        }

        /// <summary>Moves through the waypoints in local space, starting from the current local position.</summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Register(target, new PathTweener(target, true, path, pathType, resolution, duration));
        }

        // ------------------------------------------------------------ kill

        /// <summary>Kills the running tweens whose target is this component (with complete: after jumping to their end).</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            if (ReferenceEquals(target, null))
            {
                return 0;
            }
            return TweenManager.KillByTarget(target, complete);
        }

        // ------------------------------------------------------------ helpers

        private static Tweener Float(Transform target, Core.DOGetter<float> getter, Core.DOSetter<float> setter, float endValue, float duration)
        {
            return Register(target, new ValueTweener<float>(getter, setter, endValue, duration,
                (a, b, t) => a + (b - a) * t, (a, b) => Math.Abs(b - a)));
        }

        /// <summary>Tweens one axis (0 x, 1 y, 2 z) of a vector, leaving the other two as they are at each step.</summary>
        private static Tweener Axis(Transform target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, int axis, float endValue, float duration)
        {
            return Float(target, () => axis == 0 ? getter().x : axis == 1 ? getter().y : getter().z, f =>
            {
                Vector3 v = getter();
                if (axis == 0) v.x = f;
                else if (axis == 1) v.y = f;
                else v.z = f;
                setter(v);
            }, endValue, duration);
        }

        private static Tweener Vector(Transform target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Register(target, new ValueTweener<Vector3>(getter, setter, endValue, duration,
                (a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t),
                (a, b) => (b - a).magnitude));
        }

        private static Tweener Register(Transform target, Tweener tweener)
        {
            tweener.target = target;
            return TweenManager.Register(tweener);
        }
    }

    /// <summary>Rotation of a transform towards (or by) euler angles.</summary>
    internal sealed class RotationTweener : Tweener
    {
        private readonly Transform _transform;
        private readonly bool _local;
        private readonly Vector3 _endValue;
        private readonly RotateMode _mode;
        private Quaternion _startRotation;
        private Vector3 _startEuler;
        private Vector3 _change;

        public RotationTweener(Transform transform, bool local, Vector3 endValue, RotateMode mode, float duration)
        {
            _transform = transform;
            _local = local;
            _endValue = endValue;
            _mode = mode;
            this.duration = duration;
        }

        internal override float CaptureStart()
        {
            _startRotation = _local ? _transform.localRotation : _transform.rotation;
            _startEuler = _startRotation.eulerAngles;
            switch (_mode)
            {
                case RotateMode.LocalAxisAdd:
                case RotateMode.WorldAxisAdd:
                    _change = _endValue;
                    break;
                case RotateMode.FastBeyond360:
                    _change = _endValue - _startEuler;
                    break;
                default:
                    _change = new Vector3(Shortest(_endValue.x - _startEuler.x), Shortest(_endValue.y - _startEuler.y), Shortest(_endValue.z - _startEuler.z));
                    break;
            }
            return _change.magnitude;
        }

        internal override void Apply(float easedProgress)
        {
            Quaternion rotation;
            switch (_mode)
            {
                case RotateMode.LocalAxisAdd:
                    rotation = _startRotation * Quaternion.Euler(_change * easedProgress);
                    break;
                case RotateMode.WorldAxisAdd:
                    rotation = Quaternion.Euler(_change * easedProgress) * _startRotation;
                    break;
                default:
                    rotation = Quaternion.Euler(_startEuler + _change * easedProgress);
                    break;
            }
            if (_local)
            {
                _transform.localRotation = rotation;
            }
            else
            {
                _transform.rotation = rotation;
            }
        }

        private static float Shortest(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }
    }

    /// <summary>
    /// Movement along waypoints (the current position is the first one) at an even speed: a
    /// polyline for PathType.Linear, a Catmull-Rom curve sampled <c>resolution</c> times per
    /// segment otherwise.
    /// </summary>
    internal sealed class PathTweener : Tweener
    {
        private readonly Transform _transform;
        private readonly bool _local;
        private readonly Vector3[] _waypoints;
        private readonly PathType _pathType;
        private readonly int _resolution;
        private readonly List<Vector3> _samples = new List<Vector3>();
        private readonly List<float> _lengths = new List<float>();

        internal bool ClosePath;

        public PathTweener(Transform transform, bool local, Vector3[] waypoints, PathType pathType, int resolution, float duration)
        {
            _transform = transform;
            _local = local;
            _waypoints = waypoints ?? new Vector3[0];
            _pathType = pathType;
            _resolution = Math.Max(1, resolution);
            this.duration = duration;
        }

        internal override float CaptureStart()
        {
            Vector3 start = _local ? _transform.localPosition : _transform.position;
            List<Vector3> points = new List<Vector3> { start };
            points.AddRange(_waypoints);
            if (ClosePath)
            {
                points.Add(start);
            }

            _samples.Clear();
            if (_pathType == PathType.Linear || points.Count < 3)
            {
                _samples.AddRange(points);
            }
            else
            {
                for (int i = 0; i < points.Count - 1; i++)
                {
                    Vector3 p0 = i > 0 ? points[i - 1] : (ClosePath ? points[points.Count - 2] : points[i]);
                    Vector3 p1 = points[i];
                    Vector3 p2 = points[i + 1];
                    Vector3 p3 = i + 2 < points.Count ? points[i + 2] : (ClosePath ? points[1] : points[i + 1]);
                    for (int s = 0; s < _resolution; s++)
                    {
                        _samples.Add(CatmullRom(p0, p1, p2, p3, (float)s / _resolution));
                    }
                }
                _samples.Add(points[points.Count - 1]);
            }

            _lengths.Clear();
            float total = 0f;
            _lengths.Add(0f);
            for (int i = 1; i < _samples.Count; i++)
            {
                total += (_samples[i] - _samples[i - 1]).magnitude;
                _lengths.Add(total);
            }
            return total;
        }

        internal override void Apply(float easedProgress)
        {
            Vector3 position = PointAt(easedProgress);
            if (_local)
            {
                _transform.localPosition = position;
            }
            else
            {
                _transform.position = position;
            }
        }

        private Vector3 PointAt(float progress)
        {
            if (_samples.Count == 1)
            {
                return _samples[0];
            }
            float total = _lengths[_lengths.Count - 1];
            float distance = Math.Max(0f, Math.Min(1f, progress)) * total;
            for (int i = 1; i < _samples.Count; i++)
            {
                if (distance <= _lengths[i] || i == _samples.Count - 1)
                {
                    float segment = _lengths[i] - _lengths[i - 1];
                    float t = segment > 0f ? (distance - _lengths[i - 1]) / segment : 1f;
                    Vector3 a = _samples[i - 1];
                    Vector3 b = _samples[i];
                    return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
                }
            }
            return _samples[_samples.Count - 1];
        }

        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }
    }
}
