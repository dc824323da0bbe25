using Atomic.Entities;
using UnityEngine;

namespace AtomicEntities.GameContext.Core
{
    /// <summary>
    /// The context of the game session: services, game flow and the player contexts.
    /// </summary>
    public interface IGameContext : IEntity
    {
    }

    public interface IGameContextBehaviour : IEntityBehaviour { }
    public interface IGameContextEnable : IGameContextBehaviour, IEntityEnable<IGameContext> { }
    public interface IGameContextDisable : IGameContextBehaviour, IEntityDisable<IGameContext> { }

    [DisallowMultipleComponent]
    public class SceneGameContext : MonoEntity<IGameContext>, IGameContext
    {
    }

    public abstract class SceneGameContextInstaller : MonoEntityInstaller<IGameContext>
    {
    }
}
