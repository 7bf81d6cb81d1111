/*
 * Links a list of editable data parameters to an HDRP VolumetricClouds volume component, in both
 * directions. Initialize builds the parameter list under Shape, Wind, Lightning, Shadows and
 * Quality group headers. SetPropertiesFromVolumeOverride copies a component's current values into
 * those parameters, and SetVolumeOverrideProperty pushes one changed parameter back into the
 * component found in a VolumeProfile. Enum settings are stored as list indexes into enum name
 * lists and converted by name in each direction. The two wind settings are rebuilt whole from
 * several parameters, and which of their value fields the editor shows follows the selected mode.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    /// <summary>
    /// The name strings given to the parameter constructors in Initialize are the keys used by
    /// every GetProperty call and every switch case in SetVolumeOverrideProperty. Renaming one
    /// parameter means renaming all of its uses, or the lookups and casts that follow will fail.
    /// </summary>
    public class DataVolumeOverrideVolumetricClouds : DataVolumeOverride
    {
        /// <summary>
        /// Static and writable, so GetOverrideName returns whatever this field holds at the moment,
        /// and the result is the same for every instance.
        /// </summary>
        public static string Name = "Volumetric Clouds";
        /// <summary>
        /// The HDRP component type this class handles. GetVolumeOverrideType returns it, and it
        /// matches the declared type of the volumetricClouds field that TryGet fills.
        /// </summary>
        public static Type VolumeOverrideType = typeof(VolumetricClouds);

        /// <summary>
        /// Shared component reference kept out of XML serialization by the attribute. It is
        /// assigned by SetPropertiesFromVolumeOverride or by the TryGet in
        /// SetVolumeOverrideProperty. UpdateGlobalWindSpeed and UpdateOrientation write through it,
        /// so they must run only after it holds a component.
        /// </summary>
        [XmlIgnore]
        private VolumetricClouds volumetricClouds;

        /// <summary>
        /// Registers every cloud parameter with its label, key, limits or choices, default and
        /// group key. Each group header is added before the parameters that name it as their last
        /// argument.
        /// </summary>
        public override void Initialize()
        {
            // Base setup runs first, so the entries below are appended after anything it adds to
            // Properties.
            base.Initialize();
            Properties.Add(new DataParameterBoolean("Active", "active", true, true, ""));
            Properties.Add(new DataParameterBoolean("Local clouds", "localClouds", false, true, ""));
            Properties.Add(new DataParameterGroup("Shape", "shapeGroup", "", false));
            // Values are the CloudControl enum names in declaration order. The stored index is
            // therefore an enum position, and both FindIndex on read and Enum.Parse on write rely
            // on that order.
            Properties.Add(new DataParameterList("Cloud control", "cloudControl", new List<string>(Enum.GetNames(typeof(VolumetricClouds.CloudControl))), 0, false, "", "shapeGroup"));
            Properties.Add(new DataParameterFloat("Density Multiplier", "densityMultiplier", 0.0f, 1.0f, 0.4f, true, "shapeGroup"));
            Properties.Add(new DataParameterFloat("Shape Factor", "shapeFactor", 0.0f, 1.0f, 0.9f, true, "shapeGroup"));
            Properties.Add(new DataParameterFloat("Shape Scale", "shapeScale", 0.0f, 100f, 5f, true, "shapeGroup"));
            Properties.Add(new DataParameterFloat("Erosion Factor", "erosionFactor", 0.0f, 1.0f, 0.8f, true, "shapeGroup"));
            Properties.Add(new DataParameterFloat("Erosion Scale", "erosionScale", 0.0f, 500f, 100f, true, "shapeGroup"));
            Properties.Add(new DataParameterFloat("Bottom Altitude", "bottomAltitude", 0.0f, 10000f, 1200f, true, "shapeGroup"));
            Properties.Add(new DataParameterFloat("Altitude Range", "altitudeRange", 0.0f, 10000f, 2000f, true, "shapeGroup"));
            Properties.Add(new DataParameterVector3("Shape offset", "shapeOffset", Vector3.zero, "shapeGroup"));
            Properties.Add(new DataParameterFloat("Earth curvature", "earthCurvature", 0.0f, 1.0f, 0.0f, true, "shapeGroup"));

            Properties.Add(new DataParameterGroup("Wind", "windGroup", "", false));
            // The list holds every WindOverrideMode name. Default index 1 is the mode for which
            // SetEditorParameterVisibility hides the custom, additive and multiply fields.
            Properties.Add(new DataParameterList("Global wind speed override mode", "globalWindSpeedOverrideMode", new List<string>(Enum.GetNames(typeof(WindParameter.WindOverrideMode))), 1, true, "", "windGroup"));
            // The custom, additive and multiply values are read together by UpdateGlobalWindSpeed
            // whenever any of the four wind-speed parameters changes.
            Properties.Add(new DataParameterFloat("Global wind speed custom", "globalWindSpeedCustom", -10000f, 10000f, 0.0f, true, "windGroup"));
            Properties.Add(new DataParameterFloat("Global wind speed additive", "globalWindSpeedAdditive", -10000f, 10000f, 0.0f, false, "windGroup"));
            Properties.Add(new DataParameterFloat("Global wind speed multiply", "globalWindSpeedMultiply", -10000f, 10000f, 0.0f, false, "windGroup"));
            Properties.Add(new DataParameterFloat("Shape speed multiplier", "shapeSpeedMultiplier", 0.0f, 1.0f, 1f, true, "windGroup"));
            Properties.Add(new DataParameterFloat("Erosion speed multiplier", "erosionSpeedMultiplier", 0.0f, 1.0f, 0.25f, true, "windGroup"));
            // Starts with the same full mode list as the global wind speed, then the next line
            // trims it.
            Properties.Add(new DataParameterList("Orientation override mode", "orientationOverrideMode", new List<string>(Enum.GetNames(typeof(WindParameter.WindOverrideMode))), 1, true, "", "windGroup"));
            (GetProperty("orientationOverrideMode") as DataParameterList).Values.RemoveAt(3);
            // Only the custom and additive values feed UpdateOrientation. No multiply parameter
            // exists for orientation.
            Properties.Add(new DataParameterFloat("Orientation custom", "orientationCustom", 0f, 360f, 0.0f, true, "windGroup"));
            Properties.Add(new DataParameterFloat("Orientation additive", "orientationAdditive", 0f, 360f, 0.0f, true, "windGroup"));
            Properties.Add(new DataParameterFloat("Altitude distortion", "altitudeDistortion", 0.0f, 1.0f, 0.25f, true, "windGroup"));
            Properties.Add(new DataParameterFloat("Vertical shape wind speed", "verticalShapeWindSpeed", -10000f, 10000f, 0.0f, true, "windGroup"));
            Properties.Add(new DataParameterFloat("Vertical erosion wind speed", "verticalErosionWindSpeed", -10000f, 10000f, 0.0f, true, "windGroup"));

            Properties.Add(new DataParameterGroup("Lightning", "lightningGroup", "", false));
            Properties.Add(new DataParameterFloat("Ambient light probe dimmer", "ambientLightProbeDimmer", 0.0f, 1.0f, 0.25f, true, "lightningGroup"));
            Properties.Add(new DataParameterFloat("SunLight dimmer", "sunLightDimmer", 0.0f, 1.0f, 0.25f, true, "lightningGroup"));
            Properties.Add(new DataParameterFloat("Erosion occlusion", "erosionOcclusion", 0.0f, 1.0f, 0.25f, true, "lightningGroup"));
            Properties.Add(new DataParameterColor("Scattering tint", "scatteringTint", Color.black, "lightningGroup"));
            Properties.Add(new DataParameterFloat("Powder effect intensity", "powderEffectIntensity", 0.0f, 1.0f, 0.25f, true, "lightningGroup"));
            Properties.Add(new DataParameterFloat("Multi scattering", "multiScattering", 0.0f, 1.0f, 0.5f, true, "lightningGroup"));

            Properties.Add(new DataParameterGroup("Shadows", "shadowsGroup", "", false));
            Properties.Add(new DataParameterBoolean("shadows", "shadows", true, true, "shadowsGroup"));
            // Same index-to-name scheme as cloudControl, over the CloudShadowResolution names.
            Properties.Add(new DataParameterList("Shadow resolution", "shadowResolution", new List<string>(Enum.GetNames(typeof(VolumetricClouds.CloudShadowResolution))), 0, true, "", "shadowsGroup"));
            Properties.Add(new DataParameterFloat("Shadow opacity", "shadowOpacity", 0.0f, 1.0f, 0.5f, true, "shadowsGroup"));
            Properties.Add(new DataParameterFloat("Shadow distnce", "shadowDistance", 1000f, 12000f, 8000f, true, "shadowsGroup"));
            Properties.Add(new DataParameterFloat("Shadow plane height offset", "shadowPlaneHeightOffset", -1000f, 1000f, 0f, true, "shadowsGroup"));
            Properties.Add(new DataParameterFloat("Shadow opacity fallbacke", "shadowOpacityFallback", 0f, 1f, 0f, true, "shadowsGroup"));

            Properties.Add(new DataParameterGroup("Quality", "qualityGroup", "", false));
            Properties.Add(new DataParameterFloat("Temporal accumulation factor", "temporalAccumulationFactor", 0.0f, 1.0f, 0.0f, true, "qualityGroup"));
            Properties.Add(new DataParameterBoolean("ghosting reduction", "ghostingReduction", true, true, "qualityGroup"));
            // Stored as a boolean here although the HDRP parameter is a float. Each copy direction
            // converts between the two.
            Properties.Add(new DataParameterBoolean("Perceptual blending", "perceptualBlending", false, true, "qualityGroup"));
            Properties.Add(new DataParameterInt("Num primary steps", "numPrimarySteps", 32, 1024, 64, true, "qualityGroup"));
            Properties.Add(new DataParameterInt("Num light steps", "numLightSteps", 1, 32, 6, true, "qualityGroup"));
            // Same index-to-name scheme, over the CloudFadeInMode names.
            Properties.Add(new DataParameterList("Fade in mode", "fadeInMode", new List<string>(Enum.GetNames(typeof(VolumetricClouds.CloudFadeInMode))), 0, true, "", "qualityGroup"));
        }

        /// <summary>
        /// Copies every value of the given component into its matching data parameter. For enum
        /// settings, Array.FindIndex looks up the current value's name in Enum.GetNames and stores
        /// that position; it returns -1 if no name matches. The active flag is read from the
        /// component itself, not from its enable parameter. perceptualBlending counts as true for
        /// any nonzero float, so 0.5 shows as checked. Wind field visibility is not refreshed here.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // The as cast gives null for any other component type, and the first dereference below
            // would then throw. The kept reference serves the wind helpers until a
            // SetVolumeOverrideProperty call replaces it.
            volumetricClouds = volumeOverride as VolumetricClouds;

            (GetProperty("active") as DataParameterBoolean).Value = volumetricClouds.active;
            (GetProperty("localClouds") as DataParameterBoolean).Value = volumetricClouds.localClouds.value;
            (GetProperty("cloudControl") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(VolumetricClouds.CloudControl)), name => name == volumetricClouds.cloudControl.value.ToString());
            (GetProperty("shapeOffset") as DataParameterVector3).Value = volumetricClouds.shapeOffset.value;
            (GetProperty("earthCurvature") as DataParameterFloat).Value = volumetricClouds.earthCurvature.value;
            (GetProperty("densityMultiplier") as DataParameterFloat).Value = volumetricClouds.densityMultiplier.value;
            (GetProperty("shapeFactor") as DataParameterFloat).Value = volumetricClouds.shapeFactor.value;
            (GetProperty("shapeScale") as DataParameterFloat).Value = volumetricClouds.shapeScale.value;
            (GetProperty("erosionFactor") as DataParameterFloat).Value = volumetricClouds.erosionFactor.value;
            (GetProperty("erosionScale") as DataParameterFloat).Value = volumetricClouds.erosionScale.value;
            (GetProperty("bottomAltitude") as DataParameterFloat).Value = volumetricClouds.bottomAltitude.value;
            (GetProperty("altitudeRange") as DataParameterFloat).Value = volumetricClouds.altitudeRange.value;
            (GetProperty("shapeSpeedMultiplier") as DataParameterFloat).Value = volumetricClouds.shapeSpeedMultiplier.value;
            (GetProperty("erosionSpeedMultiplier") as DataParameterFloat).Value = volumetricClouds.erosionSpeedMultiplier.value;
            (GetProperty("altitudeDistortion") as DataParameterFloat).Value = volumetricClouds.altitudeDistortion.value;
            (GetProperty("verticalShapeWindSpeed") as DataParameterFloat).Value = volumetricClouds.verticalShapeWindSpeed.value;
            (GetProperty("globalWindSpeedOverrideMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(WindParameter.WindOverrideMode)), name => name == volumetricClouds.globalWindSpeed.value.mode.ToString());
            (GetProperty("globalWindSpeedCustom") as DataParameterFloat).Value = volumetricClouds.globalWindSpeed.value.customValue;
            (GetProperty("globalWindSpeedAdditive") as DataParameterFloat).Value = volumetricClouds.globalWindSpeed.value.additiveValue;
            (GetProperty("globalWindSpeedMultiply") as DataParameterFloat).Value = volumetricClouds.globalWindSpeed.value.multiplyValue;
            (GetProperty("orientationOverrideMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(WindParameter.WindOverrideMode)), name => name == volumetricClouds.orientation.value.mode.ToString());
            (GetProperty("orientationCustom") as DataParameterFloat).Value = volumetricClouds.orientation.value.customValue;
            (GetProperty("orientationAdditive") as DataParameterFloat).Value = volumetricClouds.orientation.value.additiveValue;
            (GetProperty("verticalErosionWindSpeed") as DataParameterFloat).Value = volumetricClouds.verticalErosionWindSpeed.value;
            (GetProperty("ambientLightProbeDimmer") as DataParameterFloat).Value = volumetricClouds.ambientLightProbeDimmer.value;
            (GetProperty("sunLightDimmer") as DataParameterFloat).Value = volumetricClouds.sunLightDimmer.value;
            (GetProperty("erosionOcclusion") as DataParameterFloat).Value = volumetricClouds.erosionOcclusion.value;
            (GetProperty("scatteringTint") as DataParameterColor).Value = volumetricClouds.scatteringTint.value;
            (GetProperty("powderEffectIntensity") as DataParameterFloat).Value = volumetricClouds.powderEffectIntensity.value;
            (GetProperty("multiScattering") as DataParameterFloat).Value = volumetricClouds.multiScattering.value;
            (GetProperty("shadows") as DataParameterBoolean).Value = volumetricClouds.shadows.value;
            (GetProperty("shadowResolution") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(VolumetricClouds.CloudShadowResolution)), name => name == volumetricClouds.shadowResolution.value.ToString());
            (GetProperty("shadowOpacity") as DataParameterFloat).Value = volumetricClouds.shadowOpacity.value;
            (GetProperty("shadowDistance") as DataParameterFloat).Value = volumetricClouds.shadowDistance.value;
            (GetProperty("shadowPlaneHeightOffset") as DataParameterFloat).Value = volumetricClouds.shadowPlaneHeightOffset.value;
            (GetProperty("shadowOpacityFallback") as DataParameterFloat).Value = volumetricClouds.shadowOpacityFallback.value;
            (GetProperty("temporalAccumulationFactor") as DataParameterFloat).Value = volumetricClouds.temporalAccumulationFactor.value;
            (GetProperty("ghostingReduction") as DataParameterBoolean).Value = volumetricClouds.ghostingReduction.value;
            (GetProperty("perceptualBlending") as DataParameterBoolean).Value = volumetricClouds.perceptualBlending.value != 0f;
            (GetProperty("numPrimarySteps") as DataParameterInt).Value = volumetricClouds.numPrimarySteps.value;
            (GetProperty("numLightSteps") as DataParameterInt).Value = volumetricClouds.numLightSteps.value;
            (GetProperty("fadeInMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(VolumetricClouds.CloudFadeInMode)), name => name == volumetricClouds.fadeInMode.value.ToString());
        }

        /// <summary>
        /// Applies one changed data parameter to the VolumetricClouds component of the given
        /// profile. The parameter's Name selects the case, and names with no case leave the
        /// component untouched. The visibility refresh at the end runs whether or not the profile
        /// contains the component.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            // TryGet overwrites the shared field with this profile's component. The wind helpers
            // called below therefore write into this profile, not into a component seen earlier.
            if(volumeProfile.TryGet(out volumetricClouds))
            {
                // Marks every parameter of the component as overridden on each call. All of its
                // current values then take effect in the profile, not only the one being changed.
                volumetricClouds.SetAllOverridesTo(true);

                // Each case reads the property through the cast matching the type created in
                // Initialize. A mismatched cast gives null and throws on .Value.
                switch (property.Name)
                {
                    case "active":
                        // Sets both the component's active flag and its enable parameter from the
                        // same boolean. The read side copies back only the active flag.
                        volumetricClouds.active = (property as DataParameterBoolean).Value;
                        volumetricClouds.enable.Override((property as DataParameterBoolean).Value);
                        break;
                    case "localClouds":
                        volumetricClouds.localClouds.Override((property as DataParameterBoolean).Value);
                        break;
                    case "cloudControl":
                        // The stored index selects a name from Values, and Enum.Parse turns that
                        // name back into the enum value. An index of -1, left by a failed name
                        // match on read, makes the Values indexer throw.
                        volumetricClouds.cloudControl.Override((VolumetricClouds.CloudControl)Enum.Parse(typeof(VolumetricClouds.CloudControl), (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;
                    case "shapeOffset":
                        volumetricClouds.shapeOffset.Override((property as DataParameterVector3).Value);
                        break;
                    case "earthCurvature":
                        volumetricClouds.earthCurvature.Override((property as DataParameterFloat).Value);
                        break;
                    case "densityMultiplier":
                        volumetricClouds.densityMultiplier.Override((property as DataParameterFloat).Value);
                        break;
                    case "shapeFactor":
                        volumetricClouds.shapeFactor.Override((property as DataParameterFloat).Value);
                        break;
                    case "shapeScale":
                        volumetricClouds.shapeScale.Override((property as DataParameterFloat).Value);
                        break;
                    case "erosionFactor":
                        volumetricClouds.erosionFactor.Override((property as DataParameterFloat).Value);
                        break;
                    case "erosionScale":
                        volumetricClouds.erosionScale.Override((property as DataParameterFloat).Value);
                        break;
                    case "bottomAltitude":
                        volumetricClouds.bottomAltitude.Override((property as DataParameterFloat).Value);
                        break;
                    case "altitudeRange":
                        volumetricClouds.altitudeRange.Override((property as DataParameterFloat).Value);
                        break;
                    // A change to any of the four wind-speed parameters rebuilds the whole
                    // globalWindSpeed value. The mode and all three numbers live in one struct
                    // that a single Override replaces.
                    case "globalWindSpeedOverrideMode":
                    case "globalWindSpeedCustom":
                    case "globalWindSpeedAdditive":
                    case "globalWindSpeedMultiply":
                        UpdateGlobalWindSpeed();
                        break;
                    case "shapeSpeedMultiplier":
                        volumetricClouds.shapeSpeedMultiplier.Override((property as DataParameterFloat).Value);
                        break;
                    case "erosionSpeedMultiplier":
                        volumetricClouds.erosionSpeedMultiplier.Override((property as DataParameterFloat).Value);
                        break;
                    // Orientation works the same way: any of its three parameters rebuilds the
                    // entire orientation value.
                    case "orientationOverrideMode":
                    case "orientationCustom":
                    case "orientationAdditive":
                        UpdateOrientation();
                        break;
                    case "altitudeDistortion":
                        volumetricClouds.altitudeDistortion.Override((property as DataParameterFloat).Value);
                        break;
                    case "verticalShapeWindSpeed":
                        volumetricClouds.verticalShapeWindSpeed.Override((property as DataParameterFloat).Value);
                        break;
                    case "verticalErosionWindSpeed":
                        volumetricClouds.verticalErosionWindSpeed.Override((property as DataParameterFloat).Value);
                        break;
                    case "ambientLightProbeDimmer":
                        volumetricClouds.ambientLightProbeDimmer.Override((property as DataParameterFloat).Value);
                        break;
                    case "sunLightDimmer":
                        volumetricClouds.sunLightDimmer.Override((property as DataParameterFloat).Value);
                        break;
                    case "erosionOcclusion":
                        volumetricClouds.erosionOcclusion.Override((property as DataParameterFloat).Value);
                        break;
                    case "scatteringTint":
                        volumetricClouds.scatteringTint.Override((property as DataParameterColor).Value);
                        break;
                    case "powderEffectIntensity":
                        volumetricClouds.powderEffectIntensity.Override((property as DataParameterFloat).Value);
                        break;
                    case "multiScattering":
                        volumetricClouds.multiScattering.Override((property as DataParameterFloat).Value);
                        break;
                    case "shadows":
                        volumetricClouds.shadows.Override((property as DataParameterBoolean).Value);
                        break;
                    case "shadowResolution":
                        // Converts the list index to a CloudShadowResolution value by name, the
                        // same way as cloudControl.
                        volumetricClouds.shadowResolution.Override((VolumetricClouds.CloudShadowResolution)Enum.Parse(typeof(VolumetricClouds.CloudShadowResolution), (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;
                    case "shadowOpacity":
                        volumetricClouds.shadowOpacity.Override((property as DataParameterFloat).Value);
                        break;
                    case "shadowDistance":
                        volumetricClouds.shadowDistance.Override((property as DataParameterFloat).Value);
                        break;
                    case "shadowPlaneHeightOffset":
                        volumetricClouds.shadowPlaneHeightOffset.Override((property as DataParameterFloat).Value);
                        break;
                    case "shadowOpacityFallback":
                        volumetricClouds.shadowOpacityFallback.Override((property as DataParameterFloat).Value);
                        break;
                    case "temporalAccumulationFactor":
                        volumetricClouds.temporalAccumulationFactor.Override((property as DataParameterFloat).Value);
                        break;
                    case "ghostingReduction":
                        volumetricClouds.ghostingReduction.Override((property as DataParameterBoolean).Value);
                        break;
                    case "perceptualBlending":
                        // The boolean becomes 1 or 0 for the float parameter. A value read in as
                        // 0.5 is shown as true and written back as 1.
                        volumetricClouds.perceptualBlending.Override((property as DataParameterBoolean).Value ? 1 : 0);
                        break;
                    case "numPrimarySteps":
                        volumetricClouds.numPrimarySteps.Override((property as DataParameterInt).Value);
                        break;
                    case "numLightSteps":
                        volumetricClouds.numLightSteps.Override((property as DataParameterInt).Value);
                        break;
                    case "skyIntensityMode":
                    case "fadeInMode":
                        // Index-to-name-to-enum conversion over the CloudFadeInMode names, as for
                        // the other lists.
                        volumetricClouds.fadeInMode.Override((VolumetricClouds.CloudFadeInMode)Enum.Parse(typeof(VolumetricClouds.CloudFadeInMode), (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;
                }
            }
            // Runs after every call, including when TryGet found no component. Editor visibility
            // therefore always follows the current mode indexes.
            SetEditorParameterVisibility();
        }

        /// <summary>
        /// Shows only the wind value field the selected mode uses. Index 0 shows the custom field,
        /// index 1 hides them all, index 2 shows the additive field, and index 3 shows the multiply
        /// field (global speed only). Any other index leaves visibility unchanged. Being private,
        /// this method runs only at the end of SetVolumeOverrideProperty, so the fields keep their
        /// initial visibility until the first change is applied.
        /// </summary>
        private void SetEditorParameterVisibility()
        {
            // Orientation has no index 3 after the removal in Initialize, so three branches cover
            // every choice.
            if ((GetProperty("orientationOverrideMode") as DataParameterList).Value == 1)
            {
                GetProperty("orientationCustom").ShowOnEditor = false;
                GetProperty("orientationAdditive").ShowOnEditor = false;
            }
            else if ((GetProperty("orientationOverrideMode") as DataParameterList).Value == 0)
            {
                GetProperty("orientationCustom").ShowOnEditor = true;
                GetProperty("orientationAdditive").ShowOnEditor = false;
            }
            else if ((GetProperty("orientationOverrideMode") as DataParameterList).Value == 2)
            {
                GetProperty("orientationCustom").ShowOnEditor = false;
                GetProperty("orientationAdditive").ShowOnEditor = true;
            }

            // Global wind speed keeps all four modes, so its multiply field gets its own branch.
            if ((GetProperty("globalWindSpeedOverrideMode") as DataParameterList).Value == 1)
            {
                GetProperty("globalWindSpeedCustom").ShowOnEditor = false;
                GetProperty("globalWindSpeedAdditive").ShowOnEditor = false;
                GetProperty("globalWindSpeedMultiply").ShowOnEditor = false;
            }
            else if ((GetProperty("globalWindSpeedOverrideMode") as DataParameterList).Value == 0)
            {
                GetProperty("globalWindSpeedCustom").ShowOnEditor = true;
                GetProperty("globalWindSpeedAdditive").ShowOnEditor = false;
                GetProperty("globalWindSpeedMultiply").ShowOnEditor = false;
            }
            else if ((GetProperty("globalWindSpeedOverrideMode") as DataParameterList).Value == 2)
            {
                GetProperty("globalWindSpeedCustom").ShowOnEditor = false;
                GetProperty("globalWindSpeedAdditive").ShowOnEditor = true;
                GetProperty("globalWindSpeedMultiply").ShowOnEditor = false;
            }
            else if ((GetProperty("globalWindSpeedOverrideMode") as DataParameterList).Value == 3)
            {
                GetProperty("globalWindSpeedCustom").ShowOnEditor = false;
                GetProperty("globalWindSpeedAdditive").ShowOnEditor = false;
                GetProperty("globalWindSpeedMultiply").ShowOnEditor = true;
            }
        }

        /// <summary>
        /// Builds a new wind value from the selected mode and all three numbers, then replaces
        /// globalWindSpeed with it. Example: mode index 2 with an additive value of 5 writes the
        /// mode parsed from the third name in Values, along with additive 5 and the current custom
        /// and multiply values. It relies on volumetricClouds having just been set by TryGet, which
        /// holds because its only caller is inside that branch.
        /// </summary>
        private void UpdateGlobalWindSpeed()
        {
            // A fresh struct each time, so nothing from the previous wind value carries over.
            // Every field comes from the current parameters.
            WindParameter.WindParamaterValue globalWindSpeedOverride = new WindParameter.WindParamaterValue();
            // Maps the stored index to its name in Values, then parses that name into a
            // WindOverrideMode.
            globalWindSpeedOverride.mode = (WindParameter.WindOverrideMode)Enum.Parse(typeof(WindParameter.WindOverrideMode), (GetProperty("globalWindSpeedOverrideMode") as DataParameterList).Values[(GetProperty("globalWindSpeedOverrideMode") as DataParameterList).Value]);
            globalWindSpeedOverride.customValue = (GetProperty("globalWindSpeedCustom") as DataParameterFloat).Value;
            globalWindSpeedOverride.additiveValue = (GetProperty("globalWindSpeedAdditive") as DataParameterFloat).Value;
            globalWindSpeedOverride.multiplyValue = (GetProperty("globalWindSpeedMultiply") as DataParameterFloat).Value;
            volumetricClouds.globalWindSpeed.Override(globalWindSpeedOverride);
        }

        /// <summary>
        /// Builds the orientation value the same way as UpdateGlobalWindSpeed, using the shorter
        /// mode list. multiplyValue is never assigned and keeps the struct default of 0, because
        /// orientation has no multiply parameter.
        /// </summary>
        private void UpdateOrientation()
        {
            WindParameter.WindParamaterValue localWindSpeedOverride = new WindParameter.WindParamaterValue();
            localWindSpeedOverride.mode = (WindParameter.WindOverrideMode)Enum.Parse(typeof(WindParameter.WindOverrideMode), (GetProperty("orientationOverrideMode") as DataParameterList).Values[(GetProperty("orientationOverrideMode") as DataParameterList).Value]);
            localWindSpeedOverride.customValue = (GetProperty("orientationCustom") as DataParameterFloat).Value;
            localWindSpeedOverride.additiveValue = (GetProperty("orientationAdditive") as DataParameterFloat).Value;
            volumetricClouds.orientation.Override(localWindSpeedOverride);
        }

        /// <summary>
        /// Returns the current value of the static Name field.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the current value of the static VolumeOverrideType field.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
