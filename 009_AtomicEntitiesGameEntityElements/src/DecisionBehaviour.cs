/*
 * Asks a utility agent for the best AiTask at intervals and writes the result into the entity's
 * decision variable. The cooldown advances every fixed tick, and Evaluate runs only when it has
 * completed. The timer resets whether or not Evaluate succeeds, so a failed evaluation keeps the
 * old decision until the next period. Init must run before FixedTick because it fetches the
 * decision variable.
 */
using AtomicEntities.GameEntity.Core;
using Atomic.Entities;
using Atomic.Elements;
using Solbetor.Core;
using Modules.UtilityAI;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class DecisionBehaviour : IGameEntityInit, IGameEntityFixedTick
    {
        private readonly IUtilityAgent<AiTask> _agent;
        private readonly YuCoRandomCooldown _cooldown;

        private IReactiveVariable<AiTask> _decision;

        public DecisionBehaviour(
            IUtilityAgent<AiTask> agent, YuCoRandomCooldown cooldown)
        {
            _agent = agent;
            _cooldown = cooldown;
        }

        public void Init(IGameEntity entity)
        {
            _decision = GameEntityElementsAPI.GetAiDecision(entity);
        }

        public void FixedTick(IGameEntity entity, float deltaTime)
        {
            _cooldown.Tick(deltaTime);
            if (!_cooldown.IsCompleted()) return;

            if (_agent.Evaluate(out var decision)) _decision.Value = decision;
            _cooldown.ResetTime();
        }
    }

}
