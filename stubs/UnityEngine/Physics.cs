// Stands in for the Unity engine's physics, plainly: Rigidbody2D integrates its forces, torque and velocity each fixed
// step and moves its transform (no gravity, no collision solving); Physics2D.Raycast tests the colliders' shapes.
// Trigger and collision messages are the engine's to send: whoever drives the engine (the start, a test) sends them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody2D : Component
    {
        /// <summary>
        /// The fixed-step simulation is hooked up only when this static constructor runs, on the
        /// first use of the Rigidbody2D type. In the engine, physics steps whether or not any body
        /// type has been touched.
        /// </summary>
        static Rigidbody2D() { Engine.PhysicsStep += Physics2D.Simulate; }

        Vector2 force;
        float torque, inertiaSet = -1;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }

        // From the body's colliders as in the engine (a box m(w²+h²)/12, a circle mr²/2); 1 without any.
        public float inertia
        {
            get
            {
                if (inertiaSet >= 0) return inertiaSet;
                Collider2D c = gameObject.GetComponentInChildren<Collider2D>();
                Vector3 s = transform.lossyScale;
                if (c is BoxCollider2D b) { float w = b.size.x * s.x, h = b.size.y * s.y; return Math.Max(mass * (w * w + h * h) / 12f, 1e-4f); }
                if (c is CircleCollider2D r) { float rad = r.radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); return Math.Max(mass * rad * rad / 2f, 1e-4f); }
                return 1f;
            }
            set { inertiaSet = value; }
        }

        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public float rotation { get { return transform.eulerAngles.z; } }

        public void AddForce(Vector2 f) { AddForce(f, ForceMode2D.Force); }

        public void AddForce(Vector2 f, ForceMode2D mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }

        public void AddTorque(float t) { AddTorque(t, ForceMode2D.Force); }

        // Torque in N·m; angularVelocity is in degrees per second, as in the engine.
        public void AddTorque(float t, ForceMode2D mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode2D.Impulse) angularVelocity += t / inertia * Mathf.Rad2Deg; else torque += t;
        }

        // One step, as Box2D does it: forces to velocity, damping, then velocity to position.
        internal void Step(float dt)
        {
            if (!isKinematic)
            {
                velocity += force / mass * dt;
                angularVelocity += torque / inertia * Mathf.Rad2Deg * dt;
                velocity *= 1f / (1f + dt * drag);
                angularVelocity *= 1f / (1f + dt * angularDrag);
            }
            force = Vector2.zero;
            torque = 0;
            Transform t = transform;
            t.position += (Vector3)(velocity * dt);
            if (angularVelocity != 0) t.rotation = Quaternion.AngleAxis(angularVelocity * dt, Vector3.forward) * t.rotation;
        }
    }

    /// <summary>
    /// Unlike the engine's Rigidbody, there is no AddForce(Vector3) overload defaulting to
    /// ForceMode.Force.
    /// </summary>
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;

        // Changes the velocity only: the body's joints and springs are scene data, so it is not moved.
        public void AddForce(Vector3 f, ForceMode mode)
        {
            switch (mode)
            {
                // Force and Acceleration change velocity at once, by one fixed step's worth. The
                // engine accumulates them and applies them in the next physics step, so its
                // velocity reads unchanged until then.
                case ForceMode.Force: velocity += f / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += f * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += f / mass; break;
                default: velocity += f; break;
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        internal abstract bool ContainsLocal(Vector2 p);

        // The entry fraction (0..1) of the local segment a→b into the shape, or -1.
        internal abstract float Enter(Vector2 a, Vector2 b);

        public bool OverlapPoint(Vector2 point) { return ContainsLocal(Local(point)); }

        internal Vector2 Local(Vector2 world) { return (Vector2)transform.InverseTransformPoint(world) - offset; }

        internal static float EnterPolygon(Vector2[] poly, Vector2 a, Vector2 b)
        {
            float best = -1;
            Vector2 d = b - a;
            for (int i = 0; i < poly.Length; i++)
            {
                Vector2 p = poly[i], e = poly[(i + 1) % poly.Length] - p;
                float den = d.x * e.y - d.y * e.x;
                if (Math.Abs(den) < 1e-12f) continue;
                Vector2 ap = p - a;
                float t = (ap.x * e.y - ap.y * e.x) / den, u = (ap.x * d.y - ap.y * d.x) / den;
                if (t >= 0 && t <= 1 && u >= 0 && u <= 1 && (best < 0 || t < best)) best = t;
            }
            return best;
        }

        internal static bool InPolygon(Vector2[] poly, Vector2 p)
        {
            bool inside = false;
            for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
                if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
                    inside = !inside;
            return inside;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        Vector2[] Corners
        {
            get { float x = size.x / 2, y = size.y / 2; return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) }; }
        }

        internal override bool ContainsLocal(Vector2 p) { return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2; }
        internal override float Enter(Vector2 a, Vector2 b) { return ContainsLocal(a) ? 0 : EnterPolygon(Corners, a, b); }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override bool ContainsLocal(Vector2 p) { return p.sqrMagnitude <= radius * radius; }

        internal override float Enter(Vector2 a, Vector2 b)
        {
            if (ContainsLocal(a)) return 0;
            Vector2 d = b - a;
            float qa = Vector2.Dot(d, d), qb = 2 * Vector2.Dot(a, d), qc = a.sqrMagnitude - radius * radius;
            float disc = qb * qb - 4 * qa * qc;
            if (qa < 1e-12f || disc < 0) return -1;
            float t = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
            return t >= 0 && t <= 1 ? t : -1;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points { get; set; } = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal override bool ContainsLocal(Vector2 p) { return InPolygon(points, p); }
        internal override float Enter(Vector2 a, Vector2 b) { return ContainsLocal(a) ? 0 : EnterPolygon(points, a, b); }
    }

    public struct ContactPoint2D
    {
        public ContactPoint2D(Vector2 point, Vector2 normal) { this.point = point; this.normal = normal; }

        public Vector2 point { get; }
        public Vector2 normal { get; }
    }

    // What the engine passes to OnCollisionEnter2D; whoever sends the message builds it from the other collider.
    public class Collision2D
    {
        public Collision2D(Collider2D other, params ContactPoint2D[] contacts)
        {
            collider = other;
            this.contacts = contacts;
        }

        public Collider2D collider { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public ContactPoint2D[] contacts { get; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public float fraction { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        const float FarAway = 100000f;

        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            foreach (Rigidbody2D body in Engine.FindObjects(typeof(Rigidbody2D)).Cast<Rigidbody2D>().ToList())
                if (!body.destroyed) body.Step(dt);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, Mathf.Infinity); }

        // The nearest enabled collider of an active object that the ray enters; a zero-length ray finds the collider under its origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            // No layer mask is taken or tested, so colliders on the Ignore Raycast layer are hit
            // too, while the engine's default mask skips them. The result also carries no normal,
            // unlike the engine's RaycastHit2D.
            Vector2 dir = direction.normalized;
            float length = dir == Vector2.zero ? 0 : Math.Min(distance, FarAway);
            Vector2 end = origin + dir * length;
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.MaxValue;
            foreach (Collider2D c in Engine.FindObjects(typeof(Collider2D)).Cast<Collider2D>())
            {
                if (!c.enabled) continue;
                float t = length == 0 ? (c.OverlapPoint(origin) ? 0 : -1) : c.Enter(c.Local(origin), c.Local(end));
                if (t < 0 || t >= bestT) continue;
                bestT = t;
                best = new RaycastHit2D { collider = c, point = origin + dir * length * t, distance = length * t, fraction = t };
            }
            return best;
        }
    }
}
