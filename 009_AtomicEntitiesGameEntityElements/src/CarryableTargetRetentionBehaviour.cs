/*
 * Keeps the carryable target from switching while the entity is still carrying the item that the
 * previous target provides. Each fixed tick it checks whether last tick's target still exists and
 * whether its carryable is the carrier's CarriedItem. If both hold, it writes that target back
 * over the current value. Because it overwrites the value, the retention only holds if this
 * behaviour ticks after whatever else writes the target in the same tick.
 */
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    /// <summary>
    /// Удерживает CarryableTarget прошлого кадра, пока носитель несёт предмет этой цели.
    /// </summary>
    internal sealed class CarryableTargetRetentionBehaviour : IGameEntityFixedTick
    {
        private IGameEntity _previousTarget;

        public void FixedTick(IGameEntity entity, float deltaTime)
        {
            IReactiveVariable<IGameEntity> target = GameEntityElementsAPI.GetAiCarryableTarget(entity);

            if (_previousTarget != null)
            {
                // Unity's overloaded == treats a destroyed object as null, which a plain reference
                // check would miss.
                if (_previousTarget is UnityEngine.Object unityRef && unityRef == null)
                {
                    /* skip retain: no valid carry target left */
                }
                else if (GameEntityElementsAPI.HasCarryable(_previousTarget)
                    && GameEntityElementsAPI.HasCarrier(entity)
                    && GameEntityElementsAPI.GetCarrier(entity).CarriedItem
                    == GameEntityElementsAPI.GetCarryable(_previousTarget))
                {
                    target.Value = _previousTarget;
                }
            }

            // The value is recorded after the possible restore, so a retained target stays the
            // "previous" one on the next tick.
            _previousTarget = target.Value;
        }
    }
}
