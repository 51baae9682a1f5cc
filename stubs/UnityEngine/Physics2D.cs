// Stand-in for Unity's 2D physics (UnityEngine): bodies, circle and box colliders, contact messages, raycast. No pushing apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force, Impulse }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;
        public RigidbodyConstraints2D constraints;
        [NonSerialized] private Vector2 force;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += force / mass;
            else this.force += force;
        }

        internal void Step(float dt)
        {
            // Integration here has no drag and no angular motion, so FreezeRotation has nothing to
            // act on, unlike Unity's Rigidbody2D, which applies drag and angular velocity.
            velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
            force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0;
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() is Rigidbody2D rb && rb != null) return rb;
                return null;
            }
        }

        /// <summary>
        /// Colliders here have no offset, so the centre is always the transform's position, whereas
        /// Unity colliders add their offset.
        /// </summary>
        internal Vector2 Center => transform.position;
        /// <summary>The point of this collider nearest to p (p itself when inside).</summary>
        internal abstract Vector2 Closest(Vector2 p);
        /// <summary>Distance along a unit ray to this collider, or -1 when the ray misses it.</summary>
        internal abstract float Cast(Vector2 origin, Vector2 dir);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal float WorldRadius => radius * Math.Max(Math.Abs(transform.lossyScale.x), Math.Abs(transform.lossyScale.y));

        internal override Vector2 Closest(Vector2 p)
        {
            var d = p - Center;
            return d.magnitude <= WorldRadius ? p : Center + d.normalized * WorldRadius;
        }

        internal override float Cast(Vector2 origin, Vector2 dir)
        {
            var m = origin - Center;
            float b = m.x * dir.x + m.y * dir.y, c = m.x * m.x + m.y * m.y - WorldRadius * WorldRadius;
            if (c <= 0) return 0;
            float disc = b * b - c;
            if (b > 0 || disc < 0) return -1;
            return -b - (float)Math.Sqrt(disc);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal Vector2 HalfSize => new Vector2(size.x * Math.Abs(transform.lossyScale.x), size.y * Math.Abs(transform.lossyScale.y)) / 2;
        private Vector2 ToLocal(Vector2 p) => Transform.Rotate(p - Center, -transform.WorldAngle);

        internal Vector2[] Corners()
        {
            var h = HalfSize;
            return new[] { new Vector2(h.x, h.y), new Vector2(-h.x, h.y), new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y) }
                .Select(c => Center + (Vector2)Transform.Rotate(c, transform.WorldAngle)).ToArray();
        }

        internal override Vector2 Closest(Vector2 p)
        {
            var l = ToLocal(p);
            var h = HalfSize;
            var clamped = new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y));
            return Center + (Vector2)Transform.Rotate(clamped, transform.WorldAngle);
        }

        internal override float Cast(Vector2 origin, Vector2 dir)
        {
            Vector2 o = ToLocal(origin), d = Transform.Rotate(dir, -transform.WorldAngle), h = HalfSize;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            foreach (var (oi, di, hi) in new[] { (o.x, d.x, h.x), (o.y, d.y, h.y) })
            {
                if (Math.Abs(di) < 1e-8f)
                {
                    if (Math.Abs(oi) > hi) return -1;
                    continue;
                }
                float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0) return -1;
            return Math.Max(near, 0);
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 normal;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        // Pairs touching after the last step, and whether the pair is a trigger.
        internal static readonly Dictionary<(Collider2D, Collider2D), bool> contacts = new Dictionary<(Collider2D, Collider2D), bool>();

        private static IEnumerable<T> Live<T>() where T : Component =>
            Engine.ActiveComponents().OfType<T>().Where(c => !(c is Behaviour b) || b.enabled);

        private static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca) return (b.Closest(ca.Center) - ca.Center).magnitude < ca.WorldRadius;
            if (b is CircleCollider2D) return Overlap(b, a);
            // Two boxes overlap unless one of their four edge directions separates them.
            var p = ((BoxCollider2D)a).Corners();
            var q = ((BoxCollider2D)b).Corners();
            foreach (var axis in new[] { p[0] - p[1], p[1] - p[2], q[0] - q[1], q[1] - q[2] })
            {
                var pp = p.Select(v => v.x * axis.x + v.y * axis.y).ToList();
                var qq = q.Select(v => v.x * axis.x + v.y * axis.y).ToList();
                if (pp.Max() < qq.Min() || qq.Max() < pp.Min()) return false;
            }
            return true;
        }

        internal static void Step(float dt)
        {
            foreach (var body in Live<Rigidbody2D>().ToList()) body.Step(dt);
            var colliders = Live<Collider2D>().ToList();
            var touching = new Dictionary<(Collider2D, Collider2D), bool>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb || !Overlap(a, b)) continue;
                    var key = a.id < b.id ? (a, b) : (b, a);
                    touching[key] = a.isTrigger || b.isTrigger;
                }
            foreach (var pair in touching)
            {
                bool known = contacts.ContainsKey(pair.Key);
                // Trigger pairs get only OnTriggerEnter2D here and OnTriggerExit2D below.
                // OnTriggerStay2D is never sent, while Unity sends it every physics step for as
                // long as a trigger pair overlaps.
                if (pair.Value && !known) Tell(pair.Key, "OnTriggerEnter2D");
                else if (!pair.Value) Tell(pair.Key, known ? "OnCollisionStay2D" : "OnCollisionEnter2D");
            }
            foreach (var pair in contacts.Where(p => !touching.ContainsKey(p.Key)).ToList())
                Tell(pair.Key, pair.Value ? "OnTriggerExit2D" : "OnCollisionExit2D");
            contacts.Clear();
            foreach (var pair in touching) contacts[pair.Key] = pair.Value;
        }

        // Each side hears of the other's collider, on the collider's object and on its body's object.
        private static void Tell((Collider2D, Collider2D) pair, string message)
        {
            var (a, b) = pair;
            if (!Alive(a) || !Alive(b)) return;
            foreach (var (self, other) in new[] { (a, b), (b, a) })
            {
                object arg = other;
                if (message.StartsWith("OnCollision"))
                {
                    // Each collision carries one contact whose normal is the unit direction
                    // between the two centres, or up when the centres coincide. Unity instead
                    // gives surface normals at computed contact points.
                    var normal = (self.Center - other.Center).normalized;
                    arg = new Collision2D { collider = other, contacts = new[] { new ContactPoint2D { normal = normal == Vector2.zero ? Vector2.up : normal } } };
                }
                var body = self.attachedRigidbody;
                Engine.SendToObject(self.gameObject, message, arg);
                if (body != null && body.gameObject != self.gameObject) Engine.SendToObject(body.gameObject, message, arg);
            }
        }

        private static bool Alive(Collider2D c) => c != null && c.gameObject.activeInHierarchy;

        /// <summary>The nearest collider on a layer in the mask along the ray, within distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var dir = direction.normalized;
            Collider2D best = null;
            float bestT = distance;
            foreach (var c in Live<Collider2D>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float t = c.Cast(origin, dir);
                if (t >= 0 && t <= bestT) { best = c; bestT = t; }
            }
            return new RaycastHit2D { collider = best };
        }
    }
}
