/*
 * Gives an AI entity a reactive carryable target and a physics sensor that fills it with nearby
 * entities that have a Carryable nobody is carrying. Sensing pauses while the entity's attack
 * state is recovering.
 */
using System;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiCarryableSensorInstaller
    {
        [SerializeField]
        private EntityPhysicSensorInstaller _sensor;

        public void Install(IGameEntity entity, Transform transform)
        {
            // The target variable is registered first because the next call reads it back from the
            // entity to hand it to the sensor.
            GameEntityElementsAPI.AddAiCarryableTarget(entity, new ReactiveVariable<IGameEntity>());
            _sensor.Install(
                entity,
                transform,
                GameEntityElementsAPI.GetAiCarryableTarget(entity), 
                _ => { },
                other => GameEntityElementsAPI.HasCarryable(other) &&
                         !GameEntityElementsAPI.GetCarryable(other).IsCarried,
                () => !GameEntityElementsAPI.GetAiAttackState(entity).IsRecovering);
            entity.AddBehaviour(new CarryableTargetRetentionBehaviour());
        }

        public void OnDrawGizmos()
        {
            _sensor.OnDrawGizmos();
        }
    }
}
