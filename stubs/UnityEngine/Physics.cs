// Stand-in for Unity's physics module (UnityEngine.PhysicsModule, Physics2DModule, VehiclesModule, ClothModule): bodies and colliders keep what is set; nothing is simulated; rays, sphere/box overlaps and sphere/box casts find the colliders placed in the scene (their world boxes), other casts answer "no hit"; a host or test sends the trigger/collision messages through PhysicsMessages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Rigidbody, collider, wheel, cloth and joint settings are kept as plain properties, and
    /// forces change velocities at once. Only CharacterController.Move and the Physics queries read
    /// the scene, and both test the axis-aligned world boxes that Collider.WorldBox builds from
    /// each transform. Each query scans every live object and keeps a collider only if it is
    /// enabled, its object is active in the hierarchy, its layer is in the mask and the trigger
    /// rule allows it. A ray is tested against each box, and the shared Sweep helper backs every
    /// sphere cast and box cast. PhysicsMessages checks the ignored pairs before it sends enter
    /// messages.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public partial class Rigidbody
    {
        Vector3 m_CenterOfMass;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public bool detectCollisions { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        public float maxAngularVelocity { get; set; } = 7f;
        public float sleepThreshold { get; set; } = 0.005f;
        public Vector3 centerOfMass { get => m_CenterOfMass; set => m_CenterOfMass = value; }
        public Vector3 worldCenterOfMass => transform.TransformPoint(m_CenterOfMass);
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }
        bool m_Sleeping;
        public void Sleep() { m_Sleeping = true; velocity = angularVelocity = Vector3.zero; }
        public void WakeUp() => m_Sleeping = false;
        /// <summary>
        /// This sets the transform at once, whereas Unity's MovePosition moves the body during the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 p) => transform.position = p;
        public void MoveRotation(Quaternion r) => transform.rotation = r;

        // Forces change the body's velocity at once, as over one physics step; the stand-in never integrates it into the position.
        static Vector3 Delta(Vector3 force, ForceMode mode, float mass)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return force * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return force * Time.fixedDeltaTime;
                case ForceMode.Impulse: return force / m;
                default: return force;
            }
        }
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += Delta(force, mode, mass); }
        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);
        /// <summary>
        /// Torque is scaled by mass here as if it were a force, whereas Unity divides torque by the
        /// body's inertia tensor.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += Delta(torque, mode, mass); }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.TransformDirection(torque), mode);
        /// <summary>
        /// The position is ignored, so no torque results, whereas in Unity a force applied away
        /// from the centre of mass also turns the body.
        /// </summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force) => AddForce(force, mode);
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 d = worldCenterOfMass - explosionPosition;
            float dist = d.magnitude;
            if (explosionRadius > 0f && dist > explosionRadius) return;
            float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
            Vector3 dir = dist > 0f ? d / dist : Vector3.up;
            // The upwards modifier is added to the push direction here, whereas Unity treats the
            // explosion as centred that far below its given position.
            AddForce((dir + Vector3.up * upwardsModifier).normalized * explosionForce * scale, mode);
        }
        public Vector3 GetPointVelocity(Vector3 worldPoint) => velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) => GetPointVelocity(transform.TransformPoint(relativePoint));
    }

    public partial class Collider
    {
        bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }
        /// <summary>
        /// This returns the shared material itself, creating and sharing one if none is set,
        /// whereas Unity's material getter returns a copy owned by this collider.
        /// </summary>
        public PhysicMaterial material { get => sharedMaterial ?? (sharedMaterial = new PhysicMaterial()); set => sharedMaterial = value; }
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>(true);
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPoint(Vector3 position)
        {
            Bounds b = bounds;
            return b.size == Vector3.zero ? transform.position : b.ClosestPoint(position);
        }
        public Vector3 ClosestPointOnBounds(Vector3 position) => bounds.ClosestPoint(position);
        /// <summary>
        /// This always misses, whereas Unity's Collider.Raycast tests the ray against this
        /// collider's shape.
        /// </summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { hitInfo = default; return false; }

        internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size)
        {
            Matrix4x4 m = t.localToWorldMatrix;
            Vector3 c = m.MultiplyPoint3x4(center), e = size * 0.5f, ext = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 axis = m.MultiplyVector(new Vector3(i == 0 ? e.x : 0f, i == 1 ? e.y : 0f, i == 2 ? e.z : 0f));
                ext += new Vector3(Mathf.Abs(axis.x), Mathf.Abs(axis.y), Mathf.Abs(axis.z));
            }
            return new Bounds(c, ext * 2f);
        }
    }

    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => WorldBox(transform, center, size);
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds => WorldBox(transform, center, Vector3.one * radius * 2f);
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        public override Bounds bounds
        {
            get
            {
                float d = radius * 2f;
                Vector3 s = direction == 0 ? new Vector3(height, d, d) : direction == 2 ? new Vector3(d, d, height) : new Vector3(d, height, d);
                return WorldBox(transform, center, s);
            }
        }
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }
        public override Bounds bounds => sharedMesh != null ? WorldBox(transform, sharedMesh.bounds.center, sharedMesh.bounds.size) : base.bounds;
    }
    public class TerrainCollider : Collider
    {
        public TerrainData terrainData { get; set; }
    }

    public class CharacterController : Collider
    {
        Vector3 m_Velocity;
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool detectCollisions { get; set; } = true;
        /// <summary>The last move ended on a collider below the controller (the ground a ray finds under its feet).</summary>
        public bool isGrounded { get; private set; }
        public Vector3 velocity => m_Velocity;
        public CollisionFlags collisionFlags { get; private set; }
        public override Bounds bounds => WorldBox(transform, center, new Vector3(radius * 2f, height, radius * 2f));

        // Moves by the motion; a move down stops on the first collider under the feet, nothing else is in the way.
        public CollisionFlags Move(Vector3 motion)
        {
            if (!enabled || !gameObject.activeInHierarchy) return CollisionFlags.None;
            Bounds b = bounds;
            RaycastHit ground = default;
            isGrounded = motion.y <= 0f && Physics.Raycast(b.center - new Vector3(0f, b.extents.y - 0.01f, 0f), Vector3.down, out ground, 0.01f - motion.y, Physics.AllLayers, QueryTriggerInteraction.Ignore);
            if (isGrounded) motion.y = 0.01f - ground.distance;
            transform.position += motion;
            m_Velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
            return collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
        }
        public bool SimpleMove(Vector3 speed)
        {
            // No gravity is applied and the y speed is dropped, so the controller counts as
            // grounded only where a collider already meets its feet. Unity's SimpleMove applies
            // gravity itself.
            Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
            return isGrounded;
        }
    }

    public struct WheelHit
    {
        public Collider collider;
        public Vector3 point, normal;
        public float force, forwardSlip;
    }
    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float mass { get; set; } = 20f;
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        /// <summary>
        /// Wheels are never simulated, so rpm stays 0 and no ground is ever found, unlike Unity's
        /// WheelCollider.
        /// </summary>
        public float rpm => 0f;
        public bool isGrounded => false;
        public bool GetGroundHit(out WheelHit hit) { hit = default; return false; }
        public void GetWorldPose(out Vector3 pos, out Quaternion quat) { pos = transform.TransformPoint(center); quat = transform.rotation; }
    }

    public class Cloth : Component
    {
        public bool enabled { get; set; } = true;
        public CapsuleCollider[] capsuleColliders { get; set; } = new CapsuleCollider[0];
    }

    public struct SoftJointLimit
    {
        public float limit, bounciness, contactDistance;
    }
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
    }
    public class ConfigurableJoint : Joint
    {
        public SoftJointLimit lowAngularXLimit { get; set; }
        public SoftJointLimit highAngularXLimit { get; set; }
        public SoftJointLimit angularYLimit { get; set; }
        public SoftJointLimit angularZLimit { get; set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    /// <summary>What OnCollisionEnter/Stay/Exit receive; a host or test makes one to send with PhysicsMessages.</summary>
    public class Collision
    {
        readonly ContactPoint[] m_Contacts;
        public Collision(Collider collider, Vector3 relativeVelocity = default, Vector3 impulse = default, params ContactPoint[] contacts)
        {
            this.collider = collider; this.relativeVelocity = relativeVelocity; this.impulse = impulse;
            m_Contacts = contacts ?? new ContactPoint[0];
        }
        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public Vector3 impulse { get; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public ContactPoint[] contacts => (ContactPoint[])m_Contacts.Clone();
        public int contactCount => m_Contacts.Length;
        public ContactPoint GetContact(int index) => m_Contacts[index];
    }

    public struct RaycastHit
    {
        Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int triangleIndex { get; set; }
        public Collider collider { get => m_Collider; set => m_Collider = value; }
        public Transform transform => rigidbody != null ? rigidbody.transform : m_Collider != null ? m_Collider.transform : null;
        public Rigidbody rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
    }

    /// <summary>Scene queries against the active, enabled colliders on the mask's layers (triggers unless the query ignores them):
    /// a ray hits the world boxes it enters (not one it starts inside), nearest first; a sphere or box overlap finds the world boxes
    /// that come within it; a swept sphere or box the world boxes it meets (All/NonAlloc also those it overlaps at the start, at distance 0);
    /// every other cast finds nothing.</summary>
    public static class Physics
    {
        static bool Cast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            List<RaycastHit> hits = Hits(ray, maxDistance, layerMask, triggers);
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        static bool Queried(Collider c, int layerMask, QueryTriggerInteraction triggers)
            => c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0 && !(c.isTrigger && triggers == QueryTriggerInteraction.Ignore);

        // Every collider the ray enters within maxDistance, nearest first.
        static List<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            var hits = new List<RaycastHit>();
            for (int k = 0; k < Object.s_Live.Count; k++)
            {
                if (!(Object.s_Live[k] is Collider c) || !Queried(c, layerMask, triggers)) continue;
                Bounds b = c.bounds;
                if (b.size == Vector3.zero || b.Contains(ray.origin) || !b.IntersectRay(ray, out float d) || d > maxDistance) continue;
                Vector3 p = ray.GetPoint(d), n = Vector3.zero;
                for (int i = 0; i < 3; i++)
                    if (Mathf.Abs(p[i] - b.min[i]) < 1e-4f) n[i] = -1f; else if (Mathf.Abs(p[i] - b.max[i]) < 1e-4f) n[i] = 1f;
                hits.Add(new RaycastHit { collider = c, point = p, normal = n.normalized, distance = d });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        static bool Swept(Ray ray, Vector3 extents, float radius, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
        {
            List<RaycastHit> hits = Sweep(ray, extents, radius, maxDistance, layerMask, triggers, false);
            hit = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        // Every collider the box (its world box, as the overlap takes it) or sphere meets moving along the ray within maxDistance, nearest
        // first: the shape's centre enters the collider's world box grown by the shape's extents; a sphere then goes on to where it first
        // comes within its radius of the box (the distance to a box along a line is convex: its least found by thirds, the touch by halving).
        // One the shape overlaps at the start is at distance 0, point zero and normal against the sweep, unless the query skips those.
        static List<RaycastHit> Sweep(Ray ray, Vector3 extents, float radius, float maxDistance, int layerMask, QueryTriggerInteraction triggers, bool atStart)
        {
            var hits = new List<RaycastHit>();
            for (int k = 0; k < Object.s_Live.Count; k++)
            {
                if (!(Object.s_Live[k] is Collider c) || !Queried(c, layerMask, triggers)) continue;
                Bounds b = c.bounds, grown = new Bounds(b.center, b.size + (extents + Vector3.one * radius) * 2f);
                if (b.size == Vector3.zero) continue;
                Func<float, float> gap = t => radius > 0f ? (b.ClosestPoint(ray.GetPoint(t)) - ray.GetPoint(t)).magnitude - radius : 0f;
                if (grown.Contains(ray.origin) && gap(0f) <= 0f)
                {
                    if (atStart) hits.Add(new RaycastHit { collider = c, normal = -ray.direction });
                    continue;
                }
                if (!grown.IntersectRay(ray, out float d)) continue;
                if (gap(d) > 0f)
                {
                    float lo = d, hi = d + grown.size.magnitude;
                    for (int i = 0; i < 40; i++) { float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f; if (gap(m1) < gap(m2)) hi = m2; else lo = m1; }
                    if (gap(lo) > 0f) continue;
                    hi = lo; lo = d;
                    for (int i = 0; i < 40; i++) { float m = (lo + hi) * 0.5f; if (gap(m) > 0f) lo = m; else hi = m; }
                    d = hi;
                }
                if (d > maxDistance) continue;
                Vector3 p = ray.GetPoint(d), q = b.ClosestPoint(p);
                hits.Add(new RaycastHit { collider = c, point = q, normal = (p - q).normalized, distance = d });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // The colliders whose world box comes within the shape (the distance from its centre to the box's nearest point within the test).
        static Collider[] Overlaps(Func<Bounds, bool> within, int layerMask, QueryTriggerInteraction triggers)
        {
            var found = new List<Collider>();
            for (int k = 0; k < Object.s_Live.Count; k++)
                if (Object.s_Live[k] is Collider c && Queried(c, layerMask, triggers) && within(c.bounds)) found.Add(c);
            return found.ToArray();
        }
        static Collider[] Sphere(Vector3 position, float radius, int layerMask, QueryTriggerInteraction triggers)
            => Overlaps(b => (b.ClosestPoint(position) - position).sqrMagnitude <= radius * radius, layerMask, triggers);
        static Bounds WorldBox(Vector3 center, Vector3 halfExtents, Quaternion orientation)
        {
            Bounds box = new Bounds(center, Vector3.zero);
            Quaternion q = orientation == default ? Quaternion.identity : orientation;
            for (int i = 0; i < 8; i++)
                box.Encapsulate(center + q * new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z));
            return box;
        }
        static Collider[] Box(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction triggers)
        {
            Bounds box = WorldBox(center, halfExtents, orientation);
            return Overlaps(b => b.Intersects(box), layerMask, triggers);
        }
        static int Fill<T>(T[] found, T[] results)
        {
            int n = Math.Min(found.Length, results.Length);
            Array.Copy(found, results, n);
            return n;
        }

        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        static readonly HashSet<(int, int)> s_Ignored = new HashSet<(int, int)>();
        static readonly HashSet<(int, int)> s_IgnoredLayers = new HashSet<(int, int)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>
        /// Both methods do nothing. In Unity, Simulate advances the physics scene and
        /// SyncTransforms pushes transform changes into it.
        /// </summary>
        public static void SyncTransforms() { }
        public static void Simulate(float step) { }

        static (int, int) Pair(int a, int b) => a < b ? (a, b) : (b, a);
        /// <summary>
        /// The pairs are read only by GetIgnoreCollision and PhysicsMessages, whereas in Unity they
        /// also stop the two colliders from touching in the simulation.
        /// </summary>
        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            var p = Pair(collider1.GetInstanceID(), collider2.GetInstanceID());
            if (ignore) s_Ignored.Add(p); else s_Ignored.Remove(p);
        }
        public static bool GetIgnoreCollision(Collider collider1, Collider collider2)
            => collider1 != null && collider2 != null && s_Ignored.Contains(Pair(collider1.GetInstanceID(), collider2.GetInstanceID()));

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(new Ray(origin, direction), out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(ray, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Hits(ray, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction);
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Fill(RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction), results);
        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Fill(RaycastAll(new Ray(origin, direction), maxDistance, layerMask, queryTriggerInteraction), results);
        /// <summary>
        /// Linecast always misses here, whereas Unity casts a ray from start to end.
        /// </summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => false;
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        { hitInfo = default; return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Swept(new Ray(origin, direction), Vector3.zero, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Ray ray, float radius, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Swept(ray, Vector3.zero, radius, out _, maxDistance, layerMask, queryTriggerInteraction);
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Swept(ray, Vector3.zero, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Fill(Sweep(ray, Vector3.zero, radius, maxDistance, layerMask, queryTriggerInteraction, true).ToArray(), results);
        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => SphereCastNonAlloc(new Ray(origin, direction), radius, results, maxDistance, layerMask, queryTriggerInteraction);
        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Swept(new Ray(center, direction), WorldBox(center, halfExtents, orientation).extents, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        public static RaycastHit[] BoxCastAll(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Sweep(new Ray(center, direction), WorldBox(center, halfExtents, orientation).extents, 0f, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();
        public static int BoxCastNonAlloc(Vector3 center, Vector3 halfExtents, Vector3 direction, RaycastHit[] results, Quaternion orientation = default, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Fill(BoxCastAll(center, halfExtents, direction, orientation, maxDistance, layerMask, queryTriggerInteraction), results);
        /// <summary>
        /// This is always false, even where OverlapSphere finds colliders, whereas Unity's
        /// CheckSphere reports any overlap.
        /// </summary>
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => false;
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Sphere(position, radius, layerMask, queryTriggerInteraction);
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Fill(Sphere(position, radius, layerMask, queryTriggerInteraction), results);
        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation = default, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Box(center, halfExtents, orientation, layerMask, queryTriggerInteraction);
        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results, Quaternion orientation = default, int mask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => Fill(Box(center, halfExtents, orientation, mask, queryTriggerInteraction), results);
        /// <summary>
        /// This always finds nothing, whereas Unity fills the results with the colliders that touch
        /// the capsule.
        /// </summary>
        public static int OverlapCapsuleNonAlloc(Vector3 point0, Vector3 point1, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) => 0;
    }

    /// <summary>Sends the engine's trigger and collision messages to both objects, as the physics step would on contact.</summary>
    public static class PhysicsMessages
    {
        static void Send(Component a, string message, object arg)
        {
            if (a != null) a.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
        public static void TriggerEnter(Collider a, Collider b) { if (Physics.GetIgnoreCollision(a, b)) return; Send(a, "OnTriggerEnter", b); Send(b, "OnTriggerEnter", a); }
        public static void TriggerExit(Collider a, Collider b) { Send(a, "OnTriggerExit", b); Send(b, "OnTriggerExit", a); }
        public static void CollisionEnter(Collider a, Collider b) { if (Physics.GetIgnoreCollision(a, b)) return; Send(a, "OnCollisionEnter", new Collision(b, contacts: Contact(a, b))); Send(b, "OnCollisionEnter", new Collision(a, contacts: Contact(b, a))); }
        // One contact where the two touch, seen from the receiver's side.
        static ContactPoint Contact(Collider self, Collider other) => new ContactPoint { point = other.ClosestPoint(self.transform.position), thisCollider = self, otherCollider = other };
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }
    public class Collision2D
    {
        public Collider2D collider { get; set; }
        public GameObject gameObject => collider != null ? collider.gameObject : null;
    }
}

namespace UnityEngine
{
    /// <summary>What a CharacterController hit while moving (sent as OnControllerColliderHit by a host or test).</summary>
    public class ControllerColliderHit
    {
        public CharacterController controller { get; set; }
        public Collider collider { get; set; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public Transform transform => collider != null ? collider.transform : null;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Vector3 moveDirection { get; set; }
    }
}
