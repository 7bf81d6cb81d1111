using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Parameter of type UnityEngine.Vector3
    /// </summary>
    public class DataParameterVector3 : DataParameter
    {
        /// <summary>
        /// Stored value.
        /// </summary>
        [XmlIgnoreAttribute]
        private Vector3 value;
        public Vector3 Value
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
        public Vector3 DefaultValue { get; set; }

        public string NameX { get; set; }

        public string NameY { get; set; }

        public string NameZ { get; set; }

        public float MinValueX { get; set; }

        public float MinValueY { get; set; }

        public float MinValueZ { get; set; }

        public float MaxValueX { get; set; } = 100;

        public float MaxValueY { get; set; } = 100;

        public float MaxValueZ { get; set; } = 100;

        public bool ShowX { get; set; } = true;

        public bool ShowY { get; set; } = true;

        public bool ShowZ { get; set; } = true;

        public DataParameterVector3()
        {
            NumberOfChannels = 3;
        }

        public DataParameterVector3(Vector3 value)
        {
            this.value = value;
            NumberOfChannels = 3;
        }

        public DataParameterVector3(string name, Vector3 value)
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
        /// <param name="groupName">Group name attached to field.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterVector3(string label, string name, Vector3 value, string groupName = "") : base(label, name, true, groupName)
        {
            this.value = value;
            NameX = "x";
            NameY = "y";
            NameZ = "z";
            DefaultValue = value;
            NumberOfChannels = 3;
        }

        public DataParameterVector3(string label, string name, Vector3 value) : base(label, name, true, "")
        {
            this.value = value;
            NameX = "x";
            NameY = "y";
            NameZ = "z";
            DefaultValue = value;
            NumberOfChannels = 3;
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="nameX">Label displayed on interface for X coordinate.</param>
        /// <param name="nameY">Label displayed on interface for Y coordinate.</param>
        /// <param name="nameZ">Label displayed on interface for Z coordinate.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterVector3(string label, string name, Vector3 value, bool showOnEditor = true, string nameX = "x", string nameY = "y", string nameZ = "z", string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            this.value = value;
            NameX = nameX;
            NameY = nameY;
            NameZ = nameZ;
            DefaultValue = value;
            NumberOfChannels = 3;
        }

        public override void Copy(DataParameter dataParameter)
        {
            // Call the base copy method.
            base.Copy(dataParameter);

            // Copy specific attributes.
            value = (dataParameter as DataParameterVector3).Value;
            DefaultValue = (dataParameter as DataParameterVector3).DefaultValue;
            NameX = (dataParameter as DataParameterVector3).NameX;
            NameY = (dataParameter as DataParameterVector3).NameY;
            NameZ = (dataParameter as DataParameterVector3).NameZ;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterVector3).Value;
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterVector3).Value;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
