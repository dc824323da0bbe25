/*
 * Derives a centerline from two closed rails that are sampled as point loops. TryAlign rejects
 * rails whose closed lengths differ by more than 25%. It then picks up to four rail-B start
 * indices near railA[0] and, for each start in both directions, runs TryMatch. TryMatch is a
 * banded dynamic-time-warping pass that gives every rail-A sample an averaged rail-B partner. The
 * cheapest match must pass spacing and perpendicularity checks before midpoints become the
 * centerline. Each failure returns false and describes the failure in error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Modules.Splines
{
    internal static class BeldeVioRailLoopAlignment
    {
        internal static bool TryAlign(List<Vector3> railA, List<Vector3> railB, out List<Vector3> centerline, out string error)
        {
            centerline = null; error = null; int n = railA.Count; float lengthA = ClosedLength(railA), lengthB = ClosedLength(railB);
            // Lengths 10 and 12 pass because 12 ≤ 10 × 1.25, and a rail of zero length fails here.
            if (Mathf.Min(lengthA, lengthB) <= 0 || Mathf.Max(lengthA, lengthB) > Mathf.Min(lengthA, lengthB) * 1.25f) { error = "rail lengths differ too much for reliable cyclic alignment."; return false; }
            // A candidate is any rail-B index whose distance to railA[0] is no larger than that of
            // either cyclic neighbour, so every local minimum qualifies.
            var starts = new List<int>(); for (int o = 0; o < n; o++) { float d = (railA[0] - railB[o]).sqrMagnitude; if (d <= (railA[0] - railB[(o + n - 1) % n]).sqrMagnitude && d <= (railA[0] - railB[(o + 1) % n]).sqrMagnitude) starts.Add(o); }
            starts.Sort((a, b) => (railA[0] - railB[a]).sqrMagnitude.CompareTo((railA[0] - railB[b]).sqrMagnitude));
            float best = float.PositiveInfinity; Vector3[] bestMatch = null;
            for (int s = 0; s < Mathf.Min(4, starts.Count); s++) for (int direction = -1; direction <= 1; direction += 2)
            { if (TryMatch(railA, railB, starts[s], direction, out var match, out float cost) && cost < best) { best = cost; bestMatch = match; } }
            if (bestMatch == null) { error = "no complete monotonic cyclic match within the alignment band."; return false; }
            float sum = 0, min = float.PositiveInfinity, max = 0; var bounds = new Bounds(railA[0], Vector3.zero);
            for (int i = 0; i < n; i++) { float d = Vector3.Distance(railA[i], bestMatch[i]); sum += d; min = Mathf.Min(min, d); max = Mathf.Max(max, d); bounds.Encapsulate((railA[i] + bestMatch[i]) * .5f); }
            // For a mean pair distance of 2, every pair must lie between 0.8 and 3.5 apart, and
            // the mean must stay within a fifth of the midpoint bounds' diagonal.
            float mean = sum / n; if (mean <= .0001f || mean > bounds.size.magnitude * .2f || min < mean * .4f || max > mean * 1.75f) { error = $"monotonic match has inconsistent rail spacing (min/mean/max: {min:G5}/{mean:G5}/{max:G5})."; return false; }
            // Rail A's central-difference tangent and the matched tangent must lie within 60° of
            // each other. The pair vector's larger absolute cosine to either tangent must not
            // exceed 0.65, and the average of those cosines is tested next.
            float drift = 0; for (int i = 0; i < n; i++) { int p = (i + n - 1) % n, next = (i + 1) % n; var a = (railA[next] - railA[p]).normalized; var m = (bestMatch[next] - bestMatch[p]).normalized; var pair = (bestMatch[i] - railA[i]).normalized; float cross = Mathf.Max(Mathf.Abs(Vector3.Dot(pair, a)), Mathf.Abs(Vector3.Dot(pair, m))); if (a.sqrMagnitude < .5f || m.sqrMagnitude < .5f || Vector3.Dot(a, m) < .5f || cross > .65f) { error = "rail directions or cross-track perpendicularity do not confirm the monotonic match."; return false; } drift += cross; }
            if (drift / n > .25f) { error = "matched points drift along the rails instead of forming cross-track pairs."; return false; }
            centerline = new List<Vector3>(n); for (int i = 0; i < n; i++) centerline.Add((railA[i] + bestMatch[i]) * .5f); return true;
        }
        private static bool TryMatch(List<Vector3> a, List<Vector3> b, int offset, int direction, out Vector3[] match, out float cost)
        {
            // The n + 1 rows and columns let index n stand for sample 0 again, closing the loop.
            // The band lets j stray n / 8 from i, for example 8 when there are 64 samples.
            int n = a.Count, cols = n + 1, band = n / 8; var moves = new byte[cols * cols];
            var previous = new float[cols]; var row = new float[cols]; Array.Fill(previous, float.PositiveInfinity);
            for (int i = 0; i <= n; i++)
            {
                Array.Fill(row, float.PositiveInfinity);
                for (int j = Mathf.Max(0, i - band); j <= Mathf.Min(n, i + band); j++)
                {
                    if (i == 0 && j == 0) { row[j] = 0; continue; }
                    float d = (a[i % n] - b[Index(offset, direction, j, n)]).sqrMagnitude;
                    float best = float.PositiveInfinity; byte move = 0;
                    // Diagonal steps cost 2d, the symmetric warping weight. Move codes 1–3 record
                    // which neighbour won so the path can be traced back.
                    if (i > 0 && j > 0) { best = previous[j - 1] + 2f * d; move = 1; }
                    if (i > 0 && previous[j] + d < best) { best = previous[j] + d; move = 2; }
                    if (j > 0 && row[j - 1] + d < best) { best = row[j - 1] + d; move = 3; }
                    row[j] = best; moves[i * cols + j] = move;
                }
                (previous, row) = (row, previous);
            }
            // After the last swap, previous holds row n, so previous[n] is the cost of reaching
            // (n, n).
            cost = previous[n]; match = null; if (float.IsInfinity(cost) || float.IsNaN(cost)) return false;
            var sums = new Vector3[n]; var counts = new int[n]; int x = n, y = n;
            while (x > 0 || y > 0)
            {
                // Paths within one column of the band edge are refused. Since band − 1 ≤ 0
                // whenever n < 16, such short rails never match.
                if (Mathf.Abs(x - y) >= band - 1) return false;
                // Row n duplicates row 0 and is skipped. Every row from 1 to n − 1 is visited at
                // least once, so no count stays zero.
                if (x < n) { sums[x] += b[Index(offset, direction, y, n)]; counts[x]++; }
                byte move = moves[x * cols + y];
                if (move == 1) { x--; y--; } else if (move == 2) x--; else if (move == 3) y--; else return false;
            }
            // The loop stops before recording cell (0, 0), so rail B's start sample is added here.
            sums[0] += b[offset]; counts[0]++; match = new Vector3[n]; for (int i = 0; i < n; i++) match[i] = sums[i] / counts[i]; return true;
        }
        /// <summary>
        /// Adding 2 × count keeps the sum non-negative for backward walks; offset 3, direction −1,
        /// sample 5 and count 10 give (3 − 5 + 20) % 10 = 8.
        /// </summary>
        private static int Index(int offset, int direction, int sample, int count) => (offset + direction * sample + count * 2) % count;
        private static float ClosedLength(List<Vector3> points) { float total = 0; for (int i = 0; i < points.Count; i++) total += Vector3.Distance(points[i], points[(i + 1) % points.Count]); return total; }
    }
}
