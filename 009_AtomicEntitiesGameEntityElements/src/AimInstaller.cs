/*
 * Scene component that serves as the entity's aim element. It registers itself under IAim and
 * copies the aiming flag, target point and direction from each AimIntent. It raises OnAimChanged
 * on every apply, even when nothing changed.
 */
using System;
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public sealed class AimInstaller : SceneGameEntityInstaller, IAim
    {
        [field: SerializeField]
        public LayerMask LayerMask { get; private set; }
        public event Action OnAimChanged;

        public bool IsAiming { get; private set; }
        public Vector3 TargetPoint { get; private set; }
        public Vector3 TargetDirection { get; private set; }

        public override void Install(IGameEntity entity)
        {
            GameEntityElementsAPI.AddAim(entity, this);
        }

        public void ApplyIntent(AimIntent aimIntent)
        {
            IsAiming = aimIntent.IsAiming;
            TargetPoint = aimIntent.TargetPoint;
            TargetDirection = aimIntent.TargetDirection;
            OnAimChanged?.Invoke();
        }
    }
}
