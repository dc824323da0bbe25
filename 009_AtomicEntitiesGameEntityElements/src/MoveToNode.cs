/*
 * Behaviour-tree node that moves the entity toward a target entity, using a stopping distance,
 * through the shared move use case.
 */
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Modules.BehaviourTree;

namespace AtomicEntities.GameEntity.Elements
{
    public class MoveToNode : BehaviourNode
    {
        private readonly AtomicEntities.GameEntity.Core.IGameEntity _entity;
        private readonly IValue<IGameEntity> _target;
        private readonly IValue<float> _stoppingDistance;

        public MoveToNode(AtomicEntities.GameEntity.Core.IGameEntity entity,
            IReactiveVariable<IGameEntity> target, IValue<float> stoppingDistance)
        {
            _entity = entity;
            _target = target;
            _stoppingDistance = stoppingDistance;
        }

        protected override BehaviourResult OnUpdate(float deltaTime)
        {
            // The target is read on each update, so if the target variable changes, the node
            // follows the new entity.
            var target = _target.Value;
            if (MoveUseCase.AiMoveRequestToTarget(in _entity, in target, _stoppingDistance.Value, out var near))
            {
                // The use case returns false for Failure. When it returns true, Success needs the
                // near flag, and without it the node keeps Running.
                return near == false ? BehaviourResult.Running : BehaviourResult.Success;
            }

            return BehaviourResult.Failure;
        }
    }
}
