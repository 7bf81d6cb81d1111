/*
 * Connects an HDRP DepthOfField volume override to the app's editable parameter list. Initialize
 * builds the parameters, each with a range and a default. SetPropertiesFromVolumeOverride copies
 * an existing DepthOfField's values into those parameters. SetVolumeOverrideProperty writes one
 * changed parameter back into a profile's DepthOfField, picked by the parameter's key name. Enum
 * settings travel as indexes into Enum.GetNames arrays and are turned back into enum values by
 * name, while quality uses -1 to mean custom.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using System;
using System.Collections.Generic;

namespace TalteTix
{
    public class DataVolumeOverrideDepthOfField : DataVolumeOverride
    {
        /// <summary>
        /// Display name returned by GetOverrideName; as a static field it is shared by every
        /// instance.
        /// </summary>
        public static string Name = "Depth Of Field";
        /// <summary>
        /// Volume component type returned by GetVolumeOverrideType.
        /// </summary>
        public static Type VolumeOverrideType = typeof(DepthOfField);

        /// <summary>
        /// Calls the base first, then appends the parameters; the second argument of each is the
        /// key that GetProperty and the switch in SetVolumeOverrideProperty match on, so a renamed
        /// key must be changed in all three places.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Properties.Add(new DataParameterBoolean("Active", "active", true));

            // Indexes follow Enum.GetNames order, which sorts by underlying value; the default is
            // the enum value cast to int, so it lands on the matching name when the enum's values
            // run 0, 1, 2 in order.
            Properties.Add(new DataParameterList("Focus Mode", "focusMode",  new List<string>(Enum.GetNames(typeof(DepthOfFieldMode))), (int)DepthOfFieldMode.UsePhysicalCamera, false, "", ""));
            Properties.Add(new DataParameterList("Focus Distance Mode", "focusDistanceMode",  new List<string>(Enum.GetNames(typeof(FocusDistanceMode))), (int)FocusDistanceMode.Manual, false, "", ""));
            // Focus distance ranges from 0.1 to 1000 and defaults to 5.
            Properties.Add(new DataParameterFloat("Focus Distance", "focusDistance", 0.1f, 1000.0f, 5f, true, false, "cameraMode"));

            // A default of -1 means custom quality, the same value SetPropertiesFromVolumeOverride
            // produces when the quality override flag is set.
            Properties.Add(new DataParameterList("Quality", "quality", new List<string>(Enum.GetNames(typeof(ScalableSettingLevelParameter.Level))), -1, false, "Custom", "cameraMode"));

            // Near sample count ranges from 3 to 8 and defaults to 8; the far count below ranges
            // from 3 to 16 and defaults to 14.
            Properties.Add(new DataParameterInt("Near Sample Count", "nearSampleCount", 3, 8, 8));
            Properties.Add(new DataParameterFloat("Near Max Blur", "nearMaxBlur", 0.0f, 8.0f, 7f));

            Properties.Add(new DataParameterInt("Far Sample Count", "farSampleCount", 3, 16, 14));
            Properties.Add(new DataParameterFloat("Far Max Blur", "farMaxBlur", 0.0f, 16.0f, 13f));

            Properties.Add(new DataParameterFloat("Near Focus Start", "nearFocusStart", 0.0f, 1000.0f, 0f, true, false, "manualRangeMode"));
            Properties.Add(new DataParameterFloat("Near Focus End", "nearFocusEnd", 0.0f, 1000.0f, 2f, true, false, "manualRangeMode"));
            Properties.Add(new DataParameterFloat("Far Focus Start", "farFocusStart", 0.0f, 1000.0f, 2f, true, false, "manualRangeMode"));
            Properties.Add(new DataParameterFloat("Far Focus End", "farFocusEnd", 0.0f, 1000.0f, 4f, true, false, "manualRangeMode"));

            // Default resolution is index 1 in the names list.
            Properties.Add(new DataParameterList("Resolution", "resolution", new List<string>(Enum.GetNames(typeof(DepthOfFieldResolution))), 1, false, "advancedTweaks ", ""));
            Properties.Add(new DataParameterBoolean("High quality filtering", "highQualityFiltering", true, false, "advancedTweaks "));
            Properties.Add(new DataParameterBoolean("Physically based", "physicallyBased", false, false, "advancedTweaks "));
        }

        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // Expects a DepthOfField; any other type leaves this null and the first access throws.
            // Enum values are mapped back to list indexes by finding their name, and a name that
            // isn't found yields -1. Quality becomes -1 when the second item of levelAndOverride
            // is true, otherwise the stored level, so (2, false) gives 2.
            DepthOfField depthOfField = volumeOverride as DepthOfField;

            (GetProperty("active") as DataParameterBoolean).Value = depthOfField.active;

            (GetProperty("focusMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(DepthOfFieldMode)), name => name == depthOfField.focusMode.value.ToString());
            (GetProperty("focusDistanceMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(FocusDistanceMode)), name => name == depthOfField.focusDistanceMode.value.ToString());
            (GetProperty("focusDistance") as DataParameterFloat).Value = depthOfField.focusDistance.value;

            (GetProperty("nearFocusStart") as DataParameterFloat).Value = depthOfField.nearFocusStart.value;
            (GetProperty("nearFocusEnd") as DataParameterFloat).Value = depthOfField.nearFocusEnd.value;
            (GetProperty("farFocusStart") as DataParameterFloat).Value = depthOfField.farFocusStart.value;
            (GetProperty("farFocusEnd") as DataParameterFloat).Value = depthOfField.farFocusEnd.value;

            (GetProperty("quality") as DataParameterList).Value = depthOfField.quality.levelAndOverride.Item2 ? -1 : depthOfField.quality.levelAndOverride.Item1;
            (GetProperty("nearSampleCount") as DataParameterInt).Value = depthOfField.nearSampleCount;
            (GetProperty("nearMaxBlur") as DataParameterFloat).Value = depthOfField.nearMaxBlur;
            (GetProperty("farSampleCount") as DataParameterInt).Value = depthOfField.farSampleCount;
            (GetProperty("farMaxBlur") as DataParameterFloat).Value = depthOfField.farMaxBlur;

            (GetProperty("resolution") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(DepthOfFieldResolution)), name => name == depthOfField.resolution.ToString());
            (GetProperty("highQualityFiltering") as DataParameterBoolean).Value = depthOfField.highQualityFiltering;
            (GetProperty("physicallyBased") as DataParameterBoolean).Value = depthOfField.physicallyBased;
        }

        /// <summary>
        /// If the profile has no DepthOfField, nothing is written and only the visibility step
        /// runs.
        /// </summary>
        public override void SetVolumeOverrideProperty (VolumeProfile volumeProfile, DataParameter property)
        {
            DepthOfField depthOfField = null;
            if (volumeProfile.TryGet<DepthOfField>(out depthOfField))
            {
                // Marks every parameter as overridden, so all values the component holds take
                // effect, not only the one written below.
                depthOfField.SetAllOverridesTo(true);

                // Dispatches on the parameter's key; a key with no case changes nothing.
                switch (property.Name)
                {
                    case "active": depthOfField.active = (property as DataParameterBoolean).Value; break;

                    case "focusMode": 
                        // Turns the selected list index back into the enum by looking up its name
                        // and parsing it.
                        depthOfField.focusMode.Override((DepthOfFieldMode)Enum.Parse(typeof(DepthOfFieldMode), (property as DataParameterList).Values[(property as DataParameterList).Value])); break;
                    case "focusDistanceMode":
                        depthOfField.focusDistanceMode.Override((FocusDistanceMode)Enum.Parse(typeof(FocusDistanceMode), (property as DataParameterList).Values[(property as DataParameterList).Value])); break;
                    case "focusDistance": 
                        depthOfField.focusDistance.Override((property as DataParameterFloat).Value); break;

                    case "nearFocusStart":
                        depthOfField.nearFocusStart.Override((property as DataParameterFloat).Value); break;
                    case "nearFocusEnd": 
                        depthOfField.nearFocusEnd.Override((property as DataParameterFloat).Value); break;
                    case "farFocusStart": 
                        depthOfField.farFocusStart.Override((property as DataParameterFloat).Value); break;
                    case "farFocusEnd": 
                        depthOfField.farFocusEnd.Override((property as DataParameterFloat).Value); break;
                    
                    case "quality":

                        // A non-negative index sets that quality level directly, e.g. 1 selects
                        // level 1.
                        if ((property as DataParameterList).Value > -1)
                        {
                            depthOfField.quality.Override((property as DataParameterList).Value);
                        }
                        else
                        {
                            // Custom quality is stored as level 0 with the custom flag set, which
                            // SetPropertiesFromVolumeOverride reads back as -1.
                            depthOfField.quality.levelAndOverride = (0, true);
                        }
                        break;

                    // Sample counts and blur radii are assigned through the DepthOfField
                    // properties rather than through Override.
                    case "nearSampleCount":
                        depthOfField.nearSampleCount = (property as DataParameterInt).Value; break;
                    case "nearMaxBlur": 
                        depthOfField.nearMaxBlur = (property as DataParameterFloat).Value; break;
                    case "farSampleCount":
                        depthOfField.farSampleCount = (property as DataParameterInt).Value; break;
                    case "farMaxBlur":
                        depthOfField.farMaxBlur = (property as DataParameterFloat).Value; break;

                    case "resolution":
                        // Parses the selected name back to a DepthOfFieldResolution, as with the
                        // focus modes.
                        depthOfField.resolution = (DepthOfFieldResolution)Enum.Parse(typeof(DepthOfFieldResolution), (property as DataParameterList).Values[(property as DataParameterList).Value]); break;
                    case "highQualityFiltering":
                        depthOfField.highQualityFiltering = (property as DataParameterBoolean).Value; break;
                    case "physicallyBased":
                        depthOfField.physicallyBased = (property as DataParameterBoolean).Value; break;
                }
            }

            // Runs after every update, whether or not the profile had a DepthOfField.
            SetEditorParameterVisibility();
        }

        private void SetEditorParameterVisibility()
        {

        }

        /// <summary>
        /// Returns the shared static display name.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the HDRP component type this editor handles.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
