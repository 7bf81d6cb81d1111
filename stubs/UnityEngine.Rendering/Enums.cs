// Stand-in for Unity's UnityEngine.Rendering enums used by renderers and lights.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
