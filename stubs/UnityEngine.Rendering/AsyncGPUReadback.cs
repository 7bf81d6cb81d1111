// Stand-in for Unity's UnityEngine.Rendering.AsyncGPUReadback: reads back a texture's pixels for a callback.
using System;
using Unity.Collections;

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        byte[] data;

        public bool done { get; private set; }
        public bool hasError { get; private set; }
        public int width { get; private set; }
        public int height { get; private set; }
        public int depth { get { return 1; } }
        public int layerCount { get { return 1; } }

        internal AsyncGPUReadbackRequest(byte[] data, int width, int height, bool hasError)
        {
            this.data = data;
            this.width = width;
            this.height = height;
            this.hasError = hasError;
            done = true;
        }

        public NativeArray<T> GetData<T>(int layer = 0) where T : struct
        {
            return NativeArray<T>.FromBytes(data);
        }
    }

    public static class AsyncGPUReadback
    {
        // Nothing is drawn here, so a render texture holds black pixels (4 bytes each); the callback runs at once.
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex = 0, Action<AsyncGPUReadbackRequest> callback = null)
        {
            var request = src == null
                ? new AsyncGPUReadbackRequest(Array.Empty<byte>(), 0, 0, true)
                : new AsyncGPUReadbackRequest(new byte[Math.Max(1, src.width >> mipIndex) * Math.Max(1, src.height >> mipIndex) * 4], Math.Max(1, src.width >> mipIndex), Math.Max(1, src.height >> mipIndex), false);
            callback?.Invoke(request);
            return request;
        }
    }
}
