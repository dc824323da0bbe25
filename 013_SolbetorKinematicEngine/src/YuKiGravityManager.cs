using UnityEngine;

namespace Solbetor.Kinematic.Engine
{
    /// <summary>
    /// A gravity that characters hand over to, e.g. a vehicle they ride: given in this object's
    /// space, so it turns with it. A character it controls falls by it instead of its own.
    /// </summary>
    public sealed class YuKiGravityManager : MonoBehaviour
    {
        [SerializeField] private Vector3 _gravity = Vector3.zero;

        public Vector3 Gravity => transform.TransformDirection(_gravity);

        public void ControlGravity(YuKiHumanMotorBehaviour humanMotor)
        {
            humanMotor.GravityManager = this;
        }

        /// <summary>Gives the character its own gravity back, unless another manager took it since.</summary>
        public void UnControlGravity(YuKiHumanMotorBehaviour humanMotor)
        {
            if (humanMotor.GravityManager == this)
                humanMotor.GravityManager = null;
        }
    }
}
