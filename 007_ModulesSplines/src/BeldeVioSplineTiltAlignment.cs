/*
 * Rewrites a spline's knot rotations so its up vectors follow the smoothed, rate-limited roll from
 * BeldeVioSplineSimulationPath, while keeping each knot's tangent vectors and therefore the
 * curve's shape. Align first gives straight segments usable handles, then bakes rotations from a
 * path. When tangents are continuous and a positive limit was given, it measures the twist of the
 * result and retries with a tighter internal limit, up to four times. It returns the attempt with
 * the lowest measured rate.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;

namespace Modules.Splines
{
    public static class BeldeVioSplineTiltAlignment
    {
        public static Spline Align(Spline source, Matrix4x4 matrix, float smoothingDistance, float maxChangePerMeter)
        {
            source = RegularizeLinearSegments(source);
            float currentLimit = maxChangePerMeter;
            Spline best = null;
            float bestRate = float.PositiveInfinity;
            // Twist is only measured when tangents are continuous at the joints; otherwise the
            // first bake is returned unchecked.
            bool measurable = HasContinuousTangents(source);
            for (int attempts = 0; attempts < 4; attempts++)
            {
                var path = new BeldeVioSplineSimulationPath(source, matrix, smoothingDistance, currentLimit);
                Spline aligned = Bake(source, matrix, path);
                if (!measurable || maxChangePerMeter <= 0f) return aligned;
                float achieved = MaximumRollRate(aligned, matrix);
                if (achieved < bestRate) { best = aligned; bestRate = achieved; }
                // Accepted when within 1 percent of the requested limit.
                if (achieved <= maxChangePerMeter * 1.01f) break;

                // Tightens the internal limit in proportion to the overshoot with 15 percent
                // margin, but not below what the total roll needs: target 30, achieved 40 and
                // current 30 give 19.125.
                float next = Mathf.Max(path.RequiredRollRate * 1.001f,
                    currentLimit * maxChangePerMeter / achieved * 0.85f);
                // Stops when the new limit would be less than 1 percent tighter, ending retries
                // that would barely change.
                if (next >= currentLimit * 0.99f) break;
                currentLimit = next;
            }
            return best;
        }

        /// <summary>
        /// Builds a new spline whose knots take their rotation from the path at each knot's
        /// distance, converted back into the spline's local space with the inverse matrix.
        /// </summary>
        private static Spline Bake(Spline source, Matrix4x4 matrix, BeldeVioSplineSimulationPath path)
        {
            var result = new Spline(source.Count, source.Closed);
            Matrix4x4 inverse = matrix.inverse;
            for (int i = 0; i < source.Count; i++)
            {
                BezierKnot knot = source[i];
                path.Evaluate(path.GetKnotDistance(i), out _, out Quaternion evaluated);
                Vector3 forward = inverse.MultiplyVector(evaluated * Vector3.forward).normalized;
                Vector3 projectedUp = Vector3.ProjectOnPlane(inverse.MultiplyVector(evaluated * Vector3.up), forward);
                Vector3 up = projectedUp.normalized;
                quaternion rotation = Quaternion.LookRotation(forward, up);
                // Tangents are turned into spline space with the old rotation and back with the
                // new one, so their spline-space direction and length stay the same and only the
                // knot's frame changes.
                float3 inTangent = math.rotate(knot.Rotation, knot.TangentIn);
                float3 outTangent = math.rotate(knot.Rotation, knot.TangentOut);
                knot.Rotation = rotation;
                knot.TangentIn = math.rotate(math.inverse(rotation), inTangent);
                knot.TangentOut = math.rotate(math.inverse(rotation), outTangent);
                // Broken mode keeps the tangents exactly as set instead of recomputing them.
                result.Add(knot, TangentMode.Broken);
            }
            return result;
        }

        /// <summary>
        /// True when, at each joint, the incoming handle P3-P2 and the outgoing handle P1-P0 are
        /// nonzero and within about 0.8 degrees of each other (dot of at least 0.9999). Open
        /// splines skip their end knots; closed ones check every knot.
        /// </summary>
        internal static bool HasContinuousTangents(Spline source)
        {
            int first = source.Closed ? 0 : 1, last = source.Closed ? source.Count : source.Count - 1;
            for (int i = first; i < last; i++)
            {
                BezierCurve previous = source.GetCurve((i + source.Count - 1) % source.Count);
                BezierCurve next = source.GetCurve(i);
                float3 a = previous.P3 - previous.P2, b = next.P1 - next.P0;
                if (math.lengthsq(a) < 1e-12f || math.lengthsq(b) < 1e-12f ||
                    math.dot(math.normalize(a), math.normalize(b)) < 0.9999f) return false;
            }
            return true;
        }

        /// <summary>
        /// Samples the baked spline finely with no smoothing or limits and finds the largest twist
        /// per unit length. The previous up is carried onto the new forward by the smallest
        /// rotation, and the remaining signed angle around forward is divided by the step length.
        /// </summary>
        private static float MaximumRollRate(Spline source, Matrix4x4 matrix)
        {
            var unconstrained = new BeldeVioSplineSimulationPath(source, matrix, 0f, 0f);
            // At least 32 samples per knot and one per 0.05 units, clamped to 16..65536.
            int count = Mathf.Clamp(Mathf.Max(source.Count * 32,
                Mathf.CeilToInt(unconstrained.Length / 0.05f)), 16, 65536);
            unconstrained.EvaluateSplineFrame(0f, out _, out Quaternion rotation);
            float maximum = 0f;
            for (int i = 1; i <= count; i++)
            {
                unconstrained.EvaluateSplineFrame(unconstrained.Length * i / count, out _, out Quaternion next);
                Vector3 oldForward = rotation * Vector3.forward, newForward = next * Vector3.forward;
                Vector3 transportedUp = Quaternion.FromToRotation(oldForward, newForward) * (rotation * Vector3.up);
                maximum = Mathf.Max(maximum, Mathf.Abs(
                    Vector3.SignedAngle(transportedUp, next * Vector3.up, newForward)) * count / unconstrained.Length);
                rotation = next;
            }
            return maximum;
        }

        /// <summary>
        /// Returns a copy in which every curve whose two handles are both zero-length gets handles
        /// one third of the chord long, giving the straight segment a defined, evenly parameterized
        /// tangent; other curves keep their handles.
        /// </summary>
        private static Spline RegularizeLinearSegments(Spline source)
        {
            BezierKnot[] knots = source.ToArray();
            int count = source.Count - (source.Closed ? 0 : 1);
            for (int i = 0; i < count; i++)
            {
                int next = (i + 1) % source.Count;
                BezierCurve curve = source.GetCurve(i);
                if (math.lengthsq(curve.P1 - curve.P0) > 1e-14f || math.lengthsq(curve.P2 - curve.P3) > 1e-14f) continue;
                float3 linear = (curve.P3 - curve.P0) / 3f;
                // Handles are stored in each knot's local frame, so the spline-space chord is
                // rotated by the inverse knot rotation.
                knots[i].TangentOut = math.rotate(math.inverse(knots[i].Rotation), linear);
                knots[next].TangentIn = math.rotate(math.inverse(knots[next].Rotation), -linear);
            }

            var result = new Spline(source.Count, source.Closed);
            foreach (BezierKnot knot in knots) result.Add(knot, TangentMode.Broken);
            return result;
        }
    }
}
