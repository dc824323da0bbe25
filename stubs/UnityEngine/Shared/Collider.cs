// Stand-in for UnityEngine's colliders: shapes in world space with bounds and ClosestPoint; the physics queries are built on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public abstract partial class Collider : Component
    {
        /// <summary>Every collider on a live object, whatever its state; queries filter them.</summary>
        internal static readonly List<Collider> All = new List<Collider>();

        protected Collider() => All.Add(this);

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>Enabled, on an active object, in a loaded scene.</summary>
        internal bool IsLive => this && enabled && gameObject.activeInHierarchy;

        /// <summary>The point of the shape nearest to a point in the collider's local space (unscaled by the transform).</summary>
        protected abstract Vector3 ClosestLocal(Vector3 local);
        protected abstract Vector3 LocalExtents { get; }
        protected abstract Vector3 LocalCenter { get; }

        public Vector3 ClosestPoint(Vector3 position)
        {
            var local = ToLocal(position);
            return transform.TransformPoint(ClosestLocal(local));
        }

        internal Vector3 ToLocal(Vector3 position) => transform.InverseTransformPoint(position);

        public Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(LocalCenter), Vector3.zero);
                var e = LocalExtents;
                for (var i = 0; i < 8; i++)
                {
                    var corner = LocalCenter + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    b.Encapsulate(transform.TransformPoint(corner));
                }
                return b;
            }
        }

        internal override void OnDestroyObject()
        {
            All.Remove(this);
            base.OnDestroyObject();
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalExtents => size * 0.5f;

        protected override Vector3 ClosestLocal(Vector3 p)
        {
            var min = center - size * 0.5f;
            var max = center + size * 0.5f;
            return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
        }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalExtents => Vector3.one * radius;

        protected override Vector3 ClosestLocal(Vector3 p)
        {
            var d = p - center;
            return d.magnitude <= radius ? p : center + d.normalized * radius;
        }
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        private Vector3 Axis => direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up;
        protected override Vector3 LocalCenter => center;
        protected override Vector3 LocalExtents => Vector3.one * radius + Axis * Mathf.Max(0f, height * 0.5f - radius);

        /// <summary>The two end points of the capsule's segment, in local space.</summary>
        internal (Vector3, Vector3) LocalSegment()
        {
            var half = Axis * Mathf.Max(0f, height * 0.5f - radius);
            return (center - half, center + half);
        }

        protected override Vector3 ClosestLocal(Vector3 p)
        {
            var (a, b) = LocalSegment();
            var ab = b - a;
            var t = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
            var onSegment = a + ab * t;
            var d = p - onSegment;
            return d.magnitude <= radius ? p : onSegment + d.normalized * radius;
        }
    }
}
