// Stand-in for Unity's 3D physics (Collider, BoxCollider, Rigidbody, Physics casts, trigger messages, LayerMask)
// and the 2D BoxCollider2D the game reads. It is a stand-in: boxes are axis-aligned (rotation is ignored), casts test
// enabled BoxColliders of active objects, a Rigidbody just moves its transform by its velocity, and trigger
// messages are sent by name when two boxes start or stop overlapping.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2,
    }

    /// <summary>
    /// Layer names and masks. The engine's built-in layers are known; any other name gets the next free user
    /// layer (8 to 31) the first time it is asked for, as if the project's settings listed it.
    /// </summary>
    public struct LayerMask
    {
        private static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
        };

        private int _mask;

        public int value { get { return _mask; } set { _mask = value; } }

        public static implicit operator int(LayerMask mask)
        {
            return mask._mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            return new LayerMask { _mask = intVal };
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (Layers)
            {
                if (Layers.TryGetValue(layerName, out int layer))
                {
                    return layer;
                }
                for (int candidate = 8; candidate < 32; candidate++)
                {
                    if (!Layers.ContainsValue(candidate))
                    {
                        Layers[layerName] = candidate;
                        return candidate;
                    }
                }
                return -1;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (Layers)
            {
                foreach (var entry in Layers)
                {
                    if (entry.Value == layer)
                    {
                        return entry.Key;
                    }
                }
            }
            return string.Empty;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames ?? new string[0])
            {
                int layer = NameToLayer(name);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size * 0.5f;
        }

        public Vector3 center { get { return _center; } set { _center = value; } }
        public Vector3 extents { get { return _extents; } set { _extents = value; } }
        public Vector3 size { get { return _extents * 2f; } set { _extents = value * 0.5f; } }
        public Vector3 min { get { return _center - _extents; } }
        public Vector3 max { get { return _center + _extents; } }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }

        public bool Intersects(Bounds other)
        {
            Vector3 aMin = min, aMax = max, bMin = other.min, bMax = other.max;
            return aMin.x <= bMax.x && aMax.x >= bMin.x
                && aMin.y <= bMax.y && aMax.y >= bMin.y
                && aMin.z <= bMax.z && aMax.z >= bMin.z;
        }

        public override string ToString()
        {
            return "Center: " + _center + ", Extents: " + _extents;
        }
    }

    public struct Ray
    {
        private Vector3 _origin;
        private Vector3 _direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            _origin = origin;
            _direction = Normalize(direction);
        }

        public Vector3 origin { get { return _origin; } set { _origin = value; } }
        public Vector3 direction { get { return _direction; } set { _direction = Normalize(value); } }

        public Vector3 GetPoint(float distance)
        {
            return _origin + _direction * distance;
        }

        internal static Vector3 Normalize(Vector3 v)
        {
            float length = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
            return length > 1e-6f ? new Vector3(v.x / length, v.y / length, v.z / length) : new Vector3(0f, 0f, 0f);
        }
    }

    public struct RaycastHit
    {
        internal Collider _collider;
        internal Vector3 _point;
        internal float _distance;

        public Collider collider { get { return _collider; } }
        public Transform transform { get { return _collider != null ? _collider.transform : null; } }
        public Rigidbody rigidbody { get { return _collider != null ? _collider.attachedRigidbody : null; } }
        public Vector3 point { get { return _point; } set { _point = value; } }
        public float distance { get { return _distance; } set { _distance = value; } }
    }

    /// <summary>Base of the 3D colliders. Keeps its own enabled flag, like the engine's Collider.</summary>
    public class Collider : Component
    {
        private bool _enabled = true;
        [NonSerialized] internal long _physicsId;

        public Collider()
        {
            PhysicsWorld.Register(this);
        }

        public bool enabled { get { return _enabled; } set { _enabled = value; } }
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent, as the engine attaches it.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        /// <summary>World-space box of the collider; empty for the base class.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool IsLive
        {
            get { return this != null && _enabled && gameObject != null && gameObject.IsRunning; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>transform position + center * lossyScale, size * lossyScale; rotation is ignored.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 c = center, s = size;
                Vector3 worldCenter = transform.position + new Vector3(c.x * scale.x, c.y * scale.y, c.z * scale.z);
                Vector3 worldSize = new Vector3(Math.Abs(s.x * scale.x), Math.Abs(s.y * scale.y), Math.Abs(s.z * scale.z));
                return new Bounds(worldCenter, worldSize);
            }
        }
    }

    /// <summary>
    /// SphereCollider keeps only its center and radius and does not override bounds. Casts and the
    /// trigger step take only BoxColliders, so in this stub a sphere collider is never hit or
    /// overlapped, unlike in Unity.
    /// </summary>
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
    }

    /// <summary>
    /// No 2D physics runs in this stub. A BoxCollider2D is only data for the game to read, and it
    /// is never cast against and never gets trigger messages, unlike Unity's 2D colliders.
    /// </summary>
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    /// <summary>
    /// Moves its transform by velocity each physics step (after the FixedUpdate messages), adding gravity when
    /// useGravity is set and the body is not kinematic. Forces change the velocity by ForceMode.
    /// </summary>
    public class Rigidbody : Component
    {
        public Rigidbody()
        {
            PhysicsWorld.Register(this);
        }

        public Vector3 velocity { get; set; } = Vector3.zero;
        /// <summary>
        /// angularVelocity is stored but never applied: Step only moves the position, so a body
        /// never turns here, unlike in Unity.
        /// </summary>
        public Vector3 angularVelocity { get; set; } = Vector3.zero;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }

        public void AddForce(Vector3 force)
        {
            AddForce(force, ForceMode.Force);
        }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic)
            {
                return;
            }
            float m = mass > 0f ? mass : 1f;
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: velocity = velocity + force * (dt / m); break;
                case ForceMode.Acceleration: velocity = velocity + force * dt; break;
                case ForceMode.Impulse: velocity = velocity + force * (1f / m); break;
                case ForceMode.VelocityChange: velocity = velocity + force; break;
            }
        }

        public void MovePosition(Vector3 position)
        {
            // The transform moves at once in this stub. Unity applies MovePosition during the next
            // physics step.
            transform.position = position;
        }

        internal void Step(float dt)
        {
            if (isKinematic)
            {
                return;
            }
            if (useGravity)
            {
                velocity = velocity + Physics.gravity * dt;
            }
            if (drag > 0f)
            {
                velocity = velocity * Math.Max(0f, 1f - drag * dt);
            }
            Vector3 v = velocity;
            if (v.x != 0f || v.y != 0f || v.z != 0f)
            {
                transform.position = transform.position + v * dt;
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(origin, direction, 0f, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(origin, direction, 0f, maxDistance, layerMask).Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = PhysicsWorld.Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits.OrderBy(h => h.distance).First() : default(RaycastHit);
            return hits.Length > 0;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(origin, direction, radius, maxDistance, layerMask);
        }

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Cast(ray.origin, ray.direction, radius, maxDistance, layerMask);
        }
    }

    /// <summary>
    /// The stand-in's physics state: every collider and body made, the overlapping trigger pairs, and the step
    /// run on EngineHost.FixedTick (bodies move, then overlaps are compared with the last step's).
    /// </summary>
    internal static class PhysicsWorld
    {
        private static readonly List<Collider> Colliders = new List<Collider>();
        private static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        private static readonly Dictionary<(long, long), (Collider, Collider)> Overlaps = new Dictionary<(long, long), (Collider, Collider)>();

        private static long _nextId;

        internal static void Hook()
        {
            EngineHost.FixedTick += Step;
            EngineHost.Resetting += Reset;
        }

        internal static void Register(Collider collider)
        {
            collider._physicsId = ++_nextId;
            Colliders.Add(collider);
        }

        internal static void Register(Rigidbody body)
        {
            Bodies.Add(body);
        }

        private static void Reset()
        {
            Physics.gravity = new Vector3(0f, -9.81f, 0f);
            Colliders.Clear();
            Bodies.Clear();
            Overlaps.Clear();
        }

        internal static bool InLayerMask(GameObject go, int layerMask)
        {
            return ((1 << go.layer) & layerMask) != 0;
        }

        /// <summary>
        /// Sweeps a point (radius 0) or a sphere along the direction and returns every live box it touches,
        /// newest collider first (as in Unity, the order of the hits is not by distance). A sphere is treated as the box grown by the radius; a start inside a box hits at 0.
        /// </summary>
        internal static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
        {
            Vector3 dir = Ray.Normalize(direction);
            var hits = new List<RaycastHit>();
            foreach (Collider collider in Colliders.AsEnumerable().Reverse().ToArray())
            {
                if (!collider.IsLive || !(collider is BoxCollider) || !InLayerMask(collider.gameObject, layerMask))
                {
                    continue;
                }
                Bounds b = collider.bounds;
                Vector3 grow = new Vector3(radius, radius, radius);
                if (SegmentHitsBox(origin, dir, maxDistance, b.min - grow, b.max + grow, out float distance))
                {
                    var hit = new RaycastHit { _collider = collider, _distance = distance, _point = origin + dir * distance };
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }

        private static bool SegmentHitsBox(Vector3 origin, Vector3 dir, float maxDistance, Vector3 min, Vector3 max, out float distance)
        {
            // tMin starts at 0, so a ray that begins inside a box reports that box at distance 0.
            // Unity's raycasts do not detect a collider that the ray starts inside.
            float tMin = 0f;
            float tMax = maxDistance;
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { dir.x, dir.y, dir.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis];
                float t2 = (hi[axis] - o[axis]) / d[axis];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax)
                {
                    distance = 0f;
                    return false;
                }
            }
            distance = tMin;
            return true;
        }

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            Bodies.RemoveAll(b => b == null);
            foreach (Rigidbody body in Bodies.ToArray())
            {
                if (body != null && body.gameObject != null && body.gameObject.IsRunning)
                {
                    body.Step(dt);
                }
            }

            Colliders.RemoveAll(c => c == null && !InAnyPair(c));
            var live = new List<(Collider collider, Bounds box, Rigidbody body)>();
            foreach (Collider collider in Colliders)
            {
                if (collider.IsLive && collider is BoxCollider)
                {
                    live.Add((collider, collider.bounds, collider.attachedRigidbody));
                }
            }

            var now = new Dictionary<(long, long), (Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i];
                    var b = live[j];
                    if (ReferenceEquals(a.collider.gameObject, b.collider.gameObject))
                    {
                        continue;
                    }
                    if (ReferenceEquals(a.body, null) && ReferenceEquals(b.body, null))
                    {
                        continue;
                    }
                    if (!ReferenceEquals(a.body, null) && ReferenceEquals(a.body, b.body))
                    {
                        continue;
                    }
                    if (!a.collider.isTrigger && !b.collider.isTrigger)
                    {
                        continue;
                    }
                    if (a.box.Intersects(b.box))
                    {
                        var pair = a.collider._physicsId <= b.collider._physicsId ? (a.collider, b.collider) : (b.collider, a.collider);
                        now[(pair.Item1._physicsId, pair.Item2._physicsId)] = pair;
                    }
                }
            }

            var ended = new List<(Collider, Collider)>();
            foreach (var entry in Overlaps)
            {
                if (!now.ContainsKey(entry.Key))
                {
                    ended.Add(entry.Value);
                }
            }
            var started = new List<(Collider, Collider)>();
            var stayed = new List<(Collider, Collider)>();
            foreach (var entry in now)
            {
                if (Overlaps.ContainsKey(entry.Key))
                {
                    stayed.Add(entry.Value);
                }
                else
                {
                    started.Add(entry.Value);
                }
            }

            foreach (var pair in ended)
            {
                Overlaps.Remove((pair.Item1._physicsId, pair.Item2._physicsId));
                Send(pair.Item1, pair.Item2, "OnTriggerExit");
            }
            foreach (var pair in started)
            {
                Overlaps[(pair.Item1._physicsId, pair.Item2._physicsId)] = pair;
                Send(pair.Item1, pair.Item2, "OnTriggerEnter");
            }
            foreach (var pair in stayed)
            {
                Send(pair.Item1, pair.Item2, "OnTriggerStay");
            }
        }

        private static bool InAnyPair(Collider collider)
        {
            foreach (var key in Overlaps.Keys)
            {
                if (key.Item1 == collider._physicsId || key.Item2 == collider._physicsId)
                {
                    return true;
                }
            }
            return false;
        }

        private static void Send(Collider a, Collider b, string message)
        {
            SendTo(a, b, message);
            SendTo(b, a, message);
        }

        /// <summary>
        /// Calls the message on every MonoBehaviour of the collider's object (disabled ones too, as the engine
        /// does for physics messages), with the other collider as argument. Destroyed objects get nothing.
        /// </summary>
        private static void SendTo(Collider receiver, Collider other, string message)
        {
            if (receiver == null || receiver.gameObject == null)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in receiver.gameObject.GetComponents<MonoBehaviour>())
            {
                MessageDispatcher.Send(behaviour, message, other);
            }
        }
    }
}
