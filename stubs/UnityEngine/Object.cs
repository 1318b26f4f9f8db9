// Stand-in for UnityEngine.Object (Unity cannot run here): names, instance ids, the "destroyed equals null"
// comparison, Instantiate as a deep copy of a GameObject hierarchy, Destroy at the end of the frame,
// DontDestroyOnLoad and FindObjectOfType over the live objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;

        private readonly int _instanceId = System.Threading.Interlocked.Increment(ref _nextInstanceId);
        private string _name = string.Empty;

        /// <summary>True once the engine destroyed the object; it then compares equal to null.</summary>
        internal bool IsDestroyed;

        public string name
        {
            get { return GetNameCore(); }
            set { SetNameCore(value); }
        }

        internal virtual string GetNameCore() => _name;

        internal virtual void SetNameCore(string value) { _name = value ?? string.Empty; }

        public int GetInstanceID() => _instanceId;

        public override string ToString() => IsDestroyed ? "null" : name + " (" + GetType().FullName + ")";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsDestroyed;

        public override int GetHashCode() => _instanceId;

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDestroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        // ---------------------------------------------------------------- Instantiate

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);

        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Clone(original, null, false, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Clone(original, parent, false, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Instantiate((Object)original, parent, worldPositionStays);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        // ---------------------------------------------------------------- Destroy

        /// <summary>Destroys the object at the end of the current frame (or after <paramref name="t"/> seconds).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj)) return;
            EngineRuntime.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj)) return;
            // allowDestroyingAssets is ignored, so an asset is destroyed like any other object.
            // Unity refuses to destroy an asset unless that flag is true.
            EngineRuntime.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            if (IsNull(target)) return;
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.SceneData = SceneData.DontDestroyOnLoad;
        }

        // ---------------------------------------------------------------- Find

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) => EngineRuntime.FindObjects(type, false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => EngineRuntime.FindObjects(typeof(T), false).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) => EngineRuntime.FindObjects(type, false).ToArray();
    }
}

namespace UnityEngine
{
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Instantiate: copies a GameObject hierarchy with new objects of the same types. Fields the engine would
    /// serialize are copied (public and [SerializeField] fields of project types; all non-delegate fields of the
    /// stand-in types), with references into the copied hierarchy remapped to the copies.
    /// </summary>
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Assembly StandInAssembly = typeof(Object).Assembly;
        private static readonly MethodInfo MemberwiseCloneMethod =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!ReferenceEquals(parent, null) && parent.IsDestroyed) parent = null;

            GameObject sourceRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceRoot == null) return CloneAsset(original);

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component Source, Component Copy)>();
            GameObject copyRoot = CopyNode(sourceRoot.transform, parent, map, pairs);
            copyRoot.name = sourceRoot.name + "(Clone)";

            foreach ((Component source, Component copy) in pairs)
            {
                if (source is Transform st)
                {
                    var ct = (Transform)copy;
                    ct.localPosition = st.localPosition;
                    ct.localRotation = st.localRotation;
                    ct.localScale = st.localScale;
                }
                if (source is Behaviour sb) ((Behaviour)copy).SetEnabledSilently(sb.enabled);
                CopyFields(source, copy, source.GetType(), map, 0);
            }

            Transform root = copyRoot.transform;
            Transform sourceTransform = sourceRoot.transform;
            if (position.HasValue)
            {
                root.position = position.Value;
                root.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent == null || worldSpace)
            {
                root.position = sourceTransform.position;
                root.rotation = sourceTransform.rotation;
                if (parent != null)
                {
                    Vector3 world = sourceTransform.lossyScale;
                    Vector3 p = parent.lossyScale;
                    root.localScale = new Vector3(p.x == 0 ? world.x : world.x / p.x, p.y == 0 ? world.y : world.y / p.y, p.z == 0 ? world.z : world.z / p.z);
                }
            }

            EngineRuntime.RefreshActivation(copyRoot);
            return original is GameObject ? copyRoot : map[original];
        }

        private static GameObject CopyNode(Transform source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            GameObject sourceGo = source.gameObject;
            var copy = new GameObject(sourceGo.name, source.GetType(), true);
            copy.SetActiveSelfSilently(sourceGo.activeSelf);
            copy.tag = sourceGo.tag;
            copy.layer = sourceGo.layer;
            copy.transform.AttachSilently(parent);
            map[sourceGo] = copy;
            map[source] = copy.transform;
            pairs.Add((source, copy.transform));
            foreach (Component c in sourceGo.Components.ToArray())
            {
                if (c is Transform || c.IsDestroyed) continue;
                Component cc = EngineRuntime.CreateComponentInstance(c.GetType());
                cc.Attach(copy);
                copy.Components.Add(cc);
                map[c] = cc;
                pairs.Add((c, cc));
            }
            foreach (Transform child in source.Children.ToArray()) CopyNode(child, copy.transform, map, pairs);
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, original.GetType(), new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static bool IsCoreType(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
            || t == typeof(Transform) || t == typeof(GameObject) || t == typeof(object) || t == typeof(ValueType);

        private static bool IsStandIn(Type t) => t.Assembly == StandInAssembly;

        private static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType)
            {
                bool standIn = IsStandIn(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!standIn)
                    {
                        if (f.IsInitOnly) continue;
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                        if (f.FieldType.IsInterface || f.FieldType == typeof(object)) continue;
                    }
                    if (TryCopyValue(f.GetValue(source), map, depth, standIn, out object value))
                    {
                        f.SetValue(target, value);
                    }
                }
            }
        }

        /// <summary>A copy of one serialized value; false when the engine would not serialize it.</summary>
        private static bool TryCopyValue(object value, Dictionary<Object, Object> map, int depth, bool standIn, out object result)
        {
            result = null;
            // A null field stays null in the copy. Unity's serializer has no null for lists,
            // arrays or serializable classes in such fields, so in Unity the clone gets an empty
            // one instead.
            if (value == null) return true;
            if (depth > MaxDepth) return false;
            Type type = value.GetType();

            if (value is Object obj)
            {
                result = map.TryGetValue(obj, out Object mapped) ? mapped : obj;
                return true;
            }
            if (value is string || type.IsPrimitive || type.IsEnum || value is decimal)
            {
                result = value;
                return true;
            }
            if (value is Delegate) return false;
            if (type.IsValueType)
            {
                if (!HasReferenceFields(type))
                {
                    result = value;
                    return true;
                }
                object box = MemberwiseCloneMethod.Invoke(value, null);
                CopyFields(value, box, type, map, depth + 1);
                result = box;
                return true;
            }
            if (type.IsArray)
            {
                var array = (Array)value;
                Type element = type.GetElementType();
                if (array.Rank != 1 || typeof(Delegate).IsAssignableFrom(element)) return false;
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!TryCopyValue(array.GetValue(i), map, depth + 1, standIn, out object item)) return false;
                    copy.SetValue(item, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(element)) return false;
                var list = (System.Collections.IList)value;
                var copy = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    if (!TryCopyValue(item, map, depth + 1, standIn, out object itemCopy)) return false;
                    copy.Add(itemCopy);
                }
                result = copy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract)
            {
                object copy;
                try
                {
                    copy = Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    copy = RuntimeHelpers.GetUninitializedObject(type);
                }
                CopyFields(value, copy, type, map, depth + 1);
                result = copy;
                return true;
            }
            return false;
        }

        private static readonly Dictionary<Type, bool> ReferenceFieldCache = new Dictionary<Type, bool>();

        private static bool HasReferenceFields(Type valueType)
        {
            lock (ReferenceFieldCache)
            {
                if (ReferenceFieldCache.TryGetValue(valueType, out bool cached)) return cached;
            }
            bool has = valueType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Any(f => !f.FieldType.IsPrimitive && !f.FieldType.IsEnum && (!f.FieldType.IsValueType || (f.FieldType != valueType && HasReferenceFields(f.FieldType))));
            lock (ReferenceFieldCache)
            {
                ReferenceFieldCache[valueType] = has;
            }
            return has;
        }
    }
}
