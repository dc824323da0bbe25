/*
 * Sets one local Euler angle of this transform to an absolute value and leaves the other two axes
 * as they are, with mirror negating the angle. Each call replaces the axis value rather than
 * adding to it, so passing 90 twice leaves the object at 90 degrees.
 */
using UnityEngine;

namespace Modules.Env
{
    public sealed class EnvClockRotate : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Меняет направление вращения на противоположное.")]
        private bool mirror;

        public void RotateZ(float angle)
        {
            var euler = transform.localEulerAngles;
            euler.z = ApplyDirection(angle);
            transform.localEulerAngles = euler;
        }

        public void RotateX(float angle)
        {
            var euler = transform.localEulerAngles;
            euler.x = ApplyDirection(angle);
            transform.localEulerAngles = euler;
        }

        public void RotateY(float angle)
        {
            var euler = transform.localEulerAngles;
            euler.y = ApplyDirection(angle);
            transform.localEulerAngles = euler;
        }

        /// <summary>
        /// With mirror on, 30 becomes -30, which Unity reads back from localEulerAngles as 330.
        /// </summary>
        private float ApplyDirection(float angle)
        {
            return mirror ? -angle : angle;
        }
    }
}
