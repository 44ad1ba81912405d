// Stand-in for the Unity engine's vectors, colours and plain 2D physics (namespace UnityEngine):
// rigidbodies move by their velocity and drag, and colliders report when they start or stop
// overlapping. There is no bouncing and no solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 up { get { return new Vector2(0f, 1f); } }
        public static Vector2 down { get { return new Vector2(0f, -1f); } }
        public static Vector2 left { get { return new Vector2(-1f, 0f); } }
        public static Vector2 right { get { return new Vector2(1f, 0f); } }
        public float sqrMagnitude { get { return x * x + y * y; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }
        /// <summary>In the plane: the turn about z that points the up axis along upwards.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // The forward argument is ignored, so this agrees with Unity only when forward is
            // Vector3.forward; Unity turns the z axis to face it.
            double half = Math.Atan2(-upwards.x, upwards.y) / 2;
            return new Quaternion(0f, 0f, (float)Math.Sin(half), (float)Math.Cos(half));
        }
    }

    /// <summary>
    /// Has no alpha field, unlike Unity's Color, whose three-argument constructor sets alpha to 1.
    /// </summary>
    public struct Color
    {
        public float r, g, b;
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color black { get { return new Color(0f, 0f, 0f); } }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 min { get { return center - size * 0.5f; } }
        public Vector3 max { get { return center + size * 0.5f; } }
    }

    /// <summary>
    /// No mass here: AddForce adds the whole force to velocity at once, where Unity's default mode
    /// adds force over mass times the physics step.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        /// <summary>Applied at once, as a push on the velocity of a body of mass 1.</summary>
        public void AddForce(Vector2 force) { velocity += force; }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        /// <summary>The rigidbody on this object or the nearest parent, as in Unity.</summary>
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody2D>() != null) return t.GetComponent<Rigidbody2D>();
                return null;
            }
        }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public override Bounds bounds
        {
            // Rotation is left out; Unity's bounds enclose the rotated box.
            get { Vector3 s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f)); }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        public float worldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
        public override Bounds bounds { get { float d = worldRadius * 2f; return new Bounds(transform.position, new Vector3(d, d, 0f)); } }
    }

    public class Collision2D
    {
        public Collider2D collider;
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public Transform transform { get { return collider.transform; } }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<KeyValuePair<Collider2D, Collider2D>> contacts = new HashSet<KeyValuePair<Collider2D, Collider2D>>();

        static List<Collider2D> colliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        /// <summary>With a zero direction: every collider under the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            // Any direction is treated as zero: only colliders under origin are found, and
            // unsorted, where Unity casts along the direction and sorts hits by distance.
            return colliders().Where(c => overlapsCircle(c, origin, 0f)).Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return colliders().Where(c => overlapsCircle(c, point, radius)).ToArray();
        }

        static bool overlapsCircle(Collider2D c, Vector2 p, float r)
        {
            CircleCollider2D circle = c as CircleCollider2D;
            if (circle != null) return ((Vector2)circle.transform.position - p).magnitude <= circle.worldRadius + r;
            Bounds b = c.bounds;
            Vector2 nearest = new Vector2(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y));
            return (nearest - p).magnitude <= r;
        }

        static bool overlaps(Collider2D a, Collider2D b)
        {
            CircleCollider2D circle = a as CircleCollider2D;
            if (circle != null) return overlapsCircle(b, circle.transform.position, circle.worldRadius);
            circle = b as CircleCollider2D;
            if (circle != null) return overlapsCircle(a, circle.transform.position, circle.worldRadius);
            Bounds x = a.bounds, y = b.bounds;
            return x.min.x <= y.max.x && y.min.x <= x.max.x && x.min.y <= y.max.y && y.min.y <= x.max.y;
        }

        /// <summary>Moves the rigidbodies, then tells both sides of each contact that began or ended.</summary>
        internal static void step(float dt)
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                // No gravity is applied, unlike Unity, which adds Physics2D.gravity times
                // gravityScale to dynamic bodies.
                rb.velocity = rb.velocity * (1f / (1f + rb.drag * dt));
                rb.transform.position += (Vector3)(rb.velocity * dt);
            }
            List<Collider2D> all = colliders();
            List<bool> moving = all.Select(c => c.attachedRigidbody != null).ToList();
            HashSet<KeyValuePair<Collider2D, Collider2D>> now = new HashSet<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((moving[i] || moving[j]) && overlaps(all[i], all[j]))
                        now.Add(new KeyValuePair<Collider2D, Collider2D>(all[i], all[j]));
            foreach (KeyValuePair<Collider2D, Collider2D> p in now.Where(p => !contacts.Contains(p)).ToList())
                tell(p.Key, p.Value, p.Key.isTrigger || p.Value.isTrigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D");
            // Pairs with a side destroyed, disabled or inactive get no exit, and no Stay or
            // OnCollisionExit2D is ever sent; Unity sends these, and by default sends exits on
            // disable.
            foreach (KeyValuePair<Collider2D, Collider2D> p in contacts.Where(p => !now.Contains(p) && alive(p.Key) && alive(p.Value)).ToList())
                if (p.Key.isTrigger || p.Value.isTrigger) tell(p.Key, p.Value, "OnTriggerExit2D");
            contacts.Clear();
            contacts.UnionWith(now);
        }

        static bool alive(Collider2D c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static void tell(Collider2D a, Collider2D b, string message)
        {
            deliver(a, b, message);
            deliver(b, a, message);
        }

        /// <summary>To the collider's object, and to its rigidbody's object when that is another one.</summary>
        static void deliver(Collider2D self, Collider2D other, string message)
        {
            object arg = message == "OnCollisionEnter2D" ? (object)new Collision2D { collider = other } : other;
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
            foreach (GameObject go in targets)
                foreach (Component c in go.components.ToList()) Engine.send(c, message, arg);
        }
    }
}
