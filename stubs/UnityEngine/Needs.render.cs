// Part of the UnityEngine stand-in: core members that the render helper's callers need (graphics formats, native arrays, shadow casting).
using Unity.Collections;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public partial class Texture2D
    {
        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags) : this(width, height) { }

        public void LoadRawTextureData(NativeArray<byte> data) { LoadRawTextureData(data.ToArray()); }
    }

    public partial class RenderTexture
    {
        public GraphicsFormat graphicsFormat { get; set; } = GraphicsFormat.R8G8B8A8_UNorm;
    }

    public static partial class ImageConversion
    {
        // The array holds 4 bytes a pixel, as Texture2D does.
        public static byte[] EncodeArrayToPNG(byte[] array, GraphicsFormat format, uint width, uint height, uint rowBytes = 0)
        {
            var texture = new Texture2D((int)width, (int)height);
            texture.LoadRawTextureData(array);
            return EncodeToPNG(texture);
        }
    }

    public partial class Renderer
    {
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
    }
}
