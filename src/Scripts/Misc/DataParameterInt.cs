/*
 * Holds an int parameter with a range, a default and a slider flag. The Value setter raises
 * ValueChanged only on a real change and does not check the bounds. Copy, SetValue,
 * SetValueWithoutNotify and Reset work as in the float parameter.
 */
namespace TalteTix
{
    public class DataParameterInt : DataParameter
    {
        [System.Xml.Serialization.XmlIgnore]
        private int value;
        public int Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    OnValueChanged();
                }
            }
        }

        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public int DefaultValue { get; set; }

        public bool SliderEnable { get; set; }

        /// <summary>
        /// The bounds stay 0 here, unlike the float parameter's widest range.
        /// </summary>
        public DataParameterInt() : base()
        {
            NumberOfChannels = 1;
        }

        public DataParameterInt(int value) : base()
        {
            this.value = value;

            NumberOfChannels = 1;
        }

        /// <summary>
        /// Name-only form. Unlike the boolean and float versions, it leaves ShowOnEditor at true,
        /// and DefaultValue stays 0.
        /// </summary>
        public DataParameterInt(string name, int value) : base()
        {
            Name = name;
            this.value = value;

            NumberOfChannels = 1;
        }

        public DataParameterInt(string label, string name, int minValue, int maxValue, int value, bool sliderEnable, string groupName) : base(label, name, true, groupName)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            Value = value;

            SliderEnable = sliderEnable;

            DefaultValue = value;

            NumberOfChannels = 1;
        }

        /// <summary>
        /// A null value falls back to minValue: with range 1 to 10 and no value, Value and
        /// DefaultValue both become 1.
        /// </summary>
        public DataParameterInt(string label, string name, int minValue, int maxValue, int? value = null, bool sliderEnable = true, bool showOnEditor = true, string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            Value = value ?? minValue;

            SliderEnable = sliderEnable;

            DefaultValue = Value;

            NumberOfChannels = 1;
        }

        /// <summary>
        /// Field copy, so no ValueChanged fires; the source must be a DataParameterInt or the
        /// access throws.
        /// </summary>
        public override void Copy(DataParameter dataParameter)
        {
            base.Copy(dataParameter);

            value = (dataParameter as DataParameterInt).Value;
            MinValue = (dataParameter as DataParameterInt).MinValue;
            MaxValue = (dataParameter as DataParameterInt).MaxValue;
            DefaultValue = (dataParameter as DataParameterInt).DefaultValue;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterInt).Value;
        }

        /// <summary>
        /// Writes the field only, skipping ValueChanged.
        /// </summary>
        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterInt).Value;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
