// Stand-in for UnityEngine.CharacterController: an upright capsule that moves and is pushed out of the scene's other colliders; grounded when pushed up.
using System;

namespace UnityEngine
{
    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public partial class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public bool isGrounded => (collisionFlags & CollisionFlags.Below) != 0;
        public CollisionFlags collisionFlags { get; private set; }

        private Vector3 Half => Vector3.up * Mathf.Max(0f, height * 0.5f - radius);
        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalExtents => Vector3.one * radius + Half;

        protected override Vector3 ClosestLocal(Vector3 p)
        {
            var onSegment = ClosestOnSegment(center - Half, center + Half, p);
            var d = p - onSegment;
            return d.magnitude <= radius ? p : onSegment + d.normalized * radius;
        }

        private static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            return ab.sqrMagnitude > 0f ? a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : a;
        }

        /// <summary>Moves by the motion, then pushes the capsule out of every live solid collider it overlaps.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            // The whole motion is applied at once and overlaps are resolved afterwards. Unity
            // instead sweeps the capsule, so here a fast motion can pass through thin colliders,
            // and step offset and slope limit play no part.
            transform.position += motion;
            collisionFlags = CollisionFlags.None;
            foreach (var other in All.ToArray())
            {
                if (other == this || !other.IsLive || other.isTrigger) continue;
                var a = transform.TransformPoint(center - Half);
                var b = transform.TransformPoint(center + Half);
                var onSegment = ClosestOnSegment(a, b, other.bounds.center);
                var contact = other.ClosestPoint(onSegment);
                for (var i = 0; i < 3; i++)
                {
                    onSegment = ClosestOnSegment(a, b, contact);
                    contact = other.ClosestPoint(onSegment);
                }
                var away = onSegment - contact;
                if (away.magnitude >= radius) continue;
                var normal = away.sqrMagnitude > 0f ? away.normalized : Vector3.up;
                transform.position += normal * (radius - away.magnitude);
                collisionFlags |= normal.y > 0.5f ? CollisionFlags.Below : normal.y < -0.5f ? CollisionFlags.Above : CollisionFlags.Sides;
            }
            return collisionFlags;
        }
    }
}
