/*
 * Holds a Color value for a named, grouped setting and raises OnValueChanged when the value
 * changes through the Value property. Value, SetValue and Reset notify. Copy and
 * SetValueWithoutNotify write the backing field and stay silent. Every constructor sets
 * NumberOfChannels to 3.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Parameter of type UnityEngine.Color
    /// </summary>
    public class DataParameterColor : DataParameter
    {
        /// <summary>
        /// Stored value.
        /// </summary>
        [XmlIgnoreAttribute]
        private Color value;
        /// <summary>
        /// The setter compares against the stored color and calls OnValueChanged only when they
        /// differ, so assigning the same color raises no notification.
        /// </summary>
        public Color Value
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
        public Color DefaultValue { get; set; }

        public DataParameterColor()
        {
            NumberOfChannels = 3;
        }

        /// <summary>
        /// DefaultValue is not set here or in the next constructor, so it stays default(Color) and
        /// Reset moves the value to that.
        /// </summary>
        public DataParameterColor(Color value)
        {
            this.value = value;
            NumberOfChannels = 3;
        }

        public DataParameterColor(string name, Color value)
        {
            Name = name;
            this.value = value;
            NumberOfChannels = 3;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterColor(string label, string name, Color value, string groupName) : base(label, name, true, groupName)
        {
            // The starting value also becomes DefaultValue, which Reset returns to.
            this.value = value;
            DefaultValue = value;
            NumberOfChannels = 3;
        }
        /// <summary>
        /// The base group name is groupName, associatedGroup and mGroupId joined with no separator,
        /// so "A", "B" and "" give "AB".
        /// </summary>
        public DataParameterColor(string label, string name, Color value, bool showOnEditor = true, string groupName = "", bool animatable = false, string associatedGroup = "", string mGroupId = "") : base(label, name, showOnEditor, groupName + associatedGroup + mGroupId)
        {
            this.value = value;
            DefaultValue = value;
            NumberOfChannels = 3;
        }

        /// <summary>
        /// The source must be a DataParameterColor; the as cast yields null for any other type, and
        /// reading Value from it then throws.
        /// </summary>
        public override void Copy(DataParameter dataParameter)
        {
            // Call the base copy method.
            base.Copy(dataParameter);

            // Copy specific attributes.
            value = (dataParameter as DataParameterColor).Value;
            // The backing field is assigned directly, so copying never raises OnValueChanged.
            DefaultValue = (dataParameter as DataParameterColor).DefaultValue;
        }

        /// <summary>
        /// This goes through the Value property, so it notifies only when the incoming color
        /// differs.
        /// </summary>
        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterColor).Value;
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterColor).Value;
        }

        public override void Reset()
        {
            // This routes through Value, so it notifies only if the current color differs from
            // DefaultValue.
            Value = DefaultValue;
        }
    }
}
