/*
 * Holds a bool parameter whose Value setter raises ValueChanged only on a real change, with
 * DefaultValue used by Reset.
 */
namespace TalteTix
{
    public class DataParameterBoolean : DataParameter
    {
        [System.Xml.Serialization.XmlIgnore]
        private bool value;
        public bool Value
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

        public bool DefaultValue { get; set; }

        public DataParameterBoolean() : base()
        {
            NumberOfChannels = 1;
        }

        public DataParameterBoolean(bool value) : base()
        {
            this.value = value;

            NumberOfChannels = 1;
        }

        /// <summary>
        /// Name-only form for internal values: it hides the parameter from the editor and sets no
        /// DefaultValue, which stays false.
        /// </summary>
        public DataParameterBoolean(string name, bool value) : base()
        {
            Name = name;
            this.value = value;

            ShowOnEditor = false;

            NumberOfChannels = 1;
        }

        /// <summary>
        /// The stored group is groupName, associatedGroup and mGroupId joined, so "Audio", "", ""
        /// gives "Audio". Value goes through the setter and then becomes DefaultValue.
        /// </summary>
        public DataParameterBoolean(string label, string name, bool value = false, bool showOnEditor = true, string groupName = "", bool unlockable = false, string associatedGroup = "", string mGroupId = "") : base(label, name, showOnEditor, groupName + associatedGroup + mGroupId)
        {
            Value = value;

            DefaultValue = value;

            NumberOfChannels = 1;
        }

        /// <summary>
        /// Copies the source's value into the field, so no ValueChanged fires. The source must be a
        /// DataParameterBoolean, or the cast yields null and the access throws.
        /// </summary>
        public override void Copy(DataParameter dataParameter)
        {
            base.Copy(dataParameter);

            value = (dataParameter as DataParameterBoolean).Value;
            DefaultValue = (dataParameter as DataParameterBoolean).DefaultValue;
        }

        public override void SetValue(DataParameter dataParameter)
        {
            Value = (dataParameter as DataParameterBoolean).Value;
        }

        /// <summary>
        /// Same as SetValue, but writes the field and so skips ValueChanged.
        /// </summary>
        public override void SetValueWithoutNotify(DataParameter dataParameter)
        {
            value = (dataParameter as DataParameterBoolean).Value;
        }

        public override void Reset()
        {
            Value = DefaultValue;
        }
    }
}
