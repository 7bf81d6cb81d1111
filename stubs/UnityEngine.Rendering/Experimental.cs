// Stand-in for Unity's UnityEngine.Experimental.Rendering texture format and creation names.
namespace UnityEngine.Experimental.Rendering
{
    public enum GraphicsFormat { None, R8G8B8A8_UNorm, R8G8B8A8_SRGB, B8G8R8A8_UNorm, B8G8R8A8_SRGB, R16G16B16A16_SFloat, R32G32B32A32_SFloat }

    [System.Flags]
    public enum TextureCreationFlags { None = 0, MipChain = 1 }
}
