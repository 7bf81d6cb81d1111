// Stand-in for Unity's UnityEngine.Rendering volume parameters (SRP Core): typed values with an override flag.
using System;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Parameters only hold a value and an override flag; unlike SRP Core's, they have no Interp
    /// blending and no implicit conversion to their value type.
    /// </summary>
    public abstract class VolumeParameter
    {
        public virtual bool overrideState { get; set; }
    }

    public class VolumeParameter<T> : VolumeParameter
    {
        protected T m_Value;

        public virtual T value { get { return m_Value; } set { m_Value = value; } }

        public VolumeParameter() { }
        protected VolumeParameter(T value, bool overrideState)
        {
            m_Value = value;
            this.overrideState = overrideState;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        // Callers compare this text with enum names: it is the value's.
        public override string ToString() { return value == null ? "" : value.ToString(); }
    }

    public class BoolParameter : VolumeParameter<bool>
    {
        public BoolParameter(bool value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class IntParameter : VolumeParameter<int>
    {
        public IntParameter(int value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class ClampedIntParameter : IntParameter
    {
        public int min, max;
        /// <summary>
        /// Math.Clamp throws ArgumentException when min exceeds max, both here and in the value
        /// setter, whereas SRP Core's Mathf.Clamp returns a value instead of throwing.
        /// </summary>
        public ClampedIntParameter(int value, int min, int max, bool overrideState = false) : base(Math.Clamp(value, min, max), overrideState)
        {
            this.min = min;
            this.max = max;
        }
        public override int value { get { return m_Value; } set { m_Value = Math.Clamp(value, min, max); } }
    }

    public class MinIntParameter : IntParameter
    {
        public int min;
        public MinIntParameter(int value, int min, bool overrideState = false) : base(Math.Max(value, min), overrideState) { this.min = min; }
        public override int value { get { return m_Value; } set { m_Value = Math.Max(value, min); } }
    }

    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class ClampedFloatParameter : FloatParameter
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(Math.Clamp(value, min, max), overrideState)
        {
            this.min = min;
            this.max = max;
        }
        public override float value { get { return m_Value; } set { m_Value = Math.Clamp(value, min, max); } }
    }

    public class MinFloatParameter : FloatParameter
    {
        public float min;
        public MinFloatParameter(float value, float min, bool overrideState = false) : base(Math.Max(value, min), overrideState) { this.min = min; }
        public override float value { get { return m_Value; } set { m_Value = Math.Max(value, min); } }
    }

    public class Vector2Parameter : VolumeParameter<Vector2>
    {
        public Vector2Parameter(Vector2 value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class Vector3Parameter : VolumeParameter<Vector3>
    {
        public Vector3Parameter(Vector3 value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class ColorParameter : VolumeParameter<Color>
    {
        public ColorParameter(Color value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class TextureParameter : VolumeParameter<Texture>
    {
        public TextureParameter(Texture value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class LayerMaskParameter : VolumeParameter<LayerMask>
    {
        public LayerMaskParameter(LayerMask value, bool overrideState = false) : base(value, overrideState) { }
    }

    public class EnumParameter<T> : VolumeParameter<T> where T : Enum
    {
        public EnumParameter(T value, bool overrideState = false) : base(value, overrideState) { }
    }
}
