// Stand-in for HDRP's (UnityEngine.Rendering.HighDefinition) volume parameter types: quality levels and wind.
namespace UnityEngine.Rendering.HighDefinition
{
    // A quality level (Low, Medium, High) or Custom, when the override's own values apply.
    public class ScalableSettingLevelParameter : IntParameter
    {
        public enum Level { Low, Medium, High, Custom }

        public const int LevelCount = 3;

        public ScalableSettingLevelParameter(int level, bool useOverride, bool overrideState = false)
            : base(useOverride ? LevelCount : level, overrideState) { }

        public (int level, bool useOverride) levelAndOverride
        {
            get { return value == LevelCount ? (0, true) : (value, false); }
            set { this.value = value.useOverride ? LevelCount : value.level; }
        }
    }

    /// <summary>
    /// Concrete here, while HDRP's WindParameter is abstract and is used through
    /// WindOrientationParameter and WindSpeedParameter, which this stub lacks.
    /// </summary>
    public class WindParameter : VolumeParameter<WindParameter.WindParamaterValue>
    {
        public enum WindOverrideMode { Custom, Global, Additive, Multiply }

        public struct WindParamaterValue
        {
            public WindOverrideMode mode;
            public float customValue;
            public float additiveValue;
            public float multiplyValue;
        }

        public WindParameter(float value = 0f, WindOverrideMode mode = WindOverrideMode.Global, bool overrideState = false)
            : base(new WindParamaterValue { mode = mode, customValue = value, multiplyValue = 1f }, overrideState) { }
    }
}
