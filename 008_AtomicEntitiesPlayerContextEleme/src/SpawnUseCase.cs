using AtomicEntities.PlayerContext.Core;

namespace AtomicEntities.PlayerContext.Elements
{
    /// <summary>
    /// 스폰 유스케이스
    /// </summary>
    public sealed class SpawnUseCase : IPlayerContextBehaviour,
                                       IPlayerContextEnable
    {
        public void Enable(IPlayerContext context)
        {
            // The spawn manager must have been set in the context before Enable runs.
            var spawnManager = context.GetSpawnManager();
            spawnManager.Enable();
        }
    }
}
