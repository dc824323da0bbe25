// Stand-in for Unity.Collections' NativeArray<T>: a managed array behind the members the project calls.
using System;

namespace Unity.Collections
{
    public enum Allocator { Temp }

    public enum NativeArrayOptions { UninitializedMemory }

    public struct NativeArray<T> : IDisposable where T : struct
    {
        internal T[] m_Buffer;

        public NativeArray(int length, Allocator allocator, NativeArrayOptions options)
        {
            m_Buffer = new T[length];
        }

        public int Length => m_Buffer.Length;

        public T this[int index] => m_Buffer[index];

        public void Dispose() => m_Buffer = null;
    }
}
