/*
 * Holds the volume-override data objects of one profile next to the live Volume and VolumeProfile,
 * which carry XmlIgnore, so only the list and the Imported flag of this class go into the XML.
 * AddDataVolumeOverride only creates and lists a new entry. RestoreDataVolumeOverride and
 * RemoveVolumeOverride also add or remove the matching component in VolumeProfile, so that
 * property must be set before either of them runs. Each change raises
 * DataVolumeOverridesListChanged with null event data after the list is updated.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine.Rendering;
using UnityEngine;

namespace TalteTix
{
    public class DataVolumeProfile : DataItem
    {
        // - DataVolumeOverrides
        public List<DataVolumeOverride> DataVolumeOverrides { get; set; }

        public event EventHandler DataVolumeOverridesListChanged;

        // - Imported
        public bool Imported { get; set; }

        // - Volume
        [XmlIgnore]
        public Volume Volume { get; set; }

        // - Volume Profile
        [XmlIgnore]
        public VolumeProfile VolumeProfile { get; set; }

        public DataVolumeProfile()
        {
            // Created here so the list is never null, both for objects built in code and for those
            // XmlSerializer builds through this parameterless constructor.
            DataVolumeOverrides = new List<DataVolumeOverride>();
        }

        public override void Initialize()
        {
            base.Initialize();

           
        }

        public DataVolumeOverride GetDataVolumeOverride(string volumeOverrideName)
        {
            // Returns the first entry whose GetName equals the argument, or null when none does.
            return DataVolumeOverrides.Find(dataVolumeOverride => dataVolumeOverride.GetName() == volumeOverrideName);
        }

        public DataVolumeOverride AddDataVolumeOverride(string volumeOverrideName)
        {
            // A name that is already in the list makes this return null and change nothing, so
            // this path never lists two entries with one name.
            if (DataVolumeOverrides.Find(dataVolumeOverride => dataVolumeOverride.GetName() == volumeOverrideName) == null)
            {
                // create data volume override of specified type
                DataVolumeOverride dataVolumeOverride = Activator.CreateInstance(DataVolumeOverride.GetDataVolumeOverrideType(volumeOverrideName)) as DataVolumeOverride;

                dataVolumeOverride.Initialize();

                DataVolumeOverrides.Add(dataVolumeOverride);

                DataVolumeOverridesListChanged?.Invoke(this, null);

                return dataVolumeOverride;
            }

            return null;
        }

        /// <summary>
        /// Unlike AddDataVolumeOverride, this does not look for an existing name. The component is
        /// added to VolumeProfile before SetVolumeOverrideProperties runs, so the stored values
        /// have a component to land in.
        /// </summary>
        public void RestoreDataVolumeOverride(DataVolumeOverride dataVolumeOverride)
        {
            // Add data volume override data
            DataVolumeOverrides.Add(dataVolumeOverride);

            // Add volume override
            VolumeProfile.Add(dataVolumeOverride.GetVolumeOverrideType());

            // Set properties from data parameters
            dataVolumeOverride.SetVolumeOverrideProperties(VolumeProfile);

            DataVolumeOverridesListChanged?.Invoke(this, null);
        }

        public void RemoveVolumeOverride(string volumeOverrideName)
        {
            DataVolumeOverride dataVolumeOverride = GetDataVolumeOverride(volumeOverrideName);

            if (dataVolumeOverride != null)
            {
                DataVolumeOverrides.Remove(dataVolumeOverride);
                VolumeProfile.Remove(dataVolumeOverride.GetVolumeOverrideType());

                DataVolumeOverridesListChanged?.Invoke(this, null);
            }
        }
    }
}
