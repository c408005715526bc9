// Stand-in for Unity's engine: plain 2D physics with axis-aligned boxes (only what src/ uses).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        internal virtual (Vector2 lo, Vector2 hi) Local => (Vector2.zero, Vector2.zero);
        internal Rigidbody2D Body => transform.GetComponentInParent<Rigidbody2D>();
        internal (Vector2 min, Vector2 max) Box
        {
            get
            {
                var (lo, hi) = Local;
                Vector3 p = transform.position, s = transform.lossyScale;
                float x0 = p.x + (lo.x + offset.x) * s.x, x1 = p.x + (hi.x + offset.x) * s.x;
                float y0 = p.y + (lo.y + offset.y) * s.y, y1 = p.y + (hi.y + offset.y) * s.y;
                return (new Vector2(Math.Min(x0, x1), Math.Min(y0, y1)), new Vector2(Math.Max(x0, x1), Math.Max(y0, y1)));
            }
        }
        public Bounds bounds
        {
            get
            {
                var (min, max) = Box;
                return new Bounds(new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0));
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override (Vector2 lo, Vector2 hi) Local => (size * -0.5f, size * 0.5f);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        /// <summary>
        /// The circle is treated as its bounding square, so raycasts, point overlaps and triggers
        /// also hit the corners outside the radius; Unity tests the true circle.
        /// </summary>
        internal override (Vector2 lo, Vector2 hi) Local => (new Vector2(-radius, -radius), new Vector2(radius, radius));
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        /// <summary>
        /// The edge is treated as the bounding box of its points, so for a diagonal edge the whole
        /// rectangle counts as solid; Unity tests only the line segments.
        /// </summary>
        internal override (Vector2 lo, Vector2 hi) Local => points == null || points.Length == 0 ? (Vector2.zero, Vector2.zero)
            : (new Vector2(points.Min(p => p.x), points.Min(p => p.y)), new Vector2(points.Max(p => p.x), points.Max(p => p.y)));
    }

    public class Rigidbody2D : Component
    {
        public bool simulated = true;
        [NonSerialized] public Vector2 velocity;
        [NonSerialized] Vector2 force;
        [NonSerialized] Vector2? target;

        public void AddForce(Vector2 f) => force += f;
        public void MovePosition(Vector2 position) => target = position;

        internal void Integrate(float dt)
        {
            if (simulated)
            {
                // Force is added as force * dt as if the mass were 1, and gravity is never
                // applied; in Unity, force is divided by the body's mass and gravity pulls every
                // simulated dynamic body.
                velocity += force * dt;
                var p = transform.position;
                Vector2 to = target ?? (Vector2)p + velocity * dt;
                transform.position = new Vector3(to.x, to.y, p.z);
            }
            force = Vector2.zero;
            target = null;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        static Type layers;
        public static int NameToLayer(string layerName)
        {
            if (layerName == "Default") return 0;
            layers ??= AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType("Layer")).FirstOrDefault(t => t != null);
            var f = layers?.GetField(layerName);
            return f != null && f.IsLiteral && f.FieldType == typeof(int) ? (int)f.GetRawConstantValue() : -1;
        }
    }

    public static class Physics2D
    {
        const int DefaultRaycastLayers = ~(1 << 2);
        static Dictionary<(int, int), (Collider2D a, Collider2D b)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

        static IEnumerable<Collider2D> Colliders(int layerMask) =>
            Engine.LiveComponents(typeof(Collider2D), false).Cast<Collider2D>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0 && (c.Body == null || c.Body.simulated));

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            var best = new RaycastHit2D { distance = float.PositiveInfinity };
            foreach (var c in Colliders(layerMask))
            {
                var (min, max) = c.Box;
                float t0 = 0, t1 = distance;
                if (!Slab(origin.x, d.x, min.x, max.x, ref t0, ref t1) || !Slab(origin.y, d.y, min.y, max.y, ref t0, ref t1) || t0 >= best.distance) continue;
                best = new RaycastHit2D { collider = c, distance = t0, point = origin + d * t0 };
            }
            if (best.collider == null) best.distance = 0;
            return best;
        }

        static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
        {
            if (d == 0) return o >= min && o <= max;
            float a = (min - o) / d, b = (max - o) / d;
            t0 = Math.Max(t0, Math.Min(a, b));
            t1 = Math.Min(t1, Math.Max(a, b));
            return t0 <= t1;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Colliders(layerMask).Where(c => { var (min, max) = c.Box; return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y; }).ToArray();

        internal static void Step()
        {
            foreach (Rigidbody2D rb in Engine.LiveComponents(typeof(Rigidbody2D), false).ToList()) rb.Integrate(Time.fixedDeltaTime);
            var all = Colliders(~0).Select(c => (c, box: c.Box, body: c.Body)).OrderBy(e => e.box.min.x).ToList();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count && all[j].box.min.x < all[i].box.max.x; j++)
                {
                    var (a, b) = (all[i], all[j]);
                    // Only pairs with at least one trigger are kept. Two solid colliders pass
                    // through each other here without being pushed apart and get no OnCollision
                    // messages, unlike Unity. Neither collider needs a Rigidbody2D here either,
                    // while Unity sends trigger messages only when at least one of the two has
                    // one.
                    if (!a.c.isTrigger && !b.c.isTrigger || a.c.gameObject == b.c.gameObject || a.body != null && a.body == b.body) continue;
                    if (a.box.min.y >= b.box.max.y || b.box.min.y >= a.box.max.y) continue;
                    int la = a.c.gameObject.layer, lb = b.c.gameObject.layer;
                    if (ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb)))) continue;
                    if (a.c._id > b.c._id) (a, b) = (b, a);
                    now[(a.c._id, b.c._id)] = (a.c, b.c);
                }
            var before = contacts;
            contacts = now;
            foreach (var p in before) if (!now.ContainsKey(p.Key)) Send(p.Value, "OnTriggerExit2D");
            foreach (var p in now) Send(p.Value, before.ContainsKey(p.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            Notify(pair.a, pair.b, message);
            Notify(pair.b, pair.a, message);
        }

        static void Notify(Collider2D self, Collider2D other, string message)
        {
            var go = self.gameObject;
            if (go == null || go._destroyed) return;
            var body = self.Body;
            foreach (var g in body != null && body.gameObject != go ? new[] { go, body.gameObject } : new[] { go })
                if (g.IsLive && g.activeInHierarchy)
                    foreach (var c in g._components.ToList())
                        if (c is MonoBehaviour mb && !mb._destroyed) Engine.Call(mb, message, new object[] { other });
        }
    }

    public static partial class Engine
    {
        /// <summary>The project's layer collision matrix: colliders on the two layers neither touch nor trigger each other.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2) =>
            Physics2D.ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
    }
}
