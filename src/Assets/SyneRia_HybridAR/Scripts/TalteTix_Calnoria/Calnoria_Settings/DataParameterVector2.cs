using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Parameter of type UnityEngine.Vector2
    /// </summary>
    public class DataParameterVector2 : DataParameter
    {
        /// <summary>
        /// Stored value.
        /// </summary>
        [XmlIgnoreAttribute]
        private Vector2 value;
        public Vector2 Value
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
        public Vector2 DefaultValue { get; set; }

        public string NameX { get; set; }

        public string NameY { get; set; }

        public float MinValueX { get; set; } = float.MinValue;

        public float MaxValueX { get; set; } = float.MaxValue;

        public float MinValueY { get; set; } = float.MinValue;

        public float MaxValueY { get; set; } = float.MaxValue;

        public DataParameterVector2()
        {
            NumberOfChannels = 2;
        }

        public DataParameterVector2(Vector2 value)
        {
            this.value = value;
            NumberOfChannels = 2;
        }

        public DataParameterVector2(string name, Vector2 value)
        {
            Name = name;
            this.value = value;
            NumberOfChannels = 2;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="groupName">Group name attached to field.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterVector2(string label, string name, Vector2 value) : base(label, name, true, "")
        {
            this.value = value;
            NameX = "x";
            NameY = "y";
            DefaultValue = value;
            NumberOfChannels = 2;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="groupName">Group name attached to field.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterVector2(string label, string name, Vector2 value, string groupName = "") : base(label, name, true, groupName)
        {
            this.value = value;
            NameX = "x";
            NameY = "y";
            DefaultValue = value;
            NumberOfChannels = 2;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="minValues">Minimum values possible.</param>
        /// <param name="maxValues">Maximum values possible.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterVector2(string label, string name, Vector2 value, Vector2 minValues, Vector2 maxValues, string groupName = "") : base(label, name, true, groupName)
        {
            this.value = value;
            MinValueX = minValues.x;
            MinValueY = minValues.y;
            MaxValueX = maxValues.x;
            MaxValueY = maxValues.y;
            NameX = "x";
            NameY = "y";
            DefaultValue = value;
            NumberOfChannels = 2;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="value">Current value of the parameter.</param> 
        /// <param name="nameX">Label displayed on interface for X coordinate.</param>
        /// <param name="nameY">Label displayed on interface for Y coordinate.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterVector2(string label, string name, Vector2 value, bool showOnEditor = true, string nameX = "x", string nameY = "y", string groupName = "", string associatedGroup = "", string mGroupId = "") : base(label, name, showOnEditor, groupName + associatedGroup + mGroupId)
        {
            this.value = value;
            NameX = nameX;
            NameY = nameY;
            DefaultValue = value;
            NumberOfChannels = 2;
        }

        public override void Copy(DataParameter dataParameter)
        {
            // Call the base copy method.
            base.Copy(dataParameter);

            // Copy specific attributes.
            value = (dataParameter as DataParameterVector2).Value;
            DefaultValue = (dataParameter as DataParameterVector2).DefaultValue;
            NameX = (dataParameter as DataParameterVector2).NameX;
            NameY = (dataParameter as DataParameterVector2).NameY;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterVector2).Value;
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterVector2).Value;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
