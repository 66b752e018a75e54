// Stands in for UnityEngine.Physics (raycasts and overlaps against collider shapes) and the engine's physics step.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point;

        public Collider collider { get { return m_Collider; } }
        public Vector3 point { get { return m_Point; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
    }

    /// <summary>
    /// Queries test enabled colliders of live objects on the layer mask; triggers count unless told or set to ignore them.
    /// Spheres are exact, every other collider is its world bounds. A ray that starts inside a shape does not hit it.
    /// </summary>
    public static class Physics
    {
        /// <summary>Every layer but "Ignore Raycast".</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);
        /// <summary>Forces act as over one fixed step of this many seconds.</summary>
        internal const float FixedStep = 0.02f;
        internal static readonly Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);
        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        /// <summary>Whether queries that leave it to the project settings (UseGlobal) hit triggers.</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            if (ray.direction == Vector3.zero) return false;
            bool found = false;
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
            {
                Bounds b = c.bounds;
                float t;
                bool hit = c is SphereCollider ? RaySphere(ray, b.center, b.extents.x, out t) : RayBox(ray, b, out t);
                if (!hit || t > maxDistance) continue;
                maxDistance = t;
                found = true;
                hitInfo = new RaycastHit { m_Collider = c, m_Point = ray.GetPoint(t) };
            }
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var found = new List<Collider>();
            foreach (Collider c in Query(layerMask, queryTriggerInteraction))
                if (SphereTouches(position, radius, c, c.bounds)) found.Add(c);
            return found.ToArray();
        }

        static bool Usable(Collider c) { return !c.m_Destroyed && c.enabled && c.gameObject.IsLive; }

        static IEnumerable<Collider> Query(int layerMask, QueryTriggerInteraction q)
        {
            foreach (Collider c in s_Colliders.ToArray())
                if (Usable(c) && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && (q == QueryTriggerInteraction.Ignore || q == QueryTriggerInteraction.UseGlobal && !queriesHitTriggers)))
                    yield return c;
        }

        static bool RayBox(Ray ray, Bounds b, out float t)
        {
            t = 0f;
            Vector3 o = ray.origin, d = ray.direction, lo = b.min, hi = b.max;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return false;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                near = Mathf.Max(near, Mathf.Min(t1, t2));
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            if (near > far || near <= 0f) return false;
            t = near;
            return true;
        }

        static bool RaySphere(Ray ray, Vector3 center, float radius, out float t)
        {
            t = 0f;
            Vector3 m = ray.origin - center;
            float b = Vector3.Dot(m, ray.direction), c = m.sqrMagnitude - radius * radius;
            if (c <= 0f || b > 0f || b * b - c < 0f) return false;
            t = -b - Mathf.Sqrt(b * b - c);
            return true;
        }

        static bool SphereTouches(Vector3 p, float r, Collider c, Bounds b)
        {
            if (c is SphereCollider) return (b.center - p).sqrMagnitude <= (r + b.extents.x) * (r + b.extents.x);
            Vector3 lo = b.min, hi = b.max;
            var q = new Vector3(Mathf.Clamp(p.x, lo.x, hi.x), Mathf.Clamp(p.y, lo.y, hi.y), Mathf.Clamp(p.z, lo.z, hi.z));
            return (q - p).sqrMagnitude <= r * r;
        }

        // ---------------------------------------------------------------- the step: bodies, triggers, collisions

        /// <summary>A collider as seen this frame: its bounds and the body that moves it (Rigidbody or CharacterController), if any.</summary>
        sealed class Shape
        {
            public Collider collider;
            public Bounds bounds;
            public Component body;
            public bool moving;
            public Vector3 velocity
            {
                get
                {
                    if (body is Rigidbody rb) return rb.velocity;
                    if (body is CharacterController cc) return cc.velocity;
                    return Vector3.zero;
                }
            }
        }

        sealed class Contact { public Shape a, b; public bool trigger; }

        static Dictionary<long, Contact> s_Contacts = new Dictionary<long, Contact>();

        /// <summary>Moves the bodies, then sends trigger enter/exit and collision enter for the pairs that started or stopped touching.</summary>
        internal static void Step()
        {
            s_Colliders.RemoveAll(c => c.m_Destroyed);
            s_Bodies.RemoveAll(rb => rb.m_Destroyed);
            foreach (Rigidbody rb in s_Bodies.ToArray())
                if (!rb.isKinematic && rb.gameObject.IsLive) rb.Integrate(Time.deltaTime);

            var dynamic = new List<Shape>();
            var still = new List<Shape>();
            foreach (Collider c in s_Colliders.ToArray())
            {
                if (!Usable(c)) continue;
                Rigidbody rb = c.attachedRigidbody;
                var s = new Shape { collider = c, bounds = c.bounds, body = rb != null ? rb : (Component)c.GetComponentInParent<CharacterController>() };
                s.moving = rb != null && !rb.isKinematic;
                (s.body != null ? dynamic : still).Add(s);
            }
            var now = new Dictionary<long, Contact>();
            for (int i = 0; i < dynamic.Count; i++)
            {
                for (int j = i + 1; j < dynamic.Count; j++) Test(dynamic[i], dynamic[j], now);
                foreach (Shape s in still) Test(dynamic[i], s, now);
            }
            foreach (var pair in s_Contacts)
                if (!now.ContainsKey(pair.Key) && pair.Value.trigger)
                {
                    Notify(pair.Value.a, "OnTriggerExit", pair.Value.b.collider);
                    Notify(pair.Value.b, "OnTriggerExit", pair.Value.a.collider);
                }
            var old = s_Contacts;
            s_Contacts = now;
            foreach (var pair in now)
            {
                if (old.ContainsKey(pair.Key)) continue;
                Contact ct = pair.Value;
                if (ct.trigger)
                {
                    Notify(ct.a, "OnTriggerEnter", ct.b.collider);
                    Notify(ct.b, "OnTriggerEnter", ct.a.collider);
                }
                else
                {
                    Notify(ct.a, "OnCollisionEnter", new Collision(ct.b.collider, ct.a.velocity - ct.b.velocity));
                    Notify(ct.b, "OnCollisionEnter", new Collision(ct.a.collider, ct.b.velocity - ct.a.velocity));
                }
            }
        }

        /// <summary>Whether a character's capsule moved to position would enter a solid of the level that it is not in already:
        /// here only the plain walls and rocks on the Default layer with no Rigidbody or CharacterController (what the game's layers
        /// name, such as trees, stones and builds, is walked through); what is no higher than the step offset above the feet is stepped over.</summary>
        internal static bool Blocks(CharacterController cc, Vector3 position)
        {
            const float stepOffset = 0.3f;
            Bounds now = cc.bounds, at = now;
            at.center += position - cc.transform.position;
            foreach (Collider c in Query(1, QueryTriggerInteraction.Ignore))
            {
                Bounds b = c.bounds;
                bool touch = c is SphereCollider ? SphereTouches(b.center, b.extents.x, cc, at) : at.Intersects(b);
                if (!touch || b.max.y <= position.y + stepOffset || c.attachedRigidbody != null || c.GetComponentInParent<CharacterController>() != null) continue;
                if (!(c is SphereCollider ? SphereTouches(b.center, b.extents.x, cc, now) : now.Intersects(b))) return true;
            }
            return false;
        }

        /// <summary>The project's layer collision matrix where it is not "all": Untouchable (the dead) meets neither Default nor Player, so no hand or weapon hits it.</summary>
        static bool LayersCollide(int a, int b)
        {
            const int untouchable = 11, untouched = (1 << 0) | (1 << 9);
            return !(a == untouchable && (untouched & (1 << b)) != 0 || b == untouchable && (untouched & (1 << a)) != 0);
        }

        static void Test(Shape a, Shape b, Dictionary<long, Contact> now)
        {
            if (a.body == b.body || !LayersCollide(a.collider.gameObject.layer, b.collider.gameObject.layer)) return;
            bool trigger = a.collider.isTrigger || b.collider.isTrigger;
            if (!trigger && !a.moving && !b.moving) return;
            bool touch = a.collider is SphereCollider ? SphereTouches(a.bounds.center, a.bounds.extents.x, b.collider, b.bounds)
                : b.collider is SphereCollider ? SphereTouches(b.bounds.center, b.bounds.extents.x, a.collider, a.bounds)
                : a.bounds.Intersects(b.bounds);
            if (!touch) return;
            int x = a.collider.GetInstanceID(), y = b.collider.GetInstanceID();
            long key = ((long)System.Math.Min(x, y) << 32) | (uint)System.Math.Max(x, y);
            now[key] = new Contact { a = a, b = b, trigger = trigger };
        }

        /// <summary>Sends to the collider's object and, when the collider sits below its body, to the body's object too.</summary>
        static void Notify(Shape self, string message, object arg)
        {
            GameObject go = self.collider.gameObject;
            if (go.IsLive) Engine.SendToObject(go, message, arg);
            if (self.body != null && !self.body.m_Destroyed && self.body.gameObject != go && self.body.gameObject.IsLive)
                Engine.SendToObject(self.body.gameObject, message, arg);
        }
    }

    public static partial class Engine
    {
        static partial void StepPhysics() { Physics.Step(); }
    }
}
