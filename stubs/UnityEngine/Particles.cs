// Stand-in for Unity's ParticleSystem and its modules. It is a stand-in: no particle is simulated. The system
// keeps its play state and the values set on it; the modules are handles that write through to their
// system (the game reads a module into a local and assigns its properties). particleCount is a plain value the
// host may set; Stop with StopEmittingAndClear and Clear set it to 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1,
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3,
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4,
    }

    public struct ParticleSystemMinMaxCurve
    {
        public ParticleSystemMinMaxCurve(float constant)
        {
            mode = ParticleSystemCurveMode.Constant;
            this.constant = constant;
            constantMin = constant;
            constantMax = constant;
        }

        public ParticleSystemMinMaxCurve(float min, float max)
        {
            mode = ParticleSystemCurveMode.TwoConstants;
            constant = max;
            constantMin = min;
            constantMax = max;
        }

        public ParticleSystemCurveMode mode { get; set; }
        public float constant { get; set; }
        public float constantMin { get; set; }
        public float constantMax { get; set; }

        public static implicit operator ParticleSystemMinMaxCurve(float constant)
        {
            return new ParticleSystemMinMaxCurve(constant);
        }
    }

    public struct ParticleSystemMinMaxGradient
    {
        public ParticleSystemMinMaxGradient(Color color)
        {
            mode = ParticleSystemGradientMode.Color;
            this.color = color;
            colorMin = color;
            colorMax = color;
            gradient = null;
        }

        public ParticleSystemMinMaxGradient(Gradient gradient)
        {
            mode = ParticleSystemGradientMode.Gradient;
            color = Color.white;
            colorMin = Color.white;
            colorMax = Color.white;
            this.gradient = gradient;
        }

        public ParticleSystemGradientMode mode { get; set; }
        public Color color { get; set; }
        public Color colorMin { get; set; }
        public Color colorMax { get; set; }
        public Gradient gradient { get; set; }

        public static implicit operator ParticleSystemMinMaxGradient(Color color)
        {
            return new ParticleSystemMinMaxGradient(color);
        }

        public static implicit operator ParticleSystemMinMaxGradient(Gradient gradient)
        {
            return new ParticleSystemMinMaxGradient(gradient);
        }
    }

    public class ParticleSystem : Component
    {
        private readonly MainState _main = new MainState();
        private readonly ShapeState _shape = new ShapeState();
        private readonly EmissionState _emission = new EmissionState();
        private readonly List<Component> _triggerColliders = new List<Component>();
        [NonSerialized] private bool _isPlaying;
        [NonSerialized] private bool _isPaused;
        [NonSerialized] private bool _isEmitting;
        private bool _triggerEnabled;

        public bool isPlaying { get { return _isPlaying; } }
        public bool isPaused { get { return _isPaused; } }
        public bool isStopped { get { return !_isPlaying && !_isPaused; } }
        public bool isEmitting { get { return _isEmitting; } }

        /// <summary>Live particles: a plain value (the host may set it); cleared by Clear and StopEmittingAndClear.</summary>
        public int particleCount { get; set; }

        /// <summary>Old API: the main module's maxParticles.</summary>
        public int maxParticles
        {
            get { return _main.MaxParticles; }
            set { _main.MaxParticles = value; }
        }

        /// <summary>
        /// time never advances in this stub, since nothing is simulated: it keeps whatever is set,
        /// and only a Stop with StopEmittingAndClear puts it back to 0. In Unity it runs on with
        /// playback.
        /// </summary>
        public float time { get; set; }

        public MainModule main { get { return new MainModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public TriggerModule trigger { get { return new TriggerModule(this); } }

        /// <summary>Host: the collider set with trigger.SetCollider at that index, or null.</summary>
        public Component GetTriggerCollider(int index)
        {
            return index >= 0 && index < _triggerColliders.Count ? _triggerColliders[index] : null;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            _isPlaying = true;
            _isPaused = false;
            _isEmitting = true;
            if (withChildren)
            {
                ForChildren(ps => ps.Play(false));
            }
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            _isPlaying = false;
            _isPaused = false;
            _isEmitting = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
            {
                particleCount = 0;
                time = 0f;
            }
            if (withChildren)
            {
                ForChildren(ps => ps.Stop(false, stopBehavior));
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            if (_isPlaying)
            {
                _isPlaying = false;
                _isPaused = true;
            }
            if (withChildren)
            {
                ForChildren(ps => ps.Pause(false));
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            particleCount = 0;
            if (withChildren)
            {
                ForChildren(ps => ps.Clear(false));
            }
        }

        /// <summary>
        /// Particles never age or die in this stub, so a count raised here stays until Clear or a
        /// clearing Stop. In Unity, emitted particles expire after their lifetime.
        /// </summary>
        public void Emit(int count)
        {
            particleCount = System.Math.Min(particleCount + count, _main.MaxParticles);
        }

        /// <summary>
        /// Only this system is checked here. Unity's IsAlive() also counts child particle systems
        /// by default.
        /// </summary>
        public bool IsAlive() { return _isPlaying || particleCount > 0; }

        private void ForChildren(System.Action<ParticleSystem> action)
        {
            if (gameObject == null)
            {
                return;
            }
            foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>(true))
            {
                if (!ReferenceEquals(child, this))
                {
                    action(child);
                }
            }
        }

        [Serializable]
        private sealed class MainState
        {
            public ParticleSystemMinMaxCurve StartLifetime = 5f;
            public ParticleSystemMinMaxCurve StartSize = 1f;
            public ParticleSystemMinMaxCurve StartSpeed = 5f;
            public ParticleSystemMinMaxCurve StartRotation = 0f;
            public ParticleSystemMinMaxGradient StartColor = Color.white;
            public float Duration = 5f;
            public bool Loop = true;
            public bool PlayOnAwake = true;
            public int MaxParticles = 1000;
            public float SimulationSpeed = 1f;
        }

        [Serializable]
        private sealed class ShapeState
        {
            public bool Enabled = true;
            public MeshRenderer MeshRenderer;
            public SpriteRenderer SpriteRenderer;
            public float Radius = 1f;
            public Vector3 Scale = Vector3.one;
            public Vector3 Position = Vector3.zero;
        }

        [Serializable]
        private sealed class EmissionState
        {
            public bool Enabled = true;
            public ParticleSystemMinMaxCurve RateOverTime = 10f;
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system) { _system = system; }

            public ParticleSystemMinMaxCurve startLifetime { get { return _system._main.StartLifetime; } set { _system._main.StartLifetime = value; } }
            public ParticleSystemMinMaxCurve startSize { get { return _system._main.StartSize; } set { _system._main.StartSize = value; } }
            public ParticleSystemMinMaxCurve startSpeed { get { return _system._main.StartSpeed; } set { _system._main.StartSpeed = value; } }
            public ParticleSystemMinMaxCurve startRotation { get { return _system._main.StartRotation; } set { _system._main.StartRotation = value; } }
            public ParticleSystemMinMaxGradient startColor { get { return _system._main.StartColor; } set { _system._main.StartColor = value; } }
            public float duration { get { return _system._main.Duration; } set { _system._main.Duration = value; } }
            public bool loop { get { return _system._main.Loop; } set { _system._main.Loop = value; } }
            public bool playOnAwake { get { return _system._main.PlayOnAwake; } set { _system._main.PlayOnAwake = value; } }
            public int maxParticles { get { return _system._main.MaxParticles; } set { _system._main.MaxParticles = value; } }
            public float simulationSpeed { get { return _system._main.SimulationSpeed; } set { _system._main.SimulationSpeed = value; } }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system) { _system = system; }

            public bool enabled { get { return _system._shape.Enabled; } set { _system._shape.Enabled = value; } }
            public MeshRenderer meshRenderer { get { return _system._shape.MeshRenderer; } set { _system._shape.MeshRenderer = value; } }
            public SpriteRenderer spriteRenderer { get { return _system._shape.SpriteRenderer; } set { _system._shape.SpriteRenderer = value; } }
            public float radius { get { return _system._shape.Radius; } set { _system._shape.Radius = value; } }
            public Vector3 scale { get { return _system._shape.Scale; } set { _system._shape.Scale = value; } }
            public Vector3 position { get { return _system._shape.Position; } set { _system._shape.Position = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) { _system = system; }

            public bool enabled { get { return _system._emission.Enabled; } set { _system._emission.Enabled = value; } }
            public ParticleSystemMinMaxCurve rateOverTime { get { return _system._emission.RateOverTime; } set { _system._emission.RateOverTime = value; } }
        }

        public struct TriggerModule
        {
            private readonly ParticleSystem _system;

            internal TriggerModule(ParticleSystem system) { _system = system; }

            public bool enabled { get { return _system._triggerEnabled; } set { _system._triggerEnabled = value; } }
            public int maxColliderCount { get { return _system._triggerColliders.Count; } }

            public void SetCollider(int index, Component collider)
            {
                List<Component> list = _system._triggerColliders;
                while (list.Count <= index)
                {
                    list.Add(null);
                }
                list[index] = collider;
            }

            public Component GetCollider(int index)
            {
                return _system.GetTriggerCollider(index);
            }
        }
    }
}
