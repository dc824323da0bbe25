using System.Collections.Generic;
using UnityEngine;

namespace Modules.Splines
{
    /// <summary>
    /// Knot statistics of a spline in world units: neighbours closer than the minimum distance,
    /// sharp corners, and knots that lie on their neighbours' chord.
    /// </summary>
    public sealed class BeldeVioSplineAnalysis
    {
        public int KnotCount { get; internal set; }
        public int ClosePairs { get; internal set; }
        public int RedundantPoints { get; internal set; }
        public List<Vector3> SharpPoints { get; } = new List<Vector3>();
    }
}
