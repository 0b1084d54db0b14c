// Stand-in for Unity's physics modules (Unity engine): colliders as shapes only; nothing collides and casts hit nothing.
// Contacts (OnCollisionEnter, OnTriggerEnter ...) come from the host or tests through EngineLoop.SendToScripts.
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
        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance) => default;
    }
}
