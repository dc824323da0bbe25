using AtomicEntities.PlayerContext.Core;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// Context 의존성 주입용 SpawnInstaller
    /// </summary>
    public sealed class SpawnInstaller : ScenePlayerContextInstaller
    {
        public override void Install(IPlayerContext context)
        {
            // Spawning is added before the camera binding, so it is enabled first if behaviours
            // enable in the order they were added.
            context.AddBehaviour(new SpawnUseCase());
            context.AddBehaviour(new MotorCameraBinding());
        }
    }
}
