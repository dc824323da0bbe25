/*
 * Periodically finds interactables overlapping a capsule collider and calls Interact on each one
 * with the owning entity. Tick throttles checks to one per checkInterval seconds of Time.time.
 * Each check needs Condition to pass, then runs a non-allocating capsule overlap that skips the
 * zone's own collider and any collider without an IInteractable component. DrawGizmos outlines the
 * capsule as two spheres joined by a line.
 */
using System;
using Atomic.Elements;
using Atomic.Entities;
using AtomicEntities.GameEntity.Core;
using UnityEngine;
using Solbetor.Core;

namespace AtomicEntities.GameEntity.Elements
{
    [Serializable]
    public sealed class InteractZone : IInteractZone, ICondition, IGameEntityInit, IGameEntityTick, IGameEntityGizmos
    {
        public IExpression<bool> Condition { get; private set; } = new AndExpression(4);

        [SerializeField] private CapsuleCollider _capsuleCollider;

        public LayerMask layerMask = ~0;
        public QueryTriggerInteraction triggerInteraction = QueryTriggerInteraction.Collide;
        public float checkInterval = 0.25f;

        /// <summary>
        /// Fixed buffer: an overlap reports at most 8 colliders, and any beyond that are not
        /// interacted with in that check.
        /// </summary>
        private readonly Collider[] _colliders = new Collider[8];
        private float _nextCheckTime;

        private bool ConditionMet() => true;

        public void Init(IGameEntity entity)
        {
            // ConditionMet always returns true, so it adds no restriction to the AND; real gates
            // come from whatever else is added to the public Condition.
            Condition.Add(ConditionMet);
        }

        public void Tick(IGameEntity entity, float deltaTime)
        {
            if (_capsuleCollider == null)
                return;

            if (Time.time < _nextCheckTime)
                return;

            // With checkInterval 0.25 and Time.time 10.0, the next check is at 10.25;
            // _nextCheckTime starts at 0, so the first tick checks at once.
            _nextCheckTime = Time.time + checkInterval;

            CheckInteractibles(entity);
        }

        private void CheckInteractibles(IGameEntity entity)
        {
            if (!Condition.Invoke())
                return;

            _capsuleCollider.ExtGetPointsAndRadius(out var p1, out var p2, out var radius);

            int hitCount = Physics.OverlapCapsuleNonAlloc(
                p1,
                p2,
                radius,
                _colliders,
                layerMask,
                triggerInteraction
            );

            for (int i = 0; i < hitCount; i++)
            {
                var other = _colliders[i];

                if (other == _capsuleCollider)
                    continue;

                if (!other.TryGetComponent<IInteractable>(out var interactable))
                    continue;

                if (interactable == null)
                    continue;

                interactable.Interact(entity);
            }
        }

        public void DrawGizmos(IGameEntity entity)
        {
            if (_capsuleCollider == null)
                return;

            _capsuleCollider.ExtGetPointsAndRadius(out var p1, out var p2, out var radius);

            // Draw Capsule
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(p1, radius);
            Gizmos.DrawWireSphere(p2, radius);
            Gizmos.DrawLine(p1, p2);
        }
    }
}
