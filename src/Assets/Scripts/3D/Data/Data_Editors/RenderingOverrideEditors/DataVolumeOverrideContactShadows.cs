/*
 * Maps the HDRP ContactShadows volume component onto editor parameters: two toggles, a set of
 * float ranges, a quality list and a sample count. Initialize registers them,
 * SetPropertiesFromVolumeOverride reads a component into them, and SetVolumeOverrideProperty
 * writes one changed parameter into the ContactShadows of a VolumeProfile. Quality and sample
 * count are linked both ways. Picking quality index 0, 1 or 2 reloads the shown sample count from
 * the component, while editing the sample count marks the quality parameter Custom. Each key
 * string appears in Initialize, in a GetProperty call and in a switch case, so renaming one means
 * renaming all three.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataVolumeOverrideContactShadows : DataVolumeOverride
    {
        public static string Name = "Contact Shadows";
        public static Type VolumeOverrideType = typeof(ContactShadows);

        public override void Initialize()
        {
            base.Initialize();
            Properties.Add(new DataParameterBoolean("Active", "active", true, false, ""));
            Properties.Add(new DataParameterBoolean("Enable", "enable", true));

            Properties.Add(new DataParameterFloat("Length", "length", 0, 1, 0.1f));
            Properties.Add(new DataParameterFloat("Distance Scale Factor", "distanceScaleFactor", 0, 1, 1));
            Properties.Add(new DataParameterFloat("Min Distance", "minDistance", 0, 1000, 1));
            Properties.Add(new DataParameterFloat("Max Distance", "maxDistance", 0, 1000, 1));
            Properties.Add(new DataParameterFloat("Fade In Distance", "fadeInDistance", 0, 1000, 1));
            // The Fade Out label is stored under the key fadeDistance, the name of the component
            // field it is read from and written to.
            Properties.Add(new DataParameterFloat("Fade Out Distance", "fadeDistance", 0, 1000, 1));
            Properties.Add(new DataParameterFloat("Opacity", "opacity", 0, 1, 0.5f));
            Properties.Add(new DataParameterFloat("Bias", "rayBias", 0, 1, 0.5f));
            Properties.Add(new DataParameterFloat("Thickness", "thicknessScale", 0, 1, 0.5f));

            // The options are the enum's names in Enum.GetNames order, and the selected index is
            // stored as an int in quality.value. The default is index 0.
            Properties.Add(new DataParameterList("Quality", "quality", new List<string>(Enum.GetNames(typeof(ScalableSettingLevelParameter.Level))), 0));
            // Sample count ranges from 4 to 64 with default 4.
            Properties.Add(new DataParameterInt("sampleCount", "sampleCount", 4, 64, 4));
        }

        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // The as cast yields null for any other component type, so the first dereference below
            // throws.
            ContactShadows contactShadows = volumeOverride as ContactShadows;

            (GetProperty("active") as DataParameterBoolean).Value = contactShadows.active;
            (GetProperty("enable") as DataParameterBoolean).Value = contactShadows.enable.value;
            (GetProperty("length") as DataParameterFloat).Value = contactShadows.length.value;
            (GetProperty("distanceScaleFactor") as DataParameterFloat).Value = contactShadows.distanceScaleFactor.value;
            (GetProperty("minDistance") as DataParameterFloat).Value = contactShadows.minDistance.value;
            (GetProperty("maxDistance") as DataParameterFloat).Value = contactShadows.maxDistance.value;
            (GetProperty("fadeInDistance") as DataParameterFloat).Value = contactShadows.fadeInDistance.value;
            (GetProperty("fadeDistance") as DataParameterFloat).Value = contactShadows.fadeDistance.value;
            (GetProperty("opacity") as DataParameterFloat).Value = contactShadows.opacity.value;
            (GetProperty("rayBias") as DataParameterFloat).Value = contactShadows.rayBias.value;
            (GetProperty("thicknessScale") as DataParameterFloat).Value = contactShadows.thicknessScale.value;

            (GetProperty("quality") as DataParameterList).Value = contactShadows.quality.value;
            (GetProperty("sampleCount") as DataParameterInt).Value = contactShadows.sampleCount;
        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            ContactShadows contactShadows = null;
            // When the profile lacks ContactShadows, the change is dropped silently, though the
            // visibility step still runs.
            if (volumeProfile.TryGet<ContactShadows>(out contactShadows))
            {
                switch (property.Name)
                {
                // active is VolumeComponent's plain bool. Every other field goes through Override,
                // which sets value and overrideState together.
                case "active":
                    contactShadows.active = (property as DataParameterBoolean).Value; break;
                case "enable":
                    contactShadows.enable.Override((property as DataParameterBoolean).Value); break;
                case "length":
                    contactShadows.length.Override((property as DataParameterFloat).Value); break;
                case "distanceScaleFactor":
                    contactShadows.distanceScaleFactor.Override((property as DataParameterFloat).Value); break;
                case "minDistance":
                    contactShadows.minDistance.Override((property as DataParameterFloat).Value); break;
                case "maxDistance":
                    contactShadows.maxDistance.Override((property as DataParameterFloat).Value); break;
                case "fadeInDistance":
                    contactShadows.fadeInDistance.Override((property as DataParameterFloat).Value); break;
                case "fadeDistance":
                    contactShadows.fadeDistance.Override((property as DataParameterFloat).Value); break;
                case "opacity":
                    contactShadows.opacity.Override((property as DataParameterFloat).Value); break;
                case "rayBias":
                    contactShadows.rayBias.Override((property as DataParameterFloat).Value); break;
                case "thicknessScale":
                    contactShadows.thicknessScale.Override((property as DataParameterFloat).Value); break;
                case "quality":
                    // Sets overrideState and value as two steps rather than calling Override.
                    // Either way, the profile now uses this quality index.
                    contactShadows.quality.overrideState = true;
                    contactShadows.quality.value = (property as DataParameterList).Value;

                    // The sample count is read back only after the new quality is stored, so the
                    // editor shows what the component reports for that index. For example,
                    // choosing index 1 replaces a typed 32 with the component's current
                    // sampleCount. Any other index keeps the parameter's existing count.
                    if((property as DataParameterList).Value == 0 || 
                       (property as DataParameterList).Value == 1 || 
                       (property as DataParameterList).Value == 2 )
                    {
                        (GetProperty("sampleCount") as DataParameterInt).Value = contactShadows.sampleCount;
                    }

                    break;
                case "sampleCount":
                    {
                        // sampleCount is assigned directly, not through Override. Only the
                        // editor-side quality parameter is switched to Custom here;
                        // contactShadows.quality itself is left unchanged.
                        contactShadows.sampleCount = (property as DataParameterInt).Value;
                        (GetProperty("quality") as DataParameterList).Value = (int)ScalableSettingLevelParameter.Level.Custom;
                    }
                    break;
                }
            }

            SetEditorParameterVisibility();
        }

        private void SetEditorParameterVisibility()
        {

        }

        public override string GetOverrideName()
        {
            return Name;
        }

        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
