/*
 * Computes a capsule collider's world-space inner segment and radius from its direction axis,
 * center, height and the object's lossy scale.
 */
using UnityEngine;

namespace Solbetor.Core
{
    public static class YuCoColliderExtensions
    {
        /// <summary>
        /// The world end points of a capsule's inner segment and its world radius.
        /// </summary>
        public static void ExtGetPointsAndRadius(this CapsuleCollider capsule, out Vector3 p1, out Vector3 p2, out float radius)
        {
            var transform = capsule.transform;
            var scale = transform.lossyScale;
            var axis = capsule.direction == 0 ? Vector3.right : capsule.direction == 2 ? Vector3.forward : Vector3.up;
            var axisScale = Mathf.Abs(capsule.direction == 0 ? scale.x : capsule.direction == 2 ? scale.z : scale.y);
            // The radius scales by the larger of the other two axes' absolute scales. For example,
            // direction 1 (y) with scale (2, 1, 3) gives a factor of 3.
            var radiusScale = capsule.direction == 0 ? Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z))
                : capsule.direction == 2 ? Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y))
                : Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            radius = capsule.radius * radiusScale;
            // The half-segment is half the scaled height less the radius, floored at 0, so a
            // capsule shorter than its diameter collapses to one point. For example, height 2,
            // scale 1 and radius 0.5 give 0.5.
            var half = Mathf.Max(0f, capsule.height * axisScale * 0.5f - radius);
            var center = transform.TransformPoint(capsule.center);
            // TransformDirection applies only rotation, so scale reaches the end points only
            // through half.
            var worldAxis = transform.TransformDirection(axis);
            p1 = center - worldAxis * half;
            p2 = center + worldAxis * half;
        }
    }
}
