// Stand-in for UnityEngine's Mesh with its read-only MeshData, SubMeshDescriptor and MeshTopology: vertex and index storage only.
using System;
using System.Collections.Generic;
using Unity.Collections;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed partial class Mesh : Object
    {
        private Vector3[] m_Vertices = Array.Empty<Vector3>();
        private readonly List<(int[] indices, MeshTopology topology)> m_SubMeshes = new List<(int[], MeshTopology)>();

        public Vector3[] vertices
        {
            get => (Vector3[])m_Vertices.Clone();
            set => m_Vertices = (Vector3[])value.Clone();
        }

        /// <summary>Sets the mesh to one triangle submesh.</summary>
        public int[] triangles
        {
            get => m_SubMeshes.Count > 0 ? (int[])m_SubMeshes[0].indices.Clone() : Array.Empty<int>();
            // Indices are stored without checking them against the vertex count, unlike Unity,
            // which rejects triangles that reference out-of-range vertices and logs an error.
            set { m_SubMeshes.Clear(); m_SubMeshes.Add(((int[])value.Clone(), MeshTopology.Triangles)); }
        }

        public static MeshDataArray AcquireReadOnlyMeshData(Mesh mesh) => new MeshDataArray(mesh);

        public readonly struct MeshDataArray : IDisposable
        {
            private readonly Mesh m_Mesh;
            internal MeshDataArray(Mesh mesh) { m_Mesh = mesh; }
            /// <summary>
            /// The index is ignored, so any value yields the same mesh's data, unlike Unity, where
            /// only index 0 of a one-mesh array is valid.
            /// </summary>
            public MeshData this[int index] => new MeshData(m_Mesh);
            public void Dispose() { }
        }

        public readonly struct MeshData
        {
            private readonly Mesh m_Mesh;
            internal MeshData(Mesh mesh) { m_Mesh = mesh; }

            public int vertexCount => m_Mesh.m_Vertices.Length;
            public int subMeshCount => m_Mesh.m_SubMeshes.Count;

            public void GetVertices(NativeArray<Vector3> outVertices) => Array.Copy(m_Mesh.m_Vertices, outVertices.m_Buffer, outVertices.Length);

            public SubMeshDescriptor GetSubMesh(int index)
            {
                int start = 0;
                for (int i = 0; i < index; i++) start += m_Mesh.m_SubMeshes[i].indices.Length;
                var subMesh = m_Mesh.m_SubMeshes[index];
                return new SubMeshDescriptor(start, subMesh.indices.Length, subMesh.topology);
            }

            public void GetIndices(NativeArray<int> outIndices, int submesh)
                => Array.Copy(m_Mesh.m_SubMeshes[submesh].indices, outIndices.m_Buffer, outIndices.Length);
        }
    }
}

namespace UnityEngine.Rendering
{
    public struct SubMeshDescriptor
    {
        public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology = MeshTopology.Triangles)
        {
            this.indexStart = indexStart; this.indexCount = indexCount; this.topology = topology;
        }

        public int indexStart { get; set; }
        public int indexCount { get; set; }
        public MeshTopology topology { get; set; }
    }
}
