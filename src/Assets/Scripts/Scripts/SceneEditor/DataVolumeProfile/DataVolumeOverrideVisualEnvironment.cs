/*
 * Mirrors the HDRP visual environment volume component as editor parameters for the sky, the
 * background clouds, the ambient mode and the wind. Initialize builds the parameters,
 * SetPropertiesFromVolumeOverride fills them from a component, and SetVolumeOverrideProperty
 * pushes one changed parameter into the profile's component. The sky type is converted by name in
 * both directions. The cloud type index, by contrast, is copied straight to and from the
 * component's integer value.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

// visual environment
namespace TalteTix
{
    [Serializable]
    public class DataVolumeOverrideVisualEnvironment : DataVolumeOverride
    {
        // properties
        public static string Name = "Visual Environement";
        public static System.Type VolumeOverrideType = typeof(UnityEngine.Rendering.HighDefinition.VisualEnvironment);
        public override void Initialize()
        {
            base.Initialize();
            // initialize the properties list
            Properties.Add(new DataParameterBoolean("Active", "active", true, true, ""));
            // The sky type list starts as all SkyType names with index 1 selected. The next line
            // drops the second name, so afterwards index 1 refers to what was the third name, and
            // every later name shifts down one place.
            Properties.Add(new DataParameterList("Sky Type", "skyType", new List<string>(System.Enum.GetNames(typeof(SkyType))), 1));
            (GetProperty("skyType") as DataParameterList).Values.RemoveAt(1); // remove the second sky type from the list
            // Only two cloud choices exist, and their list positions are used directly as the
            // component's cloudType value: 0 for None and 1 for Cloud Layer.
            Properties.Add(new DataParameterList("Background Clouds", "cloudType", new List<string> { "None", "Cloud Layer" }, 0));
            Properties.Add(new DataParameterList("Sky Ambient Mode", "skyAmbientMode", new List<string>(System.Enum.GetNames(typeof(SkyAmbientMode))), 0));
            Properties.Add(new DataParameterFloat("Wind Orientation", "windOrientation", 0, 360, 0, true, true, ""));
            Properties.Add(new DataParameterFloat("Wind Speed", "windSpeed", 0, 10000.0f, 1000, true, true, ""));
        }


        // set the properties of a volume override
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            var visualEnvironment = volumeOverride as UnityEngine.Rendering.HighDefinition.VisualEnvironment;
            (GetProperty("active") as DataParameterBoolean).Value = visualEnvironment.active;
            // skyType.value is an int, so it is turned into a SkyType name and then looked up in
            // the trimmed list. IndexOf yields -1 when that name is the removed one or when the
            // value has no name.
            int skyTypeIndex = (GetProperty("skyType") as DataParameterList).Values.IndexOf(System.Enum.GetName(typeof(SkyType), visualEnvironment.skyType.value));
            (GetProperty("skyType") as DataParameterList).Value = skyTypeIndex > -1 && skyTypeIndex < (GetProperty("skyType") as DataParameterList).Values.Count ? skyTypeIndex : 1;
            (GetProperty("cloudType") as DataParameterList).Value = visualEnvironment.cloudType.value;
            (GetProperty("skyAmbientMode") as DataParameterList).Value = Array.FindIndex(System.Enum.GetNames(typeof(SkyAmbientMode)), name => name == visualEnvironment.skyAmbientMode.value.ToString());
            (GetProperty("windOrientation") as DataParameterFloat).Value = visualEnvironment.windOrientation.value;
            (GetProperty("windSpeed") as DataParameterFloat).Value = visualEnvironment.windSpeed.value;
        }


        // set a property of a volume profile for a volume override
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            UnityEngine.Rendering.HighDefinition.VisualEnvironment visualEnvironment;

            if (volumeProfile.TryGet(out visualEnvironment))
            {
                // Assigning .value leaves the override flags untouched, so all parameters are
                // flagged as overridden first; this lets the values written below take effect.
                visualEnvironment.SetAllOverridesTo(true);

                switch (property.Name)
                {
                    case "active": visualEnvironment.active = (property as DataParameterBoolean).Value; break;
                    // The selected name is parsed and cast to int, which stores the enum's numeric
                    // value rather than the list index. This matters because removing a name
                    // shifts the list positions away from the enum values.
                    case "skyType": visualEnvironment.skyType.value = (int)System.Enum.Parse(typeof(SkyType), (property as DataParameterList).Values[(property as DataParameterList).Value]); break;
                    case "cloudType": visualEnvironment.cloudType.value = (property as DataParameterList).Value; break;
                    case "skyAmbientMode": visualEnvironment.skyAmbientMode.value = (SkyAmbientMode)System.Enum.Parse(typeof(SkyAmbientMode), (property as DataParameterList).Values[(property as DataParameterList).Value]); break;
                    case "windOrientation": visualEnvironment.windOrientation.value = (property as DataParameterFloat).Value; break;
                    case "windSpeed": visualEnvironment.windSpeed.value = (property as DataParameterFloat).Value; break;
                }

                // Unlike the other two overrides, this runs only when the profile has a visual
                // environment component.
                SetEditorParameterVisibility();
            }
        }


        // set the visibility of the parameters in the editor
        void SetEditorParameterVisibility()
        {

        }


        // get the name of this volume override
        public override string GetOverrideName()
        {
            return Name;
        }

        public override System.Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
