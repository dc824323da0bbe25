/*
 * Caches the entity's decision variable on init, listens to it only while the entity is enabled,
 * and unsubscribes on disable.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiUtilityBehaviour : IGameEntityInit, IGameEntityEnable, IGameEntityDisable
    {
        private IDecisionVariable _decision;

        public void Init(IGameEntity entity)
        {
            _decision = GameEntityElementsAPI.GetAiDecision(entity);
        }

        public void Enable(IGameEntity entity)
        {
            _decision.Subscribe(OnDecisionChanged);
            // Invoked once right away, so the current decision is handled without waiting for the
            // next change.
            OnDecisionChanged(_decision.Value);
        }

        private void OnDecisionChanged(AiTask aiTask)
        {
        }

        public void Disable(IGameEntity entity)
        {
            _decision.Unsubscribe(OnDecisionChanged);
        }
    }
}
