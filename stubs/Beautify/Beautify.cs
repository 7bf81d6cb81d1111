// Stand-in for Kronnect's Beautify HDRP volume override (BeautifyHDRP.Beautify): a volume component holding the
// settings the project drives (intensity, sharpen, daltonize, LUT and its intensity); it renders nothing.
using UnityEngine.Rendering;

namespace BeautifyHDRP
{
    public class Beautify : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(1f, 0f, 1f);
        public ClampedFloatParameter sharpen = new ClampedFloatParameter(2f, 0f, 25f);
        public ClampedFloatParameter daltonize = new ClampedFloatParameter(0.1f, 0f, 2f);
        public TextureParameter lut = new TextureParameter(null);
        public ClampedFloatParameter lutIntensity = new ClampedFloatParameter(1f, 0f, 1f);
    }
}
