// Stand-in for Unity's UnityEngine.Experimental.Rendering texture-creation names.
namespace UnityEngine.Experimental.Rendering
{
    [System.Flags]
    public enum TextureCreationFlags { None = 0, MipChain = 1 }
}
