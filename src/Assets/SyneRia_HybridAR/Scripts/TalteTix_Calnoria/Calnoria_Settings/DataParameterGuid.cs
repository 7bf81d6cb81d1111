using System;
using System.Xml.Serialization;

namespace TalteTix
{
    /// <summary>
    /// Parameter of type Guid
    /// </summary>
    public class DataParameterGuid : DataParameter
    {
        /// <summary>
        /// Stored value.
        /// </summary>
        [XmlIgnoreAttribute]
        private Guid value;
        public Guid Value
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
        /// <summary>
        /// Default value.
        /// </summary>
        public Guid DefaultValue { get; set; }

        public DataParameterGuid()
        {
            value = Guid.Empty;
        }

        public DataParameterGuid(Guid value)
        {
            this.value = value;
        }


        public DataParameterGuid(string name, Guid value)
        {
            Name = name;
            this.value = value;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterGuid(string label, string name, Guid value, bool showOnEditor = true, string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            this.value = value;
            DefaultValue = value;
        }

        public override void Copy(DataParameter dataParameter)
        {
            // Call the base copy method.
            base.Copy(dataParameter);

            // Copy specific attributes.
            value = (dataParameter as DataParameterGuid).Value;
            DefaultValue = (dataParameter as DataParameterGuid).DefaultValue;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterGuid).Value;
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterGuid).Value;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
