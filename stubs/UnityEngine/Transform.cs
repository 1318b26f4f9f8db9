// Stand-in for UnityEngine.Transform (Unity cannot run here): a real hierarchy (parent, ordered children) with
// local position/rotation/scale; world values are the parents' translate-rotate-scale applied in turn.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        protected Transform()
        {
        }

        internal List<Transform> Children => _children;

        // ---------------------------------------------------------------- hierarchy

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null) t = t._parent;
                return t;
            }
        }

        public int childCount => _children.Count;

        /// <summary>
        /// An index outside 0..childCount-1 throws the list's ArgumentOutOfRangeException here,
        /// whereas Unity throws its own child-out-of-bounds UnityException.
        /// </summary>
        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent)) return;
            if (!ReferenceEquals(p, null))
            {
                if (p.IsDestroyed) p = null;
                else if (p == this || p.IsChildOf(this))
                {
                    Debug.LogError("Cannot set the parent of " + name + " to itself or one of its children.");
                    return;
                }
            }
            if (ReferenceEquals(p, _parent)) return;

            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SceneData oldScene = gameObject.SceneData;

            _parent?._children.RemoveAll(c => ReferenceEquals(c, this));
            _parent = p;
            p?._children.Add(this);

            if (p == null) gameObject.SetRootSceneSilently(oldScene);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }

            EngineRuntime.RefreshActivation(gameObject);
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (ReferenceEquals(t, parent)) return true;
            }
            return false;
        }

        /// <summary>Finds a direct child by name, or a descendant by path "a/b".</summary>
        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current._children)
                {
                    if (child.name == part) { next = child; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => _children.ToArray().GetEnumerator();

        /// <summary>Takes over the place of another transform (AddComponent of a Transform subclass).</summary>
        internal void CopyHierarchyFrom(Transform old)
        {
            _localPosition = old._localPosition;
            _localRotation = old._localRotation;
            _localScale = old._localScale;
            _parent = old._parent;
            if (_parent != null)
            {
                int i = _parent._children.FindIndex(c => ReferenceEquals(c, old));
                if (i >= 0) _parent._children[i] = this;
            }
            foreach (Transform child in old._children)
            {
                child._parent = this;
                _children.Add(child);
            }
            old._children.Clear();
            old._parent = null;
        }

        /// <summary>Instantiate: attaches a fresh copy under its new parent without messages.</summary>
        internal void AttachSilently(Transform p)
        {
            _parent = p;
            p?._children.Add(this);
        }

        internal void DetachSilently()
        {
            _parent?._children.RemoveAll(c => ReferenceEquals(c, this));
            _parent = null;
        }

        // ---------------------------------------------------------------- local values

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        // ---------------------------------------------------------------- world values

        public Vector3 position
        {
            get => _parent != null ? _parent.TransformPoint(_localPosition) : _localPosition;
            set => _localPosition = _parent != null ? _parent.InverseTransformPoint(value) : value;
        }

        public Quaternion rotation
        {
            get => _parent != null ? _parent.rotation * _localRotation : _localRotation;
            set => _localRotation = _parent != null ? Quaternion.Inverse(_parent.rotation) * value : value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        /// <summary>
        /// This multiplies the local scales up the chain axis by axis and ignores rotation. Unity
        /// derives lossyScale from the full world matrix, so under a rotated, non-uniformly scaled
        /// parent the two give different results.
        /// </summary>
        public Vector3 lossyScale => _parent != null ? Vector3.Scale(_parent.lossyScale, _localScale) : _localScale;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 right => rotation * Vector3.right;

        public Vector3 forward => rotation * Vector3.forward;

        /// <summary>Local point of this transform -> world point.</summary>
        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, point);
            return _parent != null ? _parent.TransformPoint(p) : p;
        }

        /// <summary>World point -> local point of this transform.</summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = _parent != null ? _parent.InverseTransformPoint(point) : point;
            Vector3 v = Quaternion.Inverse(_localRotation) * (p - _localPosition);
            return new Vector3(Div(v.x, _localScale.x), Div(v.y, _localScale.y), Div(v.z, _localScale.z));
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude < 1e-12f) return;
            rotation = Quaternion.LookRotation(direction, worldUp);
        }
    }
}
