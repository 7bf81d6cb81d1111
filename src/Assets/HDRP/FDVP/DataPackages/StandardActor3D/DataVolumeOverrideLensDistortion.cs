/*
 * Mirrors an HDRP LensDistortion volume component as editor parameters. Initialize creates them,
 * SetPropertiesFromVolumeOverride copies a component's values into them, and
 * SetVolumeOverrideProperty writes one named parameter into the LensDistortion found in a
 * VolumeProfile. The component is looked up on each write rather than kept, and this class sets no
 * ShowOnEditor flags, unlike the HDRI sky override.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix {
    public class DataVolumeOverrideLensDistortion : DataVolumeOverride {

        public static string Name = "Lens Distortion";
        
        public static Type VolumeOverrideType = typeof(LensDistortion);
        
        public override void Initialize() {
            base.Initialize();
            
            Properties.Add(new DataParameterBoolean("Active", "active", true, true));
            Properties.Add(new DataParameterFloat("Intensity", "intensity", -1, 1f, 0f, true));
            Properties.Add(new DataParameterFloat("X Multiplier", "xMultiplier", 0, 1f, 1f, true));
            Properties.Add(new DataParameterFloat("Y Multiplier", "yMultiplier", 0, 1f, 1f, true));
            // The center defaults to the middle of the screen, because LensDistortion's center is
            // given in normalized screen coordinates.
            Properties.Add(new DataParameterVector2("Center", "center", new Vector2(0.5f, 0.5f)));
            Properties.Add(new DataParameterFloat("Scale", "scale", 0.01f, 5, 1, true));
        }

        /// <summary>
        /// Requires a LensDistortion argument; any other type becomes null and the reads below
        /// fail.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride) {
            
            var lensDistortion = volumeOverride as LensDistortion;

            (GetProperty("active") as DataParameterBoolean).Value = lensDistortion.active;
            (GetProperty("intensity") as DataParameterFloat).Value = lensDistortion.intensity.value;
            (GetProperty("xMultiplier") as DataParameterFloat).Value = lensDistortion.xMultiplier.value;
            (GetProperty("yMultiplier") as DataParameterFloat).Value = lensDistortion.yMultiplier.value;
            (GetProperty("center") as DataParameterVector2).Value = lensDistortion.center.value;
            (GetProperty("scale") as DataParameterFloat).Value = lensDistortion.scale.value;
        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property) {

            // Without a LensDistortion in the profile, the write is skipped silently.
            if (volumeProfile.TryGet(out LensDistortion lensDistortion))
            {
                // Enable all overrides in volume
                lensDistortion.SetAllOverridesTo(true);

                // Values written below take effect in blending because every override flag was set
                // above. A key with no matching case writes nothing.
                switch (property.Name) {
                    case "active":
                        // Switches the whole component on or off rather than one of its
                        // parameters.
                        lensDistortion.active = (property as DataParameterBoolean).Value;
                        break;

                    case "intensity":
                        lensDistortion.intensity.value = (property as DataParameterFloat).Value;
                        break;

                    case "xMultiplier":
                        lensDistortion.xMultiplier.value = (property as DataParameterFloat).Value;
                        break;

                    case "yMultiplier":
                        lensDistortion.yMultiplier.value = (property as DataParameterFloat).Value;
                        break;

                    case "center":
                        lensDistortion.center.value = (property as DataParameterVector2).Value;
                        break;

                    case "scale":
                        lensDistortion.scale.value = (property as DataParameterFloat).Value;
                        break;

                }
            }
        }        

        public override string GetOverrideName() {
            return Name;
        }

        public override Type GetVolumeOverrideType() {
            return VolumeOverrideType;
        }
    }
}
