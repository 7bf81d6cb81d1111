/*
 * Keeps an editable list of data parameters in sync with an HDRP ScreenSpaceReflection volume
 * override. Initialize builds the parameter list, and SetPropertiesFromVolumeOverride copies an
 * existing override's values into it. SetVolumeOverrideProperty pushes one changed parameter back
 * into the ScreenSpaceReflection found in a VolumeProfile, then refreshes which parameters the
 * editor shows. Every mapping between a parameter and the override goes through the parameter's
 * key string, such as "rayLength". Enum-backed lists go through an index into an enum name array.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Object = UnityEngine.Object;

namespace TalteTix
{
    /// <summary>
    /// Screen space reflection variant of DataVolumeOverride; the base class holds the Properties
    /// list and the GetProperty lookup that every method here works through.
    /// </summary>
    public class DataVolumeOverrideScreenSpaceReflexion : DataVolumeOverride
    {
        /// <summary>
        /// Display name returned by GetOverrideName; it is a public static mutable field, so a
        /// change to it affects every instance.
        /// </summary>
        public static string Name = "Screen Space Reflection";

        /// <summary>
        /// Unity type this wrapper drives, returned by GetVolumeOverrideType.
        /// </summary>
        public static Type VolumeOverrideType = typeof(ScreenSpaceReflection);


        /// <summary>
        /// Fills Properties with one parameter per ScreenSpaceReflection setting; the second string
        /// of each constructor is the key that GetProperty and the switch in
        /// SetVolumeOverrideProperty look up, so a key must be renamed in all three places at once.
        /// </summary>
        public override void Initialize()
        {
            // Runs the base setup before any parameter is added to Properties.
            base.Initialize();

            Properties.Add(new DataParameterBoolean("Active", "active", true, true));
            Properties.Add(new DataParameterBoolean("Enabled opaque", "enabled", true, true));
            Properties.Add(new DataParameterBoolean("Enabled transparent", "enabledTransparent", true, true));
            // The list entries are later passed to Enum.Parse as RayCastingMode names, so they
            // must spell those enum names exactly or Enum.Parse throws; their order must also
            // match the enum's name order, because SetPropertiesFromVolumeOverride maps back by
            // enum name index.
            Properties.Add(new DataParameterList("Tracing", "tracing", new List<string> {"RayMarching", "RayTracing"},
                1));
            // Built from the enum's own names, so every index maps to a valid
            // RayTracingFallbackHierachy value when parsed back.
            Properties.Add(new DataParameterList("Ray miss", "rayMiss",
                new List<string>(Enum.GetNames(typeof(RayTracingFallbackHierachy))), 0));
            Properties.Add(new DataParameterList("Last bounce fallback hierarchy", "lastBounceFallbackHierarchy",
                new List<string>(Enum.GetNames(typeof(RayTracingFallbackHierachy))), 0));
            // The quality index is written straight into the override's integer quality value;
            // indexes 0 to 2 trigger the presets in SetVolumeOverrideProperty, and index 3
            // ("Custom") applies none.
            Properties.Add(new DataParameterList("Quality", "quality", new List<string> {"Low", "Medium", "High", "Custom"},
                1));
            // The trailing "custom" is the same key as the DataParameterGroup added below, and it
            // is passed by every parameter from here on.
            Properties.Add(new DataParameterList("Algorithm", "usedAlgorithm",
                new List<string>(Enum.GetNames(typeof(ScreenSpaceReflectionAlgorithm))), 0, "custom"));

            // Group entry whose key "custom" the following parameters reference as their last
            // argument.
            Properties.Add(new DataParameterGroup("Custom", "custom", ""));
            Properties.Add(new DataParameterInt("Texture Lod Bias", "textureLodBias", 0, 7, 1, true, true, "custom"));
            Properties.Add(new DataParameterList("Ray tracing mode", "mode",
                new List<string>(Enum.GetNames(typeof(RayTracingMode))), 0, "custom"));

            Properties.Add(new DataParameterFloat("Min Smoothness", "minSmoothness", 0, 1, 0, true, "custom"));
            Properties.Add(
                new DataParameterFloat("Smoothness fade start", "smoothnessFadeStart", 0, 1, 1, true, "custom"));

            Properties.Add(new DataParameterBoolean("Full Resolution", "fullResolution", true, true, "custom"));
            Properties.Add(new DataParameterFloat("Ray length", "rayLength", 0, 200, 50, true, "custom"));
            Properties.Add(new DataParameterFloat("Clamp value", "clampValue", 0.001f, 10, 1.2f, true, "custom"));
            Properties.Add(new DataParameterInt("Sample count", "sampleCount", 1, 32, 1, true, true, "custom"));
            Properties.Add(new DataParameterInt("Bounce count", "bounceCount", 1, 8, 1, true, true, "custom"));

            Properties.Add(new DataParameterBoolean("Denoise", "denoise", true, true, "custom"));
            Properties.Add(new DataParameterInt("Denoiser radius", "denoiserRadius", 1, 32, 1, true, true, "custom"));

            Properties.Add(new DataParameterBoolean("Affect smooth surfaces", "affectSmoothSurfaces", true, true,
                "custom"));
            Properties.Add(new DataParameterBoolean("ReflectSky", "reflectSky", true, true, "custom"));

            Properties.Add(
                new DataParameterFloat("Screen fade distance", "screenFadeDistance", 0, 1, 0.5f, true, "custom"));
            Properties.Add(
                new DataParameterFloat("Object thickness", "depthBufferThickness", 0.001f, 1, 0.01f, true, "custom"));

            Properties.Add(new DataParameterInt("RayMax Iterations", "rayMaxIterations", 16, 1024, 32, true, true, "custom"));
            Properties.Add(new DataParameterInt("RayMax IterationsRT", "rayMaxIterationsRT", 4, 1024, 32, true, true, "custom"));

            Properties.Add(new DataParameterFloat("Accumulation Factor", "accumulationFactor", 0, 1, 1, true, true, "custom"));


        }

           

        /// <summary>
        /// Reads the current state of an existing ScreenSpaceReflection into the parameters, the
        /// reverse direction of SetVolumeOverrideProperty. Enum-backed lists get the position of
        /// the enum value's name in Enum.GetNames, and Array.FindIndex yields -1 when no name
        /// matches. For example, a tracing value of RayTracing lands on its index in the
        /// RayCastingMode name array, which must equal its index in the hand-written "tracing"
        /// list. This method sets parameter values but does not call SetEditorParameterVisibility.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // The as cast yields null for any other override type, so callers must pass a
            // ScreenSpaceReflection.
            var screenSpaceReflection = volumeOverride as ScreenSpaceReflection;


            // Writes index 3 ("Custom") into the source override before it is read, so the
            // "quality" parameter below always receives 3 and the copied values are not replaced
            // by a preset.
            screenSpaceReflection.quality.value = 3;

            (GetProperty("active") as DataParameterBoolean).Value = screenSpaceReflection.active;
            (GetProperty("quality") as DataParameterList).Value = screenSpaceReflection.quality.value;
            (GetProperty("rayLength") as DataParameterFloat).Value = screenSpaceReflection.rayLength;
            (GetProperty("rayMaxIterations") as DataParameterInt).Value = screenSpaceReflection.rayMaxIterations;
            (GetProperty("rayMaxIterationsRT") as DataParameterInt).Value = screenSpaceReflection.rayMaxIterationsRT;
            (GetProperty("clampValue") as DataParameterFloat).Value = screenSpaceReflection.clampValue;
            (GetProperty("fullResolution") as DataParameterBoolean).Value = screenSpaceReflection.fullResolution;
            (GetProperty("denoise") as DataParameterBoolean).Value = screenSpaceReflection.denoise;


            (GetProperty("active") as DataParameterBoolean).Value = screenSpaceReflection.active;
            (GetProperty("enabled") as DataParameterBoolean).Value = screenSpaceReflection.enabled.value;
            (GetProperty("enabledTransparent") as DataParameterBoolean).Value = screenSpaceReflection.enabledTransparent.value;
            (GetProperty("tracing") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(RayCastingMode)), 
		        name => name == screenSpaceReflection.tracing.value.ToString());

            (GetProperty("usedAlgorithm") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(ScreenSpaceReflectionAlgorithm)), 
		        name => name == screenSpaceReflection.usedAlgorithm.value.ToString());

            (GetProperty("minSmoothness") as DataParameterFloat).Value = screenSpaceReflection.minSmoothness;
            (GetProperty("smoothnessFadeStart") as DataParameterFloat).Value = screenSpaceReflection.smoothnessFadeStart;

            (GetProperty("reflectSky") as DataParameterBoolean).Value = screenSpaceReflection.reflectSky.value;
            (GetProperty("screenFadeDistance") as DataParameterFloat).Value = screenSpaceReflection.screenFadeDistance.value;
            (GetProperty("depthBufferThickness") as DataParameterFloat).Value = screenSpaceReflection.depthBufferThickness.value;

            (GetProperty("rayMiss") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(RayTracingFallbackHierachy)), 
		        name => name == screenSpaceReflection.rayMiss.value.ToString());
            (GetProperty("lastBounceFallbackHierarchy") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(RayTracingFallbackHierachy)), 
		        name => name == screenSpaceReflection.lastBounceFallbackHierarchy.value.ToString());
            (GetProperty("textureLodBias") as DataParameterInt).Value = screenSpaceReflection.textureLodBias.value;
            (GetProperty("mode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(RayTracingMode)), 
		        name => name == screenSpaceReflection.mode.value.ToString());

            (GetProperty("sampleCount") as DataParameterInt).Value = screenSpaceReflection.sampleCount.value;
            (GetProperty("bounceCount") as DataParameterInt).Value = screenSpaceReflection.bounceCount.value;
            (GetProperty("accumulationFactor") as DataParameterFloat).Value = screenSpaceReflection.accumulationFactor.value;
        }

        /// <summary>
        /// Applies one changed parameter, identified by its key in property.Name, to the
        /// ScreenSpaceReflection in the given profile, then recomputes editor visibility.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {

            // When the profile has no ScreenSpaceReflection component nothing is written, but
            // visibility is still refreshed below.
            if (volumeProfile.TryGet(out ScreenSpaceReflection screenSpaceReflection))
            {
                // Marks every parameter of the override as overridden on each call, so that fields
                // assigned through .value or plain properties below take effect without calling
                // Override on each one.
                screenSpaceReflection.SetAllOverridesTo(true);

                // Keys with no matching case, such as "affectSmoothSurfaces", fall through with no
                // change to the override.
                switch (property.Name)
                {
                    // Turning the whole effect on or off also forces both the opaque and the
                    // transparent enable flags to the same value.
                    case "active":
                        screenSpaceReflection.active = (property as DataParameterBoolean).Value;
                        screenSpaceReflection.enabled.Override((property as DataParameterBoolean).Value);
                        screenSpaceReflection.enabledTransparent.Override((property as DataParameterBoolean).Value);
                        break;

                    case "enabled":
                        screenSpaceReflection.enabled.Override((property as DataParameterBoolean).Value);
                        break;

                    case "enabledTransparent":
                        screenSpaceReflection.enabledTransparent.Override((property as DataParameterBoolean).Value);
                        break;

                    // Converts the selected list index back to the enum by name: Values[Value]
                    // gives the entry text, and Enum.Parse turns it into a RayCastingMode.
                    case "tracing":
                        screenSpaceReflection.tracing.Override((RayCastingMode)Enum.Parse(typeof(RayCastingMode),
                            (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;

                    // Same index-to-name-to-enum conversion as tracing, using the
                    // ScreenSpaceReflectionAlgorithm names the list was built from.
                    case "usedAlgorithm":
                        screenSpaceReflection.usedAlgorithm.Override((ScreenSpaceReflectionAlgorithm)Enum.Parse(typeof(ScreenSpaceReflectionAlgorithm),
                            (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;

                    // Assigned directly rather than through Override; the override flag was
                    // already set by SetAllOverridesTo above.
                    case "minSmoothness":
                        screenSpaceReflection.minSmoothness = (property as DataParameterFloat).Value;
                        break;

                    case "smoothnessFadeStart":
                        screenSpaceReflection.smoothnessFadeStart = (property as DataParameterFloat).Value;
                        break;

                    case "reflectSky":
                        screenSpaceReflection.reflectSky.Override((property as DataParameterBoolean).Value);
                        break;

                    case "screenFadeDistance":
                        screenSpaceReflection.screenFadeDistance.Override((property as DataParameterFloat).Value);
                        break;

                    case "depthBufferThickness":
                        screenSpaceReflection.depthBufferThickness.Override((property as DataParameterFloat).Value);
                        break;

                    // Changing quality stores the index and, for the three presets, overwrites
                    // several settings on the override only; the matching data parameters are not
                    // updated here.
                    case "quality":
                        // Despite its name this holds the newly selected quality index, read
                        // before it is applied.
                        var lastQuality = (property as DataParameterList).Value;

                        screenSpaceReflection.quality.Override((property as DataParameterList).Value);

                        // Preset for index 0 ("Low"): for example minSmoothness 0.6,
                        // smoothnessFadeStart 0.7, clampValue 0.8 and denoiserRadius 8, at reduced
                        // resolution.
                        if (lastQuality == 0)
                        {
                            screenSpaceReflection.minSmoothness = 0.6f;
                            screenSpaceReflection.smoothnessFadeStart = 0.7f;
                            screenSpaceReflection.rayLength = 50;
                            screenSpaceReflection.clampValue = 0.8f;
                            screenSpaceReflection.fullResolution = false;
                            screenSpaceReflection.denoise = true;
                            screenSpaceReflection.denoiserRadius = 8;
                        }
                        // Preset for index 1 ("Medium"): minSmoothness 0.4, smoothnessFadeStart
                        // 0.5, clampValue 1 and denoiserRadius 12, still at reduced resolution.
                        if (lastQuality == 1)
                        {
                            screenSpaceReflection.minSmoothness = 0.4f;
                            screenSpaceReflection.smoothnessFadeStart = 0.5f;
                            screenSpaceReflection.rayLength = 50;
                            screenSpaceReflection.clampValue = 1f;
                            screenSpaceReflection.fullResolution = false;
                            screenSpaceReflection.denoise = true;
                            screenSpaceReflection.denoiserRadius = 12;
                        }
                        // Preset for index 2 ("High") enables full resolution with zero smoothness
                        // thresholds and the widest denoiser radius, 16; index 3 matches none of
                        // these blocks, so custom values are kept.
                        if (lastQuality == 2)
                        {
                            screenSpaceReflection.minSmoothness = 0f;
                            screenSpaceReflection.smoothnessFadeStart = 0f;
                            screenSpaceReflection.rayLength = 50;
                            screenSpaceReflection.clampValue = 1.2f;
                            screenSpaceReflection.fullResolution = true;
                            screenSpaceReflection.denoise = true;
                            screenSpaceReflection.denoiserRadius = 16;
                        }

                        break;
                    case "rayMaxIterations":
                        screenSpaceReflection.rayMaxIterations = (property as DataParameterInt).Value;
                        break;
                    // Both fallback lists parse their entry through RayTracingFallbackHierachy,
                    // the enum their names came from in Initialize.
                    case "rayMiss":
                        screenSpaceReflection.rayMiss.Override((RayTracingFallbackHierachy)Enum.Parse(typeof(RayTracingFallbackHierachy),
                            (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;
                    case "lastBounceFallbackHierarchy":
                        screenSpaceReflection.lastBounceFallbackHierarchy.Override((RayTracingFallbackHierachy)Enum.Parse(typeof(RayTracingFallbackHierachy),
                            (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;
                    case "textureLodBias":
                        screenSpaceReflection.textureLodBias.Override((property as DataParameterInt).Value);
                        break;
                    // The parsed RayTracingMode also decides, in SetEditorParameterVisibility,
                    // whether fullResolution or the sample and bounce counts are shown.
                    case "mode":
                        screenSpaceReflection.mode.Override((RayTracingMode)Enum.Parse(typeof(RayTracingMode),
                            (property as DataParameterList).Values[(property as DataParameterList).Value]));
                        break;
                    case "rayMaxIterationsRT":
                        screenSpaceReflection.rayMaxIterationsRT = (property as DataParameterInt).Value;
                        break;
                    case "clampValue":
                        screenSpaceReflection.clampValue = (property as DataParameterFloat).Value;
                        break;
                    case "fullResolution":
                        screenSpaceReflection.fullResolution = (property as DataParameterBoolean).Value;
                        break;
                    case "sampleCount":
                        screenSpaceReflection.sampleCount.Override((property as DataParameterInt).Value);
                        break;
                    case "bounceCount":
                        screenSpaceReflection.bounceCount.Override((property as DataParameterInt).Value);
                        break;
                    case "denoise":
                        screenSpaceReflection.denoise = (property as DataParameterBoolean).Value;
                        break;
                    case "denoiserRadius":
                        screenSpaceReflection.denoiserRadius = (property as DataParameterInt).Value;
                        break;
                    // Writes .value instead of calling Override; the override flag was already
                    // switched on by SetAllOverridesTo.
                    case "accumulationFactor":
                        screenSpaceReflection.accumulationFactor.value = (property as DataParameterFloat).Value;
                        break;
                    case "rayLength":
                        screenSpaceReflection.rayLength = (property as DataParameterFloat).Value;
                        break;
                }

            }

            // Runs after every property change, so a change to tracing, usedAlgorithm or mode
            // immediately updates the visible parameter set.
            SetEditorParameterVisibility();
        }


        /// <summary>
        /// Sets ShowOnEditor for the tracing-dependent parameters, based on the parameters' own
        /// list selections rather than on the volume override. RayMarching and RayTracing each set
        /// their own visible set; any other tracing value leaves visibility unchanged.
        /// </summary>
        private void SetEditorParameterVisibility()
        {
            // Parses the selected tracing entry each time; a list entry that is not a
            // RayCastingMode name would make Enum.Parse throw here.
            if (((RayCastingMode)Enum.Parse(typeof(RayCastingMode), (GetProperty("tracing") as DataParameterList).Values[(GetProperty("tracing") as DataParameterList).Value])) == RayCastingMode.RayMarching)
            {
                GetProperty("usedAlgorithm").ShowOnEditor = true;
                GetProperty("minSmoothness").ShowOnEditor = true;
                GetProperty("smoothnessFadeStart").ShowOnEditor = true;
                GetProperty("reflectSky").ShowOnEditor = true;
                GetProperty("screenFadeDistance").ShowOnEditor = true;
                GetProperty("quality").ShowOnEditor = true;
                GetProperty("depthBufferThickness").ShowOnEditor = true;
                GetProperty("rayMaxIterations").ShowOnEditor = true;

                // Parameters that apply only to ray tracing are hidden while ray marching is
                // selected.
                GetProperty("rayMiss").ShowOnEditor = false;
                GetProperty("lastBounceFallbackHierarchy").ShowOnEditor = false;
                GetProperty("textureLodBias").ShowOnEditor = false;
                GetProperty("mode").ShowOnEditor = false;

                GetProperty("clampValue").ShowOnEditor = false;
                GetProperty("fullResolution").ShowOnEditor = false;
                GetProperty("rayLength").ShowOnEditor = false;
                GetProperty("denoise").ShowOnEditor = false;
                GetProperty("denoiserRadius").ShowOnEditor = false;
                GetProperty("affectSmoothSurfaces").ShowOnEditor = false;
                GetProperty("accumulationFactor").ShowOnEditor = false;

                GetProperty("sampleCount").ShowOnEditor = false;
                GetProperty("bounceCount").ShowOnEditor = false;
                GetProperty("rayMaxIterationsRT").ShowOnEditor = false;


                // Within ray marching, the accumulation factor is shown for every algorithm except
                // Approximation, which overrides the false set a few lines above.
                if (((ScreenSpaceReflectionAlgorithm)Enum.Parse(typeof(ScreenSpaceReflectionAlgorithm), (GetProperty("usedAlgorithm") as DataParameterList).Values[(GetProperty("usedAlgorithm") as DataParameterList).Value])) == ScreenSpaceReflectionAlgorithm.Approximation)
                {
                    GetProperty("accumulationFactor").ShowOnEditor = false;
                }else
                {
                    GetProperty("accumulationFactor").ShowOnEditor = true;
                }

            }

            // Checked separately rather than with else, so both blocks read the tracing selection
            // independently.
            if (((RayCastingMode)Enum.Parse(typeof(RayCastingMode), (GetProperty("tracing") as DataParameterList).Values[(GetProperty("tracing") as DataParameterList).Value])) == RayCastingMode.RayTracing)
            {
                GetProperty("usedAlgorithm").ShowOnEditor = false;
                GetProperty("minSmoothness").ShowOnEditor = true;
                GetProperty("smoothnessFadeStart").ShowOnEditor = true;
                GetProperty("reflectSky").ShowOnEditor = false;
                GetProperty("screenFadeDistance").ShowOnEditor = false;
                GetProperty("depthBufferThickness").ShowOnEditor = false;
                GetProperty("accumulationFactor").ShowOnEditor = false;
                GetProperty("rayMaxIterations").ShowOnEditor = false;

                GetProperty("rayMiss").ShowOnEditor = true;
                GetProperty("lastBounceFallbackHierarchy").ShowOnEditor = true;
                GetProperty("textureLodBias").ShowOnEditor = true;
                GetProperty("mode").ShowOnEditor = true;
                GetProperty("quality").ShowOnEditor = true;

                GetProperty("clampValue").ShowOnEditor = true;
                GetProperty("rayLength").ShowOnEditor = true;
                GetProperty("denoise").ShowOnEditor = true;
                GetProperty("denoiserRadius").ShowOnEditor = true;
                GetProperty("affectSmoothSurfaces").ShowOnEditor = true;

                GetProperty("sampleCount").ShowOnEditor = true;
                GetProperty("bounceCount").ShowOnEditor = true;

                // For ray tracing, Quality mode shows the sample and bounce counts and hides
                // fullResolution; Performance does the reverse. Any other mode leaves
                // fullResolution at its previous visibility.
                if (((RayTracingMode)Enum.Parse(typeof(RayTracingMode), (GetProperty("mode") as DataParameterList).Values[(GetProperty("mode") as DataParameterList).Value])) == RayTracingMode.Quality)
                {
                    GetProperty("fullResolution").ShowOnEditor = false;
                    GetProperty("sampleCount").ShowOnEditor = true;
                    GetProperty("bounceCount").ShowOnEditor = true;
                }

                if (((RayTracingMode)Enum.Parse(typeof(RayTracingMode), (GetProperty("mode") as DataParameterList).Values[(GetProperty("mode") as DataParameterList).Value])) == RayTracingMode.Performance)
                {
                    GetProperty("fullResolution").ShowOnEditor = true;
                    GetProperty("sampleCount").ShowOnEditor = false;
                    GetProperty("bounceCount").ShowOnEditor = false;
                }

            }


        }


        /// <summary>
        /// Returns the static Name, so all instances report the same label.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the static type, which callers can use to find or create the matching component
        /// in a VolumeProfile.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
