// Stand-in for Unity's Unity.Collections.NativeArray<T>: a plain managed array behind Unity's API.
using System;
using System.Runtime.InteropServices;

namespace Unity.Collections
{
    public struct NativeArray<T> : IDisposable where T : struct
    {
        T[] items;

        internal static NativeArray<T> FromBytes(byte[] bytes)
        {
            return new NativeArray<T> { items = MemoryMarshal.Cast<byte, T>(bytes).ToArray() };
        }

        public T[] ToArray() { return items == null ? Array.Empty<T>() : (T[])items.Clone(); }
        public void Dispose() { items = null; }
    }
}
