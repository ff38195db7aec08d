// Stand-in for the engine's physics: Physics queries, Rigidbody integration (no gravity, no collision response), colliders, contacts and trigger/collision messages.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform
        {
            get { Rigidbody body = rigidbody; return body != null ? body.transform : collider != null ? collider.transform : null; }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
        public Collider thisCollider, otherCollider;
    }

    public class Collision
    {
        public Vector3 relativeVelocity;
        public Rigidbody rigidbody;
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
    }

    public class Rigidbody : Component
    {
        Vector3 m_Velocity, m_AngularVelocity, accel, deltaV, angAccel, deltaW;
        bool sleeping;
        public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
        public Vector3 centerOfMass;
        public bool isKinematic;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; sleeping = false; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; sleeping = false; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

        /// <summary>
        /// MovePosition and MoveRotation set the transform at once, unlike Unity, which moves the
        /// body there during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion q) { transform.rotation = q; }
        public void Sleep() { m_Velocity = m_AngularVelocity = accel = deltaV = angAccel = deltaW = Vector3.zero; sleeping = true; }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return m_Velocity + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            sleeping = false;
            switch (mode)
            {
                case ForceMode.Force: accel += force / mass; break;
                case ForceMode.Acceleration: accel += force; break;
                case ForceMode.Impulse: deltaV += force / mass; break;
                default: deltaV += force; break;
            }
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            sleeping = false;
            bool massScaled = mode == ForceMode.Force || mode == ForceMode.Impulse;
            Vector3 w = massScaled ? ApplyInverseInertia(torque) : torque;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) angAccel += w; else deltaW += w;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        // Pushes away from the explosion with a linear fall-off to zero at the radius (no fall-off for radius 0).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 centre = worldCenterOfMass;
            explosionPosition.y -= upwardsModifier;
            Vector3 dir = centre - explosionPosition;
            float dist = dir.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            AddForce((dist > 0f ? dir / dist : Vector3.up) * explosionForce * falloff, mode);
        }

        // Sweeps the union of this body's colliders' bounds along direction; hits other colliders' bounds.
        public RaycastHit[] SweepTestAll(Vector3 direction, float distance = float.PositiveInfinity)
        {
            var hits = new List<RaycastHit>();
            bool any = false;
            Bounds own = new Bounds(transform.position, Vector3.zero);
            foreach (Collider c in Physics.SceneColliders())
                if (c.attachedRigidbody == this && !c.isTrigger)
                {
                    if (any) own.Encapsulate(c.bounds); else own = c.bounds;
                    any = true;
                }
            if (!any || direction.sqrMagnitude == 0f) return hits.ToArray();
            Ray ray = new Ray(own.center, direction.normalized);
            foreach (Collider c in Physics.SceneColliders())
            {
                if (c.isTrigger || c.attachedRigidbody == this) continue;
                Bounds b = new Bounds(c.bounds.center, c.bounds.size + own.size);
                RaycastHit hit;
                if (Physics.RayBox(ray.origin, ray.direction, b.min, b.max, out hit) && hit.distance <= distance)
                {
                    hit.collider = c;
                    hit.point = c.ClosestPointOnBounds(hit.point);
                    hits.Add(hit);
                }
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // Inertia of a solid box the size of the body's collider bounds (a unit cube without colliders).
        Vector3 ApplyInverseInertia(Vector3 torque)
        {
            Vector3 s = Vector3.one;
            bool any = false;
            Bounds all = new Bounds();
            foreach (Collider c in GetComponentsInChildren<Collider>())
                if (c.attachedRigidbody == this && !c.isTrigger)
                {
                    if (any) all.Encapsulate(c.bounds); else all = c.bounds;
                    any = true;
                }
            if (any && all.size.sqrMagnitude > 0f) s = all.size;
            Vector3 i = new Vector3(s.y * s.y + s.z * s.z, s.x * s.x + s.z * s.z, s.x * s.x + s.y * s.y) * (mass / 12f);
            Quaternion r = transform.rotation;
            Vector3 local = Quaternion.Inverse(r) * torque;
            local = new Vector3(local.x / Mathf.Max(i.x, 1e-6f), local.y / Mathf.Max(i.y, 1e-6f), local.z / Mathf.Max(i.z, 1e-6f));
            return r * local;
        }

        internal void Integrate(float dt)
        {
            // A body sleeps here only after Sleep(), and it wakes only through the velocity
            // setters or added forces; Unity also puts a slow body to sleep on its own and wakes
            // it when something touches it.
            if (isKinematic || sleeping) { accel = deltaV = angAccel = deltaW = Vector3.zero; return; }
            // Only stored forces, impulses and drag change the velocity, so no gravity is ever
            // added, unlike Unity, where a non-kinematic rigidbody falls under gravity by default.
            m_Velocity = (m_Velocity + accel * dt + deltaV) * Mathf.Clamp01(1f - drag * dt);
            m_AngularVelocity = (m_AngularVelocity + angAccel * dt + deltaW) * Mathf.Clamp01(1f - angularDrag * dt);
            if (m_AngularVelocity.magnitude > maxAngularVelocity) m_AngularVelocity = m_AngularVelocity.normalized * maxAngularVelocity;
            accel = deltaV = angAccel = deltaW = Vector3.zero;
            // The position simply advances by the velocity and nothing stops it: bodies pass
            // through each other, unlike Unity, which pushes touching non-trigger colliders apart
            // and changes their velocities.
            transform.position += m_Velocity * dt;
            float w = m_AngularVelocity.magnitude;
            if (w > 0f) transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w) * transform.rotation;
        }
    }

    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger;

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody b = t.GetComponent<Rigidbody>();
                    if (b != null) return b;
                }
                return null;
            }
        }

        public Bounds bounds { get { return WorldBounds(); } }
        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        public Vector3 ClosestPointOnBounds(Vector3 p)
        {
            Bounds b = bounds;
            Vector3 mn = b.min, mx = b.max;
            return new Vector3(Mathf.Clamp(p.x, mn.x, mx.x), Mathf.Clamp(p.y, mn.y, mx.y), Mathf.Clamp(p.z, mn.z, mx.z));
        }

        // Ray in world space, direction normalized; boxes of the bounds unless the shape knows better.
        internal virtual bool RaycastShape(Ray ray, out RaycastHit hit)
        {
            Bounds b = bounds;
            return Physics.RayBox(ray.origin, ray.direction, b.min, b.max, out hit);
        }

        internal Bounds LocalBoxBounds(Vector3 center, Vector3 size) { return BoxBounds(transform, center, size); }

        // World bounds of a local box (center, size) under a transform.
        internal static Bounds BoxBounds(Transform t, Vector3 center, Vector3 size)
        {
            Vector3 h = size * 0.5f;
            Bounds b = new Bounds(t.TransformPoint(center - h), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? h.x : -h.x, (i & 2) != 0 ? h.y : -h.y, (i & 4) != 0 ? h.z : -h.z)));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        internal override Bounds WorldBounds() { return LocalBoxBounds(center, size); }

        // Exact test against the oriented box: the ray is taken into local space, where the box is axis aligned.
        internal override bool RaycastShape(Ray ray, out RaycastHit hit)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
            Vector3 h = size * 0.5f;
            if (!Physics.RayBox(o, d, center - h, center + h, out hit)) return false;
            hit.point = ray.origin + ray.direction * hit.distance;
            hit.normal = transform.TransformDirection(hit.normal);
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
        internal override Bounds WorldBounds() { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius)); }

        internal override bool RaycastShape(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Vector3 c = transform.TransformPoint(center);
            float r = WorldRadius;
            Vector3 oc = ray.origin - c;
            if (oc.sqrMagnitude <= r * r) return false;
            float b = Vector3.Dot(oc, ray.direction);
            float disc = b * b - (oc.sqrMagnitude - r * r);
            if (disc < 0f) return false;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f) return false;
            hit.distance = t;
            hit.point = ray.origin + ray.direction * t;
            hit.normal = (hit.point - c).normalized;
            return true;
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        // Enabled colliders of active scene objects; wheel colliders only probe the ground, they are not hit.
        internal static List<Collider> SceneColliders()
        {
            var list = new List<Collider>();
            foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
            {
                Collider c = o as Collider;
                if (c != null && c.enabled && c.gameObject.active && !(c is WheelCollider)) list.Add(c);
            }
            return list;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit hit;
            return Raycast(origin, direction, out hit, distance, layerMask);
        }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, distance, layerMask);
        }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), distance, layerMask);
        }
        // All hits, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            if (ray.direction.sqrMagnitude == 0f) return hits.ToArray();
            ray = new Ray(ray.origin, ray.direction.normalized);
            foreach (Collider c in SceneColliders())
            {
                RaycastHit hit;
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.RaycastShape(ray, out hit) && hit.distance <= distance)
                {
                    hit.collider = c;
                    hits.Add(hit);
                }
            }
            // Sorting makes the array nearest first, which Unity's RaycastAll does not promise;
            // its results come in no defined order.
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // Like the engine of this era: tests the sphere against the colliders' bounding boxes.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var found = new List<Collider>();
            foreach (Collider c in SceneColliders())
                if ((layerMask & (1 << c.gameObject.layer)) != 0 && (c.ClosestPointOnBounds(position) - position).sqrMagnitude <= radius * radius)
                    found.Add(c);
            return found.ToArray();
        }

        // Slab test; no hit when the origin is inside the box (as the engine's raycasts).
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float lo = i == 0 ? min.x : i == 1 ? min.y : min.z, hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Mathf.Abs(di) < 1e-12f)
                {
                    if (oi < lo || oi > hi) return false;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                float s = -1f;
                if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f) return false;
            hit.distance = tmin;
            hit.point = o + d * tmin;
            hit.normal = new Vector3(axis == 0 ? sign : 0f, axis == 1 ? sign : 0f, axis == 2 ? sign : 0f);
            return true;
        }

        // ---- fixed step: integration, then contacts from overlapping world bounds ----

        struct Pair
        {
            public Object A, B;
            public Pair(Object a, Object b) { A = a; B = b; }
        }

        class PairComparer : IEqualityComparer<Pair>
        {
            public bool Equals(Pair x, Pair y)
            {
                return (ReferenceEquals(x.A, y.A) && ReferenceEquals(x.B, y.B)) || (ReferenceEquals(x.A, y.B) && ReferenceEquals(x.B, y.A));
            }
            public int GetHashCode(Pair p) { return RuntimeHelpers.GetHashCode(p.A) ^ RuntimeHelpers.GetHashCode(p.B); }
        }

        class Contact { public Collider a, b; public Vector3 point, normal; } // normal points from b towards a

        static Dictionary<Pair, Contact> triggers = new Dictionary<Pair, Contact>(new PairComparer());
        static Dictionary<Pair, Contact> collisions = new Dictionary<Pair, Contact>(new PairComparer());

        internal static void InternalFixedStep(float dt)
        {
            foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
            {
                Rigidbody body = o as Rigidbody;
                if (body != null && body.gameObject.active) body.Integrate(dt);
            }

            List<Collider> all = SceneColliders();
            var nowTriggers = new Dictionary<Pair, Contact>(new PairComparer());
            var nowCollisions = new Dictionary<Pair, Contact>(new PairComparer());
            var bounds = new Bounds[all.Count];
            var bodies = new Rigidbody[all.Count];
            for (int i = 0; i < all.Count; i++) { bounds[i] = all[i].bounds; bodies[i] = all[i].attachedRigidbody; }
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Rigidbody ra = bodies[i], rb = bodies[j];
                    if ((ra == null && rb == null) || (ra != null && ra == rb) || !bounds[i].Intersects(bounds[j])) continue;
                    // Overlap is judged by axis-aligned world bounds alone, so spheres and rotated
                    // boxes touch here where their shapes would still be apart in Unity. The
                    // single contact point also sits mid-overlap rather than on the surfaces where
                    // Unity places contacts.
                    Contact c = MakeContact(all[i], all[j], bounds[i], bounds[j]);
                    if (all[i].isTrigger || all[j].isTrigger)
                        nowTriggers[new Pair(all[i], all[j])] = c;
                    else if ((ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic))
                    {
                        var key = new Pair(ra != null ? (Object)ra : all[i], rb != null ? (Object)rb : all[j]);
                        if (!nowCollisions.ContainsKey(key)) nowCollisions[key] = c;
                    }
                }

            var oldTriggers = triggers; var oldCollisions = collisions;
            triggers = nowTriggers; collisions = nowCollisions;
            foreach (var kv in nowTriggers)
            {
                string msg = oldTriggers.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter";
                SendTrigger(msg, kv.Value.a, kv.Value.b);
                SendTrigger(msg, kv.Value.b, kv.Value.a);
            }
            foreach (var kv in oldTriggers)
                if (!nowTriggers.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b))
                {
                    SendTrigger("OnTriggerExit", kv.Value.a, kv.Value.b);
                    SendTrigger("OnTriggerExit", kv.Value.b, kv.Value.a);
                }
            foreach (var kv in nowCollisions)
            {
                string msg = oldCollisions.ContainsKey(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter";
                SendCollision(msg, kv.Value.a, kv.Value.b, kv.Value.point, kv.Value.normal, true);
                SendCollision(msg, kv.Value.b, kv.Value.a, kv.Value.point, -kv.Value.normal, true);
            }
            foreach (var kv in oldCollisions)
                if (!nowCollisions.ContainsKey(kv.Key) && Live(kv.Value.a) && Live(kv.Value.b))
                {
                    SendCollision("OnCollisionExit", kv.Value.a, kv.Value.b, kv.Value.point, kv.Value.normal, false);
                    SendCollision("OnCollisionExit", kv.Value.b, kv.Value.a, kv.Value.point, -kv.Value.normal, false);
                }
        }

        static bool Live(Collider c) { return c != null && c.enabled && c.gameObject.active; }

        // Contact at the centre of the overlap box; normal along the axis of least penetration, from b towards a.
        static Contact MakeContact(Collider a, Collider b, Bounds ba, Bounds bb)
        {
            Vector3 mn = Vector3.Max(ba.min, bb.min), mx = Vector3.Min(ba.max, bb.max), pen = mx - mn;
            Vector3 d = ba.center - bb.center;
            Vector3 n;
            if (pen.x <= pen.y && pen.x <= pen.z) n = new Vector3(d.x >= 0f ? 1f : -1f, 0f, 0f);
            else if (pen.y <= pen.z) n = new Vector3(0f, d.y >= 0f ? 1f : -1f, 0f);
            else n = new Vector3(0f, 0f, d.z >= 0f ? 1f : -1f);
            return new Contact { a = a, b = b, point = (mn + mx) * 0.5f, normal = n };
        }

        // The engine tells the collider's object and, when the collider is on a child, the attached rigidbody's object.
        static void SendTo(Collider self, string msg, object arg)
        {
            GameObject go = self.gameObject;
            go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != go) body.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
        }

        static void SendTrigger(string msg, Collider self, Collider other)
        {
            if (Live(self)) SendTo(self, msg, other);
        }

        static void SendCollision(string msg, Collider self, Collider other, Vector3 point, Vector3 normal, bool withContacts)
        {
            if (!Live(self)) return;
            Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
            var c = new Collision();
            c.collider = other;
            c.rigidbody = theirs;
            c.relativeVelocity = (theirs != null ? theirs.velocity : Vector3.zero) - (mine != null ? mine.velocity : Vector3.zero);
            c.contacts = withContacts
                ? new ContactPoint[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } }
                : new ContactPoint[0];
            SendTo(self, msg, c);
        }
    }
}
