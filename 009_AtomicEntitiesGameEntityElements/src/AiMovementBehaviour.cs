/*
 * Turns the AI's one-shot move and rotate requests into UnityEvent calls on each fixed step,
 * sending zero vectors when nothing was requested. Disabling the AI, changing role, or disabling
 * the behaviour drains pending requests and sends zeros, which stops motion.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using UnityEngine.Events;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class AiMovementBehaviour : IGameEntityInit, IGameEntityFixedTick, IGameEntityEnable,
        IGameEntityDisable
    {
        [SerializeField] private UnityEvent<Vector3> _onMoveRequest;
        [SerializeField] private UnityEvent<Vector3> _onRotateRequest;

        private IRequest<Vector3> _moveRequest;
        private IRequest<Vector3> _rotateRequest;

        public void Init(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            _moveRequest = entity.GetAiMoveRequest();
            _rotateRequest = entity.GetAiRotateRequest();
        }

        public void Enable(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            entity.GetAiRole().Subscribe(OnRoleChanged);
        }

        public void Disable(AtomicEntities.GameEntity.Core.IGameEntity entity)
        {
            entity.GetAiRole().Unsubscribe(OnRoleChanged);
            Stop();
        }

        /// <summary>
        /// A role change drops any request left from the previous role.
        /// </summary>
        private void OnRoleChanged(AiRole role)
        {
            Stop();
        }

        private void Stop()
        {
            // The consumed values are discarded, so a request made before the stop never reaches
            // the events.
            _moveRequest.Consume(out _);
            _rotateRequest.Consume(out _);
            _onMoveRequest.Invoke(Vector3.zero);
            _onRotateRequest.Invoke(Vector3.zero);
        }

        public void FixedTick(AtomicEntities.GameEntity.Core.IGameEntity entity, float deltaTime)
        {
            if (entity.GetAiEnabled().Value == false)
            {
                Stop();
                return;
            }

            // A request applies only to the tick that consumes it. An entity keeps moving only if
            // something requests movement again every tick.
            if (_moveRequest.Consume(out var direction) == false)
                direction = Vector3.zero;
            if (_rotateRequest.Consume(out var rotationPoint) == false)
                rotationPoint = Vector3.zero;

            _onMoveRequest.Invoke(direction);
            _onRotateRequest.Invoke(rotationPoint);
        }
    }
}
