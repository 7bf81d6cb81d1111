/*
 * Holds a string parameter with a default and a ReadOnly flag. The Value setter compares by string
 * equality and raises ValueChanged only on a real change.
 */
namespace TalteTix
{
    public class DataParameterString : DataParameter
    {
        [System.Xml.Serialization.XmlIgnore]
        private string value;
        public string Value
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

        public string DefaultValue { get; set; }

        public bool ReadOnly { get; set; }

        /// <summary>
        /// Value and DefaultValue stay null here.
        /// </summary>
        public DataParameterString() : base()
        {

        }

        public DataParameterString(string value) : base()
        {
            this.value = value;
        }

        /// <summary>
        /// Unlike the boolean and float name-only forms, this leaves the parameter shown in the
        /// editor, and DefaultValue stays null.
        /// </summary>
        public DataParameterString(string name, string value) : base()
        {
            Name = name;
            this.value = value;
        }

        public DataParameterString(string label, string name, string value, bool showOnEditor = true, string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            Value = value;

            DefaultValue = value;
        }

        /// <summary>
        /// Field copy, so no ValueChanged fires; ReadOnly is not carried over.
        /// </summary>
        public override void Copy(DataParameter dataParameter)
        {
            base.Copy(dataParameter);
            
            value = (dataParameter as DataParameterString).Value;
            DefaultValue = (dataParameter as DataParameterString).DefaultValue;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterString).Value;
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterString).Value;
        }

        public override void Reset()
        {
            // Goes through the setter, so listeners hear the change when the default differs from
            // the current value.
            Value = DefaultValue;
        }
    }
}
