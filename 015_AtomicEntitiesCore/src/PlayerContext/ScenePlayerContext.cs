using Atomic.Entities;
using UnityEngine;

namespace AtomicEntities.PlayerContext.Core
{
    /// <summary>
    /// A player context placed in a scene or a prefab, filled by the ScenePlayerContextInstallers on
    /// its object.
    /// </summary>
    [DisallowMultipleComponent]
    public class ScenePlayerContext : MonoEntity<IPlayerContext>, IPlayerContext
    {
    }

    public abstract class ScenePlayerContextInstaller : MonoEntityInstaller<IPlayerContext>
    {
    }
}
