// Stand-in for the contact half of Unity's physics step (Unity engine): after the bodies move, each physics step finds the
// colliders that meet and tells both sides (OnCollisionEnter/Stay/Exit, OnTriggerEnter/Stay/Exit and their 2D kin), as
// Unity does; two moving spheres that touch exchange their velocity along the line of their centres.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>The physics step: bodies move (Rigidbody), then each world (3D, 2D) finds its contacts. Unity's rules kept:
    /// a pair needs a body on one side at least (Rigidbody, 2D: Rigidbody2D), a collision (neither side a trigger) a
    /// non-kinematic one; colliders of one body don't meet; the message goes to the scripts (disabled ones too) of the
    /// collider's object and, where different, of its body's object. Only pairs with a side that moved or has an awake body are tested; the contacts found are kept
    /// between steps, so Exit is sent when they part. A collider destroyed, disabled or made inactive leaves its contacts
    /// silently.</summary>
    internal static class Contacts
    {
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<Collider2D> colliders2D = new List<Collider2D>();
        static readonly World world3D = new World(false), world2D = new World(true);

        static Contacts() => EngineLoop.FixedStep += Step;

        static void Step()
        {
            bodies.RemoveAll(b => b.destroyed);
            if (Physics.simulationMode != SimulationMode.FixedUpdate) return;
            Rigidbody.StepAll(bodies.Where(b => InScene(b)).ToList());
            world3D.Step(Live3D().Cast<Component>());
            colliders2D.RemoveAll(c => c.destroyed);
            world2D.Step(colliders2D.Where(c => c.enabled && InScene(c) && c.GetType() != typeof(Collider2D)).Cast<Component>().ToList());
        }

        /// <summary>The enabled 3D colliders on active objects of the loaded scenes (not prefabs). A bare Collider or Collider2D
        /// (the blank that fills an unset field, as Unity's own are abstract) has no shape and meets nothing.</summary>
        internal static List<Collider> Live3D()
        {
            colliders.RemoveAll(c => c.destroyed);
            return colliders.Where(c => c.enabled && InScene(c) && c.GetType() != typeof(Collider)).ToList();
        }

        static bool InScene(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && c.gameObject.sceneData != null && c.gameObject.sceneData.loaded;

        /// <summary>The body on the collider's object or its nearest parent's (as attachedRigidbody, without its copies).</summary>
        static T BodyOf<T>(Component c) where T : Component
        {
            for (var t = c.transform; t != null; t = t.parent)
                foreach (var k in t.gameObject.components) if (k is T body && !body.destroyed) return body;
            return null;
        }

        internal static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
        internal static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));

        /// <summary>A collider this step: its shape (a sphere, or a box from min to max; 2D shapes lie at z 0 with boxes of
        /// any depth), its body, whether it is tested this step, and where a sphere moving by its body's velocity came from.</summary>
        sealed class Entry
        {
            public Component collider, body;
            public bool trigger, dynamic, sphere, candidate;
            public Vector3 centre, min, max, from;
            public float radius;
            public int order;
            public bool SameShape(Entry o) => o != null && sphere == o.sphere && centre == o.centre && radius == o.radius && min == o.min && max == o.max;
        }

        /// <summary>A pair in contact: a before b (by instance id); normal points from a to b.</summary>
        sealed class Pair
        {
            public Entry a, b;
            public bool trigger;
            public Vector3 normal, point, impulse;
        }

        sealed class World
        {
            readonly bool flat;
            Dictionary<Component, Entry> last = new Dictionary<Component, Entry>();
            Dictionary<(Component, Component), Pair> touching = new Dictionary<(Component, Component), Pair>();
            public World(bool flat) => this.flat = flat;

            Entry Make(Component c, int order)
            {
                var e = new Entry { collider = c, order = order };
                if (flat)
                {
                    var c2 = (Collider2D)c;
                    var rb = BodyOf<Rigidbody2D>(c2);
                    e.body = rb; e.dynamic = rb != null; e.trigger = c2.isTrigger;
                    var b = c2.bounds;
                    e.sphere = c2 is CircleCollider2D;
                    e.centre = new Vector3(b.center.x, b.center.y, 0f);
                    e.radius = b.extents.x;
                    e.min = new Vector3(b.min.x, b.min.y, -1f); e.max = new Vector3(b.max.x, b.max.y, 1f);
                }
                else
                {
                    var c3 = (Collider)c;
                    var rb = BodyOf<Rigidbody>(c3);
                    e.body = rb; e.dynamic = rb != null && !rb.isKinematic; e.trigger = c3.isTrigger;
                    var b = c3.bounds;
                    e.sphere = c3 is SphereCollider;
                    e.centre = b.center; e.radius = b.extents.x; e.min = b.min; e.max = b.max;
                }
                if (e.sphere) { e.min = e.centre - Vector3.one * e.radius; e.max = e.centre + Vector3.one * e.radius; if (flat) { e.min.z = -e.radius; e.max.z = e.radius; } }
                return e;
            }

            public void Step(IEnumerable<Component> live)
            {
                var now = new Dictionary<Component, Entry>();
                var entries = new List<Entry>();
                foreach (var c in live)
                {
                    var e = Make(c, entries.Count);
                    last.TryGetValue(c, out var before);
                    bool moving = e.body is Rigidbody rb && !rb.isKinematic && !rb.IsSleeping();
                    e.candidate = moving || !e.SameShape(before);
                    e.from = moving && e.sphere ? e.centre - ((Rigidbody)e.body).velocity * Time.fixedDeltaTime : e.centre;
                    now[c] = e;
                    entries.Add(e);
                }
                last = now;
                var bodied = entries.Where(e => e.body != null).ToList();

                var found = new Dictionary<(Component, Component), Pair>();
                foreach (var e in entries)
                {
                    if (!e.candidate) continue;
                    foreach (var o in e.body != null ? entries : bodied)
                    {
                        if (o == e || o.candidate && o.order < e.order) continue;
                        if (e.body == null && o.body == null || e.body != null && e.body == o.body) continue;
                        bool trigger = e.trigger || o.trigger;
                        if (!trigger && !e.dynamic && !o.dynamic) continue;
                        var (a, b) = e.collider.GetInstanceID() < o.collider.GetInstanceID() ? (e, o) : (o, e);
                        if (!Meet(a, b, out var normal, out var point)) continue;
                        var pair = new Pair { a = a, b = b, trigger = trigger, normal = normal, point = point };
                        if (!flat && !trigger && a.sphere && b.sphere && a.dynamic && b.dynamic) Bounce(pair);
                        found[(a.collider, b.collider)] = pair;
                    }
                }

                var messages = new List<(Pair pair, string phase)>();
                foreach (var pair in found) messages.Add((pair.Value, touching.ContainsKey(pair.Key) ? "Stay" : "Enter"));
                foreach (var old in touching)
                {
                    if (found.ContainsKey(old.Key) || !now.TryGetValue(old.Key.Item1, out var a) || !now.TryGetValue(old.Key.Item2, out var b)) continue;
                    old.Value.a = a; old.Value.b = b;
                    if (a.candidate || b.candidate) messages.Add((old.Value, "Exit"));
                    else found[old.Key] = old.Value;
                }
                touching = found;
                // The Exits first, then the Enters and Stays: a body moved from one trigger into another leaves the first before it enters the second.
                foreach (var (pair, phase) in messages.OrderBy(m => m.phase != "Exit"))
                {
                    Tell(pair.a, pair.b, pair, phase, -pair.normal);
                    Tell(pair.b, pair.a, pair, phase, pair.normal);
                }
            }

            /// <summary>Whether two shapes overlap (touching isn't enough), with the normal from a to b and a point of contact.</summary>
            bool Meet(Entry a, Entry b, out Vector3 normal, out Vector3 point)
            {
                normal = point = Vector3.zero;
                if (a.sphere && b.sphere) return Swept(a, b, out normal, out point);
                if (a.max.x <= b.min.x || b.max.x <= a.min.x || a.max.y <= b.min.y || b.max.y <= a.min.y || a.max.z <= b.min.z || b.max.z <= a.min.z) return false;
                if (a.sphere || b.sphere)
                {
                    var (s, box) = a.sphere ? (a, b) : (b, a);
                    var closest = Min(Max(s.centre, box.min), box.max);
                    var d = closest - s.centre;
                    if (d.sqrMagnitude >= s.radius * s.radius) return false;
                    var fromSphere = d.sqrMagnitude > 1e-12f ? d.normalized : -FaceNormal(box, s.centre);
                    normal = a.sphere ? fromSphere : -fromSphere;
                    point = closest;
                    return true;
                }
                var lo = Max(a.min, b.min); var hi = Min(a.max, b.max);
                point = (lo + hi) * 0.5f;
                normal = -FaceNormal(b, point);
                return true;
            }

            /// <summary>Two spheres meet where they overlap now, or where their paths this step (a body's velocity times the step)
            /// brought them together (from touching too), so a fast ball doesn't pass through another. A collision is then
            /// moved back to where they touched.</summary>
            static bool Swept(Entry a, Entry b, out Vector3 normal, out Vector3 point)
            {
                normal = point = Vector3.zero;
                var d = b.centre - a.centre;
                float r = a.radius + b.radius;
                if (d.sqrMagnitude >= r * r)
                {
                    Vector3 start = b.from - a.from, move = d - start;
                    float mm = move.sqrMagnitude, along = Vector3.Dot(start, move), outside = start.sqrMagnitude - r * r, disc = along * along - mm * outside;
                    if (mm < 1e-12f || disc < 0f || outside <= 0f && along >= 0f) return false;
                    float t = outside <= 0f ? 0f : (-along - (float)System.Math.Sqrt(disc)) / mm;
                    if (t < 0f || t > 1f) return false;
                    d = start + move * t;
                    if (!a.trigger && !b.trigger && (a.dynamic || b.dynamic))
                        foreach (var e in new[] { a, b })
                        {
                            var back = (e.from - e.centre) * (1f - t);
                            if (back == Vector3.zero) continue;
                            e.body.transform.position += back;
                            e.centre += back; e.min += back; e.max += back;
                        }
                }
                normal = d.sqrMagnitude > 1e-12f ? d.normalized : Vector3.up;
                point = a.centre + normal * a.radius;
                return true;
            }

            /// <summary>The outward normal of the box's face nearest to a point inside it (a 2D box's sides only).</summary>
            Vector3 FaceNormal(Entry box, Vector3 p)
            {
                float[] gaps = { p.x - box.min.x, box.max.x - p.x, p.y - box.min.y, box.max.y - p.y, flat ? float.MaxValue : p.z - box.min.z, flat ? float.MaxValue : box.max.z - p.z };
                int side = System.Array.IndexOf(gaps, gaps.Min());
                var n = Vector3.zero;
                float sign = side % 2 == 0 ? -1f : 1f;
                if (side < 2) n.x = sign; else if (side < 4) n.y = sign; else n.z = sign;
                return n;
            }

            /// <summary>Two moving spheres that touch while approaching exchange their velocity along the line of their centres
            /// (an elastic hit, which for equal masses is a swap), waking a sleeping one; both are pushed apart so they don't
            /// overlap.</summary>
            static void Bounce(Pair pair)
            {
                var (ra, rb) = ((Rigidbody)pair.a.body, (Rigidbody)pair.b.body);
                var n = pair.normal;
                float va = Vector3.Dot(ra.velocity, n), vb = Vector3.Dot(rb.velocity, n);
                if (va > vb)
                {
                    float ma = ra.mass, mb = rb.mass, sum = ma + mb;
                    float va2 = ((ma - mb) * va + 2f * mb * vb) / sum, vb2 = ((mb - ma) * vb + 2f * ma * va) / sum;
                    ra.velocity += n * (va2 - va);
                    rb.velocity += n * (vb2 - vb);
                    pair.impulse = n * (ma * (va - va2));
                }
                float overlap = pair.a.radius + pair.b.radius - Vector3.Distance(pair.a.centre, pair.b.centre);
                if (overlap <= 0f) return;
                var push = n * (overlap * 0.5f);
                ra.transform.position -= push; rb.transform.position += push;
                pair.a.centre -= push; pair.a.min -= push; pair.a.max -= push;
                pair.b.centre += push; pair.b.min += push; pair.b.max += push;
            }

            /// <summary>Tells self's object (and its body's, where different) of the contact with other.</summary>
            void Tell(Entry self, Entry other, Pair pair, string phase, Vector3 normal)
            {
                string name = (pair.trigger ? "OnTrigger" : "OnCollision") + phase + (flat ? "2D" : "");
                object arg;
                if (pair.trigger) arg = other.collider;
                else if (flat) arg = new Collision2D { collider = (Collider2D)other.collider };
                else arg = new Collision
                {
                    collider = (Collider)other.collider, rigidbody = other.body as Rigidbody, impulse = pair.impulse,
                    contacts = phase == "Exit" ? new ContactPoint[0] : new[] { new ContactPoint { point = pair.point, normal = normal } },
                };
                var go = self.collider.gameObject;
                Send(go, name, arg);
                if (self.body != null && self.body.gameObject != go && !self.body.destroyed) Send(self.body.gameObject, name, arg);
            }

            /// <summary>Sends a contact message to the scripts of an active object, disabled ones too, as Unity does (so that a
            /// script may enable itself in response).</summary>
            static void Send(GameObject go, string name, object arg)
            {
                if (!go.activeInHierarchy) return;
                foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) if (!mb.destroyed) EngineLoop.CallMessage(mb, name, arg);
            }
        }
    }
}
