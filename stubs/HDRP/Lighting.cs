// Stand-in for HDRP's lighting, shadow, fog and ray-tracing volume overrides: they keep their parameters.
namespace UnityEngine.Rendering.HighDefinition
{
    public enum FogColorMode { ConstantColor, SkyColor }
    public enum FogDenoisingMode { None, Reprojection, Gaussian, Both }
    public enum FogControl { Balance, Manual }
    public enum RayTracingMode { Performance, Quality }
    public enum RayCastingMode { RayMarching, RayTracing, Mixed }
    public enum RayTracingFallbackHierachy { None, Sky, ReflectionProbes, ReflectionProbesAndSky }
    public enum RayMarchingFallbackHierarchy { None, Sky, ReflectionProbes, ReflectionProbesAndSky }
    public enum ScreenSpaceReflectionAlgorithm { Approximation, PBRAccumulation }
    public enum SkyImportanceSamplingMode { Automatic, On, Off }
    public enum HDDenoiserType { None, Optix, OpenImageDenoise }

    /// <summary>
    /// Parameters here start at zero, false or their minimum more often than HDRP's do, so anything
    /// that is never set reads these values rather than HDRP's defaults.
    /// </summary>
    public class Fog : VolumeComponent
    {
        public BoolParameter enabled = new BoolParameter(false);
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(0, false);
        public EnumParameter<FogColorMode> colorMode = new EnumParameter<FogColorMode>(FogColorMode.ConstantColor);
        public ColorParameter color = new ColorParameter(Color.grey);
        public ColorParameter tint = new ColorParameter(Color.white);
        /// <summary>
        /// maxFogDistance starts at 0 here, where HDRP starts it at 5000.
        /// </summary>
        public MinFloatParameter maxFogDistance = new MinFloatParameter(0f, 0f);
        public FloatParameter mipFogMaxMip = new FloatParameter(0f);
        public MinFloatParameter mipFogNear = new MinFloatParameter(0f, 0f);
        public MinFloatParameter mipFogFar = new MinFloatParameter(0f, 0f);
        public FloatParameter baseHeight = new FloatParameter(0f);
        public FloatParameter maximumHeight = new FloatParameter(0f);
        /// <summary>
        /// meanFreePath starts at its minimum of 1 here, where HDRP starts it at 400.
        /// </summary>
        public MinFloatParameter meanFreePath = new MinFloatParameter(1f, 1f);
        public BoolParameter enableVolumetricFog = new BoolParameter(false);
        public ColorParameter albedo = new ColorParameter(Color.white);
        public FloatParameter globalLightProbeDimmer = new FloatParameter(0f);
        public MinFloatParameter depthExtent = new MinFloatParameter(0.1f, 0.1f);
        public EnumParameter<FogDenoisingMode> denoisingMode = new EnumParameter<FogDenoisingMode>(FogDenoisingMode.None);
        public ClampedFloatParameter anisotropy = new ClampedFloatParameter(0f, -1f, 1f);
        public ClampedFloatParameter sliceDistributionUniformity = new ClampedFloatParameter(0f, 0f, 1f);
        public BoolParameter directionalLightsOnly = new BoolParameter(false);
        public FloatParameter m_ResolutionDepthRatio = new FloatParameter(0f);
        public FloatParameter screenResolutionPercentage = new FloatParameter(0f);
        public IntParameter volumeSliceCount = new IntParameter(0);

        public FogControl fogControlMode { get; set; }
        public float volumetricFogBudget { get; set; }
    }

    public class ContactShadows : VolumeComponent
    {
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(0, false);
        public BoolParameter enable = new BoolParameter(false);
        /// <summary>
        /// Length and opacity start at 0 here, where HDRP starts them at 0.15 and 1, so contact
        /// shadows that are enabled but not tuned have no visible effect.
        /// </summary>
        public ClampedFloatParameter length = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter opacity = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter distanceScaleFactor = new ClampedFloatParameter(0f, 0f, 1f);
        public MinFloatParameter maxDistance = new MinFloatParameter(0f, 0f);
        public MinFloatParameter minDistance = new MinFloatParameter(0f, 0f);
        public MinFloatParameter fadeDistance = new MinFloatParameter(0f, 0f);
        public MinFloatParameter fadeInDistance = new MinFloatParameter(0f, 0f);
        public ClampedFloatParameter rayBias = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter thicknessScale = new ClampedFloatParameter(0f, 0f, 1f);

        public int sampleCount { get; set; }
    }

    public class MicroShadowing : VolumeComponent
    {
        public BoolParameter enable = new BoolParameter(false);
        public ClampedFloatParameter opacity = new ClampedFloatParameter(0f, 0f, 1f);
    }

    /// <summary>
    /// This class has none of HDRP's shadow parameters, such as maxShadowDistance.
    /// </summary>
    public class HDShadowSettings : VolumeComponent
    {
    }

    public class IndirectLightingController : VolumeComponent
    {
        public MinFloatParameter indirectDiffuseLightingMultiplier = new MinFloatParameter(1f, 0f);
        public MinFloatParameter reflectionLightingMultiplier = new MinFloatParameter(1f, 0f);
        public MinFloatParameter reflectionProbeIntensityMultiplier = new MinFloatParameter(1f, 0f);
    }

    public class LightCluster : VolumeComponent
    {
        /// <summary>
        /// The cluster range starts at 1 here, where HDRP starts it at 10.
        /// </summary>
        public MinFloatParameter cameraClusterRange = new MinFloatParameter(1f, 0.001f);
    }

    public class GlobalIllumination : VolumeComponent
    {
        /// <summary>
        /// In HDRP, unless quality is set to custom, the quality-dependent properties below return
        /// values from the chosen quality level. Here quality has no effect on them.
        /// </summary>
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(0, false);
        public BoolParameter enable = new BoolParameter(false);
        public EnumParameter<RayCastingMode> tracing = new EnumParameter<RayCastingMode>(RayCastingMode.RayMarching);
        public BoolParameter fullResolutionSS = new BoolParameter(false);
        public ClampedFloatParameter depthBufferThickness = new ClampedFloatParameter(0f, 0f, 0.5f);
        public EnumParameter<RayMarchingFallbackHierarchy> rayMiss = new EnumParameter<RayMarchingFallbackHierarchy>(RayMarchingFallbackHierarchy.None);
        public ClampedIntParameter textureLodBias = new ClampedIntParameter(0, 0, 7);
        public EnumParameter<RayMarchingFallbackHierarchy> lastBounceFallbackHierarchy = new EnumParameter<RayMarchingFallbackHierarchy>(RayMarchingFallbackHierarchy.None);
        public EnumParameter<RayTracingMode> mode = new EnumParameter<RayTracingMode>(RayTracingMode.Performance);
        public IntParameter sampleCount = new IntParameter(0);
        public IntParameter bounceCount = new IntParameter(0);
        public BoolParameter receiverMotionRejection = new BoolParameter(false);

        // The quality-dependent settings, kept as set.
        public int maxRaySteps { get; set; }
        public int maxMixedRaySteps { get; set; }
        public bool denoiseSS { get; set; }
        public bool halfResolutionDenoiserSS { get; set; }
        public float denoiserRadiusSS { get; set; }
        public bool secondDenoiserPassSS { get; set; }
        public float rayLength { get; set; }
        public float clampValue { get; set; }
        public bool fullResolution { get; set; }
        public bool denoise { get; set; }
        public bool halfResolutionDenoiser { get; set; }
        public float denoiserRadius { get; set; }
        public bool secondDenoiserPass { get; set; }
    }

    public class ScreenSpaceAmbientOcclusion : VolumeComponent
    {
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(0, false);
        public BoolParameter rayTracing = new BoolParameter(false);
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 4f);
        public ClampedFloatParameter directLightingStrength = new ClampedFloatParameter(0f, 0f, 1f);
        /// <summary>
        /// The radius starts at its minimum of 0.25 here, where HDRP starts it at 2.
        /// </summary>
        public ClampedFloatParameter radius = new ClampedFloatParameter(0.25f, 0.25f, 5f);
        public LayerMaskParameter layerMask = new LayerMaskParameter(default(LayerMask));
        public BoolParameter temporalAccumulation = new BoolParameter(false);
        public ClampedFloatParameter ghostingReduction = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter blurSharpness = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter spatialBilateralAggressiveness = new ClampedFloatParameter(0f, 0f, 1f);

        // The quality-dependent settings, kept as set.
        public int stepCount { get; set; }
        public bool fullResolution { get; set; }
        public int maximumRadiusInPixels { get; set; }
        public bool bilateralUpsample { get; set; }
        public int directionCount { get; set; }
        public float rayLength { get; set; }
        public int sampleCount { get; set; }
        public bool denoise { get; set; }
        public float denoiserRadius { get; set; }
    }

    public class ScreenSpaceReflection : VolumeComponent
    {
        public ScalableSettingLevelParameter quality = new ScalableSettingLevelParameter(0, false);
        public BoolParameter enabled = new BoolParameter(false);
        public BoolParameter enabledTransparent = new BoolParameter(false);
        public EnumParameter<RayCastingMode> tracing = new EnumParameter<RayCastingMode>(RayCastingMode.RayMarching);
        public EnumParameter<ScreenSpaceReflectionAlgorithm> usedAlgorithm = new EnumParameter<ScreenSpaceReflectionAlgorithm>(ScreenSpaceReflectionAlgorithm.Approximation);
        public BoolParameter reflectSky = new BoolParameter(false);
        public ClampedFloatParameter depthBufferThickness = new ClampedFloatParameter(0.001f, 0.001f, 1f);
        public ClampedFloatParameter screenFadeDistance = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter accumulationFactor = new ClampedFloatParameter(0f, 0f, 1f);
        public EnumParameter<RayTracingFallbackHierachy> rayMiss = new EnumParameter<RayTracingFallbackHierachy>(RayTracingFallbackHierachy.None);
        public EnumParameter<RayTracingFallbackHierachy> lastBounceFallbackHierarchy = new EnumParameter<RayTracingFallbackHierachy>(RayTracingFallbackHierachy.None);
        public ClampedIntParameter textureLodBias = new ClampedIntParameter(0, 0, 7);
        public EnumParameter<RayTracingMode> mode = new EnumParameter<RayTracingMode>(RayTracingMode.Performance);
        public IntParameter sampleCount = new IntParameter(0);
        public IntParameter bounceCount = new IntParameter(0);

        // The quality-dependent settings, kept as set.
        public float minSmoothness { get; set; }
        public float smoothnessFadeStart { get; set; }
        public int rayMaxIterations { get; set; }
        public int rayMaxIterationsRT { get; set; }
        public float rayLength { get; set; }
        public float clampValue { get; set; }
        public bool fullResolution { get; set; }
        public bool denoise { get; set; }
        public int denoiserRadius { get; set; }
    }

    public class ScreenSpaceRefraction : VolumeComponent
    {
        public ClampedFloatParameter screenFadeDistance = new ClampedFloatParameter(0.0001f, 0.0001f, 1f);
    }

    public class PathTracing : VolumeComponent
    {
        public BoolParameter enable = new BoolParameter(false);
        /// <summary>
        /// HDRP starts these at 256 samples, depths 1 to 4 and a maximum intensity of 10, and
        /// clamps them. Here they are plain parameters that start at 0.
        /// </summary>
        public IntParameter maximumSamples = new IntParameter(0);
        public IntParameter minimumDepth = new IntParameter(0);
        public IntParameter maximumDepth = new IntParameter(0);
        public FloatParameter maximumIntensity = new FloatParameter(0f);
        public EnumParameter<SkyImportanceSamplingMode> skyImportanceSampling = new EnumParameter<SkyImportanceSamplingMode>(SkyImportanceSamplingMode.Automatic);
        public EnumParameter<HDDenoiserType> denoising = new EnumParameter<HDDenoiserType>(HDDenoiserType.None);
        public BoolParameter useAOVs = new BoolParameter(false);
        public BoolParameter temporal = new BoolParameter(false);
    }

    public class RecursiveRendering : VolumeComponent
    {
        public BoolParameter enable = new BoolParameter(false);
        public IntParameter maxDepth = new IntParameter(0);
        public MinFloatParameter rayLength = new MinFloatParameter(0f, 0f);
        public ClampedFloatParameter minSmoothness = new ClampedFloatParameter(0f, 0f, 1f);
        public EnumParameter<RayTracingFallbackHierachy> rayMiss = new EnumParameter<RayTracingFallbackHierachy>(RayTracingFallbackHierachy.None);
        public EnumParameter<RayTracingFallbackHierachy> lastBounce = new EnumParameter<RayTracingFallbackHierachy>(RayTracingFallbackHierachy.None);
    }
}
