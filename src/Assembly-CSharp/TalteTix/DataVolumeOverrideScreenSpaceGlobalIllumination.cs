/*
 * Connects HDRP's GlobalIllumination volume component to a flat list of editable data parameters,
 * each looked up by a lowercase key string. Initialize registers the parameters.
 * SetPropertiesFromVolumeOverride copies a component's current values into them, and
 * SetVolumeOverrideProperty pushes one changed parameter back into the GlobalIllumination found in
 * a VolumeProfile. Enum settings are held as indices into an Enum.GetNames list and turned back
 * into enum members by name with Enum.Parse. After each push, SetEditorParameterVisibility shows
 * or hides parameters from the current tracing and mode choices, so Initialize must run before
 * either copy method, since both look parameters up by key.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataVolumeOverrideScreenSpaceGlobalIllumination : DataVolumeOverride
    {
        /// <summary>
        /// Public static and not readonly; GetOverrideName returns it, so assigning it changes the
        /// name every instance reports.
        /// </summary>
        public static string Name = "Screen Space Global Illumination";
        /// <summary>
        /// Read by GetVolumeOverrideType; like Name, it is shared by all instances.
        /// </summary>
        public static Type VolumeOverrideType = typeof(GlobalIllumination);

        /// <summary>
        /// The second argument of each constructor is the key that GetProperty and the switch in
        /// SetVolumeOverrideProperty match on. Renaming a key here without renaming it in both
        /// other methods breaks those lookups.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Properties.Add(new DataParameterBoolean("Active", "active", true, false, ""));

            Properties.Add(new DataParameterBoolean("Enable", "enable", true, true, ""));
            // The list holds the enum's names in Enum.GetNames order, which follows the underlying
            // values. The stored Value is a position in that list, not the enum value, and both
            // directions convert by matching the name string.
            Properties.Add(new DataParameterList("Ray Tracing Mode", "tracing", new List<string>(Enum.GetNames(typeof(RayCastingMode))), 0));
            Properties.Add(new DataParameterInt("Texture Lod Bias", "textureLodBias", 0, 7, 1, true, true, ""));
            // Ray Miss and Last Bounce Fallback Hierarchy build the same name list from
            // RayMarchingFallbackHierarchy, so a given index picks the same member for both.
            Properties.Add(new DataParameterList("Ray Miss", "rayMiss", new List<string>(Enum.GetNames(typeof(RayMarchingFallbackHierarchy))), 0, true, "", ""));
            Properties.Add(new DataParameterList("Last Bounce Fallback Hierarchy", "lastBounceFallbackHierarchy", new List<string>(Enum.GetNames(typeof(RayMarchingFallbackHierarchy))), 0, true, "", ""));

            Properties.Add(new DataParameterList("Mode", "mode", new List<string>(Enum.GetNames(typeof(RayTracingMode))), 0, true, "", ""));

            // Unlike the other lists, this index is passed straight to quality as the level
            // integer and read back unchanged. The list's position order must therefore equal the
            // level numbers: index 0 is sent as level 0.
            Properties.Add(new DataParameterList("Quality", "quality", new List<string>(Enum.GetNames(typeof(ScalableSettingLevelParameter.Level))), 0, true, "", ""));

            // Every parameter below names "custom" as its last argument, which refers to this
            // group's key.
            Properties.Add(new DataParameterGroup("Custom", "custom", "", false));

            Properties.Add(new DataParameterFloat("Ray length", "rayLength", 0f, 200f, 50f, true, true, "custom"));
            Properties.Add(new DataParameterFloat("Clamp Value", "clampValue", 0.0001f, 10f, 1f, true, true, "custom"));
            Properties.Add(new DataParameterInt("Sample Count", "sampleCount", 0, 32, 2, true, true, "custom"));
            Properties.Add(new DataParameterInt("Bounce Count", "bounceCount", 1, 8, 1, true, true, "custom"));
            Properties.Add(new DataParameterBoolean("Full Resolution", "fullResolution", true, true, "custom"));
            Properties.Add(new DataParameterBoolean("Half Resolution Denoiser", "halfResolutionDenoiser", true, true, "custom"));
            Properties.Add(new DataParameterBoolean("Denoise", "denoise", true, true, "custom"));
            Properties.Add(new DataParameterFloat("Denoiser Radius", "denoiserRadius", 0.001f, 1f, 0.6f, true, "custom"));
            Properties.Add(new DataParameterBoolean("Second Denoiser Pass", "secondDenoiserPass", true, true, "custom"));
            Properties.Add(new DataParameterBoolean("Receiver Motion Rejection", "receiverMotionRejection", true, true, "custom"));
            Properties.Add(new DataParameterInt("Max Ray Steps", "maxRaySteps", 1, 128, 1, true, true, "custom"));
            Properties.Add(new DataParameterBoolean("DenoiseSS", "denoiseSS", true, true, "custom"));
            Properties.Add(new DataParameterBoolean("Half Resolution DenoiserSS", "halfResolutionDenoiserSS", true, true, "custom"));
            Properties.Add(new DataParameterFloat("Denoiser RadiusSS", "denoiserRadiusSS", 0.001f, 1f, 0.6f, true, true, "custom"));
            Properties.Add(new DataParameterBoolean("Second Denoiser Pass SS", "secondDenoiserPassSS", true, true, "custom"));
            Properties.Add(new DataParameterBoolean("FullResolutionSS", "fullResolutionSS", true, true, "custom"));
            Properties.Add(new DataParameterFloat("Depth Buffer Thickness", "depthBufferThickness", 0f, 0.5f, 0.1f, true, true, "custom"));
        }

        /// <summary>
        /// Copies every registered setting from the component into its parameter, so values shown
        /// match the component. The "as" cast gives null for anything other than a
        /// GlobalIllumination, and the next member access then throws.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // For enum settings, the component's value is turned into a name with ToString and
            // located with Array.FindIndex. If tracing.value prints as the second name, Value
            // becomes 1; a value with no matching name gives -1. Quality is copied as its raw
            // level integer.
            GlobalIllumination globalIllumination = volumeOverride as GlobalIllumination;
            (GetProperty("active") as DataParameterBoolean).Value = globalIllumination.active;

            (GetProperty("enable") as DataParameterBoolean).Value = globalIllumination.enable.value;
            (GetProperty("mode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(RayTracingMode)), name => (name == globalIllumination.mode.value.ToString()));
            (GetProperty("tracing") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(RayCastingMode)), name => (name == globalIllumination.tracing.value.ToString()));

            (GetProperty("quality") as DataParameterList).Value = globalIllumination.quality.value;

            (GetProperty("maxRaySteps") as DataParameterInt).Value = globalIllumination.maxRaySteps;
            (GetProperty("denoiseSS") as DataParameterBoolean).Value = globalIllumination.denoiseSS;
            (GetProperty("halfResolutionDenoiserSS") as DataParameterBoolean).Value = globalIllumination.halfResolutionDenoiserSS;
            (GetProperty("denoiserRadiusSS") as DataParameterFloat).Value = globalIllumination.denoiserRadiusSS;
            (GetProperty("secondDenoiserPassSS") as DataParameterBoolean).Value = globalIllumination.secondDenoiserPassSS;
            (GetProperty("fullResolutionSS") as DataParameterBoolean).Value = globalIllumination.fullResolutionSS.value;
            (GetProperty("depthBufferThickness") as DataParameterFloat).Value = globalIllumination.depthBufferThickness.value;
            (GetProperty("rayMiss") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(RayMarchingFallbackHierarchy)), name => (name == globalIllumination.rayMiss.value.ToString()));
            (GetProperty("textureLodBias") as DataParameterInt).Value = globalIllumination.textureLodBias.value;
            (GetProperty("lastBounceFallbackHierarchy") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(RayMarchingFallbackHierarchy)), name => (name == globalIllumination.lastBounceFallbackHierarchy.value.ToString()));

            (GetProperty("rayLength") as DataParameterFloat).Value = globalIllumination.rayLength;
            (GetProperty("clampValue") as DataParameterFloat).Value = globalIllumination.clampValue;
            (GetProperty("sampleCount") as DataParameterInt).Value = globalIllumination.sampleCount.value;
            (GetProperty("bounceCount") as DataParameterInt).Value = globalIllumination.bounceCount.value;
            (GetProperty("denoise") as DataParameterBoolean).Value = globalIllumination.denoise;
            (GetProperty("halfResolutionDenoiser") as DataParameterBoolean).Value = globalIllumination.halfResolutionDenoiser;
            (GetProperty("denoiserRadius") as DataParameterFloat).Value = globalIllumination.denoiserRadius;
            (GetProperty("secondDenoiserPass") as DataParameterBoolean).Value = globalIllumination.secondDenoiserPass;
            (GetProperty("fullResolution") as DataParameterBoolean).Value = globalIllumination.fullResolution;
            (GetProperty("receiverMotionRejection") as DataParameterBoolean).Value = globalIllumination.receiverMotionRejection.value;
        }

        /// <summary>
        /// Applies one changed parameter, chosen by its key, to the profile's GlobalIllumination
        /// and then refreshes parameter visibility.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            // When the profile holds no GlobalIllumination, nothing is written, but visibility is
            // still recomputed below.
            if (volumeProfile.TryGet(out GlobalIllumination globalIllumination))
            {
                // Marks every parameter of the component as overridden, not only the one being
                // changed, on each call. As a result the profile supplies all of its values when
                // volumes are blended, and later direct .value assignments also take effect.
                globalIllumination.SetAllOverridesTo(true);

                switch (property.Name)
                {
                    case "active":
                        // active is the component's own enable flag, assigned directly rather than
                        // through Override.
                        globalIllumination.active = (property as DataParameterBoolean).Value;
                        break;

                    case "enable":
                        // Override sets the parameter's value and its override state together.
                        globalIllumination.enable.Override((property as DataParameterBoolean).Value);
                        break;

                    case "tracing":
                        // The stored index selects a name from the list, and Enum.Parse maps it
                        // back. For example, Value 1 picks the second name and yields that
                        // RayCastingMode member. Here .value is assigned without Override, relying
                        // on the override state already set above.
                        globalIllumination.tracing.value = (RayCastingMode)Enum.Parse(typeof(RayCastingMode), (property as DataParameterList).Values[(property as DataParameterList).Value]);
                        break;

                    case "quality":
                        // The list index is sent as the level integer.
                        globalIllumination.quality.Override((property as DataParameterList).Value);
                        // For levels 0, 1 and 2, fullResolution and maxRaySteps are read back from
                        // the component into their parameters, so the editor shows what the
                        // component reports once the level is set. Any other index leaves those
                        // two parameters as they were.
                        if ((property as DataParameterList).Value == 0 || (property as DataParameterList).Value == 1 || (property as DataParameterList).Value == 2)
                        {
                            (GetProperty("fullResolution") as DataParameterBoolean).Value = globalIllumination.fullResolution;
                            (GetProperty("maxRaySteps") as DataParameterInt).Value = globalIllumination.maxRaySteps;
                        }
                        break;

                    // rayLength, clampValue, denoise, denoiserRadius and the other cases that
                    // assign with "=" write plain properties on the component, not VolumeParameter
                    // overrides.
                    case "rayLength":
                        globalIllumination.rayLength = (property as DataParameterFloat).Value;
                        break;

                    case "clampValue":
                        globalIllumination.clampValue = (property as DataParameterFloat).Value;
                        break;

                    case "denoise":
                        globalIllumination.denoise = (property as DataParameterBoolean).Value;
                        break;

                    case "denoiserRadius":
                        globalIllumination.denoiserRadius = (property as DataParameterFloat).Value;
                        break;

                    case "denoiserRadiusSS":
                        globalIllumination.denoiserRadiusSS = (property as DataParameterFloat).Value;
                        break;

                    case "denoiseSS":
                        globalIllumination.denoiseSS = (property as DataParameterBoolean).Value;
                        break;

                    case "depthBufferThickness":
                        globalIllumination.depthBufferThickness.Override((property as DataParameterFloat).Value);
                        break;

                    case "fullResolution":
                        globalIllumination.fullResolution = (property as DataParameterBoolean).Value;
                        break;

                    case "fullResolutionSS":
                        globalIllumination.fullResolutionSS.Override((property as DataParameterBoolean).Value);
                        break;

                    case "halfResolutionDenoiser":
                        globalIllumination.halfResolutionDenoiser = (property as DataParameterBoolean).Value;
                        break;

                    case "halfResolutionDenoiserSS":
                        globalIllumination.halfResolutionDenoiserSS = (property as DataParameterBoolean).Value;
                        break;

                    case "maxMixedRaySteps":
                        globalIllumination.maxMixedRaySteps = (property as DataParameterInt).Value;
                        break;

                    case "maxRaySteps":
                        globalIllumination.maxRaySteps = (property as DataParameterInt).Value;
                        break;

                    case "rayMiss":
                        // The same index-to-name-to-Enum.Parse conversion as for tracing, passed
                        // through Override.
                        globalIllumination.rayMiss.Override((RayMarchingFallbackHierarchy)Enum.Parse(typeof(RayMarchingFallbackHierarchy), (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;

                    case "lastBounceFallbackHierarchy":
                        globalIllumination.lastBounceFallbackHierarchy.Override((RayMarchingFallbackHierarchy)Enum.Parse(typeof(RayMarchingFallbackHierarchy), (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;

                    case "mode":
                        // Changing mode changes which ray-traced parameters
                        // SetEditorParameterVisibility shows next.
                        globalIllumination.mode.Override((RayTracingMode)Enum.Parse(typeof(RayTracingMode), (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;

                    case "receiverMotionRejection":
                        globalIllumination.receiverMotionRejection.Override((property as DataParameterBoolean).Value);
                        break;

                    case "bounceCount":
                        globalIllumination.bounceCount.Override((property as DataParameterInt).Value);
                        break;

                    case "sampleCount":
                        globalIllumination.sampleCount.Override((property as DataParameterInt).Value);
                        break;

                    case "secondDenoiserPass":
                        globalIllumination.secondDenoiserPass = (property as DataParameterBoolean).Value;
                        break;

                    case "secondDenoiserPassSS":
                        globalIllumination.secondDenoiserPassSS = (property as DataParameterBoolean).Value;
                        break;

                    case "textureLodBias":
                        globalIllumination.textureLodBias.Override((property as DataParameterInt).Value);
                        break;
                }
            }

            // Runs after every property and even when TryGet failed. Visibility is driven by the
            // parameters' stored values, not by the component.
            SetEditorParameterVisibility();
        }

        /// <summary>
        /// Recomputes ShowOnEditor from the tracing parameter and, for ray tracing, from the mode
        /// parameter. Parameters never set here, such as active, enable, tracing, quality and
        /// rayMiss, keep whatever visibility they already had.
        /// </summary>
        private void SetEditorParameterVisibility()
        {
            // Ray marching shows the screen-space set (the SS parameters, maxRaySteps,
            // depthBufferThickness) and hides the ray-traced set.
            if ((RayCastingMode)Enum.Parse(typeof(RayCastingMode), (GetProperty("tracing") as DataParameterList).Values[(GetProperty("tracing") as DataParameterList).Value]) == RayCastingMode.RayMarching)
            {
                GetProperty("fullResolutionSS").ShowOnEditor = true;
                GetProperty("maxRaySteps").ShowOnEditor = true;
                GetProperty("denoiseSS").ShowOnEditor = true;
                GetProperty("halfResolutionDenoiserSS").ShowOnEditor = true;
                GetProperty("denoiserRadiusSS").ShowOnEditor = true;
                GetProperty("secondDenoiserPassSS").ShowOnEditor = true;
                GetProperty("depthBufferThickness").ShowOnEditor = true;

                GetProperty("fullResolution").ShowOnEditor = false;
                GetProperty("mode").ShowOnEditor = false;
                GetProperty("textureLodBias").ShowOnEditor = false;
                GetProperty("lastBounceFallbackHierarchy").ShowOnEditor = false;
                GetProperty("rayLength").ShowOnEditor = false;
                GetProperty("clampValue").ShowOnEditor = false;
                GetProperty("denoise").ShowOnEditor = false;
                GetProperty("halfResolutionDenoiser").ShowOnEditor = false;
                GetProperty("denoiserRadius").ShowOnEditor = false;
                GetProperty("secondDenoiserPass").ShowOnEditor = false;
                GetProperty("receiverMotionRejection").ShowOnEditor = false;

                // These repeat earlier assignments and also hide sampleCount and bounceCount. The
                // final state in ray marching is fullResolutionSS shown and fullResolution,
                // sampleCount and bounceCount hidden.
                GetProperty("fullResolutionSS").ShowOnEditor = true;
                GetProperty("fullResolution").ShowOnEditor = false;
                GetProperty("sampleCount").ShowOnEditor = false;
                GetProperty("bounceCount").ShowOnEditor = false;
            }
            // A separate if, not an else. When tracing is neither RayMarching nor RayTracing, no
            // visibility changes at all.
            if ((RayCastingMode)Enum.Parse(typeof(RayCastingMode), (GetProperty("tracing") as DataParameterList).Values[(GetProperty("tracing") as DataParameterList).Value]) == RayCastingMode.RayTracing)
            {
                // Set to shown here but hidden again below, so the final state in ray tracing is
                // hidden.
                GetProperty("fullResolutionSS").ShowOnEditor = true;

                GetProperty("maxRaySteps").ShowOnEditor = false;
                GetProperty("denoiseSS").ShowOnEditor = false;
                GetProperty("halfResolutionDenoiserSS").ShowOnEditor = false;
                GetProperty("denoiserRadiusSS").ShowOnEditor = false;
                GetProperty("secondDenoiserPassSS").ShowOnEditor = false;
                GetProperty("depthBufferThickness").ShowOnEditor = false;

                GetProperty("mode").ShowOnEditor = true;
                GetProperty("textureLodBias").ShowOnEditor = true;
                GetProperty("lastBounceFallbackHierarchy").ShowOnEditor = true;
                GetProperty("rayLength").ShowOnEditor = true;
                GetProperty("clampValue").ShowOnEditor = true;
                GetProperty("denoise").ShowOnEditor = true;
                GetProperty("halfResolutionDenoiser").ShowOnEditor = true;
                GetProperty("denoiserRadius").ShowOnEditor = true;
                GetProperty("secondDenoiserPass").ShowOnEditor = true;
                GetProperty("receiverMotionRejection").ShowOnEditor = true;

                GetProperty("fullResolutionSS").ShowOnEditor = false;

                // Quality shows sampleCount and bounceCount and hides fullResolution, and
                // Performance does the reverse. Any other mode value leaves these three parameters
                // as they were before this call.
                if ((RayTracingMode)Enum.Parse(typeof(RayTracingMode), (GetProperty("mode") as DataParameterList).Values[(GetProperty("mode") as DataParameterList).Value]) == RayTracingMode.Quality)
                {
                    GetProperty("fullResolution").ShowOnEditor = false;

                    GetProperty("sampleCount").ShowOnEditor = true;
                    GetProperty("bounceCount").ShowOnEditor = true;
                }
                if ((RayTracingMode)Enum.Parse(typeof(RayTracingMode), (GetProperty("mode") as DataParameterList).Values[(GetProperty("mode") as DataParameterList).Value]) == RayTracingMode.Performance)
                {
                    GetProperty("fullResolution").ShowOnEditor = true;

                    GetProperty("sampleCount").ShowOnEditor = false;
                    GetProperty("bounceCount").ShowOnEditor = false;
                }
            }
        }

        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the shared static type, so every instance reports GlobalIllumination unless
        /// VolumeOverrideType is reassigned.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
