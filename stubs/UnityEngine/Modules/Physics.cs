// Stand-in for UnityEngine physics (Unity engine): Collider, BoxCollider, Rigidbody, RaycastHit, Physics.Raycast/RaycastAll/Linecast over box colliders on layers, and trigger enter/exit messages checked on Host.FixedStepped.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract partial class Collider : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public abstract Bounds bounds { get; }
        // Distance along a unit world ray to where it enters this collider; no hit when the origin is inside, like PhysX.
        internal abstract bool Near(Vector3 origin, Vector3 dir, float maxDistance);
        /// <summary>
        /// Only BoxCollider implements these casts here, so raycasts and triggers see box colliders
        /// and nothing else.
        /// </summary>
        internal abstract bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal);
        internal bool Live => this != null && m_Enabled && ModuleRegistry.InScene(this);
        protected Collider() { ModuleRegistry.Add(this); }
    }

    public partial class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;
        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        Vector3[] Corners()
        {
            var h = m_Size * 0.5f; var t = transform; var r = new Vector3[8];
            for (int i = 0; i < 8; i++)
                r[i] = t.TransformPoint(m_Center + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
            return r;
        }

        public override Bounds bounds
        {
            get
            {
                var c = Corners(); Vector3 min = c[0], max = c[0];
                foreach (var p in c) { min = Vector3.Min(min, p); max = Vector3.Max(max, p); }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        // Quick rejection against the bounding sphere, on raw fields (raycasts are frequent).
        internal override bool Near(Vector3 o, Vector3 d, float maxDistance)
        {
            var t = (Transform)m_GameObject.m_Components[0];
            Vector3 c, s;
            if (ReferenceEquals(t.m_Parent, null) && m_Center.x == 0f && m_Center.y == 0f && m_Center.z == 0f) { c = t.m_LocalPosition; s = t.m_LocalScale; }
            else { c = t.TransformPoint(m_Center); s = t.lossyScale; }
            float sx = m_Size.x * s.x, sy = m_Size.y * s.y, sz = m_Size.z * s.z, r2 = (sx * sx + sy * sy + sz * sz) * 0.25f;
            float ox = c.x - o.x, oy = c.y - o.y, oz = c.z - o.z, along = ox * d.x + oy * d.y + oz * d.z;
            if (ox * ox + oy * oy + oz * oz <= r2) return true;
            if (along < 0f) return false;
            float px = ox - d.x * along, py = oy - d.y * along, pz = oz - d.z * along;
            return px * px + py * py + pz * pz <= r2 && along <= maxDistance + (float)Math.Sqrt(r2);
        }

        internal override bool Cast(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
        {
            distance = 0; normal = Vector3.zero;
            var t = transform;
            var lo = t.InverseTransformPoint(origin);
            var ld = t.InverseTransformPoint(origin + dir) - lo; // the ray parameter stays the world distance
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1; float sign = 0;
            for (int a = 0; a < 3; a++)
            {
                float o = lo[a] - m_Center[a], d = ld[a], h = Mathf.Abs(m_Size[a]) * 0.5f;
                if (Mathf.Abs(d) < 1e-9f) { if (o < -h || o > h) return false; continue; }
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                float s = -Mathf.Sign(d);
                if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
                if (t1 > tmin) { tmin = t1; axis = a; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0 || tmin > maxDistance) return false;
            var n = Vector3.zero; n[axis] = sign;
            distance = tmin; normal = t.TransformDirection(n).normalized;
            return true;
        }
    }

    public partial class Rigidbody : Component
    {
        /// <summary>
        /// A plain flag: no gravity, forces or movement are simulated for any Rigidbody, unlike
        /// Unity's physics.
        /// </summary>
        public bool isKinematic;
        public Rigidbody() { ModuleRegistry.Add(this); }
    }

    public partial struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        // Like Unity, the transform of the collider's Rigidbody when it has one.
        public Transform transform { get { if (collider == null) return null; var rb = collider.attachedRigidbody; return rb != null ? rb.transform : collider.transform; } }
    }

    public static partial class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            if (direction == Vector3.zero) return hits;
            var dir = direction.normalized;
            var all = ModuleRegistry.all;
            for (int i = 0; i < all.Count; i++)
            {
                if (!(all[i] is Collider c) || !c.m_Enabled || ReferenceEquals(c.m_GameObject, null) || (layerMask & (1 << c.m_GameObject.layer)) == 0) continue;
                if (!c.Near(origin, dir, maxDistance) || !ModuleRegistry.InScene(c)) continue;
                if (c.Cast(origin, dir, maxDistance, out var d, out var n))
                    hits.Add(new RaycastHit { collider = c, distance = d, normal = n, point = origin + dir * d });
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Cast(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(origin, direction, out _, maxDistance, layerMask);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Cast(origin, direction, maxDistance, layerMask).ToArray();
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
            => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
            => Linecast(start, end, out _, layerMask);

        // Trigger messages: a pair overlaps when a trigger collider and another collider, one of them with a Rigidbody,
        // have intersecting world bounds. Like Unity, a pair whose collider is disabled, deactivated or destroyed is dropped without OnTriggerExit.
        static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();

        internal static void ClearTriggers() => overlaps.Clear();

        internal static void StepTriggers()
        {
            var cols = ModuleRegistry.Live<Collider>().Where(c => c.m_Enabled).ToList();
            var now = new HashSet<(Collider, Collider)>();
            if (cols.Any(c => c.isTrigger))
            {
                var bodies = new HashSet<GameObject>(ModuleRegistry.Live<Rigidbody>().Select(r => r.m_GameObject));
                var body = cols.ToDictionary(c => c, c => { for (var t = c.transform; t != null; t = t.parent) if (bodies.Contains(t.gameObject)) return t.gameObject; return null; });
                var bounds = new Dictionary<Collider, Bounds>();
                Bounds B(Collider c) => bounds.TryGetValue(c, out var b) ? b : bounds[c] = c.bounds;
                // Overlap is tested on world-space bounding boxes, so a rotated box can report
                // contact where Unity's exact shapes would not, and no OnTriggerStay is ever sent,
                // unlike Unity, which sends it every fixed step while a pair overlaps.
                foreach (var t in cols.Where(c => c.isTrigger))
                    foreach (var c in cols)
                    {
                        if (c == t || now.Contains((c, t))) continue;
                        if (body[t] == null ? body[c] == null : body[t] == body[c]) continue;
                        if (Intersect(B(t), B(c))) now.Add((t, c));
                    }
            }
            var entered = now.Where(p => !overlaps.Contains(p) && !overlaps.Contains((p.Item2, p.Item1))).ToList();
            var exited = overlaps.Where(p => !now.Contains(p) && !now.Contains((p.Item2, p.Item1))).ToList();
            overlaps = now;
            foreach (var p in exited)
                if (p.Item1.Live && p.Item2.Live) Send("OnTriggerExit", p.Item1, p.Item2);
            foreach (var p in entered)
                if (p.Item1.Live && p.Item2.Live) Send("OnTriggerEnter", p.Item1, p.Item2);
        }

        static bool Intersect(Bounds a, Bounds b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        static void Send(string message, Collider a, Collider b)
        {
            SendTo(message, a, b);
            if (a.Live && b.Live) SendTo(message, b, a);
        }

        static void SendTo(string message, Collider self, Collider other)
        {
            var go = self.gameObject;
            var rb = self.attachedRigidbody;
            go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            if (rb != null && rb.gameObject != go) rb.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
