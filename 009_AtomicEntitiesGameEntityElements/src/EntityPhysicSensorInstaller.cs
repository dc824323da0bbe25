/*
 * Sets up a sphere physics sensor. It reports the radius to the caller, defaults the centre to the
 * given transform, and adds an EntityPhysicSensor that writes matching entities into the target
 * variable. It can also draw the sphere as a red wire gizmo.
 */
using System;
using Atomic.Elements;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class EntityPhysicSensorInstaller
    {
        [SerializeField]
        private bool _gizmosEnabled;
        [SerializeField]
        private LayerMask _layerMask;
        [SerializeField]
        private Transform _center;
        [SerializeField]
        private Const<float> _radius = 5f;

        public void Install(IGameEntity entity, 
            Transform transform,
            IReactiveVariable<IGameEntity> target,
            Action<float> onRadius,
            Predicate<IGameEntity> predicate,
            Func<bool> canSense = null)
        {
            onRadius?.Invoke(_radius);

            if (_center == null)
            {
                // The fallback is stored in the field, so gizmos use it afterwards too; before
                // Install, an unassigned centre draws nothing.
                _center = transform;
            }

            entity.AddBehaviour(
                new EntityPhysicSensor(target, _layerMask, _center, _radius, predicate, canSense));
        }

        public void OnDrawGizmos()
        {
            if (!_gizmosEnabled) return;
            if (_center == null) return;
            if (_radius == null) return;

            // The previous gizmo colour is restored so other gizmo drawing is unaffected.
            Color storedColor = Gizmos.color;
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(_center.position, _radius.Value);
            Gizmos.color = storedColor;
        }
    }
}
