using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solbetor.Core
{
    /// <summary>
    /// Steps a ballistic path from a start point and velocity, and stops it at the first collider
    /// the path runs into.
    /// </summary>
    [Serializable]
    public class YuCoThrowTrajectoryPredictor
    {
        [SerializeField, Min(0.001f)] private float _timeStep = 0.05f;
        [SerializeField, Min(1)] private int _maxSteps = 60;
        [SerializeField] private LayerMask _layerMask = Physics.DefaultRaycastLayers;
        [SerializeField] private QueryTriggerInteraction _triggers = QueryTriggerInteraction.Ignore;

        /// <summary>
        /// Fills the points from the start on; true when the path is blocked, with the hit.
        /// </summary>
        public bool Predict(Vector3 start, Vector3 velocity, Vector3 gravity, List<Vector3> points, out RaycastHit hit)
        {
            points.Clear();
            points.Add(start);
            var position = start;
            for (var i = 0; i < _maxSteps; i++)
            {
                var next = position + velocity * _timeStep + gravity * (0.5f * _timeStep * _timeStep);
                velocity += gravity * _timeStep;
                var step = next - position;
                if (Physics.Raycast(position, step.normalized, out hit, step.magnitude, _layerMask, _triggers))
                {
                    points.Add(hit.point);
                    return true;
                }
                points.Add(next);
                position = next;
            }
            hit = default;
            return false;
        }
    }
}
