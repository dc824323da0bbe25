/*
 * Picks the AI's current task with a utility agent and exposes it through the entity's decision
 * variable. The agent is built for the entity's AI role. Each role change replaces the decision
 * behaviour with a fresh one on a reset random cooldown. Only the Attacker role receives
 * decisions; other roles get an agent with none.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Modules.UtilityAI;
using UnityEngine;
using Solbetor.Core;
using Random = UnityEngine.Random;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiUtilityInstaller
    {
        [SerializeField]
        [TextArea]
        private string _info = "Выбирает текущую задачу";

        private Variable<AiRole> _utilityAgentRole = new();

        [SerializeField]
        private DecisionVariable _currentDecision;
        [SerializeField]
        private AiUtilityBehaviour _utilityBehaviour;
        [SerializeField]
        private YuCoRandomCooldown _cooldown = new(0.1f, 0.2f);

        [SerializeField]
        private float _defaultWeight = 0.1f;
        
        [SerializeField]
        private CustomCurve _enemyDetectDistanceCurve = new(
            new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));

        private IGameEntity _entity;

        public void Install(IGameEntity entity)
        {
            _entity = entity;
            // Registered before the utility behaviour is added, because that behaviour fetches
            // this variable in Init.
            GameEntityElementsAPI.AddAiDecision(entity, _currentDecision);

            entity.AddBehaviour(_utilityBehaviour);

            // Role changes are followed only while the entity is enabled; the direct call below
            // builds the first decision behaviour during Install itself.
            entity.WhenEnable(() => { GameEntityElementsAPI.GetAiRole(entity).Subscribe(OnAiRoleChanged); });
            entity.WhenDisable(() => { GameEntityElementsAPI.GetAiRole(entity).Unsubscribe(OnAiRoleChanged); });
            OnAiRoleChanged(GameEntityElementsAPI.GetAiRole(entity).Value);
        }

        private void OnAiRoleChanged(AiRole role)
        {
            _utilityAgentRole.Value = role;

            // The old DecisionBehaviour is removed before the new one is added, so a role switch
            // never leaves two on the entity.
            if (_entity.HasBehaviour<DecisionBehaviour>())
            {
                _entity.DelBehaviour<DecisionBehaviour>();
            }

            _cooldown.ResetTime();
            _entity.AddBehaviour(new DecisionBehaviour(
                CreateUtilityAgent(_entity, role), _cooldown));
        }

        private IUtilityAgent<AiTask> CreateUtilityAgent(IGameEntity entity, AiRole role)
        {
            UtilityAgent<AiTask>.Builder utilityAgentBuilder = new UtilityAgent<AiTask>.Builder()
                .SetStrategy(MaxStrategy.Default);

            // Attacker chooses between attacking, going for a carryable and idling; None carries a
            // fixed weight of _defaultWeight (0.1 by default) rather than a consideration.
            if (role == AiRole.Attacker)
            {
                utilityAgentBuilder.AddDecision(AiTask.AttackPlayer,
                    new Decision(new BaseConsideration(LinearCurve.Default, IsAttackPlayerAvailable)));
                
                utilityAgentBuilder.AddDecision(AiTask.Carryable,
                    new Decision(new BaseConsideration(LinearCurve.Default, IsCarryableAvailable)));
                
                utilityAgentBuilder.AddDecision(AiTask.None, new Decision(_defaultWeight));
            }
            
            return utilityAgentBuilder.Build();

            // Both callbacks report a value of 1 and return whether the task applies. Because &&
            // binds tighter than ||, attacking applies while the attack state is recovering, or
            // when the entity carries an item and its enemy target passes IsEnemyTarget.
            bool IsAttackPlayerAvailable(out double value)
            {
                value = 1d;
                return GameEntityElementsAPI.GetAiAttackState(entity).IsRecovering ||
                (GameEntityElementsAPI.HasCarrier(entity) 
                && GameEntityElementsAPI.GetCarrier(entity).IsCarried) 
                && AiAttackUseCases.IsEnemyTarget(GameEntityElementsAPI.GetAiEnemyTarget(entity).Value);
            }
            
            // Carryables apply only when the entity is not recovering, has empty hands (no carrier
            // element, or nothing carried) and has sensed a carryable target.
            bool IsCarryableAvailable(out double value)
            {
                value = 1d;
                return !GameEntityElementsAPI.GetAiAttackState(entity).IsRecovering 
                && (!GameEntityElementsAPI.HasCarrier(entity) 
                || !GameEntityElementsAPI.GetCarrier(entity).IsCarried)
                && GameEntityElementsAPI.GetAiCarryableTarget(entity).Value != null;
            }
        }
    }
}
