// Stand-in for UnityEngine's rigidbody dynamics: gravity, forces, bodies moved each fixed step and stopped by solid colliders (OnCollisionEnter), raycasts.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    public partial class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[0];
        public int positionCount { get => m_Positions.Length; set => System.Array.Resize(ref m_Positions, value); }
        public void SetPositions(Vector3[] positions) => System.Array.Copy(positions, m_Positions, Mathf.Min(positions.Length, m_Positions.Length));
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public partial class Rigidbody
    {
        internal static readonly List<Rigidbody> All = new List<Rigidbody>();

        /// <summary>The centre of its colliders, or its position when it has none.</summary>
        public Vector3 worldCenterOfMass
        {
            get
            {
                var c = GetComponentInChildren<Collider>();
                return c ? c.bounds.center : position;
            }
        }

        /// <summary>A kinematic body takes no force, as in Unity.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            var dt = Time.fixedDeltaTime;
            linearVelocity += mode switch
            {
                ForceMode.Impulse => force / mass,
                ForceMode.VelocityChange => force,
                ForceMode.Acceleration => force * dt,
                _ => force * (dt / mass),
            };
        }

        internal override void OnDestroyObject()
        {
            All.Remove(this);
            base.OnDestroyObject();
        }
    }

    public static partial class Physics
    {
        private const float Skin = 0.002f;
        private static HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// Marches the ray by each collider's distance (its shapes are convex); a collider the
        /// origin is inside is not hit, as in Unity.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default;
            var withTriggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                               || (queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            direction = direction.normalized;
            var found = false;
            foreach (var c in Collider.All.ToArray())
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !withTriggers)) continue;
                if ((c.ClosestPoint(origin) - origin).sqrMagnitude < 1e-10f) continue;
                var t = 0f;
                for (var i = 0; i < 64 && t <= maxDistance; i++)
                {
                    var p = origin + direction * t;
                    var d = Vector3.Distance(p, c.ClosestPoint(p));
                    if (d > 1e-4f)
                    {
                        t += d;
                        continue;
                    }
                    var back = p - direction * 0.01f;
                    hitInfo = new RaycastHit { point = p, normal = (back - c.ClosestPoint(back)).normalized, distance = t, collider = c };
                    maxDistance = t;
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Dynamic bodies fall with gravity and move by their velocity; a move into a solid
        /// collider stops at contact and loses the velocity into it (no bounce, ground friction).
        /// Pairs that start touching get OnCollisionEnter on both sides.
        /// </summary>
        private static void StepBodies()
        {
            var dt = Time.fixedDeltaTime;
            var contacts = new HashSet<(Collider, Collider)>();
            foreach (var body in Rigidbody.All.ToArray())
            {
                if (!body || body.isKinematic || !body.gameObject.activeInHierarchy) continue;
                var own = System.Array.FindAll(body.GetComponentsInChildren<Collider>(), c => c.IsLive && !c.isTrigger && c.attachedRigidbody == body);
                var solids = Collider.All.FindAll(c => c.IsLive && !c.isTrigger && c.attachedRigidbody != body);
                if (body.useGravity) body.linearVelocity += gravity * dt;

                // Solids touched now take the velocity into them; a solid holding the body's centre is passed through.
                var blocking = new List<(Collider, Collider, float)>();
                foreach (var o in own)
                    foreach (var s in solids)
                    {
                        var center = o.bounds.center;
                        if ((s.ClosestPoint(center) - center).sqrMagnitude < 1e-10f) continue;
                        var gap = Gap(o.ClosestPoint, s.ClosestPoint, center);
                        blocking.Add((o, s, gap));
                        if (gap < Skin) Slide(body, o, s, dt);
                    }

                var start = body.position;
                var move = body.linearVelocity * dt;
                // A move is blocked where it brings a solid nearer than half the skin.
                bool Blocked(float t)
                {
                    body.position = start + move * t;
                    return blocking.Exists(p =>
                    {
                        var gap = Gap(p.Item1.ClosestPoint, p.Item2.ClosestPoint, p.Item1.bounds.center);
                        return gap < Skin * 0.5f && gap < p.Item3;
                    });
                }
                if (Blocked(1f))
                {
                    float lo = 0f, hi = 1f;
                    for (var i = 0; i < 14; i++)
                    {
                        var mid = (lo + hi) * 0.5f;
                        if (Blocked(mid)) hi = mid; else lo = mid;
                    }
                    Blocked(lo);
                }
                foreach (var (o, s, _) in blocking)
                {
                    if (Gap(o.ClosestPoint, s.ClosestPoint, o.bounds.center) >= Skin) continue;
                    Slide(body, o, s, 0f);
                    contacts.Add(o.GetInstanceID() < s.GetInstanceID() ? (o, s) : (s, o));
                }
            }

            var previous = s_Contacts;
            s_Contacts = contacts;
            foreach (var (a, b) in contacts)
            {
                if (previous.Contains((a, b))) continue;
                SendCollision(a, b);
                SendCollision(b, a);
            }
        }

        /// <summary>Takes away the velocity into the solid; on ground, friction slows the rest.</summary>
        private static void Slide(Rigidbody body, Collider own, Collider solid, float dt)
        {
            var center = own.bounds.center;
            var n = (center - solid.ClosestPoint(center)).normalized;
            var v = body.linearVelocity;
            var into = Vector3.Dot(v, n);
            if (into < 0f) v -= n * into;
            if (n.y > 0.7f && dt > 0f) v -= Vector3.ProjectOnPlane(v, n) * Mathf.Min(1f, 8f * dt);
            body.linearVelocity = v;
        }

        private static void SendCollision(Collider self, Collider other)
        {
            if (!self || !other) return;
            var collision = new Collision { collider = other };
            var body = self.attachedRigidbody;
            foreach (var c in self.gameObject.GetComponents<MonoBehaviour>()) Messages.Send(c, "OnCollisionEnter", collision);
            if (body != null && body.gameObject != self.gameObject)
                foreach (var c in body.gameObject.GetComponents<MonoBehaviour>()) Messages.Send(c, "OnCollisionEnter", collision);
        }
    }
}
