/*
 * Gives an AI entity a reactive enemy target filled by a physics sensor, and records the sensor
 * radius on the entity as a constant.
 */
using System;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiEnemyTargetSensorInstaller
    {
        [SerializeField]
        private EntityPhysicSensorInstaller _sensor;

        public void Install(IGameEntity entity, Transform transform)
        {
            GameEntityElementsAPI.AddAiEnemyTarget(entity, new ReactiveVariable<IGameEntity>());
            // The predicate rejects any candidate with this entity's InstanceID, so the entity
            // never targets itself; the rest must pass IsEnemyTarget.
            _sensor.Install(entity,
                transform,
                GameEntityElementsAPI.GetAiEnemyTarget(entity), 
                radius =>
                {
                    // The sensor installer calls this with its radius before it adds the sensor
                    // behaviour.
                    GameEntityElementsAPI.AddAiEnemyTargetRadius(entity, new Const<float>(radius));
                },
                other => other.InstanceID != entity.InstanceID && AiAttackUseCases.IsEnemyTarget(other));
        }

        public void OnDrawGizmos()
        {
            _sensor.OnDrawGizmos();
        }
    }
}
