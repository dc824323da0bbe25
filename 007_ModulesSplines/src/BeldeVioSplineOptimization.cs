using UnityEngine.Splines;

namespace Modules.Splines
{
    /// <summary>
    /// Outcome of optimization or tilt alignment: the new spline, whether its knots differ from the
    /// source, the verified world-space deviation bound and the smoothing strength used.
    /// </summary>
    public sealed class BeldeVioSplineOptimization
    {
        public Spline Spline { get; internal set; }
        public bool HasChanges { get; internal set; }
        public float DeviationUpperBound { get; internal set; }
        public float SmoothingUsed { get; internal set; }
        public string Message { get; internal set; }
    }
}
