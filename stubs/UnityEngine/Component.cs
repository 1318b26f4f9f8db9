// Stand-in for UnityEngine.Component (Unity cannot run here): a part attached to a GameObject; name, tag and
// the GetComponent* lookups forward to that GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject owner) { _gameObject = owner; }

        public GameObject gameObject => _gameObject;

        public Transform transform => _gameObject?.transform;

        internal override string GetNameCore() => _gameObject != null ? _gameObject.name : base.GetNameCore();

        internal override void SetNameCore(string value)
        {
            if (_gameObject != null) _gameObject.name = value;
            else base.SetNameCore(value);
        }

        public string tag
        {
            get => _gameObject.tag;
            set => _gameObject.tag = value;
        }

        public bool CompareTag(string tag) => _gameObject.CompareTag(tag);

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();

        public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);

        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();

        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => _gameObject.GetComponentInChildren(type, includeInactive);

        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => _gameObject.GetComponentsInChildren(type, includeInactive);

        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();

        public T GetComponentInParent<T>(bool includeInactive) => _gameObject.GetComponentInParent<T>(includeInactive);

        public Component GetComponentInParent(Type type, bool includeInactive = false) => _gameObject.GetComponentInParent(type, includeInactive);

        /// <summary>
        /// Only this overload exists here, whereas Unity's Component also has SendMessage(name) and
        /// overloads that take SendMessageOptions.
        /// </summary>
        public void SendMessage(string methodName, object value) => _gameObject.SendMessage(methodName, value);
    }
}
