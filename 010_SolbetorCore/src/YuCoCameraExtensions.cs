using UnityEngine;

namespace Solbetor.Core
{
    public static class YuCoCameraExtensions
    {
        /// <summary>
        /// Turns a stick vector into a world direction on the plane perpendicular to up: y along
        /// the camera's forward, x along its right.
        /// </summary>
        public static Vector3 ExtCameraRelativeDirection3(this Camera camera, Vector2 move, Vector3 up)
        {
            var forward = camera.ExtCameraForwardAsRotateDirection(up);
            var right = Vector3.Cross(up, forward).normalized;
            return forward * move.y + right * move.x;
        }

        /// <summary>
        /// The camera's forward flattened onto the plane perpendicular to up; the camera's up
        /// stands in when it looks straight along up.
        /// </summary>
        public static Vector3 ExtCameraForwardAsRotateDirection(this Camera camera, Vector3 up)
        {
            var transform = camera.transform;
            var forward = Vector3.ProjectOnPlane(transform.forward, up);
            if (forward.sqrMagnitude < 1e-6f)
                forward = Vector3.ProjectOnPlane(transform.up, up);
            return forward.normalized;
        }
    }
}
