// Stand-in for HDRP's sky and cloud volume overrides (HDRI, gradient, physically based sky, clouds): they keep their parameters.
namespace UnityEngine.Rendering.HighDefinition
{
    public enum SkyIntensityMode { Exposure, Multiplier, Lux }
    public enum EnvironmentUpdateMode { OnChanged, OnDemand, Realtime }
    public enum SkyAmbientMode { Static, Dynamic }
    public enum SkyType { HDRI = 1, Procedural = 2, Gradient = 3, PhysicallyBased = 4 }
    public enum BackplateType { Disc, Rectangle, Ellipse, Infinite }
    public enum PhysicallyBasedSkyModel { EarthSimple, EarthAdvanced, Custom }
    public enum CloudMapMode { Single, Double }
    public enum CloudResolution { CloudResolution256x128, CloudResolution512x256, CloudResolution1024x512, CloudResolution2048x1024, CloudResolution4096x2048, CloudResolution8192x4096 }
    public enum CloudShadowsResolution { VeryLow, Low, Medium, High, VeryHigh }
    public enum CloudDistortionMode { None, Procedural, Flowmap }

    // What every sky shares: intensity, rotation and update settings.
    public abstract class SkySettings : VolumeComponent
    {
        /// <summary>
        /// A plain FloatParameter here, so any angle is kept, while HDRP clamps rotation to the
        /// 0–360 range.
        /// </summary>
        public FloatParameter rotation = new FloatParameter(0f);
        public EnumParameter<SkyIntensityMode> skyIntensityMode = new EnumParameter<SkyIntensityMode>(SkyIntensityMode.Exposure);
        public FloatParameter exposure = new FloatParameter(0f);
        public MinFloatParameter multiplier = new MinFloatParameter(1f, 0f);
        public MinFloatParameter desiredLuxValue = new MinFloatParameter(0f, 0f);
        public EnumParameter<EnvironmentUpdateMode> updateMode = new EnumParameter<EnvironmentUpdateMode>(EnvironmentUpdateMode.OnChanged);
        public MinFloatParameter updatePeriod = new MinFloatParameter(0f, 0f);
    }

    public class HDRISky : SkySettings
    {
        public enum DistortionMode { None, Procedural, Flowmap }

        /// <summary>
        /// A TextureParameter here, so any texture is accepted, while HDRP's hdriSky is a
        /// CubemapParameter.
        /// </summary>
        public TextureParameter hdriSky = new TextureParameter(null);
        public EnumParameter<DistortionMode> distortionMode = new EnumParameter<DistortionMode>(DistortionMode.None);
        public BoolParameter enableBackplate = new BoolParameter(false);
        public EnumParameter<BackplateType> backplateType = new EnumParameter<BackplateType>(BackplateType.Disc);
        public FloatParameter groundLevel = new FloatParameter(0f);
        public Vector2Parameter scale = new Vector2Parameter(Vector2.one);
        public MinFloatParameter projectionDistance = new MinFloatParameter(0f, 0f);
        public FloatParameter plateRotation = new FloatParameter(0f);
        public FloatParameter plateTexRotation = new FloatParameter(0f);
        public Vector2Parameter plateTexOffset = new Vector2Parameter(Vector2.zero);
        public FloatParameter blendAmount = new FloatParameter(0f);
        public ColorParameter shadowTint = new ColorParameter(Color.grey);
        public BoolParameter pointLightShadow = new BoolParameter(false);
        public BoolParameter dirLightShadow = new BoolParameter(false);
        public BoolParameter rectLightShadow = new BoolParameter(false);
    }

    public class GradientSky : SkySettings
    {
        public ColorParameter top = new ColorParameter(Color.blue);
        public ColorParameter middle = new ColorParameter(Color.blue);
        public ColorParameter bottom = new ColorParameter(Color.blue);
        public FloatParameter gradientDiffusion = new FloatParameter(1f);
    }

    public class PhysicallyBasedSky : SkySettings
    {
        public EnumParameter<PhysicallyBasedSkyModel> type = new EnumParameter<PhysicallyBasedSkyModel>(PhysicallyBasedSkyModel.EarthSimple);
        public BoolParameter sphericalMode = new BoolParameter(true);
        public FloatParameter seaLevel = new FloatParameter(0f);
        /// <summary>
        /// HDRP defaults this to Earth's radius in metres, but here it is 1. Most other fields
        /// below also start at 0 or 1 rather than at HDRP's Earth presets.
        /// </summary>
        public MinFloatParameter planetaryRadius = new MinFloatParameter(1f, 0f);
        public Vector3Parameter planetCenterPosition = new Vector3Parameter(Vector3.zero);
        public Vector3Parameter planetRotation = new Vector3Parameter(Vector3.zero);
        public TextureParameter groundColorTexture = new TextureParameter(null);
        public ColorParameter groundTint = new ColorParameter(Color.grey);
        public TextureParameter groundEmissionTexture = new TextureParameter(null);
        public MinFloatParameter groundEmissionMultiplier = new MinFloatParameter(0f, 0f);
        public Vector3Parameter spaceRotation = new Vector3Parameter(Vector3.zero);
        public TextureParameter spaceEmissionTexture = new TextureParameter(null);
        public MinFloatParameter spaceEmissionMultiplier = new MinFloatParameter(0f, 0f);
        public MinFloatParameter airMaximumAltitude = new MinFloatParameter(0f, 0f);
        public ClampedFloatParameter airDensityR = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter airDensityG = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter airDensityB = new ClampedFloatParameter(0f, 0f, 1f);
        public ColorParameter airTint = new ColorParameter(Color.white);
        public ClampedFloatParameter aerosolDensity = new ClampedFloatParameter(0f, 0f, 1f);
        public ColorParameter aerosolTint = new ColorParameter(Color.white);
        public ClampedFloatParameter aerosolAnisotropy = new ClampedFloatParameter(0f, -1f, 1f);
        public MinFloatParameter aerosolMaximumAltitude = new MinFloatParameter(0f, 0f);
        public ClampedFloatParameter colorSaturation = new ClampedFloatParameter(1f, 0f, 1f);
        public ClampedFloatParameter alphaSaturation = new ClampedFloatParameter(1f, 0f, 1f);
        public ClampedFloatParameter alphaMultiplier = new ClampedFloatParameter(1f, 0f, 1f);
        public ColorParameter horizonTint = new ColorParameter(Color.white);
        public ColorParameter zenithTint = new ColorParameter(Color.white);
        public FloatParameter horizonZenithShift = new FloatParameter(0f);
        /// <summary>
        /// A plain IntParameter here with no bounds, while HDRP clamps the bounce count to a small
        /// positive range.
        /// </summary>
        public IntParameter numberOfBounces = new IntParameter(1);
    }

    public class VisualEnvironment : VolumeComponent
    {
        public IntParameter skyType = new IntParameter(0);
        public IntParameter cloudType = new IntParameter(0);
        public EnumParameter<SkyAmbientMode> skyAmbientMode = new EnumParameter<SkyAmbientMode>(SkyAmbientMode.Static);
        public FloatParameter windOrientation = new FloatParameter(0f);
        public FloatParameter windSpeed = new FloatParameter(0f);
    }

    public class CloudLayer : VolumeComponent
    {
        // One of the two layers of clouds.
        public class CloudMap
        {
            public TextureParameter cloudMap = new TextureParameter(null);
            public ClampedFloatParameter opacityR = new ClampedFloatParameter(1f, 0f, 1f);
            public ClampedFloatParameter opacityG = new ClampedFloatParameter(0f, 0f, 1f);
            public ClampedFloatParameter opacityB = new ClampedFloatParameter(0f, 0f, 1f);
            public ClampedFloatParameter opacityA = new ClampedFloatParameter(0f, 0f, 1f);
            public FloatParameter rotation = new FloatParameter(0f);
            public ColorParameter tint = new ColorParameter(Color.white);
            public FloatParameter exposure = new FloatParameter(0f);
            public EnumParameter<CloudDistortionMode> distortionMode = new EnumParameter<CloudDistortionMode>(CloudDistortionMode.None);
            /// <summary>
            /// Plain WindParameter fields here, while HDRP types scrollOrientation as
            /// WindOrientationParameter and scrollSpeed as WindSpeedParameter.
            /// </summary>
            public WindParameter scrollOrientation = new WindParameter();
            public WindParameter scrollSpeed = new WindParameter();
            public TextureParameter flowmap = new TextureParameter(null);
            public BoolParameter lighting = new BoolParameter(false);
            public IntParameter steps = new IntParameter(0);
            public MinFloatParameter thickness = new MinFloatParameter(0f, 0f);
            public BoolParameter castShadows = new BoolParameter(false);
        }

        public ClampedFloatParameter opacity = new ClampedFloatParameter(1f, 0f, 1f);
        public BoolParameter upperHemisphereOnly = new BoolParameter(true);
        public EnumParameter<CloudMapMode> layers = new EnumParameter<CloudMapMode>(CloudMapMode.Single);
        public EnumParameter<CloudResolution> resolution = new EnumParameter<CloudResolution>(CloudResolution.CloudResolution256x128);
        public MinFloatParameter shadowMultiplier = new MinFloatParameter(1f, 0f);
        public ColorParameter shadowTint = new ColorParameter(Color.black);
        public EnumParameter<CloudShadowsResolution> shadowResolution = new EnumParameter<CloudShadowsResolution>(CloudShadowsResolution.VeryLow);
        public MinFloatParameter shadowSize = new MinFloatParameter(0f, 0f);
        public CloudMap layerA = new CloudMap();
        public CloudMap layerB = new CloudMap();
    }

    public class VolumetricClouds : VolumeComponent
    {
        public enum CloudControl { Simple, Advanced, Manual }
        public enum CloudShadowResolution { VeryLow, Low, Medium, High, Ultra }
        public enum CloudFadeInMode { Automatic, Manual }

        public BoolParameter enable = new BoolParameter(false);
        public BoolParameter localClouds = new BoolParameter(false);
        public EnumParameter<CloudControl> cloudControl = new EnumParameter<CloudControl>(CloudControl.Simple);
        /// <summary>
        /// Nearly every default in this class is 0, while HDRP starts from non-zero presets such as
        /// its density multiplier and bottom altitude. A profile that overrides only enable
        /// therefore reads zeros here.
        /// </summary>
        public ClampedFloatParameter densityMultiplier = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter shapeFactor = new ClampedFloatParameter(0f, 0f, 1f);
        public MinFloatParameter shapeScale = new MinFloatParameter(0f, 0f);
        public Vector3Parameter shapeOffset = new Vector3Parameter(Vector3.zero);
        public ClampedFloatParameter erosionFactor = new ClampedFloatParameter(0f, 0f, 1f);
        public MinFloatParameter erosionScale = new MinFloatParameter(0f, 0f);
        public ClampedFloatParameter earthCurvature = new ClampedFloatParameter(0f, 0f, 1f);
        public MinFloatParameter bottomAltitude = new MinFloatParameter(0f, 0f);
        public MinFloatParameter altitudeRange = new MinFloatParameter(0f, 0f);
        /// <summary>
        /// HDRP types these as WindSpeedParameter and WindOrientationParameter, but here both are
        /// the plain WindParameter.
        /// </summary>
        public WindParameter globalWindSpeed = new WindParameter();
        public WindParameter orientation = new WindParameter();
        public ClampedFloatParameter shapeSpeedMultiplier = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter erosionSpeedMultiplier = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter altitudeDistortion = new ClampedFloatParameter(0f, 0f, 1f);
        public FloatParameter verticalShapeWindSpeed = new FloatParameter(0f);
        public FloatParameter verticalErosionWindSpeed = new FloatParameter(0f);
        public ClampedFloatParameter ambientLightProbeDimmer = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter sunLightDimmer = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter erosionOcclusion = new ClampedFloatParameter(0f, 0f, 1f);
        public ColorParameter scatteringTint = new ColorParameter(Color.black);
        public ClampedFloatParameter powderEffectIntensity = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter multiScattering = new ClampedFloatParameter(0f, 0f, 1f);
        public BoolParameter shadows = new BoolParameter(false);
        public EnumParameter<CloudShadowResolution> shadowResolution = new EnumParameter<CloudShadowResolution>(CloudShadowResolution.VeryLow);
        public ClampedFloatParameter shadowOpacity = new ClampedFloatParameter(0f, 0f, 1f);
        public MinFloatParameter shadowDistance = new MinFloatParameter(0f, 0f);
        public FloatParameter shadowPlaneHeightOffset = new FloatParameter(0f);
        public ClampedFloatParameter shadowOpacityFallback = new ClampedFloatParameter(0f, 0f, 1f);
        public ClampedFloatParameter temporalAccumulationFactor = new ClampedFloatParameter(0f, 0f, 1f);
        public BoolParameter ghostingReduction = new BoolParameter(false);
        public ClampedFloatParameter perceptualBlending = new ClampedFloatParameter(0f, 0f, 1f);
        /// <summary>
        /// Step counts start at 0 with only a lower bound here, while HDRP clamps both to positive
        /// ranges with non-zero defaults.
        /// </summary>
        public MinIntParameter numPrimarySteps = new MinIntParameter(0, 0);
        public MinIntParameter numLightSteps = new MinIntParameter(0, 0);
        public EnumParameter<CloudFadeInMode> fadeInMode = new EnumParameter<CloudFadeInMode>(CloudFadeInMode.Automatic);
    }
}
