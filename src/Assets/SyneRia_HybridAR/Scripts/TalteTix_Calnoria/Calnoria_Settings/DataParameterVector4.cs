using System;
using System.Xml.Serialization;
using UnityEngine;

namespace TalteTix
{
    /// <summary>
    /// Parameter of type UnityEngine.Vector4
    /// </summary>
    public class DataParameterVector4 : DataParameter
    {
        /// <summary>
        /// Type of editor.
        /// </summary>
        public enum EditorTypes
        {
            Slider = 0,
            Coordinates = 1,
        }
        /// <summary>
        /// Stored value.
        /// </summary>
        [XmlIgnoreAttribute]
        private Vector4 value;
        public Vector4 Value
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
        public Vector4 DefaultValue { get; set; }

        public string NameX { get; set; }

        public string NameY { get; set; }

        public string NameZ { get; set; }

        public string NameW { get; set; }

        public float MinValueX { get; set; }

        public float MinValueY { get; set; }

        public float MinValueZ { get; set; }

        public float MinValueW { get; set; }

        public float MaxValueX { get; set; } = 100;

        public float MaxValueY { get; set; } = 100;

        public float MaxValueZ { get; set; } = 100;

        public float MaxValueW { get; set; } = 100;

        public EditorTypes EditorType { get; set; }

        public DataParameterVector4()
        {
            NumberOfChannels = 4;
        }

        public DataParameterVector4(Vector4 value)
        {
            this.value = value;
            NumberOfChannels = 4;
        }

        public DataParameterVector4(string name, Vector4 value)
        {
            Name = name;
            this.value = value;
            NumberOfChannels = 4;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="editorType">Type of editor shown in the insteface.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterVector4(string label, string name, Vector4 value, string groupName = "") : base(label, name, true, groupName)
        {
            this.value = value;
            DefaultValue = value;
            EditorType = EditorTypes.Slider;
            NameX = "x";
            NameY = "y";
            NameZ = "z";
            NameW = "w";
            NumberOfChannels = 4;
        }

        public DataParameterVector4(string label, string name, Vector4 value) : base(label, name, true, "")
        {
            this.value = value;
            DefaultValue = value;
            EditorType = EditorTypes.Slider;
            NameX = "x";
            NameY = "y";
            NameZ = "z";
            NameW = "w";
            NumberOfChannels = 4;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="label">Label displayed on interface.</param>
        /// <param name="name">Identification name of the parameter.</param>
        /// <param name="value">Current value of the parameter.</param>
        /// <param name="editorType">Type of editor shown in the insteface.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        public DataParameterVector4(string label, string name, Vector4 value, bool showOnEditor, EditorTypes editorType, string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            this.value = value;
            NameX = "x";
            NameY = "y";
            NameZ = "z";
            NameW = "w";
            DefaultValue = value;
            EditorType = editorType;
            NumberOfChannels = 4;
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
        /// <param name="nameW">Label displayed on interface for W component. Only displayed if editorType is set on Coordinates.</param>
        /// <param name="showOnEditor">Indicates whether the parameter is shown on interface .</param>
        /// <param name="editorType">Type of editor shown in the insteface.</param>
        public DataParameterVector4(string label, string name, Vector4 value, bool showOnEditor = true, string nameX = "x", string nameY = "y", string nameZ = "z", string nameW = "w", EditorTypes editorType = EditorTypes.Slider, string groupName = "") : base(label, name, showOnEditor, groupName)
        {
            this.value = value;
            NameX = nameX;
            NameY = nameY;
            NameZ = nameZ;
            NameW = nameW;
            DefaultValue = value;
            EditorType = editorType;
            NumberOfChannels = 4;
        }

        public override void Copy(DataParameter dataParameter)
        {
            // Call the base copy method.
            base.Copy(dataParameter);

            // Copy specific attributes.
            value = (dataParameter as DataParameterVector4).Value;
            DefaultValue = (dataParameter as DataParameterVector4).DefaultValue;
            NameX = (dataParameter as DataParameterVector4).NameX;
            NameY = (dataParameter as DataParameterVector4).NameY;
            NameZ = (dataParameter as DataParameterVector4).NameZ;
            NameW = (dataParameter as DataParameterVector4).NameW;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterVector4).Value;
        }

        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterVector4).Value;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
