// Stand-in for UnityEngine.GameObject (Unity cannot run here): a named node with a Transform and a list of
// components, active state, tag and layer, AddComponent honouring [RequireComponent], GetComponent* lookups,
// Find, SendMessage by reflection, and the scene it belongs to.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;
        private SceneData _sceneData;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, typeof(Transform), true)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, typeof(Transform), true)
        {
            if (components == null) return;
            foreach (Type type in components)
            {
                if (type != null && !typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
            }
        }

        /// <summary>Used by Instantiate: no messages, the caller wires the copy up.</summary>
        internal GameObject(string name, Type transformType, bool register)
        {
            this.name = name;
            _transform = (Transform)EngineRuntime.CreateComponentInstance(transformType);
            _transform.Attach(this);
            Components.Add(_transform);
            _sceneData = SceneData.Active;
            if (register) EngineRuntime.Register(this);
        }

        public GameObject gameObject => this;

        public Transform transform => _transform;

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which raises an error when
        /// the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored as the layer here, with no range check, unlike Unity, which reports an
        /// error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// A tag that is not defined simply compares unequal and gives false in this stub, unlike
        /// Unity, which also logs an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public bool activeSelf => _activeSelf;

        /// <summary>True when this object and all its parents are active.</summary>
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._activeSelf) return false;
                }
                return true;
            }
        }

        [Obsolete("GameObject.active is obsolete. Use GameObject.SetActive(), GameObject.activeSelf or GameObject.activeInHierarchy.")]
        public bool active
        {
            get => activeInHierarchy;
            set => SetActive(value);
        }

        public void SetActive(bool value)
        {
            if (IsDestroyed || _activeSelf == value) return;
            _activeSelf = value;
            EngineRuntime.RefreshActivation(this);
        }

        /// <summary>Sets the flag without any message (Instantiate copies it before wiring up).</summary>
        internal void SetActiveSelfSilently(bool value) { _activeSelf = value; }

        public Scene scene
        {
            get
            {
                SceneData data = SceneData;
                return data == null || data.IsAsset ? default(Scene) : new Scene(data);
            }
        }

        /// <summary>The scene of the hierarchy root (the asset pseudo-scene for registered prefabs).</summary>
        internal SceneData SceneData
        {
            get
            {
                Transform root = _transform.root;
                return root == _transform ? _sceneData : root.gameObject.SceneData;
            }
            set
            {
                bool wasLive = IsLive;
                _sceneData = value;
                if (wasLive != IsLive) EngineRuntime.RefreshActivation(this);
            }
        }

        /// <summary>Sets the scene of a root without messages (unparenting keeps the former root's scene).</summary>
        internal void SetRootSceneSilently(SceneData data) { _sceneData = data; }

        /// <summary>Objects in a real scene run messages; registered prefab assets and destroyed objects do not.</summary>
        internal bool IsLive
        {
            get
            {
                if (IsDestroyed) return false;
                SceneData data = SceneData;
                return data != null && !data.IsAsset;
            }
        }

        /// <summary>Messages run for the components of this object.</summary>
        internal bool IsRunning => IsLive && activeInHierarchy;

        /// <summary>The transform is replaced when a RectTransform-like subclass is added.</summary>
        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement.CopyHierarchyFrom(old);
            int index = Components.FindIndex(c => ReferenceEquals(c, old));
            Components[index] = replacement;
            _transform = replacement;
            old.IsDestroyed = true;
        }

        // ---------------------------------------------------------------- components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException(nameof(componentType));
            if (!typeof(Component).IsAssignableFrom(componentType))
                throw new ArgumentException("AddComponent requires a Component type: " + componentType);
            if (componentType.IsAbstract || componentType.IsInterface)
            {
                Debug.LogError("Cannot add component of abstract type " + componentType.Name);
                return null;
            }

            foreach (Type required in EngineRuntime.RequiredComponents(componentType))
            {
                if (required != null && GetComponent(required) == null && required != componentType)
                {
                    if (typeof(Transform).IsAssignableFrom(required) && _transform != null && required.IsInstanceOfType(_transform)) continue;
                    AddComponent(required);
                }
            }

            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(_transform)) return _transform;
                var replacement = (Transform)EngineRuntime.CreateComponentInstance(componentType);
                replacement.Attach(this);
                ReplaceTransform(replacement);
                return replacement;
            }

            Component component = EngineRuntime.CreateComponentInstance(componentType);
            component.Attach(this);
            Components.Add(component);
            EngineRuntime.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in Components)
            {
                if (!c.IsDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();

        public Component[] GetComponents(Type type) => Components.Where(c => !c.IsDestroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) =>
            EngineRuntime.ComponentsInChildren(this, type, includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            EngineRuntime.ComponentsInChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            EngineRuntime.ComponentsInChildren(this, type, includeInactive).ToArray();

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);

        public Component GetComponentInParent(Type type, bool includeInactive = false) =>
            EngineRuntime.ComponentsInParent(this, type, includeInactive).FirstOrDefault();

        // ---------------------------------------------------------------- messages

        /// <summary>Calls the named method on every MonoBehaviour of this object (reflection, any access).</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in Components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.IsDestroyed)
                {
                    received |= MessageDispatcher.SendWithValue(mb, methodName, value);
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---------------------------------------------------------------- find

        /// <summary>Finds an active live GameObject by name, or by path "a/b/c" from a root.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (GameObject go in EngineRuntime.LiveGameObjects())
                {
                    if (go.transform.parent != null || go.name != rootName || !go.activeInHierarchy) continue;
                    if (slash < 0) return go;
                    Transform found = go.transform.Find(path.Substring(slash + 1));
                    if (found != null && found.gameObject.activeInHierarchy) return found.gameObject;
                }
                return null;
            }
            return EngineRuntime.LiveGameObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }
    }
}
