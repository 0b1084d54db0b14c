// Stand-in for Unity's physics modules (Unity engine): colliders as shapes only; nothing collides, 3D casts hit nothing and a
// 2D circle cast finds the 2D colliders in its way. Contacts (OnCollisionEnter, OnTriggerEnter ...) come from the host or
// tests through EngineLoop.SendToScripts.
namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum SimulationMode { FixedUpdate, Update, Script }

    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
        internal PhysicMaterial Copy() => new PhysicMaterial { name = name + " (Instance)", bounciness = bounciness };
    }

    public class Collider : Component
    {
        PhysicMaterial shared, instance;
        public bool enabled { get; set; } = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public PhysicMaterial sharedMaterial { get => shared; set { shared = value; instance = null; } }
        /// <summary>This collider's own copy of its material, made on first use.</summary>
        public PhysicMaterial material
        {
            get => instance ?? (shared = instance = shared?.Copy() ?? new PhysicMaterial());
            set => shared = instance = value;
        }
    }
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { var s = transform.lossyScale; float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); return new Bounds(transform.position, Vector3.one * 2f * r); } }
    }
    public class CharacterController : Collider { }

    public class Collider2D : Behaviour { public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero); }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
        public override Bounds bounds { get { var s = transform.lossyScale; return new Bounds(transform.position, new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), 0f)); } }
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { var s = transform.lossyScale; float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); return new Bounds(transform.position, new Vector3(2f * r, 2f * r, 0f)); } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
    }
    /// <summary>A contact that the host or a test makes and sends (OnCollisionEnter ...).</summary>
    public class Collision
    {
        public Collider collider { get; set; }
        public GameObject gameObject => collider?.gameObject;
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Vector3 impulse { get; set; }
    }
    public class Collision2D { public Collider2D collider { get; set; } }
    public class ControllerColliderHit
    {
        public Collider collider { get; set; }
        public Vector3 moveDirection { get; set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider collider { get; set; }
        public Transform transform => collider?.transform;
    }
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 centroid { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; set; }
    }
    public struct PhysicsScene { }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>Script: bodies don't move by themselves.</summary>
        public static SimulationMode simulationMode { get; set; } = SimulationMode.FixedUpdate;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) { hitInfo = default; return false; }
    }
    public static class Physics2D
    {
        public static float defaultContactOffset { get; set; } = 0.01f;
        /// <summary>Sweeps a circle from origin along direction up to distance and returns the first enabled, active 2D
        /// collider it touches (boxes as their bounds grown by the radius, circles as their radius plus it), or no collider;
        /// a collider the circle starts inside is passed over.</summary>
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance)
        {
            direction = direction.normalized;
            RaycastHit2D best = default;
            float nearest = distance;
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.enabled) continue;
                Bounds b = c.bounds;
                Vector2 centre = b.center, normal;
                float t;
                if (c is CircleCollider2D)
                {
                    Vector2 m = origin - centre;
                    float r = b.extents.x + radius, along = Vector2.Dot(m, direction), outside = m.sqrMagnitude - r * r, disc = along * along - outside;
                    if (outside <= 0f || disc < 0f) continue;
                    t = -along - (float)System.Math.Sqrt(disc);
                    normal = (origin + direction * t - centre).normalized;
                }
                else
                {
                    Vector2 min = (Vector2)b.min - new Vector2(radius, radius), max = (Vector2)b.max + new Vector2(radius, radius);
                    if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y) continue;
                    float tx = Entry(origin.x, direction.x, min.x, max.x, out float exitX), ty = Entry(origin.y, direction.y, min.y, max.y, out float exitY);
                    t = Mathf.Max(tx, ty);
                    if (t > Mathf.Min(exitX, exitY)) continue;
                    normal = tx > ty ? new Vector2(-Mathf.Sign(direction.x), 0f) : new Vector2(0f, -Mathf.Sign(direction.y));
                }
                if (t < 0f || t > nearest) continue;
                nearest = t;
                Vector2 at = origin + direction * t;
                best = new RaycastHit2D { collider = c, distance = t, centroid = at, normal = normal, point = at - normal * radius };
            }
            return best;
        }

        /// <summary>Where a ray along one axis enters (returned) and leaves (exit) the slab min..max.</summary>
        static float Entry(float origin, float direction, float min, float max, out float exit)
        {
            if (direction == 0f)
            {
                bool inside = origin >= min && origin <= max;
                exit = inside ? float.PositiveInfinity : float.NegativeInfinity;
                return inside ? float.NegativeInfinity : float.PositiveInfinity;
            }
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            exit = Mathf.Max(t1, t2);
            return Mathf.Min(t1, t2);
        }
    }
}
