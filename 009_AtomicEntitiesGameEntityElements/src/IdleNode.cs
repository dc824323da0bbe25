/*
 * Plan node that never finishes: it always reports Running, so an idle plan stays in place until a
 * new plan replaces the runner's nodes.
 */
using Modules.BehaviourTree;

namespace AtomicEntities.GameEntity.Elements
{
    public class IdleNode : BehaviourNode
    {
        private readonly AtomicEntities.GameEntity.Core.IGameEntity _entity;

        public IdleNode(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _entity = entity;
        }

        protected override BehaviourResult OnUpdate(float deltaTime)
        {
            return BehaviourResult.Running;
        }
    }
}
