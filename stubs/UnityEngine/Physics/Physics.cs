// Stand-in for Unity's physics modules (Unity engine): colliders as shapes (spheres by their radius, boxes and terrains as
// boxes, other colliders by their bounds), the contacts they make (Contacts.cs sends OnCollisionEnter/Exit and
// OnTriggerEnter/Exit each physics step), 3D raycasts and sphere casts against those shapes, and a 2D circle cast that
// finds the 2D colliders in its way.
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
        internal override void Attach(GameObject go) { base.Attach(go); Contacts.colliders.Add(this); }
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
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
    /// <summary>A box (center and size in the object's space); it meets others as the box that bounds it in the world.</summary>
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                Vector3 min = Vector3.one * float.PositiveInfinity, max = -min;
                for (int i = 0; i < 8; i++)
                {
                    var corner = transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)));
                    min = Contacts.Min(min, corner); max = Contacts.Max(max, corner);
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }
    /// <summary>The ground of the Terrain on its object: flat at the terrain's height over its extent from its position (as
    /// the stand-in's Terrain holds no heightmap), solid below that.</summary>
    public class TerrainCollider : Collider
    {
        public override Bounds bounds
        {
            get
            {
                var t = GetComponent<Terrain>();
                var size = t != null && t.terrainData != null ? t.terrainData.size : new Vector3(1000f, 600f, 1000f);
                var o = transform.position;
                float top = o.y + (t != null ? t.SampleHeight(o) : 0f);
                return new Bounds(new Vector3(o.x + size.x * 0.5f, top - size.y * 0.5f, o.z + size.z * 0.5f), size);
            }
        }
    }
    public class CharacterController : Collider { }

    public class Collider2D : Behaviour
    {
        internal override void Attach(GameObject go) { base.Attach(go); Contacts.colliders2D.Add(this); }
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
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
    /// <summary>What a collider is told of a contact (OnCollisionEnter ...): the other collider and its body, where they
    /// touch (the normal points from the other collider to this one) and the impulse that parted them.</summary>
    public class Collision
    {
        public Collider collider { get; set; }
        public Rigidbody rigidbody { get; set; }
        /// <summary>The other body's object, or the other collider's where it has no body, as in Unity.</summary>
        public GameObject gameObject => rigidbody ? rigidbody.gameObject : collider?.gameObject;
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
        public float distance { get; set; }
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
        /// <summary>Every layer but Ignore Raycast.</summary>
        public const int DefaultRaycastLayers = ~(1 << 2);
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>Script: bodies don't move by themselves.</summary>
        public static SimulationMode simulationMode { get; set; } = SimulationMode.FixedUpdate;
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) => SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

        /// <summary>Sweeps a sphere (a ray where the radius is 0) from origin along direction up to maxDistance and finds the
        /// nearest enabled, active collider on the mask's layers that it meets (triggers too, as Unity's queries do): spheres by
        /// their radius, the rest as their bounds. A collider the sweep starts in is passed over, as in Unity.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            direction = direction.normalized;
            hitInfo = default;
            float nearest = maxDistance;
            bool found = false;
            foreach (var c in Contacts.Live3D())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Vector3 normal, point;
                float t;
                if (c is SphereCollider sphere)
                {
                    var centre = sphere.bounds.center;
                    float rc = sphere.bounds.extents.x, r = rc + radius;
                    Vector3 m = origin - centre;
                    float along = Vector3.Dot(m, direction), outside = m.sqrMagnitude - r * r, disc = along * along - outside;
                    if (outside <= 0f || disc < 0f) continue;
                    t = -along - (float)System.Math.Sqrt(disc);
                    normal = (origin + direction * t - centre).normalized;
                    point = centre + normal * rc;
                }
                else
                {
                    Bounds b = c.bounds;
                    Vector3 min = b.min - Vector3.one * radius, max = b.max + Vector3.one * radius;
                    if (origin.x > min.x && origin.x < max.x && origin.y > min.y && origin.y < max.y && origin.z > min.z && origin.z < max.z) continue;
                    float tx = Entry(origin.x, direction.x, min.x, max.x, out float exitX), ty = Entry(origin.y, direction.y, min.y, max.y, out float exitY),
                        tz = Entry(origin.z, direction.z, min.z, max.z, out float exitZ);
                    t = Mathf.Max(tx, Mathf.Max(ty, tz));
                    if (t > Mathf.Min(exitX, Mathf.Min(exitY, exitZ))) continue;
                    normal = t == tx ? new Vector3(-Mathf.Sign(direction.x), 0f, 0f) : t == ty ? new Vector3(0f, -Mathf.Sign(direction.y), 0f) : new Vector3(0f, 0f, -Mathf.Sign(direction.z));
                    point = Contacts.Min(Contacts.Max(origin + direction * t, b.min), b.max);
                }
                if (t < 0f || t > nearest) continue;
                nearest = t;
                found = true;
                hitInfo = new RaycastHit { collider = c, distance = t, normal = normal, point = point };
            }
            return found;
        }

        /// <summary>Where a ray along one axis enters (returned) and leaves (exit) the slab min..max.</summary>
        internal static float Entry(float origin, float direction, float min, float max, out float exit)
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
                    float tx = Physics.Entry(origin.x, direction.x, min.x, max.x, out float exitX), ty = Physics.Entry(origin.y, direction.y, min.y, max.y, out float exitY);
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
    }
}
