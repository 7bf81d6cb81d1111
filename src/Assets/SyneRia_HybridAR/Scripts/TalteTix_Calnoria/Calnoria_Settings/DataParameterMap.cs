using System;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Parameter of type Guid
    /// </summary>
    public class DataParameterMap : DataParameter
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

        public DataParameterMap() { }

        public DataParameterMap(Guid value)
        {
            this.value = value;
        }

        public DataParameterMap(string name, Guid value)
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
        public DataParameterMap(string label, string name, Guid value, string groupName) : base(label, name, true, groupName)
        {
            this.value = value;
            DefaultValue = value;
        }
        public DataParameterMap(string label, string name, Guid value, bool showOnEditor = true, string groupName = "", bool unlockable = false, string associatedGroup = "") : base(label, name, showOnEditor, groupName + associatedGroup)
        {
            this.value = value;
            DefaultValue = value;
        }

        public override void Copy(DataParameter dataParameter)
        {
            // Call the base copy method.
            base.Copy(dataParameter);

            // Copy specific attributes.
            value = (dataParameter as DataParameterMap).Value;
            DefaultValue = (dataParameter as DataParameterMap).DefaultValue;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterMap).Value;
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterMap).Value;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
