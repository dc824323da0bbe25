/*
 * Reads a Unity mesh's vertex positions and the indices of all its triangle submeshes, then groups
 * its vertices in two ways using union-find. Vertices within the weld tolerance of one another are
 * merged into welded vertices. Triangles that share original or welded vertices are merged into
 * connected components. Analyze copies the data out of native buffers, and BuildWeldedComponents
 * runs the welding through WeldNearbyVertices and then the connectivity unions. The results are
 * packaged into an analysis whose components are ordered largest first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Modules.Splines
{
    public sealed class BeldeVioMeshAnalyzer
    {
        /// <summary>
        /// Throws on a null mesh. A negative weldTolerance is treated as zero, which turns welding
        /// off. Data is read through a read-only mesh snapshot that the using declaration releases
        /// when the method returns, so the returned analysis holds only managed copies of positions
        /// and indices.
        /// </summary>
        public BeldeVioMeshAnalysis Analyze(Mesh mesh, float weldTolerance)
        {
            if (mesh == null)
                throw new System.ArgumentNullException(nameof(mesh));

            using Mesh.MeshDataArray dataArray = Mesh.AcquireReadOnlyMeshData(mesh);
            Mesh.MeshData data = dataArray[0];
            // The Temp-allocated native buffer is copied into a managed array below and disposed
            // in the finally block, even when reading throws.
            var source = new Unity.Collections.NativeArray<Vector3>(data.vertexCount, Unity.Collections.Allocator.Temp,
                Unity.Collections.NativeArrayOptions.UninitializedMemory);
            try
            {
                data.GetVertices(source);
                Vector3[] vertices = new Vector3[source.Length];
                for (int index = 0; index < source.Length; index++)
                    vertices[index] = source[index];
                // Indices of every triangle submesh are concatenated into one list, so the result
                // does not record which submesh a triangle came from. Submeshes with other
                // topologies contribute no triangles, but their topology is still recorded.
                var triangles = new List<int>();
                var topologies = new MeshTopology[data.subMeshCount];
                for (int submesh = 0; submesh < data.subMeshCount; submesh++)
                {
                    SubMeshDescriptor descriptor = data.GetSubMesh(submesh);
                    topologies[submesh] = descriptor.topology;
                    if (descriptor.topology != MeshTopology.Triangles)
                        continue;

                    var indices = new Unity.Collections.NativeArray<int>(descriptor.indexCount, Unity.Collections.Allocator.Temp,
                        Unity.Collections.NativeArrayOptions.UninitializedMemory);
                    try
                    {
                        data.GetIndices(indices, submesh);
                        for (int index = 0; index < indices.Length; index++)
                            triangles.Add(indices[index]);
                    }
                    finally
                    {
                        indices.Dispose();
                    }
                }

                int[] triangleIndices = triangles.ToArray();
                BuildWeldedComponents(vertices, triangleIndices, Mathf.Max(0f, weldTolerance),
                    out int weldedVertexCount, out int[] weldedVertexIndices, out List<BeldeVioMeshComponent> components);

                return new BeldeVioMeshAnalysis(vertices, triangleIndices, data.subMeshCount, topologies,
                    weldedVertexCount, weldedVertexIndices, components);
            }
            finally
            {
                source.Dispose();
            }
        }

        /// <summary>
        /// Keeps two union-find forests over vertex indices. The welded forest joins only vertices
        /// within tolerance of each other. The parent forest starts as a copy of it and also joins
        /// every triangle's corners, so a component is a set of triangles connected through shared
        /// or welded vertices. Vertices used by no triangle become components with no triangles.
        /// </summary>
        private static void BuildWeldedComponents(
            Vector3[] vertices, int[] triangles, float tolerance,
            out int weldedVertexCount, out int[] weldedVertexIndices,
            out List<BeldeVioMeshComponent> components)
        {
            var welded = new int[vertices.Length];
            var parent = new int[vertices.Length];
            for (int i = 0; i < parent.Length; i++)
                parent[i] = welded[i] = i;

            // With tolerance zero the welded forest stays the identity, so coincident vertices
            // still count as separate welded vertices.
            if (tolerance > 0f)
            {
                WeldNearbyVertices(vertices, welded, tolerance);
                // Copying after welding lets the connectivity forest inherit the welds before the
                // triangle unions are added.
                System.Array.Copy(welded, parent, parent.Length);
            }

            // Any trailing one or two indices that do not form a full triangle are ignored.
            for (int index = 0; index + 2 < triangles.Length; index += 3)
            {
                Union(parent, triangles[index], triangles[index + 1]);
                Union(parent, triangles[index], triangles[index + 2]);
            }

            var vertexGroups = new Dictionary<int, List<int>>();
            for (int vertex = 0; vertex < vertices.Length; vertex++)
            {
                int root = Find(parent, vertex);
                if (!vertexGroups.TryGetValue(root, out List<int> list))
                    vertexGroups.Add(root, list = new List<int>());
                list.Add(vertex);
            }

            // Each triangle is filed under the root of its first corner. After the unions above,
            // all three corners share that root.
            var triangleGroups = new Dictionary<int, List<int>>();
            for (int index = 0; index + 2 < triangles.Length; index += 3)
            {
                int root = Find(parent, triangles[index]);
                if (!triangleGroups.TryGetValue(root, out List<int> list))
                    triangleGroups.Add(root, list = new List<int>());
                list.Add(triangles[index]);
                list.Add(triangles[index + 1]);
                list.Add(triangles[index + 2]);
            }

            var weldedGroups = new HashSet<int>();
            weldedVertexIndices = new int[vertices.Length];
            for (int vertex = 0; vertex < vertices.Length; vertex++)
            {
                // Roots come from the proximity-only forest, so two vertices share a welded index
                // exactly when a chain of within-tolerance pairs links them. weldedVertexCount is
                // the number of distinct roots.
                weldedVertexIndices[vertex] = Find(welded, vertex);
                weldedGroups.Add(weldedVertexIndices[vertex]);
            }
            weldedVertexCount = weldedGroups.Count;

            var roots = new List<int>(vertexGroups.Keys);
            // Components are ordered by vertex count, largest first, and the position in that
            // order becomes the component id. List.Sort is not stable, so ties have no guaranteed
            // order.
            roots.Sort((a, b) => vertexGroups[b].Count.CompareTo(vertexGroups[a].Count));
            components = new List<BeldeVioMeshComponent>(roots.Count);
            for (int id = 0; id < roots.Count; id++)
            {
                int root = roots[id];
                // A component made only of vertices used by no triangle has no triangle group and
                // gets an empty index array.
                triangleGroups.TryGetValue(root, out List<int> groupTriangles);
                components.Add(new BeldeVioMeshComponent(id, vertexGroups[root].ToArray(), 
                    groupTriangles?.ToArray() ?? System.Array.Empty<int>(), vertices));
            }
        }

        /// <summary>
        /// Builds a spatial hash of cubes whose edge equals the tolerance. Any point within
        /// tolerance of another lies in the same cell or an adjacent one, so scanning the 27
        /// surrounding cells finds every earlier vertex in range. Each vertex is compared only with
        /// vertices already inserted, then inserted itself, so each pair is tested once. Welding is
        /// transitive: with tolerance 0.01, points at x = 0, 0.008 and 0.016 form one group
        /// although the outer two are 0.016 apart.
        /// </summary>
        private static void WeldNearbyVertices(Vector3[] vertices, int[] parent, float tolerance)
        {
            var cells = new Dictionary<Vector3Int, List<int>>();
            float sqrTolerance = tolerance * tolerance;
            for (int vertex = 0; vertex < vertices.Length; vertex++)
            {
                Vector3 point = vertices[vertex];
                Vector3Int cell = Cell(point, tolerance);
                for (int x = -1; x <= 1; x++)
                    for (int y = -1; y <= 1; y++)
                        for (int z = -1; z <= 1; z++)
                        {
                            var neighborCell = new Vector3Int(cell.x + x, cell.y + y, cell.z + z);
                            if (!cells.TryGetValue(neighborCell, out List<int> neighbors))
                                continue;

                            foreach (int other in neighbors)
                            {
                                if ((vertices[other] - point).sqrMagnitude <= sqrTolerance)
                                    Union(parent, vertex, other);
                            }
                        }

                if (!cells.TryGetValue(cell, out List<int> values))
                    cells.Add(cell, values = new List<int>());
                values.Add(vertex);
            }
        }

        /// <summary>
        /// Floors each coordinate divided by size, so with size 0.01 the point (0.015, -0.002, 0)
        /// falls in cell (1, -1, 0). Flooring keeps small negative coordinates out of the cell that
        /// holds small positive ones, so every cell has the same size.
        /// </summary>
        private static Vector3Int Cell(Vector3 point, float size)
            => new Vector3Int(Mathf.FloorToInt(point.x / size), Mathf.FloorToInt(point.y / size), Mathf.FloorToInt(point.z / size));

        /// <summary>
        /// Walks parent links to the root, then points every node on that path directly at the root
        /// so later lookups are shorter. It writes to the array, so it changes whichever forest it
        /// is given.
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
        /// Hangs b's root under a's root with no rank or size balancing. Calling it on two vertices
        /// already in one set changes nothing.
        /// </summary>
        private static void Union(int[] parent, int a, int b)
        {
            int rootA = Find(parent, a), rootB = Find(parent, b);
            if (rootA != rootB)
                parent[rootB] = rootA;
        }
    }
}
