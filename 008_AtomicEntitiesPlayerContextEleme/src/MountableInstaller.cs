using AtomicEntities.PlayerContext.Core;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// Context 의존성 주입용 MountableInstaller
    /// </summary>
    public sealed class MountableInstaller : PlayerContextInstaller
    {
        public override void Install(IPlayerContext context)
        {
            // Input starts mounting, and the process behaviour forwards completion. Both read
            // their dependencies from the same context.
            context.AddBehaviour(new MountableInputBehaviour());
            context.AddBehaviour(new MountableProcessBehaviour());
        }
    }
}
