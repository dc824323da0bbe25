/*
 * Steers an AI entity toward another by issuing horizontal move and rotate requests.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public static class MoveUseCase
    {
        /// <summary>
        /// Выставляет желаемое направление движения даже без точечной остановки 
        /// </summary>
        public static bool AiMoveRequestToTarget(
            in IGameEntity entity,
            in IGameEntity target,
            in float stoppingDistance,
            out bool reached)
        {
            // A null entity or target returns false without issuing any request.
            if (entity == null || target == null)
            {
                reached = false;
                return false;
            }

            Vector3 movementDirection = VectorUseCase.DistanceVector(entity, target);
            // Height is dropped, so whether the target is reached depends only on horizontal
            // distance.
            movementDirection.y = 0;

            // Squared comparison avoids a square root; e.g. an offset of (3,0,4) has sqrMagnitude
            // 25, which counts as reached when stoppingDistance is 5.
            reached = movementDirection.sqrMagnitude <= stoppingDistance * stoppingDistance;

            // A zero vector is sent once the target is reached, so the entity is told to stop
            // rather than being left moving.
            GameEntityElementsAPI.GetAiMoveRequest(entity).Invoke(reached ? Vector3.zero : movementDirection.normalized);
            GameEntityElementsAPI.GetAiRotateRequest(entity).Invoke(reached ? Vector3.zero : movementDirection.normalized);
            
            return true;
        }
    }
}
