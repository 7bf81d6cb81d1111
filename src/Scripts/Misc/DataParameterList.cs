/*
 * Holds a choice parameter. Value is an index into the Values strings, optional ItemImages sprites
 * sit beside them, and NullValueName labels the no-choice case that callers read when the index is
 * out of range, such as -1. Replacing Values or ItemImages always raises its event, with no
 * equality check, while Value raises ValueChanged only on a real change. Nothing here ties Value
 * to the list length.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalteTix
{
    public class DataParameterList : DataParameter
    {
        [System.Xml.Serialization.XmlIgnore]
        private List<string> values;
        public List<string> Values
        {
            get { return values; }
            set
            {
                // Replaces the list reference; editing the list in place raises no event.
                values = value;
                ValuesChanged?.Invoke(this, null);
            }
        }
        public event EventHandler ValuesChanged;

        [System.Xml.Serialization.XmlIgnore]
        private List<Sprite> itemImages;
        [System.Xml.Serialization.XmlIgnore]
        public List<Sprite> ItemImages
        {
            get { return itemImages; }
            set
            {
                itemImages = value;
                ItemImagesChanged?.Invoke(this, null);
            }
        }
        public event EventHandler ItemImagesChanged;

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

        public string NullValueName { get; set; }
        public int DefaultValue { get; set; }

        public DataParameterList() : base()
        {
            itemImages = new List<Sprite>();
            values = new List<string>();

            NullValueName = "";
        }

        public DataParameterList(int value) : base()
        {
            itemImages = new List<Sprite>();

            this.value = value;
            values = new List<string>();

            NullValueName = "";
        }

        /// <summary>
        /// Keeps the caller's list rather than a copy and raises no events; DefaultValue stays 0.
        /// </summary>
        public DataParameterList(string name, List<string> values, int value) : base()
        {
            itemImages = new List<Sprite>();

            Name = name;
            this.value = value;
            this.values = values;

            NullValueName = "";
        }

        public DataParameterList(string name, int value) : base()
        {
            itemImages = new List<Sprite>();

            Name = name;
            this.value = value;
            values = new List<string>();

            NullValueName = "";
        }

        /// <summary>
        /// Values and Value go through their setters, and then the starting index becomes
        /// DefaultValue; NullValueName is empty.
        /// </summary>
        public DataParameterList(string label, string name, List<string> values, int value) : base(label, name)
        {
            itemImages = new List<Sprite>();

            Values = values;
            Value = value;

            NullValueName = "";

            DefaultValue = value;
        }

        public DataParameterList(string label, string name, List<string> values, int value, string groupName = "") : base(label, name, true, groupName)
        {
            itemImages = new List<Sprite>();

            Values = values;
            Value = value;

            NullValueName = "";

            DefaultValue = value;
        }

        /// <summary>
        /// Form used by the output settings. With an empty list, index -1 and nullValueName "None",
        /// readers of the device name get "None". The stored group is groupName followed by
        /// mGroupId.
        /// </summary>
        public DataParameterList(string label, string name, List<string> values, int value = 0, bool showOnEditor = true, string nullValueName = "", string groupName = "", string mGroupId = "") : base(label, name, showOnEditor, groupName + mGroupId)
        {
            itemImages = new List<Sprite>();

            Values = values;
            Value = value;

            NullValueName = nullValueName;

            DefaultValue = value;
        }

        /// <summary>
        /// The target shares the source's Values list by reference and raises ValuesChanged. The
        /// index is copied into the field, so ValueChanged does not fire.
        /// </summary>
        public override void Copy(DataParameter dataParameter)
        {
            base.Copy(dataParameter);

            Values = (dataParameter as DataParameterList).Values;
            value = (dataParameter as DataParameterList).Value;

            NullValueName = (dataParameter as DataParameterList).NullValueName;
            DefaultValue = (dataParameter as DataParameterList).DefaultValue;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterList).Value;
        }

        /// <summary>
        /// Writes the index field only, skipping ValueChanged.
        /// </summary>
        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterList).Value;
        }

        /// <summary>
        /// Restores the starting index through the setter, so listeners hear it if the index moves.
        /// </summary>
        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
