/*
 * Sets up GOAP planning for an entity and keeps its plan refreshed. AiGoapInstaller adds a plan
 * request and an empty action list. It then builds a PlanningBehaviour with a new agent for the
 * current role, and again on every role change while the entity is enabled. The goal table maps
 * each AiTask decision to the world state the planner must reach. AiPlanSyncInstaller fires the
 * plan request whenever the decision changes and otherwise on a repeating cooldown in fixed ticks.
 * Both installers expect the role and decision elements to be on the entity already.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using Modules.GOAP;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiGoapInstaller
    {
        [UnityEngine.TextArea]
        [UnityEngine.SerializeField]
        private string _info = "Строит план из BT / Actions";

        private Variable<AiRole> _goapAgentRole = new();

        /// <summary>
        /// One dictionary instance is kept and is cleared and refilled on each role change; every
        /// PlanningBehaviour created here holds a reference to it.
        /// </summary>
        private readonly Dictionary<AiTask, LocalState> _goals = new();

        private AiTask[] Goals => _goals.Keys.ToArray();

        private IGameEntity _entity;

        public void Install(IGameEntity entity)
        {
            _entity = entity;

            GameEntityElementsAPI.AddAiGoapPlanRequest(entity, new Request());
            GameEntityElementsAPI.AddAiGoapActionList(entity, new GoapActionListVariable());

            entity.WhenEnable(() => { GameEntityElementsAPI.GetAiRole(entity).Subscribe(OnAiRoleChanged); });
            entity.WhenDisable(() => { GameEntityElementsAPI.GetAiRole(entity).Unsubscribe(OnAiRoleChanged); });

            // This is called once right away so that a planner exists before the first enable;
            // after that, role changes arrive through the subscription.
            OnAiRoleChanged(GameEntityElementsAPI.GetAiRole(entity).Value);
        }

        private void OnAiRoleChanged(AiRole role)
        {
            _goapAgentRole.Value = role;

            _goals.Clear();
            _goals.TryAdd(AiTask.Carryable, GoapConsts.CarryableGoal);
            _goals.TryAdd(AiTask.None, GoapConsts.IdleGoal);
            _goals.TryAdd(AiTask.AttackPlayer, GoapConsts.AttackPlayerGoal);

            // Removing the old behaviour first keeps a single planner on the entity, and the
            // replacement carries an agent built for the new role.
            if (_entity.HasBehaviour<PlanningBehaviour>()) _entity.DelBehaviour<PlanningBehaviour>();
            _entity.AddBehaviour(new PlanningBehaviour(CreateGoapAgent(_entity, role), _goals));
        }

        private GoapAgent CreateGoapAgent(IGameEntity entity, AiRole role)
        {
            // The planner is created with maxPlanDepth: 3; the longest chain built here,
            // MoveToCarryable then PickupCarryable, has two steps.
            var builder = new GoapAgent.Builder().SetPlanner(new AStarPlanner(maxPlanDepth: 3));

            // Only the Default role gets actions and sensors, so any other role builds an agent
            // with none.
            if (role == AiRole.Default)
            {
                // Actions
                {
                    builder.AddAction(GoapConsts.IdleAction(entity));
                    builder.AddAction(GoapConsts.AttackPlayerAction(entity));

                    builder.AddSensor(GoapConsts.AttackWorldSensor(entity));
                    builder.AddSensor(GoapConsts.IdleWorldSensor(entity));
                }

                // Items
                {
                    // With a multiplier of 1, the move cost equals the distance left beyond the
                    // carryable stopping distance.
                    builder.AddAction(GoapConsts.MoveToCarryableAction(entity, 1f));
                    builder.AddAction(GoapConsts.PickupCarryableAction(entity));

                    builder.AddSensor(GoapConsts.CarryableWorldSensor(entity));
                }
            }

            return builder.Build();
        }
    }

    [Serializable]
    public sealed class AiPlanSyncInstaller
    {
        [UnityEngine.SerializeField]
        private Solbetor.Core.YuCoRandomCooldown _syncPeriod = new(0.4f, 0.6f);

        public void Install(IGameEntity entity)
        {
            // A new decision requests a plan at once and restarts the timer, so no periodic
            // request follows close behind it.
            GameEntityElementsAPI.GetAiDecision(entity).Subscribe(
                (AiTask decision) =>
                {
                    GameEntityElementsAPI.GetAiGoapPlanRequest(entity).Invoke();
                    _syncPeriod.ResetTime();
                });

            // The first request is made at install time, so the plan is built on the first fixed
            // tick that consumes it.
            _syncPeriod.ResetTime();
            GameEntityElementsAPI.GetAiGoapPlanRequest(entity).Invoke();

            entity.WhenFixedTick(
                (float dt) =>
                {
                    _syncPeriod.Tick(dt);

                    // Periodic requests let the plan follow sensor changes even while the decision
                    // stays the same.
                    if (_syncPeriod.IsCompleted())
                    {
                        GameEntityElementsAPI.GetAiGoapPlanRequest(entity).Invoke();
                        _syncPeriod.ResetTime();
                    }
                });
        }
    }
}
