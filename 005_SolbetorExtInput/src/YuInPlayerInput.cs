using UnityEngine;

namespace Solbetor.ExtInput
{
    public partial class YuInPlayerInput
    {
        /// <summary>
        /// The player's input of one frame, read once and passed along by value.
        /// </summary>
        public struct InputSnapshot
        {
            public Vector2 MoveVector { get; set; }
            public Vector2 LookVector { get; set; }
            public float ZoomAxis { get; set; }
            public bool IsAimCameraHold { get; set; }
            public bool InteractDown { get; set; }
            public bool InteractHold { get; set; }
            public bool PrimaryAttackDown { get; set; }
            public bool SprintHold { get; set; }
            public bool WalkHold { get; set; }
            public bool JumpDown { get; set; }
        }
    }
}
