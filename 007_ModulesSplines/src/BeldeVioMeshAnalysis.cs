/*
 * Holds the results of a mesh analysis: overall counts, submesh topologies, the raw vertex and
 * triangle arrays, a weld mapping, and a list of components. Each component keeps its own vertex
 * and triangle index lists and an axis-aligned box around its vertices. Both constructors are
 * internal, so instances can only be created from the same assembly once welds and components have
 * been computed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Modules.Splines
{
    [Serializable]
    public sealed class BeldeVioMeshComponent
    {
        public int Id { get; }
        public int VertexCount { get; }
        public int TriangleCount { get; }
        public Bounds Bounds { get; }
        public int[] TriangleIndices { get; }
        public int[] VertexIndices { get; }

        internal BeldeVioMeshComponent(int id, int[] vertices, int[] triangles, Vector3[] positions)
        {
            Id = id; VertexIndices = vertices; TriangleIndices = triangles;
            // Triangle count assumes a flat list of three indices per triangle; a length not
            // divisible by three drops the remainder, so 10 indices give 3.
            VertexCount = vertices.Length; TriangleCount = triangles.Length / 3;
            // With no vertices, Bounds keeps its default value: a zero-sized box at the origin.
            if (vertices.Length == 0) return;
            // The box starts at the first referenced position with zero size and grows to cover
            // every vertex; the indices address the shared positions array.
            Bounds bounds = new Bounds(positions[vertices[0]], Vector3.zero);
            foreach (int vertex in vertices) bounds.Encapsulate(positions[vertex]);
            Bounds = bounds;
        }
    }

    public sealed class BeldeVioMeshAnalysis
    {
        public int VertexCount { get; }
        public int TriangleCount { get; }
        public int SubMeshCount { get; }
        public Bounds Bounds { get; }
        public int WeldedVertexCount { get; }
        public MeshTopology[] SubMeshTopologies { get; }
        public Vector3[] Vertices { get; }
        public int[] Triangles { get; }
        internal int[] WeldedVertexIndices { get; }
        public IReadOnlyList<BeldeVioMeshComponent> Components { get; }

        internal BeldeVioMeshAnalysis(Vector3[] vertices, int[] triangles, int subMeshCount,
            MeshTopology[] subMeshTopologies, int weldedVertexCount, int[] weldedVertexIndices,
            List<BeldeVioMeshComponent> components)
        {
            Vertices = vertices; Triangles = triangles; VertexCount = vertices.Length;
            TriangleCount = triangles.Length / 3; SubMeshCount = subMeshCount;
            SubMeshTopologies = subMeshTopologies; WeldedVertexCount = weldedVertexCount;
            WeldedVertexIndices = weldedVertexIndices; Components = components;
            // Same rule as the component: empty input leaves Bounds at its default.
            if (vertices.Length == 0) return;
            Bounds bounds = new Bounds(vertices[0], Vector3.zero);
            foreach (Vector3 vertex in vertices) bounds.Encapsulate(vertex);
            Bounds = bounds;
        }
    }
}
