/*
 * MoveToNode bound to the entity's AI carryable target and its carryable stopping distance.
 */
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Modules.BehaviourTree;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class MoveToCarryableNode : MoveToNode
    {
        public MoveToCarryableNode(AtomicEntities.GameEntity.Core.IGameEntity entity)
            : base(
                entity,
                entity.GetAiCarryableTarget(),
                entity.GetAiCarryableStoppingDistance())
        {
        }
    }
}
