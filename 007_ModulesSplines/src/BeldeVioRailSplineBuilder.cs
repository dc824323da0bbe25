/*
 * Converts a rail orientation result into a closed Unity spline and measures how closely the
 * spline's up vectors follow it. Build places one broken-tangent Bezier knot per distinct path
 * point in local space. The error methods then compare the spline's up at sampled positions
 * against up interpolated from the orientation, indexing knots and orientation entries the same
 * way.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Splines;
using Unity.Mathematics;

namespace Modules.Splines
{
    public struct BeldeVioRailOrientationSettings { public float searchRadius, expectedWidth, widthTolerance, smoothing; public bool flipUp; }
    public static class BeldeVioRailSplineBuilder
    {
        public static Spline Build(IReadOnlyList<Vector3> closedWorldPoints, BeldeVioRailOrientationResult orientation, Matrix4x4 worldToLocal)
        {
            if (orientation == null || !orientation.CanExport) throw new ArgumentException("No reliable rail orientation is available.");
            // The closing duplicate point is dropped, and Closed = true supplies the final curve
            // instead.
            int n = closedWorldPoints.Count - 1; var spline = new Spline { Closed = true };
            for (int i = 0; i < n; i++)
            {
                Vector3 p = worldToLocal.MultiplyPoint3x4(closedWorldPoints[i]), f = worldToLocal.MultiplyVector(orientation.Forward[i]).normalized;
                Vector3 u = Vector3.ProjectOnPlane(worldToLocal.MultiplyVector(orientation.Up[i]), f).normalized;
                quaternion rotation = Quaternion.LookRotation(f, u);
                // Each handle is a third of the way toward the previous or next point, which
                // yields the usual Bezier handles for a polyline.
                float3 tangent = worldToLocal.MultiplyVector((closedWorldPoints[(i + n - 1) % n] - closedWorldPoints[i]) / 3f), nextTangent = worldToLocal.MultiplyVector((closedWorldPoints[(i + 1) % n] - closedWorldPoints[i]) / 3f);
                // Knot tangents are expressed in the knot's own frame, so they are rotated by the
                // inverse of the knot rotation.
                spline.Add(new BezierKnot(p, math.rotate(math.inverse(rotation), tangent), math.rotate(math.inverse(rotation), nextTangent), rotation), TangentMode.Broken);
            }
            return spline;
        }
        public static float MeasureUpError(Spline spline, BeldeVioRailOrientationResult orientation, Matrix4x4 localToWorld)
        {
            // Each curve is sampled at nine evenly spaced t values, including both ends, and the
            // worst angle in degrees is kept.
            float error = 0; for (int i = 0; i < spline.Count; i++) for (int s = 0; s <= 8; s++) error = Mathf.Max(error, GetUpError(spline, orientation, i, s / 8f, localToWorld)); return error;
        }
        public static float GetUpError(Spline spline, BeldeVioRailOrientationResult orientation, int curveIndex, float t, Matrix4x4 localToWorld)
        {
            int next = (curveIndex + 1) % spline.Count;
            var curve = spline.GetCurve(curveIndex); Vector3 forward = localToWorld.MultiplyVector(CurveUtility.EvaluateTangent(curve, t)).normalized;
            Vector3 actual = Vector3.ProjectOnPlane(localToWorld.MultiplyVector(spline.GetCurveUpVector(curveIndex, t)), forward).normalized;
            Vector3 start = Vector3.ProjectOnPlane(orientation.Up[curveIndex], forward).normalized, end = Vector3.ProjectOnPlane(orientation.Up[next], forward).normalized;
            // The expected up turns about the curve tangent linearly in t, from the start knot's
            // up to the end knot's up.
            Vector3 expected = Quaternion.AngleAxis(Vector3.SignedAngle(start, end, forward) * t, forward) * start;
            // A vector that is degenerate after projection reports the maximum error of 180°.
            if (actual.sqrMagnitude < .5f || expected.sqrMagnitude < .5f) return 180f; return Vector3.Angle(actual, expected);
        }
    }
}
