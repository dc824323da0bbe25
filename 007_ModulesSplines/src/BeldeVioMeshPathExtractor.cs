/*
 * Recovers a closed track centerline from a mesh analysis by finding two tube-shaped rails and
 * averaging them. Each large component is reduced to a loop of cross-section ring centers. Its
 * welded vertices are grouped into equally sized rings that must link into a single cycle, found
 * first from mutual nearest edges and otherwise by searching edge-length thresholds. Loops with
 * similar tube radii are then paired point by point, and exactly one pair must give a plausible,
 * even rail spacing. The winning centerline is resampled, optionally smoothed and simplified, and
 * closed by repeating its first point.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Splines
{
    public sealed class BeldeVioMeshPathExtractor
    {
        /// <summary>
        /// Upper bound for the average distance between paired rail points, as a fraction of the
        /// centerline's bounding-box diagonal; TryAlignRailLoops applies it.
        /// </summary>
        private const float MaximumRailSpacingRatio = 0.2f;

        /// <summary>
        /// Reports every rejection as a failure result instead of throwing. The returned points
        /// repeat the first point at the end, so PathPoints holds one more entry than the sample
        /// count.
        /// </summary>
        public BeldeVioMeshPathExtractionResult Extract(BeldeVioMeshAnalysis mesh, BeldeVioMeshPathExtractionSettings settings)
        {
            if (mesh == null)
                return Failure("Mesh analysis is missing.");

            // Components without triangles can never become rail candidates.
            var topComponents = new List<BeldeVioMeshComponent>();
            foreach (BeldeVioMeshComponent component in mesh.Components)
            {
                if (component.TriangleCount > 0)
                    topComponents.Add(component);
            }

            topComponents.Sort((a, b) => b.TriangleCount.CompareTo(a.TriangleCount));
            if (topComponents.Count < 2)
                return Failure("At least two separate rail components are required to recover the track centerline.");

            var candidates = new List<(List<Vector3> loop, float radius, int component)>();
            // The size filter compares each component's bounding-box diagonal with half the
            // largest component's diagonal. If the largest spans 40 units, a component spanning 15
            // is skipped and one spanning 25 is kept.
            float minRadius = topComponents[0].Bounds.size.magnitude * 0.5f;
            foreach (BeldeVioMeshComponent component in topComponents)
            {
                if (component.Bounds.size.magnitude < minRadius)
                    continue;

                // A component qualifies only if it resolves to a loop of at least eight ring
                // centers with a positive tube radius.
                if (TryBuildRailLoop(mesh, component, out List<Vector3> loop, out float radius, out string error) &&
                    loop.Count >= 8 && radius > 0f)
                {
                    candidates.Add((loop, radius, component.Id));
                }
            }

            List<Vector3> railA = null, railB = null, candidate = null;
            int selectedA = -1, selectedB = -1;
            // Every pair of loops is tried. Pairs whose radii differ by more than 25 percent are
            // skipped: radii 0.10 and 0.12 give a ratio of 1.2 and pass, while 0.10 and 0.13 give
            // 1.3 and fail.
            for (int a = 0; a < candidates.Count; a++)
            {
                for (int b = a + 1; b < candidates.Count; b++)
                {
                    if (Mathf.Max(candidates[a].radius, candidates[b].radius) / Mathf.Min(candidates[a].radius, candidates[b].radius) > 1.25f)
                        continue;

                    if (!TryAlignRailLoops(candidates[a].loop, candidates[b].loop, out List<Vector3> centerline, out _))
                        continue;

                    // A second aligned pair makes the whole extraction fail instead of choosing
                    // one, so exactly one pair must survive.
                    if (candidate != null)
                        return Failure("Multiple matching tubular rail pairs were found; automatic rail selection is ambiguous.");

                    railA = candidates[a].loop;
                    railB = candidates[b].loop;
                    candidate = centerline;
                    selectedA = candidates[a].component;
                    selectedB = candidates[b].component;
                }
            }

            if (candidate == null)
            {
                return Failure("No unique pair of track-sized closed tubes with matching cross-section radii and compatible "
                    + "loops was found. Check Weld Tolerance and tube topology.");
            }

            // The sample count is the resolution, clamped to 16..4096. When sampleDistance is
            // positive, it is instead the loop length divided by that distance, rounded up and
            // clamped to 16..resolution. A 100-unit loop with sampleDistance 0.3 at resolution 512
            // gives ceil(333.3) = 334 samples.
            int resolution = Mathf.Clamp(settings.extractionResolution, 16, 4096);
            float closedLength = GetClosedLength(candidate);
            int samples = resolution;
            if (settings.sampleDistance > 0f)
                samples = Mathf.Clamp(Mathf.CeilToInt(closedLength / settings.sampleDistance), 16, resolution);

            List<Vector3> points = ResampleClosed(candidate, samples);
            // Smoothing is capped at eight passes. Simplification then edits the list in place and
            // stops at eight points.
            for (int i = 0; i < Mathf.Clamp(settings.smoothingIterations, 0, 8); i++)
                points = SmoothClosed(points);
            SimplifyClosed(points, Mathf.Max(0f, settings.simplificationTolerance));
            if (points.Count < 8)
                return Failure("Extraction produced too few points after simplification.");

            // The first point is appended again to close the path, which is why the message
            // subtracts one from the count.
            points.Add(points[0]);
            return new BeldeVioMeshPathExtractionResult(true,
                $"Recovered a closed centerline from two matching rail loops (components {selectedA}, {selectedB}; {points.Count - 1} samples).",
                new BeldeVioPathPoints(points.ToArray())) { RailA = railA.AsReadOnly(), RailB = railB.AsReadOnly() };
        }

        /// <summary>
        /// Turns one tube-shaped component into a loop of cross-section ring centers and a tube
        /// radius. Triangles are re-expressed in welded vertex indices, and a fresh component is
        /// built from the welded vertices that survive. Unique edges are then collected and grouped
        /// into rings, and the rings are walked in order around the single cycle they form.
        /// </summary>
        private static bool TryBuildRailLoop(BeldeVioMeshAnalysis mesh, BeldeVioMeshComponent component,
            out List<Vector3> loop, out float radius, out string error)
        {
            loop = null;
            radius = 0f;
            error = null;

            var connectedVertices = new HashSet<int>();
            var connectedTriangles = new List<int>(component.TriangleIndices.Length);
            for (int iterator = 0; iterator + 2 < component.TriangleIndices.Length; iterator += 3)
            {
                int a = mesh.WeldedVertexIndices[component.TriangleIndices[iterator]];
                int b = mesh.WeldedVertexIndices[component.TriangleIndices[iterator + 1]];
                int c = mesh.WeldedVertexIndices[component.TriangleIndices[iterator + 2]];
                // A triangle whose corners collapse onto fewer than three welded vertices has no
                // area and is dropped.
                if (a == b || b == c || c == a)
                    continue;

                connectedVertices.Add(a); connectedVertices.Add(b); connectedVertices.Add(c);
                connectedTriangles.Add(a); connectedTriangles.Add(b); connectedTriangles.Add(c);
            }

            int[] connectedIndices = new int[connectedVertices.Count];
            connectedVertices.CopyTo(connectedIndices);
            // Replacing the parameter keeps the rest of the method on welded indices only, so
            // vertices split at seams count once.
            component = new BeldeVioMeshComponent(component.Id, connectedIndices, connectedTriangles.ToArray(), mesh.Vertices);

            var edges = new HashSet<ulong>();
            var edgeLengths = new List<float>();
            for (int index = 0; index + 2 < component.TriangleIndices.Length; index += 3)
            {
                int a = component.TriangleIndices[index], b = component.TriangleIndices[index + 1], c = component.TriangleIndices[index + 2];
                AddEdge(a, b, mesh.Vertices, edges, edgeLengths);
                AddEdge(b, c, mesh.Vertices, edges, edgeLengths);
                AddEdge(c, a, mesh.Vertices, edges, edgeLengths);
            }

            // Sorted ascending so that the threshold search tries the shortest edge length first.
            edgeLengths.Sort();

            // The local-edge method is tried first; the threshold search runs only when it fails.
            if (!TryFindCrossSectionsByLocalEdges(mesh, component, edges, out Dictionary<int, List<int>> groups, out Dictionary<int, HashSet<int>> neighbors)
                && !TryFindCrossSectionGraph(mesh, component, edges, edgeLengths,
                out groups, out neighbors))
            {
                error = $"no consistent ring groups were found ({component.VertexCount} welded vertices, "
                    + $"{component.TriangleCount} triangles). Check Weld Tolerance: too small leaves imported seams "
                    + "disconnected; too large merges rail sections or nearby parts. Nonuniform cross-sections or "
                    + "unsupported topology can also cause this failure.";
                return false;
            }

            // The walk starts at the smallest ring root. At each ring it moves to the
            // smaller-numbered neighbour that is not the ring it came from, so the loop direction
            // is deterministic. It succeeds only by returning to the start after visiting every
            // ring; revisiting any other ring fails.
            int start = int.MaxValue;
            foreach (int root in groups.Keys)
                start = Mathf.Min(start, root);

            var orderedRoots = new List<int>(groups.Count);
            int previous = -1;
            int current = start;
            while (true)
            {
                if (orderedRoots.Contains(current))
                {
                    if (current == start && orderedRoots.Count == groups.Count)
                        break;
                    error = "cross-section graph has multiple cycles or does not cover the component.";
                    return false;
                }

                orderedRoots.Add(current);
                int next = -1;
                foreach (int candidate in neighbors[current])
                {
                    if (candidate != previous && (next < 0 || candidate < next))
                        next = candidate;
                }

                previous = current;
                current = next;
            }

            var radii = new List<float>(orderedRoots.Count);
            loop = new List<Vector3>(orderedRoots.Count);
            // Each ring contributes its centroid to the loop and its root-mean-square distance
            // from that centroid as a radius estimate.
            foreach (int root in orderedRoots)
            {
                Vector3 center = Vector3.zero;
                List<int> ring = groups[root];
                foreach (int vertex in ring)
                    center += mesh.Vertices[vertex];
                center /= ring.Count;
                loop.Add(center);

                float squaredRadius = 0f;
                foreach (int vertex in ring)
                    squaredRadius += (mesh.Vertices[vertex] - center).sqrMagnitude;
                radii.Add(Mathf.Sqrt(squaredRadius / ring.Count));
            }

            // The tube radius is the median ring radius, taking the upper middle value for an even
            // count: radii 1, 2, 3 and 4 give 3.
            radii.Sort();
            radius = radii[radii.Count / 2];
            return true;
        }

        /// <summary>
        /// Fallback ring finder. For each distinct edge length, shortest first, it joins the
        /// endpoints of every edge no longer than that length. TryBuildCrossSectionGraph then
        /// checks whether the resulting groups form a valid ring cycle. Among valid groupings, the
        /// one with the most rings wins. Cost grows with the number of distinct lengths times the
        /// number of edges.
        /// </summary>
        private static bool TryFindCrossSectionGraph(BeldeVioMeshAnalysis mesh, BeldeVioMeshComponent component, HashSet<ulong> edges,
            List<float> sortedEdgeLengths, out Dictionary<int, List<int>> bestGroups, out Dictionary<int, HashSet<int>> bestNeighbors)
        {
            bestGroups = null;
            bestNeighbors = null;

            int best = 0;
            float previous = -1f;
            foreach (float threshold in sortedEdgeLengths)
            {
                // Because the list is sorted, this skips runs of nearly equal lengths, so each
                // length is tried once.
                if (Mathf.Approximately(threshold, previous))
                    continue;
                previous = threshold;

                // A fresh forest is built for each threshold. It spans all mesh vertices, but only
                // the component's vertices are grouped later.
                var localParent = new int[mesh.VertexCount];
                for (int i = 0; i < localParent.Length; i++) localParent[i] = i;
                foreach (ulong key in edges)
                {
                    DecodeEdge(key, out int a, out int b);
                    if (Vector3.Distance(mesh.Vertices[a], mesh.Vertices[b]) <= threshold)
                        Union(localParent, a, b);
                }

                if (TryBuildCrossSectionGraph(mesh, component, edges, localParent, out Dictionary<int, List<int>> groups,
                    out Dictionary<int, HashSet<int>> neighbors) && groups.Count > best)
                {
                    best = groups.Count;
                    bestGroups = groups;
                    bestNeighbors = neighbors;
                }
            }

            // Fails when no threshold produced a valid cycle.
            return best > 0;
        }

        /// <summary>
        /// Primary ring finder. Each vertex keeps the edges to its two nearest neighbours, and an
        /// edge is joined only when both endpoints keep it. On a tube whose ring edges are shorter
        /// than the edges along it, these mutual pairs close each ring into its own cycle.
        /// </summary>
        private static bool TryFindCrossSectionsByLocalEdges(BeldeVioMeshAnalysis mesh, BeldeVioMeshComponent component,
            HashSet<ulong> edges, out Dictionary<int, List<int>> groups, out Dictionary<int, HashSet<int>> neighbors)
        {
            var adjacency = new List<int>[mesh.VertexCount];
            var paired = new HashSet<ulong>[mesh.VertexCount];
            foreach (int vertex in component.VertexIndices) adjacency[vertex] = new List<int>();
            foreach (ulong key in edges)
            {
                DecodeEdge(key, out int a, out int b);
                adjacency[a].Add(b);
                adjacency[b].Add(a);
            }

            foreach (int vertex in component.VertexIndices)
            {
                List<int> candidates = adjacency[vertex];
                // Every component vertex needs at least three edge neighbours. Its two nearest are
                // kept, and ties in distance have no guaranteed order.
                if (candidates == null || candidates.Count < 3)
                {
                    groups = null;
                    neighbors = null;
                    return false;
                }

                candidates.Sort((left, right) =>
                    (mesh.Vertices[left] - mesh.Vertices[vertex]).sqrMagnitude.CompareTo((mesh.Vertices[right] - mesh.Vertices[vertex]).sqrMagnitude));
                paired[vertex] = new HashSet<ulong> { EdgeKey(vertex, candidates[0]), EdgeKey(vertex, candidates[1]) };
            }

            var localParent = new int[mesh.VertexCount];
            for (int i = 0; i < localParent.Length; i++) localParent[i] = i;
            int pairedEdges = 0;
            foreach (ulong key in edges)
            {
                DecodeEdge(key, out int a, out int b);
                if (!paired[a].Contains(key) || !paired[b].Contains(key))
                    continue;

                Union(localParent, a, b);
                pairedEdges++;
            }

            // A closed ring of n vertices has n edges, so every ring can close only if the mutual
            // edges number at least the vertex count: 12 rings of 8 vertices need 96.
            if (pairedEdges < component.VertexCount)
            {
                groups = null;
                neighbors = null;
                return false;
            }

            return TryBuildCrossSectionGraph(mesh, component, edges, localParent, out groups, out neighbors);
        }

        /// <summary>
        /// Checks a grouping of the component's vertices taken from the given forest. There must be
        /// at least eight groups, all of one size of at least three vertices. Each group must touch
        /// exactly two others through mesh edges, and stepping from group to group must pass
        /// through all of them in one cycle. On success, groups maps each root to its vertices and
        /// neighbors maps each root to its two adjacent roots.
        /// </summary>
        private static bool TryBuildCrossSectionGraph(BeldeVioMeshAnalysis mesh, BeldeVioMeshComponent component, HashSet<ulong> edges,
            int[] parent, out Dictionary<int, List<int>> groups, out Dictionary<int, HashSet<int>> neighbors)
        {
            groups = new Dictionary<int, List<int>>();
            foreach (int vertex in component.VertexIndices)
            {
                int root = Find(parent, vertex);
                if (!groups.TryGetValue(root, out List<int> list))
                    groups.Add(root, list = new List<int>());
                list.Add(vertex);
            }

            if (groups.Count < 8)
            {
                neighbors = null;
                return false;
            }

            int ringSize = 0;
            foreach (List<int> group in groups.Values)
            {
                if (ringSize == 0)
                    ringSize = group.Count;
                else if (group.Count != ringSize)
                {
                    neighbors = null;
                    return false;
                }
            }

            if (ringSize < 3)
            {
                neighbors = null;
                return false;
            }

            neighbors = new Dictionary<int, HashSet<int>>();
            foreach (int root in groups.Keys)
                neighbors.Add(root, new HashSet<int>());
            foreach (ulong key in edges)
            {
                DecodeEdge(key, out int a, out int b);
                int rootA = Find(parent, a), rootB = Find(parent, b);
                if (rootA == rootB)
                    continue;
                neighbors[rootA].Add(rootB);
                neighbors[rootB].Add(rootA);
            }

            // Exactly two neighbour rings each means the rings can only form chains or cycles; any
            // branch or open end fails here.
            foreach (HashSet<int> group in neighbors.Values)
            {
                if (group.Count != 2)
                    return false;
            }

            int start = int.MaxValue;
            foreach (int root in groups.Keys)
                start = Mathf.Min(start, root);

            var visited = new HashSet<int>();
            int previous = -1;
            int current = start;
            // Takes whichever neighbour is not the previous ring and stops when a ring repeats. It
            // succeeds only if that ring is the start and every ring was seen, which rules out
            // several separate cycles.
            while (visited.Add(current))
            {
                int next = -1;
                foreach (int candidate in neighbors[current])
                {
                    if (candidate != previous)
                    {
                        next = candidate;
                        break;
                    }
                }
                previous = current;
                current = next;
            }

            return current == start && visited.Count == groups.Count;
        }

        /// <summary>
        /// Pairs the points of two loops and averages each pair into a centerline. Loops with
        /// different counts are resampled to eight times the larger count, clamped to 512..2048 (40
        /// and 44 points give 352, raised to 512), and handed to
        /// BeldeVioRailLoopAlignment.TryAlign. Equal counts are matched by trying every cyclic
        /// offset in both directions.
        /// </summary>
        private static bool TryAlignRailLoops(List<Vector3> railA, List<Vector3> railB, out List<Vector3> centerline, out string error)
        {
            centerline = null;
            error = null;
            if (railA.Count != railB.Count)
            {
                int extractedRingCount = Mathf.Clamp(Mathf.Max(railA.Count, railB.Count) * 8, 512, 2048);
                bool unequalAligned = BeldeVioRailLoopAlignment.TryAlign(ResampleClosed(railA, extractedRingCount),
                    ResampleClosed(railB, extractedRingCount), out centerline, out error);
                if (!unequalAligned)
                    error = $"Differently sampled rails ({railA.Count} and {railB.Count} rings): {error}";
                return unequalAligned;
            }

            int count = railA.Count;
            // Scores sample only every stride-th point to bound cost: 480 points give stride 5, so
            // each of the 960 offset and direction trials sums 96 squared distances.
            int stride = Mathf.Max(1, count / 96);
            float best = float.PositiveInfinity;
            int bestOffset = 0, bestDirection = 1;

            for (int direction = 0; direction < 2; direction++)
            {
                int step = direction == 0 ? 1 : -1;
                for (int offset = 0; offset < count; offset++)
                {
                    float score = 0f;
                    for (int index = 0; index < count; index += stride)
                    {
                        int other = Mod(offset + step * index, count);
                        score += (railA[index] - railB[other]).sqrMagnitude;
                    }

                    // Strict less-than keeps the first minimum, so ties favour the forward
                    // direction and the smallest offset.
                    if (score < best)
                    {
                        best = score;
                        bestOffset = offset;
                        bestDirection = step;
                    }
                }
            }

            centerline = new List<Vector3>(count);
            float totalSpacing = 0f, maximumSpacing = 0f;
            for (int index = 0; index < count; index++)
            {
                Vector3 a = railA[index];
                Vector3 b = railB[Mod(bestOffset + bestDirection * index, count)];
                float spacing = Vector3.Distance(a, b);
                totalSpacing += spacing;
                maximumSpacing = Mathf.Max(maximumSpacing, spacing);
                centerline.Add((a + b) * 0.5f);
            }

            float averageSpacing = totalSpacing / count;
            var centerlineBounds = new Bounds(centerline[0], Vector3.zero);
            foreach (Vector3 point in centerline)
                centerlineBounds.Encapsulate(point);
            float centerlineDiameter = centerlineBounds.size.magnitude;
            // Rejects coincident loops and loops too far apart: with a centerline diagonal of 50,
            // the average rail spacing must lie above 0.0001 and at most 10.
            if (averageSpacing <= 0.0001f || averageSpacing > centerlineDiameter * MaximumRailSpacingRatio)
            {
                centerline = null;
                error = "paired rail spacing is inconsistent with a two-rail track (centerline candidates are too far apart).";
                return false;
            }
            // No pair may be farther apart than 2.5 times the average spacing: with an average of
            // 1.2, any pair more than 3 apart rejects the alignment.
            if (maximumSpacing > averageSpacing * 2.5f)
            {
                centerline = null;
                error = "paired rail distance changes too much; cyclic correspondence is ambiguous.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Places count points at equal arc-length steps around the closed loop, including the
        /// segment from the last point back to the first. For a unit square with 8 samples, the
        /// perimeter is 4 and the target distances are 0, 0.5, ..., 3.5. Distance 0.5 is not among
        /// the cumulative lengths 0, 1, 2, 3, 4, so the complement of the insertion index minus one
        /// selects segment 0, and t = 0.5 gives the midpoint of the first side.
        /// </summary>
        private static List<Vector3> ResampleClosed(List<Vector3> points, int count)
        {
            float perimeter = GetClosedLength(points);
            var cumulative = new float[points.Count + 1];
            for (int i = 0; i < points.Count; i++)
                cumulative[i + 1] = cumulative[i] + Vector3.Distance(points[i], points[(i + 1) % points.Count]);

            var result = new List<Vector3>(count);
            for (int index = 0; index < count; index++)
            {
                float distance = perimeter * index / count;
                int segment = System.Array.BinarySearch(cumulative, distance);
                if (segment < 0)
                    segment = ~segment - 1;
                segment = Mathf.Clamp(segment, 0, points.Count - 1);
                float span = cumulative[segment + 1] - cumulative[segment];
                // Zero-length segments use t = 0 instead of dividing by zero.
                float t = span > 0f ? (distance - cumulative[segment]) / span : 0f;
                result.Add(Vector3.Lerp(points[segment], points[(segment + 1) % points.Count], t));
            }
            return result;
        }

        /// <summary>
        /// Runs one pass of a 1-2-1 weighted average with wrap-around and returns a new list of the
        /// same count. Repeated passes round off corners.
        /// </summary>
        private static List<Vector3> SmoothClosed(List<Vector3> points)
        {
            var result = new List<Vector3>(points.Count);
            for (int i = 0; i < points.Count; i++)
                result.Add((points[(i + points.Count - 1) % points.Count] + points[i] * 2f + points[(i + 1) % points.Count]) * 0.25f);
            return result;
        }

        /// <summary>
        /// Removes, in place, any point within tolerance of the segment between its current
        /// neighbours. Passes repeat until one removes nothing, and the list never drops below
        /// eight points. Each removal changes the neighbours of the next test, so the result
        /// depends on traversal order.
        /// </summary>
        private static void SimplifyClosed(List<Vector3> points, float tolerance)
        {
            if (tolerance <= 0f || points.Count <= 8) return;
            float sqrTolerance = tolerance * tolerance;
            bool removed = true;
            while (removed && points.Count > 8)
            {
                removed = false;
                for (int i = 0; i < points.Count && points.Count > 8; i++)
                {
                    Vector3 previous = points[(i + points.Count - 1) % points.Count];
                    Vector3 current = points[i];
                    Vector3 next = points[(i + 1) % points.Count];
                    if (DistanceToSegmentSquared(current, previous, next) <= sqrTolerance)
                    {
                        points.RemoveAt(i);
                        removed = true;
                        // Stepping back re-tests the point that shifted into this slot.
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Projects the point onto line ab and clamps the projection to the endpoints. A segment
        /// whose squared length is at most 1e-6 is treated as the single point a.
        /// </summary>
        private static float DistanceToSegmentSquared(Vector3 point, Vector3 a, Vector3 b)
        {
            Vector3 delta = b - a;
            float denominator = delta.sqrMagnitude;
            if (denominator <= 1e-06f)
                return (point - a).sqrMagnitude;
            float t = Mathf.Clamp01(Vector3.Dot(point - a, delta) / denominator);
            return (point - (a + delta * t)).sqrMagnitude;
        }

        /// <summary>
        /// Includes the closing segment from the last point back to the first.
        /// </summary>
        private static float GetClosedLength(List<Vector3> points)
        {
            float length = 0f;
            for (int index = 0; index < points.Count; index++)
                length += Vector3.Distance(points[index], points[(index + 1) % points.Count]);
            return length;
        }

        /// <summary>
        /// Ignores self-edges and edges already added, so lengths holds exactly one entry per
        /// unique undirected edge.
        /// </summary>
        private static void AddEdge(int a, int b, Vector3[] vertices, HashSet<ulong> edges, List<float> lengths)
        {
            if (a == b)
                return;
            ulong key = EdgeKey(a, b);
            if (!edges.Add(key))
                return;
            lengths.Add(Vector3.Distance(vertices[a], vertices[b]));
        }

        /// <summary>
        /// Builds an order-independent key with the smaller index in the upper 32 bits and the
        /// larger in the lower 32, so EdgeKey(5, 2) and EdgeKey(2, 5) both give (2 &lt;&lt; 32) |
        /// 5.
        /// </summary>
        private static ulong EdgeKey(int a, int b)
        {
            int low = Mathf.Min(a, b), high = Mathf.Max(a, b);
            return ((ulong)(uint)low << 32) | (uint)high;
        }

        /// <summary>
        /// Reverses EdgeKey; a always receives the smaller index.
        /// </summary>
        private static void DecodeEdge(ulong key, out int a, out int b)
        {
            a = (int)(key >> 32);
            b = (int)(key & 0xffffffffu);
        }

        /// <summary>
        /// Path-compressing find like the analyzer's; it rewrites the forest array it is given.
        /// </summary>
        private static int Find(int[] parent, int value)
        {
            int root = value;
            while (parent[root] != root)
                root = parent[root];
            while (parent[value] != value)
            {
                int next = parent[value];
                parent[value] = root;
                value = next;
            }
            return root;
        }

        /// <summary>
        /// Attaches b's root under a's root without balancing.
        /// </summary>
        private static void Union(int[] parent, int a, int b)
        {
            int rootA = Find(parent, a), rootB = Find(parent, b);
            if (rootA != rootB)
                parent[rootB] = rootA;
        }

        /// <summary>
        /// Returns a non-negative remainder for wrap-around indexing: Mod(-1, 10) is 9, whereas -1
        /// % 10 alone gives -1.
        /// </summary>
        private static int Mod(int value, int count)
        {
            return (value % count + count) % count;
        }

        /// <summary>
        /// Failures carry no path points and leave both rails null.
        /// </summary>
        private static BeldeVioMeshPathExtractionResult Failure(string message)
        {
            return new BeldeVioMeshPathExtractionResult(false, message, null);
        }
    }
}
