/*
 * Position math between two entities, based on their transforms.
 */
using AtomicEntities.GameEntity.Core;
using UnityEngine;

namespace AtomicEntities.GameEntity.Elements
{
    public static class VectorUseCase
    {
        /// <summary>
        /// Получает вектор относительно двух точек
        /// </summary>
        public static Vector3 DistanceVector(in IGameEntity start, in IGameEntity end)
        {
            // With a null entity every component is float.MaxValue, so the magnitude overflows to
            // infinity and any distance check against it fails.
            if (start == null || end == null) return new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            Vector3 startPos = GameEntityElementsAPI.GetTransform(start).position;
            Vector3 endPos = GameEntityElementsAPI.GetTransform(end).position;
            // Points from start to end; e.g. a start of (1,0,0) and an end of (4,0,4) give
            // (3,0,4), a distance of 5.
            return endPos - startPos;
        }

        /// <summary>
        /// Получает distance по DistanceVector метод
        /// </summary>
        public static float Distance(in IGameEntity start, in IGameEntity end)
        {
            return DistanceVector(start, end).magnitude;
        }
    }
}
