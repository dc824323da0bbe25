using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// Намерение пользователя или же AI
    /// </summary>
    public struct AimIntent
    {
        /// <summary>
        /// Target data for aiming, coming from the player or from AI.
        /// </summary>
        public bool IsAiming;
        public Vector3 TargetPoint;
        public Vector3 TargetDirection;
    }
}
