using AtomicEntities.GameEntity.Elements;
using AtomicEntities.PlayerContext.Core;
using Solbetor.ExtCamera;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// 게임 엔티티에 이동용 엔진이 추가된 다음에 연결할 수 있음
    /// </summary>
    public sealed class MotorCameraBinding : IPlayerContextBehaviour,
                                             IPlayerContextEnable
    {
        /// <summary>
        /// The entity must already have a kinematic body when this runs, since the camera follows
        /// its transform.
        /// </summary>
        public void Enable(IPlayerContext context)
        {
            var gameEntity    = context.GetGameEntity();
            var body          = gameEntity.GetKinematicBody();
            var cameraManager = context.GetCameraManager();
            // The tracking target is reset on every enable, so it follows the body after a
            // respawn.
            cameraManager.SetTrackingTarget(body.transform);
        }
    }
}
