// Stand-in for HDRP's water: the WaterRendering volume override and the WaterSurface scene component.
namespace UnityEngine.Rendering.HighDefinition
{
    public enum WaterSurfaceType { OceanSeaLake, River, Pool }

    public class WaterRendering : VolumeComponent
    {
        public BoolParameter enable = new BoolParameter(false);
    }

    /// <summary>
    /// Only holds the values: nothing here simulates or renders water, unlike HDRP, where this
    /// component drives the water surface.
    /// </summary>
    public class WaterSurface : MonoBehaviour
    {
        public WaterSurfaceType surfaceType;
        public float timeMultiplier = 1f;
        public float largeWindSpeed;
        public float largeChaos;
        public float largeOrientationValue;
        public bool ripples;
        public float ripplesWindSpeed;
        public float ripplesChaos;
        public float ripplesOrientationValue;
        public float ripplesCurrentSpeedValue;
        public float smoothnessFadeStart;
        public float smoothnessFadeDistance;
        public Color refractionColor;
        public float maxRefractionDistance;
        public float absorptionDistance;
        public Color scatteringColor;
        public float ambientScattering;
        public float heightScattering;
        public float displacementScattering;
        public float directLightBodyScattering;
        public float maximumHeightOverride;
    }
}
