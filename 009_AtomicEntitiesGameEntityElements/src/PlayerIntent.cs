/*
 * Carries a player input snapshot together with the rotation mode and the move and rotate
 * directions.
 */
using UnityEngine;
using Solbetor.Core;
using Solbetor.ExtInput;

namespace AtomicEntities.GameEntity.Elements
{
    public struct PlayerIntent
    {
        public YuInPlayerInput.InputSnapshot Input;
        public YuCoRotationMode RotationMode;
        public Vector3 MoveDirection;
        public Vector3 RotateDirection;
    }
}
