// Stand-in for HDRP's post-processing volume overrides (Bloom, Exposure, Tonemapping...): they keep their parameters.
namespace UnityEngine.Rendering.HighDefinition
{
    public enum TonemappingMode { None, Neutral, ACES, Custom, External }
    public enum VignetteMode { Procedural, Masked }
    public enum ExposureMode { Fixed, Automatic, AutomaticHistogram, CurveMapping, UsePhysicalCamera }
    public enum MeteringMode { Average, Spot, CenterWeighted, MaskWeighted, ProceduralMask }
    public enum DepthOfFieldMode { Off, UsePhysicalCamera, Manual }
    public enum FocusDistanceMode { Camera, Manual }
    public enum DepthOfFieldResolution { Quarter, Half, Full }

    public class Bloom : VolumeComponent
    {
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(0, false);
        public MinFloatParameter threshold = new MinFloatParameter(0f, 0f);
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter scatter = new ClampedFloatParameter(0f, 0f, 1f);
        public ColorParameter tint = new ColorParameter(Color.white);
    }

    public class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }

    public class Exposure : VolumeComponent
    {
        public EnumParameter<ExposureMode> mode = new EnumParameter<ExposureMode>(ExposureMode.Fixed);
        public EnumParameter<MeteringMode> meteringMode = new EnumParameter<MeteringMode>(MeteringMode.Average);
        public FloatParameter fixedExposure = new FloatParameter(0f);
        public FloatParameter compensation = new FloatParameter(0f);
        public FloatParameter limitMin = new FloatParameter(0f);
        public FloatParameter limitMax = new FloatParameter(0f);
    }

    public class Tonemapping : VolumeComponent
    {
        public EnumParameter<TonemappingMode> mode = new EnumParameter<TonemappingMode>(TonemappingMode.None);
    }

    public class Vignette : VolumeComponent
    {
        public EnumParameter<VignetteMode> mode = new EnumParameter<VignetteMode>(VignetteMode.Procedural);
        public ColorParameter color = new ColorParameter(Color.black);
        public Vector2Parameter center = new Vector2Parameter(new Vector2(0.5f, 0.5f));
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter smoothness = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter roundness = new ClampedFloatParameter(0f, 0f, 1f);
        public BoolParameter rounded = new BoolParameter(false);
    }

    public class SplitToning : VolumeComponent
    {
        public ColorParameter shadows = new ColorParameter(Color.grey);
        public ColorParameter highlights = new ColorParameter(Color.grey);
        public ClampedFloatParameter balance = new ClampedFloatParameter(0f, -100f, 100f);
    }

    public class LensDistortion : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, -1f, 1f);
        public ClampedFloatParameter xMultiplier = new ClampedFloatParameter(1f, 0f, 1f);
        public ClampedFloatParameter yMultiplier = new ClampedFloatParameter(1f, 0f, 1f);
        public Vector2Parameter center = new Vector2Parameter(new Vector2(0.5f, 0.5f));
        public MinFloatParameter scale = new MinFloatParameter(1f, 0.01f);
    }

    /// <summary>
    /// HDRP's MotionBlur has intensity and velocity parameters, but this stub has none.
    /// </summary>
    public class MotionBlur : VolumeComponent
    {
    }

    public class DepthOfField : VolumeComponent
    {
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(0, false);
        public EnumParameter<DepthOfFieldMode> focusMode = new EnumParameter<DepthOfFieldMode>(DepthOfFieldMode.Off);
        public EnumParameter<FocusDistanceMode> focusDistanceMode = new EnumParameter<FocusDistanceMode>(FocusDistanceMode.Camera);
        public MinFloatParameter focusDistance = new MinFloatParameter(0.1f, 0.1f);
        public MinFloatParameter nearFocusStart = new MinFloatParameter(0f, 0f);
        public MinFloatParameter nearFocusEnd = new MinFloatParameter(0f, 0f);
        public MinFloatParameter farFocusStart = new MinFloatParameter(0f, 0f);
        public MinFloatParameter farFocusEnd = new MinFloatParameter(0f, 0f);

        // The quality-dependent settings, kept as set.
        public int nearSampleCount { get; set; }
        /// <summary>
        /// In this stub these properties keep whatever was set and ignore quality. In HDRP their
        /// getters read the pipeline asset's preset for the chosen quality level unless quality is
        /// custom.
        /// </summary>
        public float nearMaxBlur { get; set; }
        public int farSampleCount { get; set; }
        public float farMaxBlur { get; set; }
        public DepthOfFieldResolution resolution { get; set; }
        public bool highQualityFiltering { get; set; }
        public bool physicallyBased { get; set; }
    }
}
