// Stand-in for UnityEngine's 3D physics: Rigidbody integration, colliders as world AABB bounds, trigger/collision messages. No bouncing, no push-out.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezePosition = 14,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezeRotation = 112, FreezeAll = 126
    }
    public enum RigidbodyInterpolation { None = 0, Interpolate = 1, Extrapolate = 2 }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
        public Vector3 min => center - extents;
        public Vector3 max => center + extents;
        public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
        public override string ToString() => $"Center: {center}, Extents: {extents}";
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public float mass { get; set; } = 1f;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => gameObjectRaw.GetComponentInParent<Rigidbody>(true);
        public Bounds bounds => IsAlive && enabled && gameObjectRaw.activeInHierarchy ? ComputeBounds() : default;
        internal virtual Bounds ComputeBounds() => Box(Vector3.zero, Vector3.one);
        public Vector3 ClosestPoint(Vector3 position) => ComputeBounds().ClosestPoint(position);
        // World AABB of a local box (center, size), through the transform's rotation and scale.
        internal Bounds Box(Vector3 c, Vector3 s)
        {
            var t = transform; var h = s * 0.5f;
            Vector3 mn = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), mx = -mn;
            for (int i = 0; i < 8; i++)
            {
                var p = t.TransformPoint(c + new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z));
                mn = Vector3.Min(mn, p); mx = Vector3.Max(mx, p);
            }
            return new Bounds((mn + mx) * 0.5f, mx - mn);
        }
        internal float MaxScale { get { var s = transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }
    }

    public class BoxCollider : Collider
    {
        /// <summary>
        /// ClosestPoint here clamps to the world AABB, even for spheres and capsules, unlike Unity,
        /// which returns the nearest point on the collider's actual shape.
        /// </summary>
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds ComputeBounds() => Box(center, size);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds ComputeBounds() { float r = radius * MaxScale; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Bounds ComputeBounds()
        {
            float d = Math.Max(height, radius * 2f), r = radius * 2f;
            return Box(center, new Vector3(direction == 0 ? d : r, direction == 1 ? d : r, direction == 2 ? d : r));
        }
    }

    /// <summary>
    /// MeshCollider inherits the unit-cube bounds around its transform, unlike Unity, which uses
    /// the shape of the assigned mesh.
    /// </summary>
    public class MeshCollider : Collider { }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        internal ContactPoint[] m_Contacts;
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public GameObject gameObject => collider ? collider.gameObject : null;
        public Transform transform => rigidbody ? rigidbody.transform : collider ? collider.transform : null;
        public ContactPoint[] contacts => m_Contacts;
        public ContactPoint GetContact(int index) => m_Contacts[index];
    }

    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        class Pair { public Collider a, b; public bool trigger; public int step; }
        static readonly Dictionary<(int, int), Pair> pairs = new Dictionary<(int, int), Pair>();
        static int stepNo;

        internal static void ResetPhysics() { pairs.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

        internal static void Step(float dt)
        {
            stepNo++;
            var bodies = new List<Rigidbody>(); var colliders = new List<Collider>();
            foreach (var o in EngineLoop.LiveObjects(typeof(Component), false))
                if (o is Rigidbody rb) bodies.Add(rb); else if (o is Collider c && c.enabled) colliders.Add(c);
            foreach (var rb in bodies) Integrate(rb, dt);
            if (colliders.Count < 2) { Exits(); return; }

            var info = new List<(Collider c, Rigidbody rb, Bounds b)>();
            foreach (var c in colliders) info.Add((c, c.attachedRigidbody, c.ComputeBounds()));
            for (int i = 0; i < info.Count; i++)
                for (int j = i + 1; j < info.Count; j++)
                {
                    var (ca, ra, ba) = info[i]; var (cb, rbb, bb) = info[j];
                    if (ra == null && rbb == null) continue;
                    if (ra != null && ra == rbb) continue;
                    bool trigger = ca.isTrigger || cb.isTrigger;
                    if (!trigger && !(ra != null && !ra.isKinematic || rbb != null && !rbb.isKinematic)) continue;
                    if (!ba.Intersects(bb)) continue;
                    var key = ca.instanceId < cb.instanceId ? (ca.instanceId, cb.instanceId) : (cb.instanceId, ca.instanceId);
                    if (pairs.TryGetValue(key, out var p) && p.trigger == trigger)
                    {
                        p.step = stepNo;
                        if (trigger) TriggerBoth("OnTriggerStay", ca, cb);
                        continue;
                    }
                    pairs[key] = new Pair { a = ca, b = cb, trigger = trigger, step = stepNo };
                    // A solid pair gets only OnCollisionEnter; this stub never sends
                    // OnCollisionStay or OnCollisionExit, which Unity does.
                    if (trigger) TriggerBoth("OnTriggerEnter", ca, cb);
                    else CollideBoth(ca, ra, ba, cb, rbb, bb);
                }
            Exits();
        }

        /// <summary>
        /// Only gravity and linear velocity move a body here: drag and angular velocity are ignored
        /// and rotation never changes, whereas Unity applies them.
        /// </summary>
        static void Integrate(Rigidbody rb, float dt)
        {
            if (rb.isKinematic) return;
            var v = rb.velocity;
            if (rb.useGravity) v += gravity * dt;
            var c = rb.constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            rb.velocity = v;
            if (v != Vector3.zero) rb.transform.position += v * dt;
        }

        static void Exits()
        {
            List<(int, int)> gone = null;
            foreach (var kv in pairs)
                if (kv.Value.step != stepNo) (gone ??= new List<(int, int)>()).Add(kv.Key);
            if (gone == null) return;
            foreach (var k in gone)
            {
                var p = pairs[k]; pairs.Remove(k);
                bool aOk = p.a && p.a.enabled && p.a.gameObject.activeInHierarchy, bOk = p.b && p.b.enabled && p.b.gameObject.activeInHierarchy;
                if (p.trigger && aOk && bOk) TriggerBoth("OnTriggerExit", p.a, p.b);
            }
        }

        static void TriggerBoth(string msg, Collider a, Collider b)
        {
            SendTo(a, msg, b);
            SendTo(b, msg, a);
        }

        static void CollideBoth(Collider a, Rigidbody ra, Bounds ba, Collider b, Rigidbody rb, Bounds bb)
        {
            // The one contact point is the centre of the overlap of the two AABBs, with no normal
            // or separation, unlike Unity's contacts, which lie on the touching surfaces.
            var mn = Vector3.Max(ba.min, bb.min); var mx = Vector3.Min(ba.max, bb.max);
            var point = (mn + mx) * 0.5f;
            SendTo(a, "OnCollisionEnter", new Collision { collider = b, rigidbody = rb, m_Contacts = new[] { new ContactPoint { point = point } } });
            if (b) SendTo(b, "OnCollisionEnter", new Collision { collider = a, rigidbody = ra, m_Contacts = new[] { new ContactPoint { point = point } } });
        }

        // To the collider's GameObject and, when the Rigidbody sits on another (parent) object, to that one too.
        static void SendTo(Collider self, string msg, object arg)
        {
            if (!self) return;
            var go = self.gameObject; var rb = self.attachedRigidbody;
            SendToObject(go, msg, arg);
            if (rb && rb.gameObject != go) SendToObject(rb.gameObject, msg, arg);
        }
        static void SendToObject(GameObject go, string msg, object arg)
        {
            if (!go || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && mb && mb.awoken) EngineLoop.Send(mb, msg, arg);
        }
    }
}
