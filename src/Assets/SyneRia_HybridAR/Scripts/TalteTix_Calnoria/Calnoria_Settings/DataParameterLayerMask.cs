using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Parameter of type UnityEngine.LayerMask
    /// </summary>
    public class DataParameterLayerMask : DataParameter
    {
        /// <summary>
        /// Stored value.
        /// </summary>
        [XmlIgnoreAttribute]
        private LayerMask value;
        public LayerMask Value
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
        public LayerMask DefaultValue { get; set; }

        public DataParameterLayerMask() { }

        public DataParameterLayerMask(LayerMask value)
        {
            this.value = value;
        }

        public DataParameterLayerMask(string name, LayerMask value)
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
        public DataParameterLayerMask(string label, string name, LayerMask value, bool showOnEditor = true, string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            this.value = value;
            DefaultValue = value;
        }

        public override void Copy(DataParameter dataParameter)
        {
            // Call the base copy method.
            base.Copy(dataParameter);

            // Copy specific attributes.
            value = (dataParameter as DataParameterLayerMask).Value;
            DefaultValue = (dataParameter as DataParameterLayerMask).DefaultValue;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterLayerMask).Value;
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterLayerMask).Value;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
