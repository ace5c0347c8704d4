// Stand-in for the Unity engine: plain physics with axis-aligned boxes, and a nav agent on an
// all-walkable plane (see README).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        internal virtual Vector3 LocalCenter => Vector3.zero;
        internal virtual Vector3 LocalSize => Vector3.zero;
        /// <summary>World box: from the transform's position and lossyScale, rotation ignored.</summary>
        internal void Box(out Vector3 min, out Vector3 max)
        {
            var s = transform.lossyScale;
            var c = transform.position + Vector3.Scale(LocalCenter, s);
            var half = Vector3.Scale(LocalSize, s) / 2;
            half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
            min = c - half; max = c + half;
        }
        internal bool Live => !_destroyed && m_Enabled && _go.activeInHierarchy;
    }

    public sealed class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }
        internal override Vector3 LocalCenter => m_Center;
        internal override Vector3 LocalSize => m_Size;
    }

    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public sealed class CharacterController : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Height = 2f, m_Radius = 0.5f;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public float height { get => m_Height; set => m_Height = value; }
        public float radius { get => m_Radius; set => m_Radius = value; }
        internal override Vector3 LocalCenter => m_Center;
        /// <summary>
        /// The capsule is treated as an upright box, radius * 2 wide and height tall, so its
        /// rounded ends and its rotation play no part, unlike in Unity.
        /// </summary>
        internal override Vector3 LocalSize => new Vector3(m_Radius * 2, m_Height, m_Radius * 2);
        public bool isGrounded { get; private set; }

        /// <summary>Moves by motion; going down, stops on top of a solid collider it would pass.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Box(out var min, out var max);
            isGrounded = false;
            if (motion.y < 0)
            {
                float bottom = min.y, newBottom = min.y + motion.y, landing = float.NegativeInfinity;
                foreach (var other in Physics.Colliders())
                {
                    if (other == this || other.isTrigger) continue;
                    other.Box(out var omin, out var omax);
                    bool overXZ = min.x + motion.x < omax.x && max.x + motion.x > omin.x && min.z + motion.z < omax.z && max.z + motion.z > omin.z;
                    if (overXZ && omax.y <= bottom + 1e-4f && omax.y >= newBottom) landing = Math.Max(landing, omax.y);
                }
                if (!float.IsNegativeInfinity(landing))
                {
                    motion.y = landing - bottom;
                    isGrounded = true;
                }
            }
            // Only downward motion is checked. Sideways and upward motion pass through colliders
            // and never report Sides or Above, while Unity's controller is stopped by them and
            // reports those flags.
            transform.position = transform.position + motion;
            return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] Vector2 m_Offset;
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1, 1);
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public struct LayerMask
    {
        internal static Dictionary<int, string> _names;
        static LayerMask() => Reset();
        internal static void Reset() => _names = new Dictionary<int, string> { [0] = "Default", [2] = "Ignore Raycast", [5] = "UI" };

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int layer = NameToLayer(n);
                if (layer >= 0) mask |= 1 << layer;
            }
            return mask;
        }
        /// <summary>
        /// NameToLayer is internal in this stub but public in Unity, and only layers 0, 2 and 5
        /// have names unless _names is filled.
        /// </summary>
        internal static int NameToLayer(string layerName) => _names.Where(p => p.Value == layerName).Select(p => p.Key).DefaultIfEmpty(-1).First();
    }

    public class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static IEnumerable<Collider> Colliders() =>
            Runtime.Objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g._components.OfType<Collider>()).Where(c => c.Live);

        static IEnumerable<Collider> OnLayers(int mask) => Colliders().Where(c => (mask & (1 << c.gameObject.layer)) != 0);

        static int Fill(IEnumerable<Collider> found, Collider[] results)
        {
            int n = 0;
            foreach (var c in found) { if (n >= results.Length) break; results[n++] = c; }
            return n;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = DefaultRaycastLayers) =>
            Fill(OnLayers(layerMask).Where(c =>
            {
                c.Box(out var min, out var max);
                var p = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                return (p - position).sqrMagnitude <= radius * radius;
            }), results);

        /// <summary>
        /// orientation is ignored, so the query box is always axis-aligned, while Unity rotates it.
        /// </summary>
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation, int mask = DefaultRaycastLayers) =>
            Fill(OnLayers(mask).Where(c =>
            {
                c.Box(out var min, out var max);
                return Overlaps(min, max, center - halfExtents, center + halfExtents);
            }), results);

        internal static bool Overlaps(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax) =>
            amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;

        /// <summary>Ray against boxes: the hits within maxDistance, nearest first; a ray starting inside a box does not hit it.</summary>
        static List<RaycastHit> Hits(Ray ray, float maxDistance, int mask)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in OnLayers(mask))
            {
                c.Box(out var min, out var max);
                float tmin = 0, tmax = maxDistance;
                bool hit = true, inside = true;
                for (int i = 0; i < 3 && hit; i++)
                {
                    float o = i == 0 ? ray.origin.x : i == 1 ? ray.origin.y : ray.origin.z;
                    float d = i == 0 ? ray.direction.x : i == 1 ? ray.direction.y : ray.direction.z;
                    float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                    if (o < lo || o > hi) inside = false;
                    if (Math.Abs(d) < 1e-8f) { if (o < lo || o > hi) hit = false; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    if (t1 > t2) (t1, t2) = (t2, t1);
                    tmin = Math.Max(tmin, t1); tmax = Math.Min(tmax, t2);
                    if (tmin > tmax) hit = false;
                }
                if (hit && !inside) hits.Add(new RaycastHit { collider = c, distance = tmin, point = ray.GetPoint(tmin) });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        public static bool Raycast(Ray ray, float maxDistance, int layerMask) => Hits(ray, maxDistance, layerMask).Count > 0;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = Hits(ray, maxDistance, layerMask);
            hitInfo = hits.FirstOrDefault();
            return hits.Count > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) => Raycast(new Ray(origin, direction), maxDistance, layerMask);
        /// <summary>
        /// Hits are filled in nearest first, while Unity's RaycastNonAlloc gives them in no
        /// guaranteed order.
        /// </summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask)
        {
            int n = 0;
            foreach (var h in Hits(ray, maxDistance, layerMask)) { if (n >= results.Length) break; results[n++] = h; }
            return n;
        }

        static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();
        internal static void Reset() => _touching = new HashSet<(Collider, Collider)>();

        /// <summary>One fixed step's trigger check: OnTriggerEnter to both objects when a pair with a trigger begins to overlap, OnTriggerExit when it parts.</summary>
        internal static void CheckTriggers()
        {
            var cs = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cs.Count; i++)
                for (int j = i + 1; j < cs.Count; j++)
                {
                    // Pairs produce trigger messages without a Rigidbody on either collider, while
                    // Unity sends trigger messages only when at least one collider of the pair has
                    // a Rigidbody.
                    if (!cs[i].isTrigger && !cs[j].isTrigger) continue;
                    if (cs[i].gameObject == cs[j].gameObject) continue;
                    cs[i].Box(out var amin, out var amax);
                    cs[j].Box(out var bmin, out var bmax);
                    if (Overlaps(amin, amax, bmin, bmax)) now.Add((cs[i], cs[j]));
                }
            foreach (var p in now.Where(p => !_touching.Contains(p)).ToList()) Send(p, "OnTriggerEnter");
            foreach (var p in _touching.Where(p => !now.Contains(p)).ToList()) Send(p, "OnTriggerExit");
            _touching = now;
        }

        static void Send((Collider a, Collider b) p, string msg)
        {
            if (!Object.IsNull(p.a) && !Object.IsNull(p.b.gameObject)) SendTo(p.a.gameObject, msg, p.b);
            if (!Object.IsNull(p.b) && !Object.IsNull(p.a.gameObject)) SendTo(p.b.gameObject, msg, p.a);
        }

        static void SendTo(GameObject go, string msg, Collider other)
        {
            if (go._destroyed) return;
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour mb && !mb._destroyed) Runtime.Call(mb, msg, other, true);
        }
    }
}

namespace UnityEngine.AI
{
    /// <summary>No mesh: the whole plane is walkable, and the agent goes straight to its destination.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f, m_StoppingDistance;
        Vector3 _destination;
        bool _hasPath;
        public float speed { get => m_Speed; set => m_Speed = value; }
        public float stoppingDistance { get => m_StoppingDistance; set => m_StoppingDistance = value; }
        public bool isOnNavMesh => enabled && _go.activeInHierarchy;
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        /// <summary>
        /// Always false, because SetDestination sets the path at once. In Unity, paths are computed
        /// asynchronously, so pathPending can be true right after SetDestination.
        /// </summary>
        public bool pathPending => false;
        public Vector3 pathEndPosition => _hasPath ? _destination : transform.position;
        public float remainingDistance => _hasPath ? (_destination - transform.position).magnitude : 0;

        public bool SetDestination(Vector3 target)
        {
            if (!isOnNavMesh) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
            _destination = target;
            _hasPath = true;
            return true;
        }

        public void Move(Vector3 offset) => transform.position = transform.position + offset;


        internal void Step(float dt)
        {
            if (!isOnNavMesh || isStopped || !_hasPath) return;
            var to = _destination - transform.position;
            float dist = to.magnitude;
            if (dist == 0 || dist <= m_StoppingDistance) return;
            // The agent moves at full speed from the first step and turns at once, while Unity's
            // agent speeds up by acceleration and turns by angularSpeed. With updatePosition
            // false, nothing advances in this stub, while Unity still moves the agent's simulated
            // nextPosition.
            if (updatePosition) transform.position = m_Speed * dt >= dist ? _destination : transform.position + to.normalized * (m_Speed * dt);
            if (updateRotation && to.x * to.x + to.z * to.z > 1e-8f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
        }
    }

    public sealed class NavMeshObstacle : Behaviour { }
}
