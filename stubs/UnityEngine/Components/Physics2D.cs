// Stand-in for the Unity engine's 2D physics: Collider2D (circle, box, polygon by its bounds), Rigidbody2D,
// Physics2D.RaycastAll, RaycastHit2D, Collision2D, and the fixed step that moves bodies and sends the trigger and
// collision messages. Plain: no solver; two solid (non-trigger) colliders that overlap are pushed apart, a dynamic
// body moving out of the other's way; shapes use Transform.position, rotation and lossyScale.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        public bool OverlapPoint(Vector2 point) => Physics2D.Live(this) && Shape().Contains(point);
        public bool IsTouching(Collider2D collider) => Physics2D.Live(this) && Physics2D.Live(collider) && Shape().Overlaps(collider.Shape());

        // The local box (center, half size) of the shape; a circle overrides Shape.
        internal virtual void LocalBox(out Vector2 center, out Vector2 half) { center = offset; half = new Vector2(0.5f, 0.5f); }
        internal virtual Shape2D Shape()
        {
            LocalBox(out Vector2 c, out Vector2 h);
            Vector3 s = transform.lossyScale;
            return new Shape2D { center = transform.TransformPoint(c), half = new Vector2(Math.Abs(h.x * s.x), Math.Abs(h.y * s.y)), angle = transform.eulerAngles.z * Mathf.Deg2Rad };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override void LocalBox(out Vector2 center, out Vector2 half) { center = offset; half = size / 2f; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Shape2D Shape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape2D { circle = true, center = transform.TransformPoint(offset), radius = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)) };
        }
    }

    /// <summary>Taken as the box around its points (a 1x1 box when it has none).</summary>
    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        internal override void LocalBox(out Vector2 center, out Vector2 half)
        {
            if (points == null || points.Length == 0) { base.LocalBox(out center, out half); return; }
            Vector2 min = points[0], max = points[0];
            foreach (var p in points) { min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y)); max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y)); }
            center = offset + (min + max) / 2f; half = (max - min) / 2f;
        }
    }

    /// <summary>A world-space circle, or a box turned by angle (radians) around its center.</summary>
    internal struct Shape2D
    {
        public bool circle;
        public Vector2 center, half;
        public float radius, angle;

        Vector2 ToLocal(Vector2 p) { p -= center; float c = Mathf.Cos(-angle), s = Mathf.Sin(-angle); return new Vector2(p.x * c - p.y * s, p.x * s + p.y * c); }
        Vector2 Axis(int i) { float a = angle + i * Mathf.PI / 2f; return new Vector2(Mathf.Cos(a), Mathf.Sin(a)); }

        public bool Contains(Vector2 p)
        {
            if (circle) return (p - center).sqrMagnitude <= radius * radius;
            Vector2 l = ToLocal(p);
            return Math.Abs(l.x) <= half.x && Math.Abs(l.y) <= half.y;
        }

        public bool Overlaps(Shape2D o)
        {
            if (circle && o.circle) return (center - o.center).sqrMagnitude < (radius + o.radius) * (radius + o.radius);
            if (circle) return o.Overlaps(this);
            if (o.circle)
            {
                Vector2 l = ToLocal(o.center);
                Vector2 near = new Vector2(Mathf.Clamp(l.x, -half.x, half.x), Mathf.Clamp(l.y, -half.y, half.y));
                return (l - near).sqrMagnitude < o.radius * o.radius;
            }
            // Separating axes of two turned boxes.
            foreach (Vector2 ax in new[] { Axis(0), Axis(1), o.Axis(0), o.Axis(1) })
            {
                float d = Math.Abs(Vector2.Dot(o.center - center, ax));
                if (d >= Extent(ax) + o.Extent(ax)) return false;
            }
            return true;
        }

        /// <summary>How far this shape must move to leave the other (zero for two boxes: not resolved here).</summary>
        public Vector2 Penetration(Shape2D o)
        {
            if (!circle) return o.circle ? -o.Penetration(this) : Vector2.zero;
            if (o.circle)
            {
                Vector2 d = center - o.center;
                float dist = d.magnitude;
                return (dist > 0f ? d / dist : Vector2.right) * Math.Max(0f, radius + o.radius - dist);
            }
            Vector2 l = o.ToLocal(center), near = new Vector2(Mathf.Clamp(l.x, -o.half.x, o.half.x), Mathf.Clamp(l.y, -o.half.y, o.half.y));
            Vector2 diff = l - near, local;
            if (diff != Vector2.zero) local = diff.normalized * Math.Max(0f, radius - diff.magnitude);
            else if (o.half.x - Math.Abs(l.x) < o.half.y - Math.Abs(l.y)) local = new Vector2(Math.Sign(l.x) * (o.half.x - Math.Abs(l.x) + radius), 0f);
            else local = new Vector2(0f, Math.Sign(l.y) * (o.half.y - Math.Abs(l.y) + radius));
            float c = Mathf.Cos(o.angle), s = Mathf.Sin(o.angle);
            return new Vector2(local.x * c - local.y * s, local.x * s + local.y * c);
        }

        float Extent(Vector2 ax) => Math.Abs(Vector2.Dot(Axis(0), ax)) * half.x + Math.Abs(Vector2.Dot(Axis(1), ax)) * half.y;

        /// <summary>Distance along the ray (dir of length 1) at which it enters the shape, 0 from inside; -1 for a miss.</summary>
        public float Ray(Vector2 origin, Vector2 dir)
        {
            if (Contains(origin)) return 0f;
            if (dir.sqrMagnitude == 0f) return -1f;
            if (circle)
            {
                Vector2 m = origin - center;
                float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - radius * radius, disc = b * b - c;
                if (disc < 0f) return -1f;
                float t = -b - (float)Math.Sqrt(disc);
                return t >= 0f ? t : -1f;
            }
            Vector2 o = ToLocal(origin), d = ToLocal(center + dir);
            float tmin = 0f, tmax = float.MaxValue;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, hi = i == 0 ? half.x : half.y;
                if (Math.Abs(di) < 1e-8f) { if (Math.Abs(oi) > hi) return -1f; continue; }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
                if (tmin > tmax) return -1f;
            }
            return tmin;
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public float drag;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        Vector2 force;

        public float rotation { get => transform.eulerAngles.z; set => transform.rotation = Quaternion.Euler(0f, 0f, value); }
        public void AddForce(Vector2 f) => force += f;
        /// <summary>Plain: the force moves the body; no turn comes of where it is applied.</summary>
        public void AddForceAtPosition(Vector2 f, Vector2 position) => force += f;

        // One fixed step: forces (dynamic bodies only), then drag, then the move. No gravity: the game is seen from above.
        internal void Step(float dt)
        {
            if (bodyType == RigidbodyType2D.Static) { force = Vector2.zero; velocity = Vector2.zero; angularVelocity = 0f; return; }
            if (bodyType == RigidbodyType2D.Dynamic) velocity += force * dt;
            force = Vector2.zero;
            velocity *= 1f / (1f + dt * drag);
            if (velocity != Vector2.zero) transform.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0f) rotation += angularVelocity * dt;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Rigidbody2D rigidbody { get; internal set; }
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }

    /// <summary>3D collider and collision: only named by a message method that no 2D contact calls.</summary>
    public class Collider : Component { }
    public class Collision { public Collider collider { get; internal set; } }

    public static class Physics2D
    {
        class Contact { public bool trigger; public Collider2D a, b; public Rigidbody2D ra, rb; }
        static Dictionary<(int, int), Contact> contacts = new Dictionary<(int, int), Contact>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            EngineLoop.OnFixedStep += Step;
            EngineLoop.OnReset += () => contacts.Clear();
        }

        internal static bool Live(Collider2D c) => c != null && c.enabled && c.gameObject.activeInHierarchy;
        static List<Collider2D> LiveColliders() =>
            EngineLoop.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

        /// <summary>Every live collider the ray meets within distance, nearest first (triggers too, as Unity's default).</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in LiveColliders())
            {
                float t = c.Shape().Ray(origin, dir);
                if (t >= 0f && t <= distance) hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, distance = t });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        // Each fixed step: move the bodies, then find the overlapping pairs. Unity sends trigger messages only when one
        // of the two has a Rigidbody2D; the game's objects may lack one, so here any overlapping pair with a trigger
        // gets them. A pair of solid colliders needs a Rigidbody2D on one side and gets only Enter and Exit.
        static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var live = EngineLoop.Objects.Where(g => g.activeInHierarchy).ToList();
            foreach (var body in live.SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList())
                if (body != null && body.gameObject.activeInHierarchy) body.Step(dt);

            var cols = LiveColliders();
            var shapes = cols.Select(c => c.Shape()).ToArray();
            var bodies = cols.Select(c => c.attachedRigidbody).ToArray();
            var now = new Dictionary<(int, int), Contact>();
            var sends = new List<(string, Contact)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    if (a.gameObject == b.gameObject || (bodies[i] != null && bodies[i] == bodies[j])) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && bodies[i] == null && bodies[j] == null) continue;
                    if (!shapes[i].Overlaps(shapes[j])) continue;
                    if (!trigger) Separate(shapes[i], shapes[j], bodies[i], bodies[j]);
                    var key = a.GetInstanceID() < b.GetInstanceID() ? (a.GetInstanceID(), b.GetInstanceID()) : (b.GetInstanceID(), a.GetInstanceID());
                    var contact = new Contact { trigger = trigger, a = a, b = b, ra = bodies[i], rb = bodies[j] };
                    now[key] = contact;
                    if (contacts.TryGetValue(key, out var was) && was.trigger == trigger)
                    { if (trigger) sends.Add(("OnTriggerStay2D", contact)); }
                    else
                    {
                        if (was != null) sends.Add((was.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", was));
                        sends.Add((trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", contact));
                    }
                }
            foreach (var pair in contacts)
                if (!now.ContainsKey(pair.Key)) sends.Add((pair.Value.trigger ? "OnTriggerExit2D" : "OnCollisionExit2D", pair.Value));
            contacts = now;
            foreach (var (method, c) in sends)
            {
                Send(method, c.a, c.ra, c.b, c.rb, c.trigger);
                Send(method, c.b, c.rb, c.a, c.ra, c.trigger);
            }
        }

        // Solid pairs with a dynamic body are pushed apart, as Unity's solver keeps them from passing through each other.
        static void Separate(Shape2D a, Shape2D b, Rigidbody2D ra, Rigidbody2D rb)
        {
            bool da = ra != null && ra.bodyType == RigidbodyType2D.Dynamic, db = rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
            if (!da && !db) return;
            Vector2 push = a.Penetration(b);
            float share = da && db ? 0.5f : da ? 1f : 0f;
            if (da) ra.transform.position += (Vector3)(push * share);
            if (db) rb.transform.position -= (Vector3)(push * (1f - share));
        }

        // To the collider's object and, as Unity does, to the object of its Rigidbody2D when that is another one.
        static void Send(string method, Collider2D self, Rigidbody2D body, Collider2D other, Rigidbody2D otherBody, bool trigger)
        {
            object arg = trigger ? other : new Collision2D { collider = other, rigidbody = otherBody };
            if (!ReferenceEquals(self.gameObject, null) && self.gameObject && self.gameObject.activeInHierarchy)
                self.gameObject.SendEngineMessage(method, arg);
            if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
                body.gameObject.SendEngineMessage(method, arg);
        }
    }
}
