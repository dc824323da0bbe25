/*
 * Holds per-entity throw-attack state that AttackPlayerNode reads and updates: aim-hold time,
 * whether a throw happened, and the recovery countdown after a throw. FixedTick counts recovery
 * down and clears the held aim whenever attacking stops making sense: AI off, another task chosen,
 * no valid target or item, or the target out of range or angle. AiAttackUseCases holds the shared
 * test for a valid enemy.
 */
using System;
using Atomic.Elements;
using UnityEngine;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiAttackState : IGameEntityInit, IGameEntityEnable, IGameEntityDisable,
        IGameEntityFixedTick
    {
        [SerializeField, Min(0f)] private float _attackRadius = 12f;
        [SerializeField, Range(1f, 5f)] private float _aimTolerance = 3f;
        [SerializeField, Min(0f)] private float _aimHoldDuration = 0.5f;
        [SerializeField, Min(0f)] private float _recoveryDuration = 2f;

        private AtomicEntities.GameEntity.Core.IGameEntity _entity;
        private AtomicEntities.GameEntity.Core.IGameEntity _aimTarget;
        private ICarryable _aimItem;

        /// <summary>
        /// The getters clamp inspector values, so 0.5 for the tolerance reads as 1 and a negative
        /// radius reads as 0.
        /// </summary>
        public float AttackRadius => Mathf.Max(0f, _attackRadius);
        public float AimTolerance => Mathf.Clamp(_aimTolerance, 1f, 5f);
        public float AimHoldDuration => Mathf.Max(0f, _aimHoldDuration);
        public float RecoveryRemaining { get; private set; }
        public bool IsRecovering => RecoveryRemaining > 0f;
        public bool HasThrown { get; private set; }
        public float AimHeld { get; private set; }

        public void Init(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _entity = entity;
        }

        public void Enable(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            entity.GetAiRole().Subscribe(OnRoleChanged);
        }

        public void Disable(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            entity.GetAiRole().Unsubscribe(OnRoleChanged);
            ResetAim();
            StopRequests(entity);
        }

        public void FixedTick(AtomicEntities.GameEntity.Core.IGameEntity entity, float deltaTime)
        {
            if (entity.GetAiEnabled().Value == false)
            {
                ResetAim();
                StopRequests(entity);
                return;
            }

            // This counts down toward zero and never goes below it. For example, a 2 s recovery at
            // a 0.02 s step lasts 100 ticks.
            RecoveryRemaining = Mathf.Max(0f, RecoveryRemaining - Mathf.Max(0f, deltaTime));
            // While recovering, the move request is zeroed each tick, so the entity stays in
            // place.
            if (IsRecovering)
                entity.GetAiMoveRequest().Invoke(Vector3.zero);

            if (entity.GetAiDecision().Value != AiTask.AttackPlayer)
            {
                ResetAim();
                return;
            }

            var target = entity.GetAiEnemyTarget().Value;
            var item = entity.HasCarrier() ? entity.GetCarrier().CarriedItem : null;
            // A target that fails the enemy test is passed as null, so losing the target also
            // resets the aim.
            TrackAim(AiAttackUseCases.IsEnemyTarget(target) ? target : null, item);
            if (AiAttackUseCases.IsEnemyTarget(target) == false || item == null)
            {
                ResetAim();
                return;
            }

            // Only the horizontal offset and facing are compared, so height differences do not
            // break the aim.
            var delta = VectorUseCase.DistanceVector(in entity, in target);
            delta.y = 0f;
            var forward = entity.GetTransform().forward;
            forward.y = 0f;
            // Squared lengths avoid a square root; a 12 m radius compares against 144.
            if (delta.sqrMagnitude > AttackRadius * AttackRadius || Vector3.Angle(forward, delta) > AimTolerance)
                ResetAim();
        }

        private void OnRoleChanged(AiRole role)
        {
            ResetAim();
            StopRequests(_entity);
        }

        public void TrackAim(AtomicEntities.GameEntity.Core.IGameEntity target, ICarryable item)
        {
            // The aim resets when the previous target is null, the target's InstanceID changes, or
            // a different item object is held. Because of the first condition, the first call
            // after a reset always starts from zero.
            if (_aimTarget == null || target == null || _aimTarget.InstanceID != target.InstanceID ||
                ReferenceEquals(_aimItem, item) == false)
            {
                ResetAim();
            }

            _aimTarget = target;
            _aimItem = item;
            // HasThrown is cleared only once an item is held again outside recovery. Right after a
            // throw the item is null, so the flag stays set.
            if (item != null && IsRecovering == false)
                HasThrown = false;
        }

        public void ResetAim()
        {
            AimHeld = 0f;
        }

        public void HoldAim(float deltaTime)
        {
            AimHeld += Mathf.Max(0f, deltaTime);
        }

        /// <summary>
        /// Called after a successful throw. It marks the throw, restarts the countdown from the
        /// clamped recovery duration, and drops any held aim.
        /// </summary>
        public void BeginRecovery()
        {
            HasThrown = true;
            RecoveryRemaining = Mathf.Max(0f, _recoveryDuration);
            ResetAim();
        }

        /// <summary>
        /// Static so the installer and the nodes can zero both requests without holding a state
        /// instance.
        /// </summary>
        public static void StopRequests(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            entity.GetAiMoveRequest().Invoke(Vector3.zero);
            entity.GetAiRotateRequest().Invoke(Vector3.zero);
        }
    }

    public static class AiAttackUseCases
    {
        /// <summary>
        /// A valid enemy must be non-null, carry game tags with the damageable tag, have a
        /// transform, and have an active carryable transfer.
        /// </summary>
        public static bool IsEnemyTarget(AtomicEntities.GameEntity.Core.IGameEntity target)
        {
            return target != null && target.HasGameTags() && target.HasDamageableTag() && target.HasTransform() &&
                   target.HasCarryableTransfer() && target.GetCarryableTransfer().IsActive;
        }
    }
}
