/*
 * Sphere overlap queries that return one IGameEntity: the first match, the one whose collider
 * surface is nearest, or the one whose transform position is nearest. All three fill one shared
 * static buffer of 32 colliders, so hits beyond 32 are dropped, and a predicate that runs another
 * of these queries overwrites the buffer being iterated.
 */
using AtomicEntities.GameEntity.Core;
using System;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public static class PhysicsUseCase
    {
        /// <summary>
        /// Returns the first passing hit in the order the physics query reports, which is not
        /// sorted by distance.
        /// </summary>
        public static bool OverlapSphereFirst(
            in Vector3 center,
            in float radius,
            in LayerMask layerMask,
            in QueryTriggerInteraction triggerInteraction,
            in Predicate<IGameEntity> predicate,
            out IGameEntity result)
        {
            var bufferSize = Physics.OverlapSphereNonAlloc(
                center,
                radius,
                buffer,
                layerMask,
                triggerInteraction);

            for (var i = 0; i < bufferSize; i++)
            {
                var collider = buffer[i];
                
                // Colliders without an IGameEntity component on the same GameObject are skipped.
                if (!collider.TryGetComponent(out IGameEntity entity))
                    continue;

                if (!predicate.Invoke(entity))
                    continue;

                result = entity;
                return true;
            }

            result = null;
            return false;
        }
        
        /// <summary>
        /// Picks the entity whose collider surface is nearest to the center; a center inside a
        /// collider gives that hit distance zero.
        /// </summary>
        public static bool OverlapSphereClosest(
            in Vector3 center,
            in float radius,
            in LayerMask layerMask,
            in QueryTriggerInteraction triggerInteraction,
            in Predicate<IGameEntity> predicate,
            out IGameEntity result)
        {
            var bufferSize = Physics.OverlapSphereNonAlloc(
                center,
                radius,
                buffer,
                layerMask,
                triggerInteraction);

            result = null;
            // Starting at float.MaxValue lets the first passing hit always win.
            var closestDistanceSqr = float.MaxValue;

            for (var i = 0; i < bufferSize; i++)
            {
                var collider = buffer[i];

                if (!collider.TryGetComponent(out IGameEntity entity))
                    continue;

                if (!predicate.Invoke(entity))
                    continue;

                // Measuring to the surface means a wide collider whose surface is 1 unit away
                // beats a small one 2 units away, even if the wide collider's pivot is farther.
                var closestPoint = collider.ClosestPoint(center);
                var distanceSqr = (closestPoint - center).sqrMagnitude;

                // Strict comparison keeps the earlier hit on ties.
                if (distanceSqr >= closestDistanceSqr)
                    continue;

                closestDistanceSqr = distanceSqr;
                result = entity;
            }

            // result stays null when no hit passes, which yields false.
            return result != null;
        }
        
        /// <summary>
        /// Like the surface query, but measures to each collider's transform position, so pivot
        /// placement decides the winner.
        /// </summary>
        public static bool OverlapSphereClosestByPosition(
            in Vector3 center,
            in float radius,
            in LayerMask layerMask,
            in QueryTriggerInteraction triggerInteraction,
            in Predicate<IGameEntity> predicate,
            out IGameEntity result)
        {
            var bufferSize = Physics.OverlapSphereNonAlloc(
                center,
                radius,
                buffer,
                layerMask,
                triggerInteraction);

            result = null;
            var closestDistanceSqr = float.MaxValue;

            for (var i = 0; i < bufferSize; i++)
            {
                var collider = buffer[i];

                if (!collider.TryGetComponent(out IGameEntity entity))
                    continue;

                if (!predicate.Invoke(entity))
                    continue;

                var position = collider.transform.position;
                var distanceSqr = (position - center).sqrMagnitude;

                if (distanceSqr >= closestDistanceSqr)
                    continue;

                closestDistanceSqr = distanceSqr;
                result = entity;
            }

            return result != null;
        }
        
        /// <summary>
        /// Shared by all three queries and reused, so no array is allocated per call.
        /// </summary>
        private static readonly Collider[] buffer = new Collider[32];
    }
}
