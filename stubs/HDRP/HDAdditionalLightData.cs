// Stand-in for HDRP's HDAdditionalLightData: the HDRP settings of a light, kept beside its Light component.
namespace UnityEngine.Rendering.HighDefinition
{
    public enum HDLightType { Spot, Directional, Point, Area }
    public enum SpotLightShape { Cone, Pyramid, Box }
    public enum AreaLightShape { Rectangle, Tube, Disc }
    public enum ShadowUpdateMode { EveryFrame, OnEnable, OnDemand }

    public class BoolScalableSettingValue
    {
        public bool @override;
    }

    public class IntScalableSettingValue
    {
        public int @override;
    }

    public class HDAdditionalLightData : MonoBehaviour
    {
        float lightIntensity;
        Color lightColor = Color.white;
        float lightRange = 10f;
        HDLightType lightType = HDLightType.Point;

        Light unityLight { get { return GetComponent<Light>(); } }

        public float intensity
        {
            get { return unityLight != null ? unityLight.intensity : lightIntensity; }
            set { lightIntensity = value; if (unityLight != null) unityLight.intensity = value; }
        }

        public Color color
        {
            get { return unityLight != null ? unityLight.color : lightColor; }
            set { lightColor = value; if (unityLight != null) unityLight.color = value; }
        }

        public float range
        {
            get { return unityLight != null ? unityLight.range : lightRange; }
            set { lightRange = value; if (unityLight != null) unityLight.range = value; }
        }

        // Follows the Light component's type when there is one.
        public HDLightType type
        {
            get
            {
                if (unityLight == null) return lightType;
                switch (unityLight.type)
                {
                    case LightType.Spot: return HDLightType.Spot;
                    case LightType.Directional: return HDLightType.Directional;
                    case LightType.Point: return HDLightType.Point;
                    default: return HDLightType.Area;
                }
            }
            // This setter only stores the value, which the getter reads only when there is no
            // Light, whereas HDRP's setter changes the light itself.
            set { lightType = value; }
        }

        public SpotLightShape spotLightShape { get; set; }
        public AreaLightShape areaLightShape { get; set; }
        public float innerSpotPercent { get; set; }
        public float shapeWidth { get; set; } = 0.5f;
        public float shapeHeight { get; set; } = 0.5f;
        public float shapeRadius { get; set; }
        public bool affectSpecular { get; set; } = true;

        public ShadowUpdateMode shadowUpdateMode { get; set; }
        public float shadowNearPlane { get; set; } = 0.1f;
        public float shadowDimmer { get; set; } = 1f;
        public bool useRayTracedShadows { get; set; }
        public bool useScreenSpaceShadows { get; set; }
        public BoolScalableSettingValue useContactShadow { get; } = new BoolScalableSettingValue();
        public bool rayTraceContactShadow { get; set; }
        public IntScalableSettingValue shadowResolution { get; } = new IntScalableSettingValue();
        public Color shadowTint { get; set; } = Color.black;
        public bool penumbraTint { get; set; }

        public bool affectsVolumetric { get; set; } = true;
        public float volumetricDimmer { get; set; } = 1f;
        public float volumetricShadowDimmer { get; set; } = 1f;
        public float volumetricFadeDistance { get; set; }

        public void SetIntensity(float intensity) { this.intensity = intensity; }

        /// <summary>
        /// colorTemperature is ignored here, whereas HDRP also applies it when it is not -1.
        /// </summary>
        public void SetColor(Color color, float colorTemperature = -1f) { this.color = color; }

        public void EnableShadows(bool enabled)
        {
            if (unityLight != null) unityLight.shadows = enabled ? LightShadows.Soft : LightShadows.None;
        }
    }
}
