// Stand-in for the engine's (Unity 4) physics, plain: a Rigidbody moves by its velocity each fixed
// step; colliders are boxes whose world bounds, when they overlap, give the trigger and collision
// messages; Physics.Raycast tests those bounds. No forces, no solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;
        /// <summary>
        /// In this stub a plain Collider gives a box of zero size at its transform's position,
        /// while Unity gives the world box of the collider's shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.gameObject.GetComponent<Rigidbody>();
                    if (r != null) return r;
                }
                return null;
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        /// <summary>The world box that holds the turned and scaled box.</summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = transform.TransformPoint(corner);
                    min = Vector3.Min(min, w);
                    max = Vector3.Max(max, w);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Vector3 normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public Vector3 relativeVelocity;
    }

    /// <summary>
    /// Holds only the point and distance in this stub; Unity's RaycastHit also gives the collider,
    /// the normal and more.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
    }

    public struct LayerMask
    {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>
        /// Only the built-in layer names are known here, so a layer named in the project's settings
        /// gives -1 in this stub, where Unity gives its index.
        /// </summary>
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public static class Physics
    {
        // Overlapping pairs from the last step: the first collider belongs to a rigidbody.
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        internal static void Clear() { touching = new HashSet<(Collider, Collider)>(); }

        static List<Collider> Colliders()
        {
            List<Collider> all = new List<Collider>();
            foreach (GameObject go in Engine.objects)
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is Collider && !c.destroyed) all.Add((Collider)c);
            return all;
        }

        internal static void Step(float dt)
        {
            List<Collider> colliders = Colliders();
            HashSet<Rigidbody> moved = new HashSet<Rigidbody>();
            foreach (Collider c in colliders)
            {
                Rigidbody body = c.attachedRigidbody;
                if (body != null && moved.Add(body)) body.transform.position += body.velocity * dt;
            }
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (Collider a in colliders)
            {
                Rigidbody body = a.attachedRigidbody;
                if (body == null) continue;
                foreach (Collider b in colliders)
                {
                    if (a == b || b.attachedRigidbody == body || !a.bounds.Intersects(b.bounds)) continue;
                    if (b.attachedRigidbody != null && now.Contains((b, a))) continue;
                    now.Add((a, b));
                }
            }
            foreach ((Collider a, Collider b) pair in now)
                Report(pair.a, pair.b, touching.Contains(pair) ? "Stay" : "Enter");
            foreach ((Collider a, Collider b) pair in touching)
                if (!now.Contains(pair) && !pair.a.destroyed && !pair.b.destroyed) Report(pair.a, pair.b, "Exit");
            touching = now;
        }

        static void Report(Collider a, Collider b, string phase)
        {
            if (a.isTrigger || b.isTrigger)
            {
                // OnTriggerStay is never sent in this stub, unlike Unity, which sends it each
                // fixed step while the trigger overlaps.
                if (phase == "Stay") return;
                Send(a, "OnTrigger" + phase, b);
                Send(b, "OnTrigger" + phase, a);
                return;
            }
            Send(a, "OnCollision" + phase, Contact(a, b));
            Send(b, "OnCollision" + phase, Contact(b, a));
        }

        static void Send(Collider to, string message, object arg)
        {
            Engine.SendMessage(to.gameObject, message, arg);
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject) Engine.SendMessage(body.gameObject, message, arg);
        }

        /// <summary>The collision as 'self' sees it: the contact in the middle of the overlap, its normal along the axis of least overlap, pointing at self.</summary>
        static Collision Contact(Collider self, Collider other)
        {
            Bounds s = self.bounds, o = other.bounds;
            Vector3 min = Vector3.Max(s.min, o.min), max = Vector3.Min(s.max, o.max);
            Vector3 overlap = max - min, normal = Vector3.zero;
            int axis = overlap.x <= overlap.y && overlap.x <= overlap.z ? 0 : overlap.y <= overlap.z ? 1 : 2;
            normal[axis] = s.center[axis] >= o.center[axis] ? 1f : -1f;
            Vector3 v1 = self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector3.zero;
            Vector3 v2 = other.attachedRigidbody != null ? other.attachedRigidbody.velocity : Vector3.zero;
            return new Collision
            {
                collider = other,
                contacts = new[] { new ContactPoint { point = (min + max) * 0.5f, normal = normal } },
                relativeVelocity = v1 - v2
            };
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (Collider c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float near = float.MinValue, far = float.MaxValue;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    if (Math.Abs(dir[i]) < 1e-8f) { miss = origin[i] < b.min[i] || origin[i] > b.max[i]; continue; }
                    float t1 = (b.min[i] - origin[i]) / dir[i], t2 = (b.max[i] - origin[i]) / dir[i];
                    if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
                    near = Math.Max(near, t1);
                    far = Math.Min(far, t2);
                    miss = near > far;
                }
                // A ray that starts inside a collider does not hit it.
                if (miss || near < 0 || near > maxDistance || (found && near >= hitInfo.distance)) continue;
                hitInfo = new RaycastHit { point = origin + dir * near, distance = near };
                found = true;
            }
            return found;
        }
    }
}
