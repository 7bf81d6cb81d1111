/*
 * Base model for configurable items: a Guid id plus two named lists of DataParameter, Settings and
 * Properties, which subclasses fill in Initialize and look up by Name. The set, reset and
 * normalized-set methods find a parameter by name and change it in place. Clone builds a fresh
 * instance of the runtime type, initializes it, and copies values across by name. The constructor
 * only creates empty lists, so Initialize must run before any typed getter, which otherwise
 * receives null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace TalteTix
{
    public class DataItem
    {
        /// <summary>
        /// The constructor assigns a new Guid, and Clone creates its copy through the constructor,
        /// so a clone gets its own Id.
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// ShowSettings and Loaded are runtime flags excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public bool ShowSettings { get; set; }
        [XmlIgnore]
        public bool Loaded { get; set; }

        public List<DataParameter> Settings { get; set; }
        public List<DataParameter> Properties { get; set; }

        public DataItem()
        {
            Id = Guid.NewGuid();
            Settings = new List<DataParameter>();
            Properties = new List<DataParameter>();
        }

        /// <summary>
        /// Overrides call base.Initialize first and then add or insert their own parameters, so
        /// Settings begins with name and enable unless a subclass inserts ahead of them.
        /// </summary>
        public virtual void Initialize()
        {
            Settings.Add(new DataParameterString("Name", "name", "Name", true));
            Settings.Add(new DataParameterBoolean("Enable", "enable", true, false));
        }

        public DataParameter GetSetting(string settingName)
        {
            // Returns the first parameter with a matching Name, or null when none matches.
            return Settings.Find(setting => setting.Name == settingName);
        }

        public virtual void SetSetting(DataParameter setting)
        {
            if (setting != null)
            {
                // The lookup result is not null-checked, so the incoming setting's Name must
                // already exist in Settings.
                GetSetting(setting.Name).SetValue(setting);
            }
        }

        public virtual void ResetSetting(string settingName)
        {
            GetSetting(settingName).Reset();
        }

        public void ResetSettings()
        {
            foreach (DataParameter setting in Settings)
            {
                // The reset goes through a lookup by name, so if two settings share a name, the
                // first one is reset each time.
                ResetSetting(setting.Name);
            }
        }

        public DataParameter GetProperty(string propertyName)
        {
            return Properties.Find(property => property.Name == propertyName);
        }

        public virtual void SetProperty(DataParameter property)
        {
            if (property != null)
            {
                DataParameter newProperty = GetProperty(property.Name);
                if (newProperty != null)
                {
                    newProperty.SetValue(property);
                }
            }
        }

        /// <summary>
        /// Maps normalized input onto a property. Booleans switch on at 0.5 or above, ints and
        /// floats interpolate from MinValue to MaxValue by normalizedValue[0], and colors and
        /// vectors take the array components unchanged. Color and Vector3 need three elements,
        /// Vector4 needs four. Types are compared exactly, so subclasses of these parameter types
        /// are left untouched.
        /// </summary>
        public virtual void SetNormalizedProperty(string propertyName, float[] normalizedValue)
        {
            DataParameter newProperty = Properties.Find(property => property.Name == propertyName);

            // An unknown property name does nothing. For an int range 0 to 255 with input 0.5, the
            // result is 0 + (int)(255 * 0.5) = 127, the cast truncating 127.5.
            if (newProperty != null)
            {
                if (newProperty.GetType() == typeof(DataParameterBoolean))
                {
                    // An input of exactly 0.5 counts as true.
                    if (normalizedValue[0] >= 0.5f) (newProperty as DataParameterBoolean).Value = true;
                    else (newProperty as DataParameterBoolean).Value = false;
                }
                else if (newProperty.GetType() == typeof(DataParameterInt))
                {
                    (newProperty as DataParameterInt).Value = (newProperty as DataParameterInt).MinValue + (int)(((newProperty as DataParameterInt).MaxValue - (newProperty as DataParameterInt).MinValue) * normalizedValue[0]);
                }
                else if (newProperty.GetType() == typeof(DataParameterFloat))
                {
                    (newProperty as DataParameterFloat).Value = (newProperty as DataParameterFloat).MinValue + ((newProperty as DataParameterFloat).MaxValue - (newProperty as DataParameterFloat).MinValue) * normalizedValue[0];
                }
                else if (newProperty.GetType() == typeof(DataParameterColor))
                {
                    (newProperty as DataParameterColor).Value = new Color(normalizedValue[0], normalizedValue[1], normalizedValue[2]);
                }
                else if (newProperty.GetType() == typeof(DataParameterVector2))
                {
                    (newProperty as DataParameterVector2).Value = new Vector2(normalizedValue[0], normalizedValue[1]);
                }
                else if (newProperty.GetType() == typeof(DataParameterVector3))
                {
                    (newProperty as DataParameterVector3).Value = new Vector3(normalizedValue[0], normalizedValue[1], normalizedValue[2]);
                }
                else if (newProperty.GetType() == typeof(DataParameterVector4))
                {
                    (newProperty as DataParameterVector4).Value = new Vector4(normalizedValue[0], normalizedValue[1], normalizedValue[2], normalizedValue[3]);
                }
            }
        }

        public virtual void ResetProperty(string propertyName)
        {
            GetProperty(propertyName).Reset();
        }

        public virtual void ResetProperties()
        {
            foreach (DataParameter property in Properties)
            {
                ResetProperty(property.Name);
            }
        }

        public virtual DataItem Clone()
        {
            // The runtime type needs a public parameterless constructor. Initialize then rebuilds
            // its default parameters before values are copied over them.
            DataItem clone = Activator.CreateInstance(GetType()) as DataItem;
            clone.Initialize();

            foreach (DataParameter setting in Settings)
            {
                DataParameter cloneSetting = clone.GetSetting(setting.Name);
                // Copies only names found on both sides; a name with no match in the fresh clone
                // is skipped.
                if (cloneSetting != null) cloneSetting.Copy(GetSetting(setting.Name));
            }
            foreach (DataParameter property in Properties)
            {
                DataParameter cloneProperty = clone.GetProperty(property.Name);
                if (cloneProperty != null) cloneProperty.Copy(GetProperty(property.Name));
            }

            return clone;
        }

        public string GetName()
        {
            return GetSettingName().Value;
        }

        public DataParameterString GetSettingName()
        {
            return GetSetting("name") as DataParameterString;
        }

        public bool GetEnable()
        {
            return GetSettingEnable().Value;
        }

        public DataParameterBoolean GetSettingEnable()
        {
            return GetSetting("enable") as DataParameterBoolean;
        }

        public List<DataParameter> GetGroupItems(string groupName)
        {
            // Settings win. Properties are searched only when no setting carries the group name,
            // and an empty list, never null, is returned when neither does.
            List<DataParameter> dataItems = Settings.FindAll(setting => setting.GroupName == groupName);

            if (dataItems.Count > 0) return dataItems;
            else
            {
                dataItems = Properties.FindAll(property => property.GroupName == groupName);

                if (dataItems.Count > 0) return dataItems;
                else return new List<DataParameter>();
            }
        }
    }
}
