/*
 * Mirrors HDRP's screen-space ambient occlusion override as a flat list of named editor parameters
 * and keeps the two in step. Initialize registers the parameters under string keys.
 * SetPropertiesFromVolumeOverride copies an existing override into those parameters, and
 * SetVolumeOverrideProperty pushes one edited parameter back into the profile's override, matching
 * on the same keys. Both copy directions end by recomputing which parameters the editor shows,
 * based on the rayTracing and temporalAccumulation flags. Editing several quality-driven values
 * flips the editor's quality choice to custom, while choosing a named level pulls some of that
 * level's values back into the editor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataVolumeOverrideAmbientOcclusion : DataVolumeOverride
    {
        /// <summary>
        /// Display name returned by GetOverrideName; VolumeOverrideType below is what
        /// GetVolumeOverrideType reports.
        /// </summary>
        public static string Name = "Ambient Occlusion";
        public static Type VolumeOverrideType = typeof(ScreenSpaceAmbientOcclusion);

        public override void Initialize()
        {
            base.Initialize();

            // The second argument of each parameter is the key that GetProperty, the switch in
            // SetVolumeOverrideProperty and SetEditorParameterVisibility look up, so renaming a
            // key means changing every one of those uses.
            Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            Properties.Add(new DataParameterBoolean("Ray Tracing", "rayTracing"));
            // LayerMask.GetMask skips layer names it can't find, so this default is 0 when no
            // layer named Outputs exists.
            Properties.Add(new DataParameterLayerMask("Layer Mask", "layerMask", LayerMask.GetMask("Outputs")));

            Properties.Add(new DataParameterFloat("Ray Length", "rayLength", 0.01f, 100, 5));
            Properties.Add(new DataParameterInt("Sample Count", "sampleCount", 1, 64));
            Properties.Add(new DataParameterBoolean("Denoise", "denoise", true));
            Properties.Add(new DataParameterFloat("Denoiser Radius", "denoiserRadius", 0.001f, 1, 0.001f));
            Properties.Add(new DataParameterFloat("Intensity", "intensity", 0, 4));
            Properties.Add(new DataParameterFloat("Direct Lighting Strength", "directLightingStrength", 0, 1));

            Properties.Add(new DataParameterFloat("Radius", "radius", 0.25f, 5));
            // Options are the ScalableSettingLevelParameter.Level names in declaration order, so
            // an option index is passed on as the level's int value; the value 3 written further
            // down marks custom.
            Properties.Add(new DataParameterList("Quality", "quality", new List<string>(System.Enum.GetNames(typeof(ScalableSettingLevelParameter.Level)))));
            Properties.Add(new DataParameterInt("Maximum Radius In Pixels", "maximumRadiusInPixels", 16, 256, 16));
            Properties.Add(new DataParameterBoolean("Full Resolution", "fullResolution"));
            Properties.Add(new DataParameterInt("Step Count", "stepCount", 2, 32, 2));
            Properties.Add(new DataParameterInt("Direction Count", "directionCount", 1, 6));
            Properties.Add(new DataParameterFloat("Blur Sharpness", "blurSharpness", 0, 1));
            Properties.Add(new DataParameterBoolean("Temporal Accumulation", "temporalAccumulation"));
            Properties.Add(new DataParameterFloat("Spatial Bilateral Aggressiveness", "spatialBilateralAggressiveness", 0, 1));
            Properties.Add(new DataParameterFloat("Ghosting Reduction", "ghostingReduction", 0, 1));
            Properties.Add(new DataParameterBoolean("Bilateral Upsample", "bilateralUpsample"));
        }

        /// <summary>
        /// Expects a ScreenSpaceAmbientOcclusion; for any other type the as-cast yields null and
        /// the first member access throws. Values such as rayLength, sampleCount and stepCount are
        /// read without .value because the component exposes them directly.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            ScreenSpaceAmbientOcclusion screenSpaceAmbientOcclusion = volumeOverride as ScreenSpaceAmbientOcclusion;

            (GetProperty("active") as DataParameterBoolean).Value = screenSpaceAmbientOcclusion.active;
            (GetProperty("rayTracing") as DataParameterBoolean).Value = screenSpaceAmbientOcclusion.rayTracing.value;
            (GetProperty("layerMask") as DataParameterLayerMask).Value = screenSpaceAmbientOcclusion.layerMask.value;
            (GetProperty("rayLength") as DataParameterFloat).Value = screenSpaceAmbientOcclusion.rayLength;
            (GetProperty("sampleCount") as DataParameterInt).Value = screenSpaceAmbientOcclusion.sampleCount;
            (GetProperty("denoise") as DataParameterBoolean).Value = screenSpaceAmbientOcclusion.denoise;
            (GetProperty("denoiserRadius") as DataParameterFloat).Value = screenSpaceAmbientOcclusion.denoiserRadius;
            (GetProperty("intensity") as DataParameterFloat).Value = screenSpaceAmbientOcclusion.intensity.value;
            (GetProperty("directLightingStrength") as DataParameterFloat).Value = screenSpaceAmbientOcclusion.directLightingStrength.value;

            (GetProperty("radius") as DataParameterFloat).Value = screenSpaceAmbientOcclusion.radius.value;
            (GetProperty("quality") as DataParameterList).Value = screenSpaceAmbientOcclusion.quality.value;       
            (GetProperty("maximumRadiusInPixels") as DataParameterInt).Value = screenSpaceAmbientOcclusion.maximumRadiusInPixels;
            (GetProperty("fullResolution") as DataParameterBoolean).Value = screenSpaceAmbientOcclusion.fullResolution;
            (GetProperty("stepCount") as DataParameterInt).Value = screenSpaceAmbientOcclusion.stepCount;
            (GetProperty("directionCount") as DataParameterInt).Value = screenSpaceAmbientOcclusion.directionCount;
            (GetProperty("blurSharpness") as DataParameterFloat).Value = screenSpaceAmbientOcclusion.blurSharpness.value;
            (GetProperty("temporalAccumulation") as DataParameterBoolean).Value = screenSpaceAmbientOcclusion.temporalAccumulation.value;
            (GetProperty("spatialBilateralAggressiveness") as DataParameterFloat).Value = screenSpaceAmbientOcclusion.spatialBilateralAggressiveness.value;
            (GetProperty("bilateralUpsample") as DataParameterBoolean).Value = screenSpaceAmbientOcclusion.bilateralUpsample;
            (GetProperty("ghostingReduction") as DataParameterFloat).Value = screenSpaceAmbientOcclusion.ghostingReduction.value;

            // Runs after every value is copied, so visibility reflects the loaded rayTracing and
            // temporalAccumulation.
            SetEditorParameterVisibility();
        }

        /// <summary>
        /// Writes only the parameter named by property into the profile's
        /// ScreenSpaceAmbientOcclusion, and names with no case are ignored. If the profile has no
        /// such component nothing is written, but visibility is still refreshed. Values wrapped in
        /// volume parameters go through Override, which also turns on their override state; the
        /// others are assigned directly.
        /// </summary>
        public override void SetVolumeOverrideProperty(UnityEngine.Rendering.VolumeProfile volumeProfile, DataParameter property)
        {
            if (volumeProfile.TryGet(out ScreenSpaceAmbientOcclusion screenSpaceAmbientOcclusion))
            {
                switch (property.Name)
                {
                    case "active":
                        // active is a plain bool on the component, not a volume parameter, so it
                        // is assigned rather than overridden.
                        screenSpaceAmbientOcclusion.active = (property as DataParameterBoolean).Value;
                        break;
                    case "rayTracing":
                        screenSpaceAmbientOcclusion.rayTracing.Override((property as DataParameterBoolean).Value);
                        break;
                    case "intensity":
                        screenSpaceAmbientOcclusion.intensity.Override((property as DataParameterFloat).Value);
                        break;
                    case "directLightingStrength":
                        screenSpaceAmbientOcclusion.directLightingStrength.Override((property as DataParameterFloat).Value);
                        break;
                    case "radius":
                        screenSpaceAmbientOcclusion.radius.Override((property as DataParameterFloat).Value);
                        break;
                    case "layerMask":
                        screenSpaceAmbientOcclusion.layerMask.Override((property as DataParameterLayerMask).Value);
                        break;
                    case "quality":
                        screenSpaceAmbientOcclusion.quality.Override((property as DataParameterList).Value);

                        // For a named level (0, 1 or 2), maximumRadiusInPixels, fullResolution and
                        // stepCount are read back from the component after the Override above and
                        // copied into the editor, so those fields show what the level now
                        // supplies. For 3 (custom) the editor keeps its values. Example: picking
                        // index 2 refreshes those three fields, while rayLength, sampleCount,
                        // denoise and denoiserRadius are left unchanged.
                        if ((((property as DataParameterList).Value == 0) || ((property as DataParameterList).Value == 1) || ((property as DataParameterList).Value == 2)))
                        {
                            (GetProperty("maximumRadiusInPixels") as DataParameterInt).Value = screenSpaceAmbientOcclusion.maximumRadiusInPixels;
                            (GetProperty("fullResolution") as DataParameterBoolean).Value = screenSpaceAmbientOcclusion.fullResolution;                       
                            (GetProperty("stepCount") as DataParameterInt).Value = screenSpaceAmbientOcclusion.stepCount;
                        }
                        break;
                    case "maximumRadiusInPixels":
                        // Each of these quality-driven values is written straight to the
                        // component, and then the editor's quality parameter is set to 3 so the
                        // dropdown reads custom; the case itself doesn't call quality.Override.
                        screenSpaceAmbientOcclusion.maximumRadiusInPixels = (property as DataParameterInt).Value;
                        (GetProperty("quality") as DataParameterList).Value = 3; // set custom
                        break;
                    case "fullResolution":
                        screenSpaceAmbientOcclusion.fullResolution = (property as DataParameterBoolean).Value;
                        (GetProperty("quality") as DataParameterList).Value = 3; // set custom
                        break;
                    case "stepCount":
                        screenSpaceAmbientOcclusion.stepCount = (property as DataParameterInt).Value;
                        (GetProperty("quality") as DataParameterList).Value = 3; // set custom
                        break;
                    case "rayLength":
                        screenSpaceAmbientOcclusion.rayLength = (property as DataParameterFloat).Value;
                        (GetProperty("quality") as DataParameterList).Value = 3; // set custom
                        break;
                    case "sampleCount":
                        screenSpaceAmbientOcclusion.sampleCount = (property as DataParameterInt).Value;
                        (GetProperty("quality") as DataParameterList).Value = 3; // set custom
                        break;
                    case "denoise":
                        screenSpaceAmbientOcclusion.denoise = (property as DataParameterBoolean).Value;
                        (GetProperty("quality") as DataParameterList).Value = 3; // set custom
                        break;
                    case "denoiserRadius":
                        screenSpaceAmbientOcclusion.denoiserRadius = (property as DataParameterFloat).Value;
                        (GetProperty("quality") as DataParameterList).Value = 3; // set custom
                        break;
                    case "directionCount":
                        // Unlike the cases just above, directionCount is written without switching
                        // the editor's quality to custom.
                        screenSpaceAmbientOcclusion.directionCount = (property as DataParameterInt).Value;
                        break;
                    case "blurSharpness":
                        screenSpaceAmbientOcclusion.blurSharpness.Override((property as DataParameterFloat).Value);
                        break;
                    case "temporalAccumulation":
                        screenSpaceAmbientOcclusion.temporalAccumulation.Override((property as DataParameterBoolean).Value);
                        break;
                    case "spatialBilateralAggressiveness":
                        screenSpaceAmbientOcclusion.spatialBilateralAggressiveness.Override((property as DataParameterFloat).Value);
                        break;
                    case "ghostingReduction":
                        screenSpaceAmbientOcclusion.ghostingReduction.Override((property as DataParameterFloat).Value);
                        break;
                    case "bilateralUpsample":
                        screenSpaceAmbientOcclusion.bilateralUpsample = (property as DataParameterBoolean).Value;
                        break;
                }
            }
            // Runs even when TryGet fails, so visibility always follows the current editor values.
            SetEditorParameterVisibility();
        }

        /// <summary>
        /// Visibility depends only on the editor's own rayTracing and temporalAccumulation values,
        /// not on the component. Ray tracing on shows the five ray-traced fields and hides radius
        /// and the three MLAO sampling fields, and off does the reverse; temporal accumulation
        /// likewise swaps its two fields against directionCount and blurSharpness. Parameters not
        /// named here keep their current ShowOnEditor. Example: rayTracing false with
        /// temporalAccumulation true shows radius, maximumRadiusInPixels, fullResolution,
        /// stepCount, spatialBilateralAggressiveness and ghostingReduction.
        /// </summary>
        private void SetEditorParameterVisibility()
        {
            bool rayTracing = (GetProperty("rayTracing") as DataParameterBoolean).Value;

            GetProperty("layerMask").ShowOnEditor = rayTracing;
            GetProperty("rayLength").ShowOnEditor = rayTracing;
            GetProperty("sampleCount").ShowOnEditor = rayTracing;
            GetProperty("denoise").ShowOnEditor = rayTracing;
            GetProperty("denoiserRadius").ShowOnEditor = rayTracing;

            GetProperty("radius").ShowOnEditor = !rayTracing; // MLAO
            GetProperty("maximumRadiusInPixels").ShowOnEditor = !rayTracing; // MLAO
            GetProperty("fullResolution").ShowOnEditor = !rayTracing; // MLAO
            GetProperty("stepCount").ShowOnEditor = !rayTracing; // MLAO

            bool temporalAccumulation = (GetProperty("temporalAccumulation") as DataParameterBoolean).Value;

            GetProperty("spatialBilateralAggressiveness").ShowOnEditor = temporalAccumulation; // MLAO
            GetProperty("ghostingReduction").ShowOnEditor = temporalAccumulation; // MLAO

            GetProperty("directionCount").ShowOnEditor = !temporalAccumulation; // MLAO
            GetProperty("blurSharpness").ShowOnEditor = !temporalAccumulation; // MLAO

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
