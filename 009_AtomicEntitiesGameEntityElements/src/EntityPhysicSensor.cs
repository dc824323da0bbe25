/*
 * A fixed-tick sensor that writes the closest matching entity inside a sphere into a reactive
 * target. The centre comes from the transform's position and the radius from an IValue, and both
 * are read every tick, so changes take effect at once. The layer mask and predicate filter the
 * candidates, and trigger colliders are included. An optional canSense gate clears the target
 * while it returns false.
 */
using System;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class EntityPhysicSensor : IGameEntityFixedTick
    {
        private readonly LayerMask _layerMask;
        private readonly Transform _center;
        private readonly IValue<float> _radius;
        private readonly Predicate<IGameEntity> _predicate;
        private readonly Func<bool> _canSense;
        private readonly IReactiveVariable<IGameEntity> _target;

        public EntityPhysicSensor(
            IReactiveVariable<IGameEntity> target,
            LayerMask layerMask,
            Transform center,
            IValue<float> radius,
            Predicate<IGameEntity> predicate,
            Func<bool> canSense = null)
        {
            _target = target;
            _layerMask = layerMask;
            _center = center;
            _radius = radius;
            _predicate = predicate;
            _canSense = canSense;
        }

        public void FixedTick(IGameEntity entity, float deltaTime)
        {
            // A null canSense means the sensor is always active; when the gate is closed, the
            // target is set to null instead of keeping a stale entity.
            if (_canSense != null && !_canSense())
            {
                _target.Value = null;
                return;
            }

            // The query result replaces the target on every tick that passes the gate.
            PhysicsUseCase.OverlapSphereClosestByPosition(
                _center.position,
                _radius.Value,
                _layerMask,
                QueryTriggerInteraction.Collide,
                _predicate,
                out var closest);

            _target.Value = closest;
        }
    }
}
