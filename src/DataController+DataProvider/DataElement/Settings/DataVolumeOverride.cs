/*
 * Keeps a list of DataParameter properties and pushes them onto a Unity VolumeProfile through
 * virtual hooks that subclasses fill in. SetProperty copies an incoming value into the matching
 * stored property, then applies that stored copy. The static lookups use reflection to find every
 * subclass in this assembly and read each one's public static Name and VolumeOverrideType fields.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.Rendering;

namespace TalteTix
{
    public class DataVolumeOverride : DataItem
    {
        /// <summary>
        /// Base values. The virtual getters return these unless a subclass overrides the getters.
        /// </summary>
        public static string Name;
        public static Type VolumeOverrideType;
        /// <summary>
        /// XmlIgnore leaves this view flag out of the saved XML.
        /// </summary>
        [XmlIgnore] public bool ShowContent { get; set; }

        public DataVolumeOverride()
        {

        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().Value = GetOverrideName();
        }

        public void SetProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            // The property is found by name, and the stored copy, not the argument, is what
            // reaches the profile.
            DataParameter destination = GetProperty(property.Name);

            destination.SetValue(property);
            SetVolumeOverrideProperty(volumeProfile, destination);
        }

        /// <summary>
        /// Empty hook for subclasses that read values back from an override.
        /// </summary>
        public virtual void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {

        }

        public void SetVolumeOverrideProperties(VolumeProfile volumeProfile)
        {
            foreach (DataParameter dataParameter in Properties)
            {
                SetVolumeOverrideProperty(volumeProfile, dataParameter);
            }
        }

        /// <summary>
        /// The base version does nothing. Subclasses write the parameter into the profile.
        /// </summary>
        public virtual void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {

        }

        public virtual Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }

        public static List<string> GetDataVolumeOverrideNames()
        {
            List<string> dataVolumeOverrideNames = new List<string>();
            // IsSubclassOf leaves out DataVolumeOverride itself but includes indirect subclasses.
            Type[] typeArray = Array.FindAll(typeof(DataVolumeOverride).Assembly.GetTypes(), (type) => type.IsSubclassOf(typeof(DataVolumeOverride)));

            foreach (Type type in typeArray)
            {
                // GetField without FlattenHierarchy skips inherited statics, so a subclass lacking
                // its own Name throws here.
                dataVolumeOverrideNames.Add(type.GetField("Name").GetValue(null).ToString());
            }

            return dataVolumeOverrideNames;
        }

        public static List<Type> GetDataVolumeOverrideTypes()
        {
            Type[] typeArray = Array.FindAll(typeof(DataVolumeOverride).Assembly.GetTypes(), (type) => type.IsSubclassOf(typeof(DataVolumeOverride)));

            return new List<Type>(typeArray);
        }

        public static string GetDataVolumeOverrideName(Type volumeOverrideType)
        {
            Type[] typeArray = Array.FindAll(typeof(DataVolumeOverride).Assembly.GetTypes(), (type) => type.IsSubclassOf(typeof(DataVolumeOverride)));
            List<Type> dataVolumeOverrideClasses = new List<Type>(typeArray);

            Type dataVolumeOverrideClass = dataVolumeOverrideClasses.Find(dataVolumeOverrideClass => dataVolumeOverrideClass.GetField("VolumeOverrideType").GetValue(null) as Type == volumeOverrideType);

            return dataVolumeOverrideClass.GetField("Name").GetValue(null).ToString();
        }

        public static Type GetDataVolumeOverrideType(string dataVolumeOverrideName)
        {
            Type[] types = Array.FindAll(typeof(DataVolumeOverride).Assembly.GetTypes(), (type) => type.IsSubclassOf(typeof(DataVolumeOverride)));

            // Returns null when no subclass has that Name.
            return Array.Find(types, dataVolumeOverrideClass => dataVolumeOverrideClass.GetField("Name").GetValue(null).ToString() == dataVolumeOverrideName);
        }

        public virtual string GetOverrideName()
        {
            return Name;
        }
    }
}
