/*
 * Builds a world-space, arc-length-parameterized copy of a spline for simulation. Each curve is
 * transformed by the given matrix and sampled adaptively until the chords match the curve, which
 * gives cumulative distances. Evaluate maps a distance to a position and rotation by interpolating
 * the stored sample rotations, then applies a roll angle looked up from an evenly spaced table.
 * The constructor runs in a fixed order: sampling, knot distances, BuildFrames, then BuildRoll,
 * because the roll table compares EvaluateBase frames with EvaluateSplineFrame frames. BuildRoll
 * also smooths the roll and can cap its change per meter while keeping the total roll.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Splines;

namespace Modules.Splines
{
    public sealed partial class BeldeVioSplineSimulationPath
    {
        /// <summary>
        /// One adaptive sample: the curve index and parameter it came from, the cumulative world
        /// distance from the start, and a world position; AddSample leaves Forward and Rotation at
        /// their defaults.
        /// </summary>
        private struct Sample
        {
            public int Curve;
            public float T;
            public float Distance;
            public Vector3 Position;
            public Vector3 Forward;
            public Quaternion Rotation;
        }

        private readonly BezierCurve[] curves;
        private readonly Spline source;
        private readonly Matrix4x4 matrix;
        private readonly List<Sample> samples = new List<Sample>();
        /// <summary>
        /// Distance at which each knot's curve begins; on open splines the last knot gets the full
        /// length.
        /// </summary>
        private readonly float[] knotDistances;
        /// <summary>
        /// Roll angles in degrees at evenly spaced distances, from 0 to Length inclusive.
        /// </summary>
        private float[] roll;
        public float Length => samples[samples.Count - 1].Distance;
        public bool Closed => source.Closed;
        /// <summary>
        /// Average absolute roll per unit length that the smoothed table needs from start to end;
        /// set by BuildRoll.
        /// </summary>
        public float RequiredRollRate { get; private set; }
        public BeldeVioSplineSimulationPath(Spline spline, Matrix4x4 localToWorld)
            : this(spline, localToWorld, 2f, 30f) { }

        public BeldeVioSplineSimulationPath(
            Spline spline,
            Matrix4x4 localToWorld,
            float tiltSmoothingDistance,
            float maxTiltChangePerMeter)
        {
            if (spline == null || spline.Count < 2)
            {
                throw new ArgumentException("Simulation requires at least two spline knots.");
            }

            if (!float.IsFinite(tiltSmoothingDistance) || tiltSmoothingDistance < 0f ||
                !float.IsFinite(maxTiltChangePerMeter) || maxTiltChangePerMeter < 0f)
            {
                throw new ArgumentException("Tilt settings must be finite and nonnegative.");
            }

            // Works on a copy, so later edits to the caller's spline do not change this path.
            source = new Spline(spline);
            knotDistances = new float[source.Count];
            matrix = localToWorld;
            // A closed spline has one curve per knot, wrapping from last to first; an open one has
            // one fewer, so 4 knots give 3 curves.
            int curveCount = source.Count - (source.Closed ? 0 : 1);
            curves = new BezierCurve[curveCount];
            for (int i = 0; i < curveCount; i++)
            {
                // Recorded before the curve is sampled, so it is the distance where that curve
                // starts.
                knotDistances[i] = samples.Count == 0 ? 0f : samples[samples.Count - 1].Distance;
                BezierCurve source = this.source.GetCurve(i);
                curves[i] = new BezierCurve(
                    matrix.MultiplyPoint3x4(source.P0),
                    matrix.MultiplyPoint3x4(source.P1),
                    matrix.MultiplyPoint3x4(source.P2),
                    matrix.MultiplyPoint3x4(source.P3));
                // Each curve gets a t = 0 sample. For later curves it lands on the previous
                // curve's end, adding a zero-length span that EvaluateBase handles with blend 0.
                AddSample(i, 0f);
                Subdivide(i, 0f, 1f, 0);
            }

            // Checked before BuildRoll and Evaluate, which divide by Length.
            if (Length <= 1e-6f || !float.IsFinite(Length))
            {
                throw new ArgumentException("Spline has no finite measurable world-space length.");
            }

            if (!source.Closed)
            {
                knotDistances[knotDistances.Length - 1] = Length;
            }

            BuildFrames();
            BuildRoll(tiltSmoothingDistance, maxTiltChangePerMeter);
        }

        /// <summary>
        /// Recursively halves the parameter range until a span is short and straight, then adds
        /// only its end point, so each curve's samples follow its start sample in increasing t.
        /// </summary>
        private void Subdivide(int curve, float start, float end, int depth)
        {
            // Stops runaway recursion on huge or degenerate curves; hitting either limit aborts
            // construction.
            if (samples.Count >= 131072 || depth > 24)
            {
                throw new InvalidOperationException(
                    "Simulation sampling limit reached; inspect spline scale and degenerate segments.");
            }

            Vector3 a = CurveUtility.EvaluatePosition(curves[curve], start);
            Vector3 b = CurveUtility.EvaluatePosition(curves[curve], end);
            float mid = 0.5f * (start + end);
            // A span is accepted when its chord is at most 0.25 units and the curve at one
            // quarter, half and three quarters lies within 5e-4 of the matching chord point;
            // otherwise both halves are refined.
            if (Vector3.Distance(a, b) <= 0.25f &&
                Vector3.Distance(CurveUtility.EvaluatePosition(curves[curve], mid), 0.5f * (a + b)) <= 5e-4f &&
                Vector3.Distance(
                    CurveUtility.EvaluatePosition(curves[curve], Mathf.Lerp(start, end, 0.25f)),
                    Vector3.Lerp(a, b, 0.25f)) <= 5e-4f &&
                Vector3.Distance(
                    CurveUtility.EvaluatePosition(curves[curve], Mathf.Lerp(start, end, 0.75f)),
                    Vector3.Lerp(a, b, 0.75f)) <= 5e-4f)
            {
                AddSample(curve, end);
                return;
            }

            Subdivide(curve, start, mid, depth + 1);
            Subdivide(curve, mid, end, depth + 1);
        }

        private void AddSample(int curve, float t)
        {
            Vector3 position = CurveUtility.EvaluatePosition(curves[curve], t);
            if (!math.all(math.isfinite((float3)position)))
            {
                throw new ArgumentException("Spline contains non-finite positions.");
            }
            // Distance adds up chord lengths, so it slightly underestimates true arc length,
            // within the tolerance above.
            float distance = samples.Count == 0
                ? 0f
                : samples[samples.Count - 1].Distance + Vector3.Distance(samples[samples.Count - 1].Position, position);
            samples.Add(new Sample { Curve = curve, T = t, Position = position, Distance = distance });
        }

        /// <summary>
        /// Clamps the distance into [0, Length], binary-searches for the pair of samples around it,
        /// and recovers the curve parameter by linear interpolation of t, which tracks arc length
        /// closely because spans are nearly straight.
        /// </summary>
        private void EvaluateBase(float distance, out Vector3 position, out Quaternion rotation, out int curve, out float t)
        {
            distance = Mathf.Clamp(distance, 0f, Length);
            int a = 0, b = samples.Count - 1;
            // Keeps samples[a].Distance <= distance and narrows until a and b are neighbours.
            while (a + 1 < b)
            {
                int middle = (a + b) / 2;
                if (samples[middle].Distance <= distance) a = middle;
                else b = middle;
            }

            Sample previous = samples[a], next = samples[b];
            float span = next.Distance - previous.Distance;
            float blend = span > 0f ? (distance - previous.Distance) / span : 0f;
            curve = next.Curve;
            // When the pair straddles a curve boundary, interpolation starts from t = 0 on the
            // next curve instead of the previous curve's t.
            t = Mathf.Lerp(previous.Curve == curve ? previous.T : 0f, next.T, blend);
            position = CurveUtility.EvaluatePosition(curves[curve], t);
            // Forward comes from the analytic tangent; if that is zero or non-finite, the
            // interpolated sample rotation supplies it.
            Vector3 forward = StableTangent(curves[curve], t);
            Quaternion evaluated = Quaternion.Slerp(previous.Rotation, next.Rotation, blend);
            if (!Usable(forward))
            {
                forward = evaluated * Vector3.forward;
            }
            forward.Normalize();
            // The interpolated up is made perpendicular to forward; if it is parallel to forward,
            // Perpendicular supplies a valid up.
            Vector3 projectedUp = Vector3.ProjectOnPlane(evaluated * Vector3.up, forward);
            rotation = Quaternion.LookRotation(forward, Usable(projectedUp) ? projectedUp.normalized : Perpendicular(forward));
        }

        public float GetKnotDistance(int index)
        {
            return knotDistances[index];
        }

        public void Evaluate(float distance, out Vector3 position, out Quaternion rotation)
        {
            EvaluateBase(distance, out position, out rotation, out _, out float _);
            // Maps distance onto the roll table: with 17 entries, half the length gives sample 8.0
            // and uses entry 8. The index is capped at the second-to-last entry so the full length
            // interpolates to the last one.
            float sample = Mathf.Clamp01(distance / Length) * (roll.Length - 1);
            int index = Mathf.Min(Mathf.FloorToInt(sample), roll.Length - 2);
            float angle = Mathf.Lerp(roll[index], roll[index + 1], sample - index);
            // Roll is applied about the current forward axis, on top of the base frame.
            rotation = Quaternion.AngleAxis(angle, rotation * Vector3.forward) * rotation;
        }

        /// <summary>
        /// At evenly spaced distances, measures the signed angle around forward from the base
        /// frame's up to the EvaluateSplineFrame up. It then unwraps this into a continuous series
        /// and smooths it with two box-filter passes. If a usable positive limit is given, it
        /// redistributes the roll so no step exceeds the limit while the start-to-end change is
        /// kept.
        /// </summary>
        private void BuildRoll(float smoothingDistance, float maxChangePerMeter)
        {
            // At least one step per 0.25 units and eight per knot, clamped to 16..32768: length 10
            // with 3 knots gives max(40, 24) = 40.
            int count = Mathf.Clamp(Mathf.Max(
                Mathf.CeilToInt(Length / 0.25f),
                source.Count * 8), 16, 32768);
            float step = Length / count;
            float[] unwrapped = new float[count + 1];
            float previousRoll = 0f;
            for (int i = 0; i <= count; i++)
            {
                float distance = Length * i / count;
                EvaluateBase(distance, out Vector3 position, out Quaternion spline, out _, out float _);
                EvaluateSplineFrame(distance, out position, out Quaternion desired);
                float angle = Vector3.SignedAngle(spline * Vector3.up, desired * Vector3.up,
                    spline * Vector3.forward);
                float delta = Mathf.DeltaAngle(previousRoll, angle);
                // Jumps over 90 degrees are treated as an up vector that flipped sign and reduced
                // by 180, so a step of 170 becomes -10.
                if (i > 0 && Mathf.Abs(delta) > 90f) delta -= Mathf.Sign(delta) * 180f;
                unwrapped[i] = i == 0 ? angle : unwrapped[i - 1] + delta;
                previousRoll = angle;
            }

            // On a closed path the total turn is rounded to whole turns, and the end is set to
            // start plus winding so the loop joins.
            float winding = source.Closed ? Mathf.Round((unwrapped[count] - unwrapped[0]) / 360f) * 360f : 0f;
            if (source.Closed) unwrapped[count] = unwrapped[0] + winding;
            roll = unwrapped;

            // Window half-width in table steps: smoothing 2 with step 0.25 gives radius 4, a
            // 9-entry window. Smoothing 0 gives radius 0 and leaves the values unchanged.
            int radius = Mathf.CeilToInt(Mathf.Min(smoothingDistance / (2f * step), source.Closed ? count / 2f : count));
            for (int pass = 0; pass < 2; pass++)
            {
                float[] next = new float[count + 1];
                double sum = 0d;
                // Running sum for the window around index 0; each iteration below adds the entry
                // entering on the right and removes the one leaving on the left.
                for (int i = -radius; i <= radius; i++) sum += ExtendedRoll(roll, i, winding);
                for (int i = 0; i <= count; i++)
                {
                    next[i] = (float)(sum / (2 * radius + 1));
                    sum += ExtendedRoll(roll, i + radius + 1, winding) - ExtendedRoll(roll, i - radius, winding);
                }
                roll = next;
            }
            if (source.Closed) roll[count] = roll[0] + winding;

            float requiredChange = roll[count] - roll[0];
            RequiredRollRate = Mathf.Abs(requiredChange) / Length;
            // Skipped when the limit is zero, which disables it, or when it allows 180 degrees or
            // more per step.
            if (maxChangePerMeter <= 0f || maxChangePerMeter >= 180f / step) return;

            float segmentLimit = maxChangePerMeter * step;
            // If every step at the limit still cannot reach the total change, no redistribution
            // can, so construction fails; 0.01 degrees of slack absorbs rounding.
            if (Mathf.Abs(requiredChange) > segmentLimit * count + 0.01f)
            {
                throw new ArgumentException("MaxTiltChangePerMeter is too small to preserve the authored total roll. Increase it.");
            }

            // Residuals are the per-step changes. The two bounds are offsets at which every
            // clamped step sits at minus or plus the limit, so together they bracket the required
            // total.
            var residuals = new float[count];
            float minimumResidual = float.PositiveInfinity;
            float maximumResidual = float.NegativeInfinity;
            for (int i = 0; i < count; i++)
            {
                residuals[i] = roll[i + 1] - roll[i];
                minimumResidual = Mathf.Min(minimumResidual, -segmentLimit - residuals[i]);
                maximumResidual = Mathf.Max(maximumResidual, segmentLimit - residuals[i]);
            }
            // Bisection on a single offset added to every step: the sum of clamped steps grows
            // with the offset, and 48 halvings narrow it until that sum meets the required change.
            for (int i = 0; i < 48; i++)
            {
                float middle = (minimumResidual + maximumResidual) * 0.5f;
                double sum = 0d;
                foreach (float residual in residuals) sum += Mathf.Clamp(residual + middle, -segmentLimit, segmentLimit);
                if (sum < requiredChange) minimumResidual = middle; else maximumResidual = middle;
            }

            float offset = (minimumResidual + maximumResidual) * 0.5f;
            float[] limited = new float[count + 1];
            limited[0] = roll[0];
            double accumulatedError = 0d;
            double running = roll[0];
            for (int i = 0; i < count; i++)
            {
                running += Mathf.Clamp(residuals[i] + offset, -segmentLimit, segmentLimit);
                limited[i + 1] = (float)running;
                // Accumulates how far the original lies above the limited curve at each entry
                // except the last.
                accumulatedError += roll[i] - limited[i];
            }

            // The mean difference is added back so the limited roll keeps the original's average
            // level; a constant shift leaves every step size unchanged.
            float drift = (float)(accumulatedError / count);
            for (int i = 0; i <= count; i++) roll[i] = limited[i] + drift;
            if (source.Closed) roll[count] = roll[0] + winding;
        }

        /// <summary>
        /// Reads the table beyond its ends. Open paths clamp to the first or last entry. Closed
        /// paths wrap and add one winding per lap, so with 40 steps, index -1 gives entry 39 minus
        /// the winding.
        /// </summary>
        private float ExtendedRoll(float[] values, int index, float winding)
        {
            int last = values.Length - 1;
            if (!source.Closed) return values[Mathf.Clamp(index, 0, last)];
            int cycle = Mathf.FloorToInt(index / (float)last);
            return values[index - cycle * last] + cycle * winding;
        }

        /// <summary>
        /// Returns a new array of the world-space sample positions, in order along the path.
        /// </summary>
        public Vector3[] GetPositions()
        {
            var result = new Vector3[samples.Count];
            for (int i = 0; i < result.Length; i++) result[i] = samples[i].Position;
            return result;
        }
        /// <summary>
        /// Derivative of the cubic Bezier with respect to t, computed from control-point
        /// differences; it is zero where the relevant handles collapse.
        /// </summary>
        private static Vector3 StableTangent(BezierCurve curve, float t)
        {
            float c = 1f - t;
            return 3f * (c * c * (curve.P1 - curve.P0) +
                         2f * c * t * (curve.P2 - curve.P1) +
                         t * t * (curve.P3 - curve.P2));
        }

        private static bool Usable(Vector3 value)
        {
            return math.all(math.isfinite((float3)value)) && value.sqrMagnitude > 1e-10f;
        }

        private static Vector3 Perpendicular(Vector3 forward)
        {
            // Crosses with the x axis unless forward points mostly along x, then with z, so a unit
            // forward always yields a result of length at least 0.6 before normalizing.
            return Vector3.Cross(forward, Mathf.Abs(forward.x) < 0.8f
                ? Vector3.right : Vector3.forward).normalized;
        }
    }

}
