/*
 * Defines the GOAP vocabulary: named boolean world facts, the three goal states, action factories
 * and sensors that read the entity's blackboard. An action factory binds preconditions, effects, a
 * runtime condition and a cost. Facts are matched by their string keys, so a sensor and an action
 * only agree when both use the same factory method. The carry chain works like this:
 * CarryableWorldSensor sets SeeCarryable and Carryable, MoveToCarryable needs SeeCarryable and
 * yields Carryable, and PickupCarryable needs both and yields CarryingTarget, which is
 * CarryableGoal.
 */
using System;
using System.Collections.Generic;
using Modules.GOAP;
using UnityEngine;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    public static class GoapConsts
    {
        /// <summary>
        /// These goal states are static readonly, so every installer and planner shares the same
        /// instances.
        /// </summary>
        public static readonly LocalState AttackPlayerGoal = AttackCompleteWorldState(true);
        public static readonly LocalState IdleGoal = IdleWorldState(true);
        public static readonly LocalState CarryableGoal = CarryingTargetWorldState(true);

        public static KeyValuePair<string, bool> CarryingTargetWorldState(bool value) =>
            new("CarryingTargetWorldState", value);

        public static KeyValuePair<string, bool> PlayerDetectedWorldState(bool value) =>
            new("PlayerDetectedWorldState", value);

        public static KeyValuePair<string, bool> PlayerInAttackRangeWorldState(bool value) =>
            new("PlayerInAttackRangeWorldState", value);

        public static KeyValuePair<string, bool> RecoveryWorldState(bool value) =>
            new("RecoveryWorldState", value);

        public static KeyValuePair<string, bool> AttackCompleteWorldState(bool value) =>
            new("AttackCompleteWorldState", value);

        public static KeyValuePair<string, bool> IdleWorldState(bool value) =>
            new("IdleWorldState", value);

        public static KeyValuePair<string, bool> SeeCarryableWorldState(bool value) =>
            new("SeeCarryableWorldState", value);

        public static KeyValuePair<string, bool> CarryableWorldState(bool value) =>
            new("CarryableWorldState", value);

        public static IAction MoveToCarryableAction(IGameEntity entity, float costMultiplier)
        {
            const string Name = nameof(MoveToCarryableAction);

            var preconditions = new LocalState(SeeCarryableWorldState(true));
            var effects = new LocalState(CarryableWorldState(true));

            // The condition requires a carryable target; the cost function below reads that
            // target's distance, so the two depend on the same value.
            Func<bool> condition = () => GameEntityElementsAPI.GetAiCarryableTarget(entity).Value != null;

            // For example, distance 5, stopping distance 1 and multiplier 1 give a cost of 4;
            // anything inside the stopping distance costs 0 because of Mathf.Max.
            Func<float> cost = () => Mathf.Max(0, VectorUseCase.Distance(entity, GameEntityElementsAPI.GetAiCarryableTarget(entity).Value) - GameEntityElementsAPI.GetAiCarryableStoppingDistance(entity).Value) * costMultiplier;

            return new BaseAction(Name, preconditions, effects, condition, cost);
        }

        public static IAction PickupCarryableAction(IGameEntity entity)
        {
            const string Name = nameof(PickupCarryableAction);

            var preconditions = new LocalState(SeeCarryableWorldState(true), CarryableWorldState(true));
            var effects = new LocalState(CarryingTargetWorldState(true));

            Func<bool> condition = () => entity.HasCarrier() && GameEntityElementsAPI.GetAiCarryableTarget(entity).Value != null;

            Func<float> cost = () => 1F;

            return new BaseAction(Name, preconditions, effects, condition, cost);
        }

        public static IAction AttackPlayerAction(IGameEntity entity)
        {
            const string Name = nameof(AttackPlayerAction);

            // With no preconditions, this action is limited only by its runtime condition.
            var preconditions = LocalState.Empty;
            var effects = new LocalState(AttackCompleteWorldState(true));

            // This is the inverse of AttackWorldSensor. When the attack is recovering and the
            // entity is not carried, the sensor reports AttackComplete false and this condition is
            // true, so the action can be planned. When the attack is not recovering, the fact is
            // already true and the condition is false.
            Func<bool> condition = () => GameEntityElementsAPI.GetAiAttackState(entity).IsRecovering || (entity.HasCarrier() && entity.GetCarrier().IsCarried);
            Func<float> cost = () => 1F;

            return new BaseAction(Name, preconditions, effects, condition, cost);
        }

        public static IAction IdleAction(IGameEntity entity)
        {
            const string Name = nameof(IdleAction);

            var preconditions = LocalState.Empty;
            var effects = new LocalState(IdleWorldState(true));

            // Idle is always available and costs 1.
            Func<bool> condition = () => true;
            Func<float> cost = () => 1F;

            return new BaseAction(Name, preconditions, effects, condition, cost);
        }

        public static ISensor AttackWorldSensor(IGameEntity entity)
        {
            return new BaseSensor(work: worldState =>
            {
                var isAttackComplete = !GameEntityElementsAPI.GetAiAttackState(entity).IsRecovering;

                isAttackComplete = isAttackComplete || (entity.HasCarrier() && entity.GetCarrier().IsCarried);

                worldState.Modify(AttackCompleteWorldState(isAttackComplete));
            });
        }

        public static ISensor IdleWorldSensor(IGameEntity entity)
        {
            return new BaseSensor(work: worldState =>
            {
                // The sensor reports idle as true unconditionally, so IdleGoal always matches the
                // sensed world state.
                var idleComplete = true;
                worldState.Modify(IdleWorldState(idleComplete));
            });
        }

        public static ISensor CarryableWorldSensor(IGameEntity entity)
        {
            return new BaseSensor(work: worldState =>
            {
                var isCarryableDetected = GameEntityElementsAPI.GetAiCarryableTarget(entity).Value != null;
                worldState.Modify(SeeCarryableWorldState(isCarryableDetected));

                // This gives the same result as the detection check whenever the entity has a
                // carrier. With a carrier and a target, both facts are already true, so
                // PickupCarryable can be chosen without MoveToCarryable.
                var isCarryableCollected = entity.HasCarrier() && GameEntityElementsAPI.GetAiCarryableTarget(entity).Value != null;
                worldState.Modify(CarryableWorldState(isCarryableCollected));
            });
        }
    }
}
