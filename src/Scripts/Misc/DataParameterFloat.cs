/*
 * Holds a float parameter with a range, a default and a slider flag. The Value setter raises
 * ValueChanged only when the new value differs. It stores the value without checking MinValue or
 * MaxValue, which are kept beside it. Constructors that take no range set the widest float range.
 */
namespace TalteTix
{
    public class DataParameterFloat : DataParameter
    {
        [System.Xml.Serialization.XmlIgnore]
        private float value;
        public float Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    // A NaN compares unequal to every value, itself included, so assigning NaN
                    // raises the event every time.
                    OnValueChanged();
                }
            }
        }

        public float MinValue { get; set; }
        public float MaxValue { get; set; }
        public float DefaultValue { get; set; }

        public bool SliderEnable { get; set; }

        public DataParameterFloat() : base()
        {
            NumberOfChannels = 1;

            MinValue = float.MinValue;
            MaxValue = float.MaxValue;
        }

        public DataParameterFloat(float value) : base()
        {
            this.value = value;

            NumberOfChannels = 1;

            MinValue = float.MinValue;
            MaxValue = float.MaxValue;
        }

        /// <summary>
        /// Name-only form for internal values: it is hidden from the editor and DefaultValue is
        /// left at 0.
        /// </summary>
        public DataParameterFloat(string name, float value) : base()
        {
            Name = name;
            this.value = value;

            ShowOnEditor = false;

            NumberOfChannels = 1;

            MinValue = float.MinValue;
            MaxValue = float.MaxValue;
        }

        /// <summary>
        /// Sets the range before Value, and takes DefaultValue from the argument.
        /// </summary>
        public DataParameterFloat(string label, string name, float value, bool sliderEnable, string groupName) : base(label, name, true, groupName)
        {
            MinValue = float.MinValue;
            MaxValue = float.MaxValue;

            Value = value;

            SliderEnable = sliderEnable;

            DefaultValue = value;

            NumberOfChannels = 1;
        }

        public DataParameterFloat(string label, string name, float value, bool sliderEnable = true, bool showOnEditor = true, string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            MinValue = float.MinValue;
            MaxValue = float.MaxValue;

            Value = value;

            SliderEnable = sliderEnable;

            DefaultValue = value;

            NumberOfChannels = 1;
        }

        public DataParameterFloat(string label, string name, float minValue, float maxValue, float value, bool sliderEnable, string groupName) : base(label, name, true, groupName)
        {
            MinValue = minValue;
            MaxValue = maxValue;

            Value = value;

            SliderEnable = sliderEnable;

            DefaultValue = value;

            NumberOfChannels = 1;
        }

        /// <summary>
        /// A null value falls back to minValue: with range 0 to 1 and no value, Value and
        /// DefaultValue both become 0. The stored group is groupName, associatedGroup and mGroupId
        /// joined.
        /// </summary>
        public DataParameterFloat(string label, string name, float minValue, float maxValue, float? value = null, bool sliderEnable = true, bool showOnEditor = true, string groupName = "", bool animatable = false, bool unlockable = false, string associatedGroup = "", string mGroupId = "") : base(label, name, showOnEditor, groupName + associatedGroup + mGroupId)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            Value = value ?? minValue;

            SliderEnable = sliderEnable;

            DefaultValue = Value;

            NumberOfChannels = 1;
        }

        /// <summary>
        /// Copies value, bounds and default into the target without raising ValueChanged; the
        /// source must be a DataParameterFloat or the access throws.
        /// </summary>
        public override void Copy(DataParameter dataParameter)
        {
            base.Copy(dataParameter);

            value = (dataParameter as DataParameterFloat).Value;
            MinValue = (dataParameter as DataParameterFloat).MinValue;
            MaxValue = (dataParameter as DataParameterFloat).MaxValue;
            DefaultValue = (dataParameter as DataParameterFloat).DefaultValue;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterFloat).Value;
        }

        /// <summary>
        /// Writes the field only, so no ValueChanged fires.
        /// </summary>
        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterFloat).Value;
        }

        /// <summary>
        /// Goes through the setter, so listeners hear the reset only if the value moves.
        /// </summary>
        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
