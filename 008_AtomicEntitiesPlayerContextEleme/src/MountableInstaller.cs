/*
 * Registers the mount commands and the two mount behaviours in the context. The callback given to
 * MountableProcessBehaviour switches to MountedFollower when mounted and to Follower otherwise,
 * then aligns the camera to the character's forward.
 */
using Solbetor.ExtCamera;
using AtomicEntities.PlayerContext.Core;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Elements;

namespace AtomicEntities.PlayerContext.Elements
{
    public sealed class MountableInstaller : ScenePlayerContextInstaller
    {
        public override void Install(IPlayerContext context)
        {
            context.AddMountableCommand(new Command<IMountable>());
            context.AddMountableProcessCommand(new Command<IMountableProcess>());
            context.AddBehaviour(new MountableInputBehaviour());

            context.AddBehaviour(new MountableProcessBehaviour(
                isMounted =>
                {
                    // Looked up on each call, so the camera manager only has to be in the context
                    // by the time the callback runs.
                    var cameraManager = context.GetCameraManager();

                    cameraManager.SetCameraView(
                        isMounted
                            ? YuCaCameraView.MountedFollower
                            : YuCaCameraView.Follower);

                    cameraManager.AlignCameraToCharacterForward();
                }));
        }
    }
}
