// Stand-in for UnityEngine physics: Rigidbody, box-shaped colliders, Collision and a fixed step that moves bodies,
// pushes them out of solid colliders and sends OnCollisionEnter / OnTriggerEnter when a contact starts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezeRotation = 112
    }

    public enum ForceMode { Force = 0, Impulse = 1, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        /// <summary>
        /// Stored only: Step never reads it and nothing turns a body, unlike Unity, which rotates a
        /// body by its angular velocity each step.
        /// </summary>
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// Moves the transform at once, unlike Unity, which moves the body to the position during
        /// the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => transform.position = position;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            float m = mass > 0f ? mass : 1f;
            velocity += mode switch
            {
                ForceMode.Force => force * (Time.fixedDeltaTime / m),
                ForceMode.Impulse => force / m,
                ForceMode.Acceleration => force * Time.fixedDeltaTime,
                _ => force
            };
        }
        /// <summary>
        /// The position is ignored, so no torque results, unlike Unity, where a force off the
        /// centre of mass also spins the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);

        internal bool Frozen(int axis) => ((int)constraints & (2 << axis)) != 0;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal virtual Bounds local => new Bounds(Vector3.zero, Vector3.one);
        public Bounds bounds => transform.ToWorld(local);

        internal Rigidbody body
        {
            get
            {
                for (var t = transform; t is not null; t = t.p)
                    if (t.go.GetComponent<Rigidbody>() is Rigidbody rb && !rb.destroyed) return rb;
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds local => new Bounds(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// Contacts use the sphere's bounding cube, unlike Unity, which tests a true sphere.
        /// </summary>
        internal override Bounds local => new Bounds(center, 2f * radius * Vector3.one);
    }

    // No meshes here: the box is the renderer's local bounds on the same object, else a unit box.
    public class MeshCollider : Collider
    {
        internal override Bounds local => go.GetComponent<Renderer>() is Renderer r ? r.localBounds : base.local;
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        internal Rigidbody rigidbody { get; set; }
        public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider?.gameObject;
        public Transform transform => rigidbody ? rigidbody.transform : collider?.transform;
        public ContactPoint[] contacts { get; internal set; } = new ContactPoint[0];
    }

    public static class Physics
    {
        const float Skin = 0.01f;
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        static HashSet<long> touching = new HashSet<long>();

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            var bodies = new List<Rigidbody>();
            var cols = new List<(Collider c, Rigidbody rb)>();
            foreach (var g in Engine.objects.ToArray())
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (var c in g.comps)
                    if (c is Rigidbody rb && !rb.destroyed) bodies.Add(rb);
                    else if (c is Collider col && col.enabled && !col.destroyed) cols.Add((col, col.body));
            }

            foreach (var rb in bodies)
            {
                if (rb.isKinematic) continue;
                Vector3 v = rb.velocity + (rb.useGravity ? gravity * dt : Vector3.zero);
                for (int k = 0; k < 3; k++) if (rb.Frozen(k)) v[k] = 0f;
                rb.velocity = v;
                Vector3 d = v * dt;
                rb.transform.position += d;
                foreach (var (a, ab) in cols)
                {
                    if (ab != (object)rb || a.isTrigger) continue;
                    foreach (var (b, bb) in cols)
                        if (!b.isTrigger && bb != (object)rb) PushOut(rb, a, b, d);
                }
            }

            var now = new HashSet<long>();
            var started = new List<(Collider a, Rigidbody ab, Collider b, Rigidbody bb, Bounds ba, Bounds bbo)>();
            var world = cols.ConvertAll(x => x.c.bounds);
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var (a, ab) = cols[i];
                    var (b, bb) = cols[j];
                    if (ab == (object)bb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (!trigger && !(ab && !ab.isKinematic) && !(bb && !bb.isKinematic)) continue;
                    if (!Touch(world[i], world[j])) continue;
                    int x = a.GetHashCode(), y = b.GetHashCode();
                    long key = ((long)Math.Min(x, y) << 32) | (uint)Math.Max(x, y);
                    now.Add(key);
                    if (!touching.Contains(key)) started.Add((a, ab, b, bb, world[i], world[j]));
                }
            // Only Enter messages are sent, unlike Unity, which also sends Stay and Exit messages
            // while contacts go on and when they end.
            touching = now;

            foreach (var (a, ab, b, bb, ba, bbo) in started)
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, ab, "OnTriggerEnter", b);
                    Send(b, bb, "OnTriggerEnter", a);
                    continue;
                }
                Vector3 mid = default;
                for (int k = 0; k < 3; k++) mid[k] = (Math.Max(ba.min[k], bbo.min[k]) + Math.Min(ba.max[k], bbo.max[k])) * 0.5f;
                var point = new[] { new ContactPoint { point = mid } };
                Send(a, ab, "OnCollisionEnter", new Collision { collider = b, rigidbody = bb, contacts = point });
                Send(b, bb, "OnCollisionEnter", new Collision { collider = a, rigidbody = ab, contacts = point });
            }
        }

        // Moves body rb (collider a) out of collider b along the axis of least overlap, preferring an axis it only
        // entered by this step's move d; no push along a frozen axis. Velocity into b on that axis stops.
        static void PushOut(Rigidbody rb, Collider a, Collider b, Vector3 d)
        {
            Bounds A = a.bounds, B = b.bounds;
            int axis = -1;
            float best = float.MaxValue;
            bool entered = false;
            for (int k = 0; k < 3; k++)
            {
                float o = Math.Min(A.max[k], B.max[k]) - Math.Max(A.min[k], B.min[k]);
                if (o <= 0f) return;
                bool e = Math.Min(A.max[k] - d[k], B.max[k]) - Math.Max(A.min[k] - d[k], B.min[k]) <= 0f;
                if ((e && !entered) || (e == entered && o < best)) { axis = k; best = o; entered = e; }
            }
            if (rb.Frozen(axis)) return;
            float s = entered ? -Math.Sign(d[axis]) : (A.center[axis] >= B.center[axis] ? 1f : -1f);
            Vector3 push = Vector3.zero;
            push[axis] = s * best;
            rb.transform.position += push;
            Vector3 v = rb.velocity;
            // Only velocity into b stops and the rest is kept, with no friction or bounce, unlike
            // Unity, which applies the colliders' physic materials.
            if (v[axis] * s < 0f) { v[axis] = 0f; rb.velocity = v; }
        }

        /// <summary>
        /// Tests world axis-aligned boxes, so a rotated collider counts as the box around it,
        /// unlike Unity's oriented shapes.
        /// </summary>
        static bool Touch(Bounds a, Bounds b)
        {
            for (int k = 0; k < 3; k++)
                if (Math.Min(a.max[k], b.max[k]) - Math.Max(a.min[k], b.min[k]) < -Skin) return false;
            return true;
        }

        // As Unity: to the collider's object and to its rigidbody's object, disabled scripts included.
        static void Send(Collider self, Rigidbody rb, string message, object arg)
        {
            var targets = new List<GameObject> { rb ? rb.gameObject : self.gameObject };
            if (!targets.Contains(self.gameObject)) targets.Add(self.gameObject);
            foreach (var g in targets)
                foreach (var c in g.comps.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && g.activeInHierarchy) Engine.Send(mb, message, arg);
        }
    }
}
