// Stand-in for Unity's UnityEngine.Rendering.Denoising.DenoiserType (the denoisers path tracing may use).
namespace UnityEngine.Rendering.Denoising
{
    public enum DenoiserType { None, Optix, OpenImageDenoise }
}
