// Stand-in for the game engine's physics: box colliders as axis-aligned boxes, rigidbodies moved
// by gravity, forces and drag, trigger and collision messages, pushes apart with bounce, and
// raycasts. Plain, not the engine's solver.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;
        public float bounciness;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody r = t.GetComponent<Rigidbody>();
                    if (r != null)
                        return r;
                }
                return null;
            }
        }

        // The box in world space: the rotated, scaled box's axis-aligned bounds.
        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            // Rotated boxes are not tested as oriented boxes, as the engine tests them. A unit box
            // turned 45 degrees about y gets ext.x = ext.z = 0.5·0.707 + 0.5·0.707 ≈ 0.707. It
            // therefore counts as about 1.414 wide on x and z, filling the space between its
            // corners.
            Vector3 c = transform.TransformPoint(center);
            Vector3 e = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            Quaternion q = transform.rotation;
            Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
            Vector3 ext = Vector3.zero;
            for (int i = 0; i < 3; i++)
                ext[i] = Math.Abs(ax[i] * e.x) + Math.Abs(ay[i] * e.y) + Math.Abs(az[i] * e.z);
            min = c - ext;
            max = c + ext;
        }
    }

    public class BoxCollider : Collider { }

    /// <summary>
    /// Treated as a box from center and size, like BoxCollider. The mesh is not used, unlike the
    /// engine.
    /// </summary>
    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public float drag;
        public float angularDrag = 0.05f;
        public bool useGravity = true;
        public bool isKinematic;
        Vector3 force;
        Vector3 torque;

        public void AddForce(Vector3 f) { force += f; }

        public void AddTorque(Vector3 t) { torque += t; }

        internal bool Moving { get { return !isKinematic && gameObject.activeInHierarchy; } }

        internal void Integrate(float dt)
        {
            if (useGravity)
                velocity += Physics.gravity * dt;
            velocity += force / mass * dt;
            // Torque is divided by mass. The engine divides by the inertia tensor, so spin here
            // ignores the body's shape and size.
            angularVelocity += torque / mass * dt;
            force = torque = Vector3.zero;
            if (angularVelocity.magnitude > 7)
                angularVelocity = angularVelocity.normalized * 7;
            velocity *= Math.Max(0, 1 - drag * dt);
            angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
            transform.position += velocity * dt;
            float turn = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0)
                transform.rotation = Quaternion.AngleAxis(turn, angularVelocity) * transform.rotation;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point;
        public Collider thisCollider;
    }

    public class Collision
    {
        public Collider collider;
        public Rigidbody rigidbody;
        public Transform transform;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return transform.gameObject; } }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector2 textureCoord;
        public Collider collider;
        public Transform transform
        {
            get { return collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform; }
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        const float Touch = 0.001f;
        static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

        internal static void Clear() { touching.Clear(); }

        static IEnumerable<T> Live<T>() where T : Component
        {
            return Object.FindObjectsOfType<T>();
        }

        internal static void Step()
        {
            // A kinematic body keeps no velocity of its own.
            foreach (Rigidbody r in Live<Rigidbody>())
                if (!r.isKinematic)
                    r.Integrate(Time.fixedDeltaTime);
                else
                    r.velocity = r.angularVelocity = Vector3.zero;

            Collider[] colliders = Live<Collider>().Where(c => c.enabled).ToArray();
            HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool moving = ra != null && ra.Moving || rb != null && rb.Moving;
                    if (ra == rb && ra != null || (trigger ? ra == null && rb == null : !moving) || a.destroyed || b.destroyed)
                        continue;
                    Vector3 amin, amax, bmin, bmax;
                    a.Bounds(out amin, out amax);
                    b.Bounds(out bmin, out bmax);
                    int axis = 0;
                    float least = float.MaxValue;
                    for (int k = 0; k < 3; k++)
                    {
                        float overlap = Math.Min(amax[k], bmax[k]) - Math.Max(amin[k], bmin[k]);
                        if (overlap < -Touch)
                            goto apart;
                        if (overlap < least)
                        {
                            least = overlap;
                            axis = k;
                        }
                    }
                    Tuple<Collider, Collider> pair = Tuple.Create(a, b);
                    now.Add(pair);
                    bool entered = !touching.Contains(pair);
                    if (trigger)
                    {
                        Trigger(a, b, entered ? "OnTriggerEnter" : "OnTriggerStay");
                        continue;
                    }
                    Vector3 normal = Vector3.zero;
                    normal[axis] = (amin[axis] + amax[axis]) > (bmin[axis] + bmax[axis]) ? 1 : -1;
                    Separate(ra, rb, normal, least, (a.bounciness + b.bounciness) / 2);
                    // Only OnCollisionEnter is sent, on the first step of contact. This stub sends
                    // no OnCollisionStay or OnCollisionExit, which the engine does.
                    if (entered)
                    {
                        Vector3 lo = Vector3.zero, hi = Vector3.zero;
                        for (int k = 0; k < 3; k++)
                        {
                            lo[k] = Math.Max(amin[k], bmin[k]);
                            hi[k] = Math.Min(amax[k], bmax[k]);
                        }
                        Vector3 point = (lo + hi) * 0.5f;
                        Collide(a, b, point);
                        Collide(b, a, point);
                    }
                    apart: ;
                }
            foreach (Tuple<Collider, Collider> gone in touching)
                if (!now.Contains(gone) && (gone.Item1.isTrigger || gone.Item2.isTrigger) && gone.Item1 && gone.Item2 &&
                    gone.Item1.gameObject.activeInHierarchy && gone.Item2.gameObject.activeInHierarchy)
                    Trigger(gone.Item1, gone.Item2, "OnTriggerExit");
            touching = now;
        }

        // Pushes moving bodies out along the normal by inverse mass, and turns the approaching
        // velocity round by the bounciness.
        static void Separate(Rigidbody ra, Rigidbody rb, Vector3 normal, float depth, float bounce)
        {
            float ia = ra != null && ra.Moving ? 1 / ra.mass : 0;
            float ib = rb != null && rb.Moving ? 1 / rb.mass : 0;
            if (ia + ib == 0)
                return;
            if (depth > 0)
            {
                if (ia > 0)
                    ra.transform.position += normal * (depth * ia / (ia + ib));
                if (ib > 0)
                    rb.transform.position -= normal * (depth * ib / (ia + ib));
            }
            Vector3 va = ia > 0 ? ra.velocity : Vector3.zero;
            Vector3 vb = ib > 0 ? rb.velocity : Vector3.zero;
            float closing = Vector3.Dot(va - vb, normal);
            if (closing >= 0)
                return;
            float j = -(1 + bounce) * closing / (ia + ib);
            if (ia > 0)
                ra.velocity += normal * (j * ia);
            if (ib > 0)
                rb.velocity -= normal * (j * ib);
        }

        // To the collider's object, and to its rigidbody's object if that is another.
        static void Trigger(Collider a, Collider b, string message)
        {
            TriggerOne(a, b, message);
            TriggerOne(b, a, message);
        }

        static void TriggerOne(Collider self, Collider other, string message)
        {
            Engine.Send(self.gameObject, message, other);
            Rigidbody r = self.attachedRigidbody;
            if (r != null && r.gameObject != self.gameObject)
                Engine.Send(r.gameObject, message, other);
        }

        static void Collide(Collider self, Collider other, Vector3 point)
        {
            Rigidbody own = self.attachedRigidbody, theirs = other.attachedRigidbody;
            // One contact point, the centre of the boxes' overlap, where the engine can report
            // several.
            Collision c = new Collision
            {
                collider = other,
                rigidbody = theirs,
                transform = theirs != null ? theirs.transform : other.transform,
                contacts = new[] { new ContactPoint { point = point, thisCollider = self } }
            };
            Engine.Send(own != null ? own.gameObject : self.gameObject, "OnCollisionEnter", c);
        }

        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            return Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity);
        }

        // The nearest solid box that does not hold the origin.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            Vector3 d = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Live<Collider>())
            {
                if (!c.enabled || c.isTrigger)
                    continue;
                Vector3 min, max;
                c.Bounds(out min, out max);
                float near = float.NegativeInfinity, far = float.PositiveInfinity;
                int face = 0;
                bool inside = true;
                for (int k = 0; k < 3; k++)
                {
                    inside &= origin[k] > min[k] && origin[k] < max[k];
                    if (Math.Abs(d[k]) < 1e-8f)
                    {
                        if (origin[k] < min[k] || origin[k] > max[k])
                            far = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (min[k] - origin[k]) / d[k], t2 = (max[k] - origin[k]) / d[k];
                    if (Math.Min(t1, t2) > near)
                    {
                        near = Math.Min(t1, t2);
                        face = k;
                    }
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (inside || near > far || near < 0 || near > best)
                    continue;
                best = near;
                found = true;
                Vector3 p = origin + d * near;
                int u = face == 0 ? 2 : 0, v = face == 1 ? 2 : 1;
                // textureCoord is set for every box, as the hit point's place across the hit face,
                // 0 to 1 on each of the face's two axes. The engine gives it only for mesh
                // colliders and gives zero otherwise.
                hit = new RaycastHit
                {
                    point = p,
                    collider = c,
                    textureCoord = new Vector2((p[u] - min[u]) / (max[u] - min[u]), (p[v] - min[v]) / (max[v] - min[v]))
                };
            }
            return found;
        }
    }
}
