/*
 * Creates a movement behaviour for the entity and registers it. Uninstall disposes it before
 * removing it, and does nothing if Install never ran or Uninstall already has.
 */
using AtomicEntities.GameEntity.Core;

namespace Solbetor.GNO.DebugRuntime
{
public sealed class DebugCharacterMovementInstaller : SceneGameEntityInstaller
{
    private DebugCharacterMovement _movement;

    public override void Install(IGameEntity entity)
    {
        _movement = new DebugCharacterMovement(entity);
        entity.AddBehaviour(_movement);
    }

    public override void Uninstall(IGameEntity entity)
    {
        if (_movement == null)
        {
            return;
        }

        _movement.Dispose(entity);
        entity.DelBehaviour(_movement);
        _movement = null;
    }
}
}
