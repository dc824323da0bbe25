/*
 * Declares the player context entity and its behaviour interfaces, which bind Atomic.Entities
 * lifecycle stages, from init through late tick, to IPlayerContext so that behaviours receive the
 * player context itself.
 */
using Atomic.Entities;

namespace AtomicEntities.PlayerContext.Core
{
    /// <summary>
    /// The context of one player: input, camera and the entity the player spawns and controls.
    /// </summary>
    public interface IPlayerContext : IEntity
    {
    }

    /// <summary>
    /// The shared base of the stage interfaces below, so one behaviour type can stand for any of
    /// them.
    /// </summary>
    public interface IPlayerContextBehaviour : IEntityBehaviour { }
    public interface IPlayerContextInit : IPlayerContextBehaviour, IEntityInit<IPlayerContext> { }
    public interface IPlayerContextEnable : IPlayerContextBehaviour, IEntityEnable<IPlayerContext> { }
    public interface IPlayerContextDisable : IPlayerContextBehaviour, IEntityDisable<IPlayerContext> { }
    public interface IPlayerContextDispose : IPlayerContextBehaviour, IEntityDispose<IPlayerContext> { }
    public interface IPlayerContextTick : IPlayerContextBehaviour, IEntityTick<IPlayerContext> { }
    public interface IPlayerContextLateTick : IPlayerContextBehaviour, IEntityLateTick<IPlayerContext> { }
}
