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
        // The pixels a texture holds (4 bytes each): those of a Texture2D, or those blitted into a render texture,
        // else black since nothing is drawn. The callback runs at once.
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex = 0, Action<AsyncGPUReadbackRequest> callback = null)
        {
            AsyncGPUReadbackRequest request;
            var pixels = src as Texture2D ?? (src as RenderTexture)?.pixels;
            if (src == null)
                request = new AsyncGPUReadbackRequest(Array.Empty<byte>(), 0, 0, true);
            else if (pixels != null && pixels.width == src.width && pixels.height == src.height)
                request = new AsyncGPUReadbackRequest(pixels.GetRawTextureData(), src.width, src.height, false);
            else
                request = new AsyncGPUReadbackRequest(new byte[src.width * src.height * 4], src.width, src.height, false);
            callback?.Invoke(request);
            return request;
        }
    }
}
