/*
 * Base for typed editor parameters. Each instance has an Id, a label, a key Name, a group and
 * flags, and raises an event when Linked, Label or ShowOnEditor actually changes. Subclasses hold
 * the value and call OnValueChanged from their setters. Clone builds a new object of the runtime
 * type and fills it through the virtual Copy chain, so each subclass's Copy must call base.Copy.
 */
using System;
using UnityEngine;

namespace TalteTix
{
    public abstract class DataParameter
    {
        private bool linked;

        public Guid Id { get; set; }

        public string GroupName { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public bool Linked
        {
            get { return linked; }
            set
            {
                if (linked != value)
                {
                    linked = value;
                    // Fires only on a real change; setting the same value is silent. Linked is
                    // left out of XML serialization and is not carried by Copy.
                    LinkedValueChanged?.Invoke(this, null);
                }
            }
        }

        public event EventHandler LinkedValueChanged;

        public bool Linkable { get; set; }

        public int NumberOfChannels { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        private string label;
        public string Label
        {
            get { return label; }
            set
            {
                if (label != value)
                {
                    label = value;
                    LabelChanged?.Invoke(this, null);
                }
            }
        }

        public event EventHandler LabelChanged;

        public string Name;

        [System.Xml.Serialization.XmlIgnore]
        private bool showOnEditor;
        public bool ShowOnEditor
        {
            get { return showOnEditor; }
            set
            {
                if (showOnEditor != value)
                {
                    showOnEditor = value;
                    ShowOnEditorChanged?.Invoke(this, null);
                }
            }
        }

        public event EventHandler ShowOnEditorChanged;

        public event EventHandler ValueChanged;

        /// <summary>
        /// Subclass value setters call this; an override must call base to keep ValueChanged
        /// firing.
        /// </summary>
        public virtual void OnValueChanged()
        {
            ValueChanged?.Invoke(this, null);
        }

        public DataParameter()
        {
            Id = Guid.NewGuid();

            // Writes the field directly, so no ShowOnEditorChanged fires during construction.
            showOnEditor = true;
            GroupName = "";
        }

        public DataParameter(string label, string name, bool showOnEditor = true, string groupName = "")
        {
            Id = Guid.NewGuid();
            Label = label;
            Name = name;
            GroupName = groupName;
            this.showOnEditor = showOnEditor;
        }

        /// <summary>
        /// Takes label, name and visibility from a string parameter, but gets a fresh Id and an
        /// empty group.
        /// </summary>
        public DataParameter(DataParameterString dataParameter)
        {
            Id = Guid.NewGuid();
            Label = dataParameter.Label;
            Name = dataParameter.Name;
            showOnEditor = dataParameter.ShowOnEditor;
            GroupName = "";
        }

        /// <summary>
        /// Needs a public parameterless constructor on the runtime type. The clone keeps the
        /// source's Id, so both objects share one identity.
        /// </summary>
        public DataParameter Clone()
        {
            object similar = Activator.CreateInstance(GetType());

            (similar as DataParameter).Copy(this);

            return similar as DataParameter;
        }

        /// <summary>
        /// Writes backing fields, so no change events fire on the target.
        /// </summary>
        public virtual void Copy(DataParameter dataParameter)
        {
            Id = dataParameter.Id;

            GroupName = dataParameter.GroupName;

            Linkable = dataParameter.Linkable;
            NumberOfChannels = dataParameter.NumberOfChannels;

            label = dataParameter.label;
            Name = dataParameter.Name;
            showOnEditor = dataParameter.ShowOnEditor;
        }

        /// <summary>
        /// SetValue, SetValueWithoutNotify and Reset do nothing here; each subclass overrides them
        /// for its own value type.
        /// </summary>
        public virtual void SetValue(DataParameter value)
        {
        }

        public virtual void SetValueWithoutNotify(DataParameter value)
        {
        }

        public virtual void Reset()
        {
            
        }
    }  
}
