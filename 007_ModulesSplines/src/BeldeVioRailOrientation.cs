/*
 * Builds a per-point frame for a closed centerline from two rails. Forward comes from neighbouring
 * points, and up comes from the cross-track direction between the rails. First, each point's
 * normal plane is cut against both rails, and the median unambiguous width becomes the expected
 * gauge. Each point then keeps its best-scoring hit pair only when the choice is clear and
 * consistent with the last reliable up; these points are marked Reliable. Up vectors at the
 * remaining points are filled by transporting between reliable neighbours from both sides. The
 * result is then lightly smoothed, optionally flipped, and measured for the largest frame-to-frame
 * rotation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Modules.Splines
{
    public sealed class BeldeVioRailOrientationResult
    {
        public Vector3[] Forward { get; internal set; }
        public Vector3[] Up { get; internal set; }
        public Vector3[] RailA { get; internal set; }
        public Vector3[] RailB { get; internal set; }
        public bool[] Reliable { get; internal set; }
        public int DetectedCount { get; internal set; }
        public int RecoveredCount { get; internal set; }
        public int AmbiguousCount => Reliable.Length - DetectedCount;
        public float MaximumRotationChange { get; internal set; }
        public float EstimatedWidth { get; internal set; }
        public bool CanExport => DetectedCount > 0;
    }
    public static class BeldeVioRailOrientation
    {
        public static BeldeVioRailOrientationResult Calculate(IReadOnlyList<Vector3> closedPoints, IReadOnlyList<Vector3> railA, IReadOnlyList<Vector3> railB, Matrix4x4 sourceToWorld, BeldeVioRailOrientationSettings settings)
        {
            // closedPoints repeats its first point at the end, so n counts distinct points, and
            // every index below wraps modulo n.
            int n = closedPoints.Count - 1; if (n < 3 || railA == null || railB == null) throw new ArgumentException("A closed path and two topology-derived rails are required.");
            var result = new BeldeVioRailOrientationResult { Forward = new Vector3[n], Up = new Vector3[n], RailA = new Vector3[n], RailB = new Vector3[n], Reliable = new bool[n] };
            Vector3[] a = Transform(railA, sourceToWorld), b = Transform(railB, sourceToWorld);
            List<Hit>[] hitsA = new List<Hit>[n], hitsB = new List<Hit>[n]; var widths = new List<float>();
            for (int i = 0; i < n; i++)
            {
                Vector3 forward = (closedPoints[(i + 1) % n] - closedPoints[(i + n - 1) % n]).normalized;
                result.Forward[i] = forward; hitsA[i] = Intersections(a, closedPoints[i], forward, settings.searchRadius); hitsB[i] = Intersections(b, closedPoints[i], forward, settings.searchRadius);
                // Only points whose plane crosses each rail exactly once contribute a width
                // sample.
                if (hitsA[i].Count == 1 && hitsB[i].Count == 1) widths.Add(Vector3.Distance(hitsA[i][0].point, hitsB[i][0].point));
            }
            // An explicit expectedWidth overrides the median. When no width is known, the early
            // return leaves every point unreliable and CanExport false.
            widths.Sort(); float expected = settings.expectedWidth > 0 ? settings.expectedWidth : (widths.Count > 0 ? widths[widths.Count / 2] : 0); result.EstimatedWidth = expected; if (expected <= .00001f) return result;
            int previousIndex = -1;
            for (int i = 0; i < n; i++)
            {
                float best = float.PositiveInfinity, runnerUp = float.PositiveInfinity; Hit bestA = default, bestB = default;
                foreach (var left in hitsA[i]) foreach (var right in hitsB[i])
                {
                    float widthError = Mathf.Abs(Vector3.Distance(left.point, right.point) - expected) / expected;
                    float midpointError = Vector3.Distance((left.point + right.point) * .5f, closedPoints[i]) / expected;
                    // A pair survives only if its width is within tolerance, its midpoint lies
                    // within 0.35 widths of the centerline point, and the rail segments are within
                    // about 41° of parallel, in either direction.
                    if (widthError > settings.widthTolerance || midpointError > .35f || Mathf.Abs(Vector3.Dot(left.direction, right.direction)) < .75f) continue;
                    // Besides the width and midpoint terms, the score adds how far each hit lies
                    // from the previous reliable rail point shifted by the centerline's own
                    // movement, which favours continuity.
                    float score = widthError + midpointError * 2f; if (previousIndex >= 0) { Vector3 offset = closedPoints[i] - closedPoints[previousIndex]; score += (Vector3.Distance(left.point, result.RailA[previousIndex] + offset) + Vector3.Distance(right.point, result.RailB[previousIndex] + offset)) / (2f * expected); }
                    if (score < best) { runnerUp = best; best = score; bestA = left; bestB = right; } else runnerUp = Mathf.Min(runnerUp, score);
                }
                // A pick also counts as ambiguous when the runner-up scores within 0.15 of the
                // best.
                if (float.IsInfinity(best) || runnerUp - best < .15f) continue;
                Vector3 outward = Vector3.ProjectOnPlane(bestB.point - bestA.point, result.Forward[i]), right2 = outward.normalized;
                outward = Vector3.Cross(result.Forward[i], right2);
                // Up is forward crossed with the A-to-B direction after it is flattened onto the
                // normal plane, so it is perpendicular to both.
                Vector3 detectedUp = outward.normalized;
                if (detectedUp.sqrMagnitude < .5f) continue;
                // A detected up more than about 75.5° (cosine 0.25) from the previous reliable up,
                // transported forward, is rejected.
                if (previousIndex >= 0) { Vector3 transported = Transport(result.Up[previousIndex], result.Forward[previousIndex], result.Forward[i]); if (Vector3.Dot(detectedUp, transported) < .25f) continue; }
                result.RailA[i] = bestA.point; result.RailB[i] = bestB.point; result.Up[i] = detectedUp; result.Reliable[i] = true; result.DetectedCount++; previousIndex = i;
            }
            if (!result.CanExport) return result;
            int first = Array.FindIndex(result.Reliable, value => value);
            // If the last reliable up cannot be transported back onto the first one, the loop does
            // not close consistently. Up and Reliable are then cleared and DetectedCount drops to
            // zero.
            if (previousIndex != first && Vector3.Dot(Transport(result.Up[previousIndex], result.Forward[previousIndex], result.Forward[first]), result.Up[first]) < .25f) { Array.Clear(result.Reliable, 0, n); Array.Clear(result.Up, 0, n); result.DetectedCount = 0; return result; }
            int known = first;
            do
            {
                int next = (known + 1) % n; while (!result.Reliable[next]) next = (next + 1) % n;
                // With a single reliable point, span becomes n, and the fill walks the whole loop
                // back to that same point.
                int span = (next - known + n) % n; if (span == 0) span = n;
                Vector3[] transported = new Vector3[span + 1]; float[] distances = new float[span + 1]; transported[0] = result.Up[known];
                for (int k = 1; k <= span; k++) { int current = (known + k) % n, previous = (current + n - 1) % n; transported[k] = Transport(transported[k - 1], result.Forward[previous], result.Forward[current]); distances[k] = distances[k - 1] + Vector3.Distance(closedPoints[previous], closedPoints[current]); }
                Vector3 reverse = result.Up[next];
                // Each gap point takes the forward-transported up, rotated toward the
                // backward-transported one by the arc-length fraction. For example, at 30% of the
                // gap's length and a 20° disagreement, it turns 6°.
                for (int k = span - 1; k > 0; k--) { int current = (known + k) % n; reverse = Transport(reverse, result.Forward[(current + 1) % n], result.Forward[current]); float ratio = distances[span] > 0 ? distances[k] / distances[span] : (float)k / span; float angle = Vector3.SignedAngle(transported[k], reverse, result.Forward[current]) * ratio; result.Up[current] = Quaternion.AngleAxis(angle, result.Forward[current]) * transported[k]; result.RecoveredCount++; }
                known = next;
            } while (known != first);
            Vector3[] baseline = (Vector3[])result.Up.Clone();
            // Only points whose neighbours are both reliable are nudged. Each is turned by half
            // the mean angle to its transported neighbours, scaled by smoothing and clamped to
            // ±10°. The baseline copy keeps updated neighbours from feeding into each other.
            for (int i = 0; i < n; i++) { int previous = (i + n - 1) % n, next = (i + 1) % n; if (result.Reliable[i] && result.Reliable[previous] && result.Reliable[next]) { float impulse = (Vector3.SignedAngle(baseline[i], Transport(baseline[previous], result.Forward[previous], result.Forward[i]), result.Forward[i]) + Vector3.SignedAngle(baseline[i], Transport(baseline[next], result.Forward[next], result.Forward[i]), result.Forward[i])) * .25f; result.Up[i] = Quaternion.AngleAxis(Mathf.Clamp(impulse * settings.smoothing, -10, 10), result.Forward[i]) * baseline[i]; } }
            // Flipping up also swaps which rail is A, so that A stays on the same side of the
            // frame.
            if (settings.flipUp) for (int i = 0; i < n; i++) { result.Up[i] = -result.Up[i]; (result.RailA[i], result.RailB[i]) = (result.RailB[i], result.RailA[i]); }
            // The measurement includes the wrap from the last point back to the first.
            for (int i = 0; i < n; i++) { int next = (i + 1) % n; result.MaximumRotationChange = Mathf.Max(result.MaximumRotationChange, Quaternion.Angle(Quaternion.LookRotation(result.Forward[i], result.Up[i]), Quaternion.LookRotation(result.Forward[next], result.Up[next]))); }
            return result;
        }
        /// <summary>
        /// The up vector is carried with the shortest rotation between tangents, then re-flattened
        /// against the new tangent and normalized.
        /// </summary>
        private static Vector3 Transport(Vector3 up, Vector3 from, Vector3 to) => Vector3.ProjectOnPlane(Quaternion.FromToRotation(from, to) * up, to).normalized;
        private static Vector3[] Transform(IReadOnlyList<Vector3> points, Matrix4x4 matrix) { var result = new Vector3[points.Count]; for (int i = 0; i < result.Length; i++) result[i] = matrix.MultiplyPoint3x4(points[i]); return result; }
        private struct Hit { public Vector3 point; public Vector3 direction; }
        private static List<Hit> Intersections(Vector3[] rail, Vector3 center, Vector3 forward, float radius)
        {
            var hits = new List<Hit>();
            for (int i = 0; i < rail.Length; i++)
            {
                Vector3 p = rail[i], q = rail[(i + 1) % rail.Length];
                float sp = Vector3.Dot(p - center, forward), sq = Vector3.Dot(q - center, forward);
                // The segment counts only if its endpoints lie on opposite sides of the plane,
                // with one endpoint allowed to sit on it.
                if (!(sp <= 0 && sq > 0 || sq <= 0 && sp > 0)) continue;
                Vector3 direction = (q - p).normalized;
                // Segments more than 60° away from forward are ignored, since they cut the plane
                // at a shallow angle.
                if (Mathf.Abs(Vector3.Dot(direction, forward)) < .5f) continue;
                // The interpolation fraction sp / (sp − sq) is where the signed plane distance
                // reaches zero.
                Vector3 point = Vector3.Lerp(p, q, sp / (sp - sq));
                // Hits beyond radius, or within 0.0001 of an earlier hit (for example, a shared
                // segment endpoint), are dropped.
                if ((point - center).sqrMagnitude <= radius * radius && !hits.Exists(hit => (hit.point - point).sqrMagnitude < .0001f * .0001f)) hits.Add(new Hit { point = point, direction = direction });
            }
            return hits;
        }
    }
}
