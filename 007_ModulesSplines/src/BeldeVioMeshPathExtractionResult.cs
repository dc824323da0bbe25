/*
 * Immutable outcome of a centerline extraction: a success flag, a message for the user and, on
 * success, the path points plus both rail loops used. Failures carry null points and leave the
 * rails unset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Splines
{
    public sealed class BeldeVioMeshPathExtractionResult
    {
        public bool Success { get; }
        public string Message { get; }
        public BeldeVioPathPoints PathPoints { get; }
        public IReadOnlyList<Vector3> RailA { get; internal set; }
        public IReadOnlyList<Vector3> RailB { get; internal set; }

        internal BeldeVioMeshPathExtractionResult(bool success, string message, BeldeVioPathPoints points)
        {
            Success = success;
            Message = message;
            PathPoints = points;
        }
    }
}
