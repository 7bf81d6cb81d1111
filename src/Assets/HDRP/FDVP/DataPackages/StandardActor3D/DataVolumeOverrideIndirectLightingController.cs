/*
 * Mirrors the active flag and the three multipliers of an HDRP IndirectLightingController volume
 * component as editor parameters. Initialize creates the parameters,
 * SetPropertiesFromVolumeOverride copies a component's values into them, and
 * SetVolumeOverrideProperty writes one named parameter back into the controller found in a
 * VolumeProfile. Unlike the HDRI sky override, it keeps no reference to the component and looks it
 * up again on each write.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix {
    public class DataVolumeOverrideIndirectLightingController : DataVolumeOverride {

        public static string Name = "Indirect Lighting Controller";

        public static Type VolumeOverrideType = typeof(IndirectLightingController);

        /// <summary>
        /// The parameter keys added here are the strings matched by GetProperty and by the switch
        /// in SetVolumeOverrideProperty.
        /// </summary>
        public override void Initialize() {
            base.Initialize();

            // Turns the base class's enable setting on at creation, which the HDRI sky and lens
            // distortion overrides do not do.
            GetSettingEnable().Value = true;

            Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            Properties.Add(new DataParameterFloat("Indirect Diffuse Lighting Multiplier", "indirectDiffuseLightingMultiplier", 0, 500, 1, true));
            Properties.Add(new DataParameterFloat("Reflection Lighting Multiplier", "reflectionLightingMultiplier", 0, 500, 1, true));
            Properties.Add(new DataParameterFloat("Reflection Planar Probe Intensitiy Multiplier", "reflectionProbeIntensityMultiplier", 0, 500, 1, true));
        }

        /// <summary>
        /// The caller must pass an IndirectLightingController; any other type becomes null and the
        /// first read fails.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride) {

            var indirectLightingController = volumeOverride as IndirectLightingController;

            (GetProperty("active") as DataParameterBoolean).Value = indirectLightingController.active;
            (GetProperty("indirectDiffuseLightingMultiplier") as DataParameterFloat).Value = indirectLightingController.indirectDiffuseLightingMultiplier.value;
            (GetProperty("reflectionLightingMultiplier") as DataParameterFloat).Value = indirectLightingController.reflectionLightingMultiplier.value;
            (GetProperty("reflectionProbeIntensityMultiplier") as DataParameterFloat).Value = indirectLightingController.reflectionProbeIntensityMultiplier.value;
        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property) {

            // The component is fetched fresh for every write; without an
            // IndirectLightingController in the profile, the write is skipped.
            if (volumeProfile.TryGet(out IndirectLightingController indirectLightingController))
            {
                // Enable all overrides in volume
                indirectLightingController.SetAllOverridesTo(true);

                // The override flags enabled above make each written value apply during volume
                // blending. A key with no matching case writes nothing.
                switch (property.Name) {
                    case "active":
                        // Switches the whole component on or off rather than one of its
                        // parameters.
                        indirectLightingController.active = (GetProperty("active") as DataParameterBoolean).Value;
                        break;

                    case "indirectDiffuseLightingMultiplier":
                        indirectLightingController.indirectDiffuseLightingMultiplier.value = (property as DataParameterFloat).Value;
                        break;

                    case "reflectionLightingMultiplier":
                        indirectLightingController.reflectionLightingMultiplier.value = (property as DataParameterFloat).Value;
                        break;

                    case "reflectionProbeIntensityMultiplier":
                        indirectLightingController.reflectionProbeIntensityMultiplier.value = (property as DataParameterFloat).Value;
                        break;

                }
            }

            // Editor UI visibility handling
            SetEditorParameterVisibility();

        }
        
        private void SetEditorParameterVisibility() {


        }

        public override string GetOverrideName() {
            return Name;
        }

        public override Type GetVolumeOverrideType() {
            return VolumeOverrideType;
        }
    }
}
