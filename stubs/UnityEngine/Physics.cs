// A plain stand-in for Unity's engine: axis-aligned box colliders, gravity, trigger events and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private bool _isKinematic;
        /// <summary>
        /// This holds only a vertical speed and is internal here, while Unity's velocity is a
        /// public Vector3.
        /// </summary>
        internal float velocity;

        public bool isKinematic
        {
            get => _isKinematic;
            set
            {
                _isKinematic = value;
                velocity = 0;
            }
        }
    }

    public class Collider : Component
    {
        private bool _enabled = true;
        public bool isTrigger;

        // A disabled collider forgets what it touched, so enabling it again enters anew.
        public bool enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                if (!value) Physics.Forget(this);
            }
        }

        internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal override (Vector3 min, Vector3 max) Bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector3 middle = transform.position + Vector3.Scale(center, scale);
                Vector3 half = Vector3.Scale(size, scale) * 0.5f;
                return (middle - half, middle + half);
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        internal float distance;
    }

    public static class Physics
    {
        private const float Gravity = 9.81f, Epsilon = 1e-3f;
        private static HashSet<(Collider, Collider)> _touching = new HashSet<(Collider, Collider)>();

        private static IEnumerable<Collider> Colliders() => Engine.objects
            .Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.enabled);

        internal static void Forget(Collider collider) => _touching.RemoveWhere(p => p.Item1 == collider || p.Item2 == collider);

        internal static void Forget(Transform transform)
        {
            foreach (var collider in transform.gameObject.components.OfType<Collider>()) Forget(collider);
            foreach (var child in transform.children) Forget(child);
        }

        private static bool Overlap(float minA, float maxA, float minB, float maxB) =>
            Math.Min(maxA, maxB) - Math.Max(minA, minB) > Epsilon;

        private static bool Footprints((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            Overlap(a.min.x, a.max.x, b.min.x, b.max.x) && Overlap(a.min.z, a.max.z, b.min.z, b.max.z);

        internal static void Step()
        {
            var solid = Colliders().Where(c => !c.isTrigger).ToList();
            foreach (var body in Engine.objects.Where(o => o.activeInHierarchy)
                         .Select(o => o.GetComponent<Rigidbody>()).Where(b => b != null && !b.isKinematic).ToList())
            {
                // Bodies here only fall straight down and stop on top of the highest solid whose
                // footprint they overlap. Nothing pushes them sideways, turns them or sends
                // collision events, as Unity would.
                body.velocity -= Gravity * Engine.FrameTime;
                float fall = body.velocity * Engine.FrameTime;
                var own = body.GetComponent<Collider>();
                if (own != null && own.enabled && !own.isTrigger)
                {
                    var box = own.Bounds;
                    var floor = solid.Where(c => c != own).Select(c => c.Bounds)
                        .Where(b => Footprints(b, box) && b.max.y <= box.min.y + Epsilon)
                        .Select(b => b.max.y).DefaultIfEmpty(float.NegativeInfinity).Max();
                    if (box.min.y + fall <= floor)
                    {
                        fall = floor - box.min.y;
                        body.velocity = 0;
                    }
                }

                body.transform.position += new Vector3(0, fall, 0);
            }

            var all = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            for (int j = i + 1; j < all.Count; j++)
            {
                Collider a = all[i], b = all[j];
                var (boxA, boxB) = (a.Bounds, b.Bounds);
                // Here any overlapping pair that includes a trigger raises OnTriggerEnter, even
                // with no Rigidbody on either, and only entering is reported. Unity needs a
                // Rigidbody in the pair and also sends Stay and Exit.
                if ((a.isTrigger || b.isTrigger) && Footprints(boxA, boxB) && Overlap(boxA.min.y, boxA.max.y, boxB.min.y, boxB.max.y))
                    now.Add((a, b));
            }

            var entered = now.Where(p => !_touching.Contains(p)).ToList();
            _touching = now;
            foreach (var (a, b) in entered)
            {
                if (!a.enabled || !b.enabled) continue;
                foreach (var script in a.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, "OnTriggerEnter", b);
                foreach (var script in b.gameObject.components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, "OnTriggerEnter", a);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = RaycastAll(origin, direction, maxDistance).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        // Sees the enabled, solid colliders of active objects, but not one that holds the origin.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            Vector3 d = direction * (1 / direction.magnitude);
            var hits = new List<RaycastHit>();
            // Triggers are never hit here, while Unity's raycasts hit them by default.
            foreach (var collider in Colliders().Where(c => !c.isTrigger))
            {
                var (min, max) = collider.Bounds;
                float near = 0, far = maxDistance;
                bool inside = true;
                foreach (var (o, v, lo, hi) in new[] { (origin.x, d.x, min.x, max.x), (origin.y, d.y, min.y, max.y), (origin.z, d.z, min.z, max.z) })
                {
                    inside &= o > lo && o < hi;
                    if (Math.Abs(v) < 1e-9f)
                    {
                        if (o < lo || o > hi) far = -1;
                        continue;
                    }

                    float t1 = (lo - o) / v, t2 = (hi - o) / v;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }

                if (!inside && near <= far) hits.Add(new RaycastHit { collider = collider, distance = near });
            }

            return hits.ToArray();
        }
    }
}
