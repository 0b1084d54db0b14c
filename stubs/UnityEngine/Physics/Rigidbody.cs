// Stand-in for UnityEngine.Rigidbody and Rigidbody2D (Unity engine): bodies move by their velocity each fixed step,
// slowed by drag, pulled by gravity, and sleep at rest; an active Terrain holds falling bodies up. What they meet after
// moving is found in Contacts.cs; a Rigidbody2D only marks its colliders as a body's (2D bodies don't move by themselves).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        const float SleepEnergy = 0.005f;
        static Terrain[] ground = new Terrain[0];
        internal override void Attach(GameObject go) { base.Attach(go); Contacts.bodies.Add(this); }

        Vector3 v, w;
        bool sleeping;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        public Vector3 velocity { get => v; set { v = value; WakeUp(); } }
        public Vector3 angularVelocity { get => w; set { w = value; WakeUp(); } }
        public Vector3 position { get => transform.position; set => transform.position = value; }

        public void Sleep() { sleeping = true; v = w = Vector3.zero; }
        public void WakeUp() => sleeping = false;
        public bool IsSleeping() => sleeping;
        public void MovePosition(Vector3 position) => transform.position = position;

        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        public void AddForce(Vector3 force, ForceMode mode) { v += Change(force, mode); WakeUp(); }
        /// <summary>Also turns the body about its position by the lever arm (inertia taken as the mass).</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
        {
            AddForce(force, mode);
            w += Change(Vector3.Cross(position - transform.position, force), mode);
        }
        public void AddRelativeTorque(Vector3 torque, ForceMode mode) { w += Change(transform.rotation * torque, mode); WakeUp(); }

        Vector3 Change(Vector3 f, ForceMode mode) => mode switch
        {
            ForceMode.Force => f * (Time.fixedDeltaTime / mass),
            ForceMode.Acceleration => f * Time.fixedDeltaTime,
            ForceMode.Impulse => f / mass,
            _ => f,
        };

        /// <summary>Moves the bodies of the loaded scenes one physics step (Contacts calls it).</summary>
        internal static void StepAll(List<Rigidbody> bodies)
        {
            ground = bodies.Exists(b => b.useGravity && !b.isKinematic && !b.sleeping) ? Object.FindObjectsOfType<Terrain>() : ground;
            foreach (var b in bodies) if (!b.isKinematic) b.Step(Time.fixedDeltaTime);
        }

        /// <summary>One step: gravity, drag (as PhysX damps: by 1 / (1 + drag * dt)), constraints, the move, the landing; a
        /// body at rest (on the ground, or with no gravity) and slower than the sleep threshold then sleeps. A body in the air
        /// doesn't sleep: it falls.</summary>
        void Step(float dt)
        {
            if (sleeping) return;
            if (useGravity) v += Physics.gravity * dt;
            v *= 1f / (1f + drag * dt);
            w *= 1f / (1f + angularDrag * dt);
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            transform.position += v * dt;
            bool resting = !useGravity || Land();
            if (w.sqrMagnitude > 0f) transform.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w.normalized) * transform.rotation;
            if (resting && 0.5f * (v.sqrMagnitude + w.sqrMagnitude) < SleepEnergy) Sleep();
        }

        /// <summary>A body that falls below an active terrain's surface (flat at its height, over its extent from its position)
        /// rests on it: it stops falling and keeps its speed along the ground (true).</summary>
        bool Land()
        {
            var p = transform.position;
            foreach (var t in ground)
            {
                if (!t || !t.isActiveAndEnabled) continue;
                var o = t.transform.position;
                var size = t.terrainData != null ? t.terrainData.size : new Vector3(1000f, 600f, 1000f);
                float h = o.y + t.SampleHeight(p);
                if (p.x < o.x || p.z < o.z || p.x > o.x + size.x || p.z > o.z + size.z || p.y > h) continue;
                transform.position = new Vector3(p.x, h, p.z);
                if (v.y < 0f) v.y = 0f;
                return true;
            }
            return false;
        }
    }

    public class Rigidbody2D : Component { }
}
