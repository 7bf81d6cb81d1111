/*
 * Connects an editable parameter list to HDRP's PathTracing volume override. Initialize registers
 * keyed Boolean, Int, Float and List parameters, with some placed under group keys.
 * SetPropertiesFromVolumeOverride copies a PathTracing component's values into those parameters.
 * SetVolumeOverrideProperty writes one edited parameter back into a VolumeProfile's PathTracing
 * override. After each write, it sets which denoiser sub-options are shown in the editor. List
 * parameters store an index into an array of enum names instead of the enum value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

using System;
using UnityEngine.Rendering.Denoising;

namespace TalteTix
{
public class DataVolumeOverridePathTracing : DataVolumeOverride
        {

        /// <summary>
        /// Hides the base Name with `new`, so base-typed code reading Name gets the base field;
        /// GetOverrideName returns this value.
        /// </summary>
        public new static string Name = "Path Tracing";

        /// <summary>
        /// GetVolumeOverrideType returns this type.
        /// </summary>
        public static System.Type VolumeOverrideType = typeof(PathTracing);
        PathTracing pathTracing;

        /// <summary>
        /// Runs base setup first, then appends parameters. The second argument of each is the key
        /// that GetProperty and the switch in SetVolumeOverrideProperty look up, so renaming a key
        /// means changing it in all three places.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();      

            this.Properties.Add(new DataParameterBoolean("Active", "active", true, true));
            this.Properties.Add(new DataParameterBoolean("Enable", "enable", true, true));
            // The group key "settings" must match the last argument of the parameters meant to
            // appear under this group.
            this.Properties.Add(new DataParameterGroup("Settings", "settings",""));
            this.Properties.Add(new DataParameterInt("Maximum Samples", "maximumSamples", 1, 16384, 128, true, "settings"));
            this.Properties.Add(new DataParameterInt("Minimum Depth", "minimumDepth", 1,32,1, true, "settings"));
            this.Properties.Add(new DataParameterInt("Maximum Depth", "maximumDepth", 1,32,4, true, "settings"));
            this.Properties.Add(new DataParameterFloat("Maximum Intensity", "maximumIntensity",1.0f,100,10, true, "settings"));
            // The choices are the SkyImportanceSamplingMode names in GetNames order, so the stored
            // list value is a position in that array.
            this.Properties.Add(new DataParameterList("SkyImportance Sampling", "skyImportanceSampling", new List<string>(Enum.GetNames(typeof(SkyImportanceSamplingMode))), 0 ,true,"On","settings"));

            // Child parameters name this group by the key "denois", so it must stay spelled the
            // same in both places.
            this.Properties.Add(new DataParameterGroup("Denoise", "denois", ""));
            // The choices come from DenoiserType names, while SetVolumeOverrideProperty writes
            // HDDenoiserType values by fixed index.
            this.Properties.Add(new DataParameterList("Denoising", "denoising", new List<string>(Enum.GetNames(typeof(DenoiserType))), 0,true,"None", "denois"));
            this.Properties.Add(new DataParameterBoolean("Use AOVs","useAOVs" , true,true, "denois"));
            this.Properties.Add(new DataParameterBoolean("Temporal", "temporal", true, true, "denois"));

        }

        /// <summary>
        /// Copies a live PathTracing component into the parameters. `as` gives null for any other
        /// override type.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            var pathTracing = volumeOverride as PathTracing;
            (this.GetProperty("active") as DataParameterBoolean).Value = pathTracing.active;
            (this.GetProperty("enable") as DataParameterBoolean).Value = pathTracing.enable.value;
            (this.GetProperty("maximumSamples") as DataParameterInt).Value = pathTracing.maximumSamples.value;
            (this.GetProperty("minimumDepth") as DataParameterInt).Value = pathTracing.minimumDepth.value;
            (this.GetProperty("maximumDepth") as DataParameterInt).Value = pathTracing.maximumDepth.value;
            (this.GetProperty("maximumIntensity") as DataParameterFloat).Value = pathTracing.maximumIntensity.value;
            (this.GetProperty("skyImportanceSampling") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(SkyImportanceSamplingMode)), name => name == (pathTracing.skyImportanceSampling.value).ToString());
            (this.GetProperty("denoising") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(DenoiserType)), name => name == (pathTracing.denoising.value).ToString());
            (this.GetProperty("useAOVs") as DataParameterBoolean).Value = pathTracing.useAOVs.value;
            (this.GetProperty("temporal") as DataParameterBoolean).Value = pathTracing.temporal.value;
           
        }

        /// <summary>
        /// Applies a single changed parameter, chosen by its Name, to the profile's PathTracing
        /// override.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            

            // If the profile has no PathTracing override, nothing is written, but visibility is
            // still refreshed below.
            if (volumeProfile.TryGet(out PathTracing volume))
            {
                // Turns on the override flag of every parameter in the component, so the values
                // written here take effect instead of the defaults.
                volume.SetAllOverridesTo(true);

                switch (property.Name)
                {

                    case "active":
                        volume.active = (property as DataParameterBoolean).Value;
                        break;
                    case "enable":
                        volume.enable.value = (property as DataParameterBoolean).Value;
                        break;
                    case "state":
                        int indexState = (property as DataParameterList).Value;
                        if (indexState == 0)
                        {
                            Debug.Log(" 0 ");
                        }
                        if (indexState == 1)
                        {
                            Debug.Log(" 1 ");
                        }
                        if (indexState == 2)
                        {
                            Debug.Log(" 2 ");
                        }
                        break;
                    case "maximumSamples":
                        volume.maximumSamples.value = (property as DataParameterInt).Value;
                        Debug.Log(" maximumSamples ");
                        break;
                    case "minimumDepth":
                        volume.minimumDepth.value = (property as DataParameterInt).Value;
                        break;
                    case "maximumDepth":
                        volume.maximumDepth.value = (property as DataParameterInt).Value;
                        break;
                    case "maximumIntensity":
                        volume.maximumIntensity.value = (property as DataParameterFloat).Value;
                        break;
                    // Fixed mapping: 0 is Automatic, 1 is On, 2 is Off. Any other index leaves the
                    // current mode unchanged.
                    case "skyImportanceSampling":
                        int indexSkyImportanceSampling = (property as DataParameterList).Value;
                        if (indexSkyImportanceSampling == 0)
                        {
                            volume.skyImportanceSampling.value = SkyImportanceSamplingMode.Automatic;
                        }
                        if (indexSkyImportanceSampling == 1)
                        {
                            volume.skyImportanceSampling.value = SkyImportanceSamplingMode.On;
                        }
                        if (indexSkyImportanceSampling == 2)
                        {
                            volume.skyImportanceSampling.value = SkyImportanceSamplingMode.Off;
                        }
                        break;
                    // Fixed mapping: 0 is None, 1 is Optix, 2 is OpenImageDenoise. Indices outside
                    // 0 to 2 change nothing.
                    case "denoising":
                        int indexDenoisedType = (property as DataParameterList).Value;
                        if (indexDenoisedType == 0)
                        {
                            volume.denoising.value = HDDenoiserType.None;
                        }
                        if (indexDenoisedType == 1)
                        {

                            volume.denoising.value = HDDenoiserType.Optix;
                        }
                        if (indexDenoisedType == 2)
                        {

                            volume.denoising.value = HDDenoiserType.OpenImageDenoise;
                        }
                        break;
                    case "useAOVs":
                        volume.useAOVs.value = (property as DataParameterBoolean).Value;
                        break;
                    case "temporal":
                        volume.temporal.value = (property as DataParameterBoolean).Value;
                        break;

                }
               
            }
            // Runs after every parameter change, so the sub-options always follow the denoiser
            // currently selected.
            SetEditorParameterVisibility();
        }

            /// <summary>
            /// Turns the selected list index back into a name through Values, then parses it as a
            /// DenoiserType. None hides both options, OpenImageDenoise shows both, and Optix shows
            /// only Use AOVs. Any other denoiser leaves both flags as they were.
            /// </summary>
            private void SetEditorParameterVisibility()
        {
            if ((DenoiserType)Enum.Parse(typeof(DenoiserType), (this.GetProperty("denoising") as DataParameterList).Values[(this.GetProperty("denoising") as DataParameterList).Value]) == DenoiserType.None)
            {
                GetProperty("useAOVs").ShowOnEditor = false;
                GetProperty("temporal").ShowOnEditor = false;
            }
            if ((DenoiserType)Enum.Parse(typeof(DenoiserType), (this.GetProperty("denoising") as DataParameterList).Values[(this.GetProperty("denoising") as DataParameterList).Value]) == DenoiserType.OpenImageDenoise)
            {
                GetProperty("useAOVs").ShowOnEditor = true;
                GetProperty("temporal").ShowOnEditor = true;
            }
            if ((DenoiserType)Enum.Parse(typeof(DenoiserType), (this.GetProperty("denoising") as DataParameterList).Values[(this.GetProperty("denoising") as DataParameterList).Value]) == DenoiserType.Optix)
            {
                GetProperty("useAOVs").ShowOnEditor = true;
                GetProperty("temporal").ShowOnEditor = false;
            }


        }

    

        /// <summary>
        /// Returns the display name held in the static Name field.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the PathTracing type held in VolumeOverrideType.
        /// </summary>
        public override System.Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
}
}
