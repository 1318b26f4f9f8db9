// Stand-in for Unity's Animator and its controller asset. It is a stand-in: no animation runs; the animator
// keeps the parameters, triggers and state names the game sets so the host and tests can read them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        internal float _normalizedTime;

        public float normalizedTime { get { return _normalizedTime; } }
        public float length { get { return 1f; } }

        public bool IsName(string name)
        {
            return _name == name;
        }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        [NonSerialized] private readonly List<string> _triggerHistory = new List<string>();

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }

        /// <summary>Last state asked for with Play (host-readable).</summary>
        public string CurrentStateName { get; private set; }

        /// <summary>Every trigger set, in order (host-readable).</summary>
        public IReadOnlyList<string> TriggerHistory { get { return _triggerHistory; } }

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            _triggerHistory.Add(name);
        }

        public void ResetTrigger(string name) { _triggers.Remove(name); }

        /// <summary>Host: whether the trigger is set and not yet reset.</summary>
        public bool IsTriggerSet(string name) { return _triggers.Contains(name); }

        public void SetBool(string name, bool value) { _bools[name] = value; }
        public bool GetBool(string name) { return _bools.TryGetValue(name, out bool v) && v; }
        public void SetFloat(string name, float value) { _floats[name] = value; }
        public float GetFloat(string name) { return _floats.TryGetValue(name, out float v) ? v : 0f; }
        public void SetInteger(string name, int value) { _integers[name] = value; }
        public int GetInteger(string name) { return _integers.TryGetValue(name, out int v) ? v : 0; }

        public void Play(string stateName) { CurrentStateName = stateName; }
        public void Play(string stateName, int layer) { CurrentStateName = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { CurrentStateName = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { _name = CurrentStateName };
        }
    }
}
