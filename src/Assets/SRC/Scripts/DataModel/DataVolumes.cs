/*
 * Wraps two HDRP volume overrides, fog and gradient sky, as lists of named editor parameters, each
 * looked up by its internal key string through GetProperty. Initialize builds the parameter list
 * once. SetPropertiesFromVolumeOverride copies an existing override's values into those
 * parameters. SetVolumeOverrideProperty writes a single changed parameter back into the profile's
 * override, chosen by its key. After every write, a private visibility pass shows or hides the
 * editor fields that only matter in certain modes. Because both directions match on the same key
 * strings, the keys in Initialize, the copy methods and the switch statements must stay identical.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    /// <summary>
    /// Editor data model for the HDRP Fog override; parameters are grouped under the "skyColor",
    /// "volumetricFog" and "fogquality" group keys.
    /// </summary>
    public class DataVolumeOverrideFog : DataVolumeOverride
    {
        /// <summary>
        /// Display name returned by GetOverrideName; it is a mutable static, so changing it affects
        /// every instance.
        /// </summary>
        public static string Name = "Fog";
        /// <summary>
        /// Override type returned by GetVolumeOverrideType, used to match this wrapper to a Fog
        /// component.
        /// </summary>
        public static Type VolumeOverrideType = typeof(Fog);

        /// <summary>
        /// Order of Properties matters only for display; lookups elsewhere go by the second
        /// constructor argument, the key, so each key must be unique in this list.
        /// </summary>
        public override void Initialize()
        {
            // Runs the base setup before adding parameters, so any state the base prepares exists
            // before this method adds to Properties.
            base.Initialize();

            //base fog properties
            Properties.Add(new DataParameterBoolean("Active", "active", true, false, ""));
            // Unlike "active", which maps to the component's plain bool, this key maps to the
            // fog's enabled volume parameter.
            Properties.Add(new DataParameterBoolean("Enable", "enabled", true, true, ""));
            Properties.Add(new DataParameterFloat("Fog Attenuation Distance", "meanFreePath", 1.0f, 300.0f, 1.0f, true, true, ""));
            Properties.Add(new DataParameterFloat("Base Height", "baseHeight", 0.0f, 500.0f, 0.0f, true, true, ""));
            Properties.Add(new DataParameterFloat("Maximum Height", "maximumHeight", 0.0f, 500.0f, 50.0f, true, true, ""));
            Properties.Add(new DataParameterFloat("Max Fog Distance", "maxFogDistance", 0.0f, 200.0f, 10.0f, true, true, ""));

            //sky color group
            Properties.Add(new DataParameterGroup("Sky Color", "skyColor", ""));
            // The list holds the FogColorMode names in declaration order, so a stored index maps
            // back to an enum value by name; the trailing "skyColor" ties it to the group declared
            // just above.
            Properties.Add(new DataParameterList("Color Mode", "colorMode", new List<string>(Enum.GetNames(typeof(FogColorMode))), 1, true, "", "skyColor"));
            // Shown only when the color mode is not SkyColor, per SetEditorParameterVisibility.
            Properties.Add(new DataParameterColor("Color", "color", Color.white, "skyColor"));
            Properties.Add(new DataParameterColor("Tint", "tint", Color.white, "skyColor"));
            // This and the next two mip settings, plus tint, are shown only in SkyColor mode.
            Properties.Add(new DataParameterFloat("Mip Fog Near", "mipFogNear", 0.1f, 10000.0f, 40.0f, true, "skyColor"));
            Properties.Add(new DataParameterFloat("Mip Fog Far", "mipFogFar", 0.1f, 10000.0f, 40.0f, true, "skyColor"));
            Properties.Add(new DataParameterFloat("Mip Fog Max Mip", "mipFogMaxMip", 0.0f, 1.0f, 0.5f, true, "skyColor"));

            //volumetric fog group
            Properties.Add(new DataParameterGroup("Volumetric Fog", "volumetricFog", ""));
            Properties.Add(new DataParameterBoolean("Enable Volumetric Fog", "enableVolumetricFog", true, true, "volumetricFog"));
            Properties.Add(new DataParameterColor("Albedo", "albedo", Color.white, true, "volumetricFog"));
            Properties.Add(new DataParameterFloat("Ambient Light Probe Dimmer", "globalLightProbeDimmer", 0.1f, 1.0f, 1.0f, true, "volumetricFog"));
            Properties.Add(new DataParameterFloat("Volumetric Fog Distance", "depthExtent", 0.1f, 1000.0f, 64.0f, true, "volumetricFog"));
            // Denoising names come from FogDenoisingMode in declaration order; index 0 is also the
            // fallback used when no match is stored.
            Properties.Add(new DataParameterList("Fog Denoising Mode", "denoisingMode", new List<string>(Enum.GetNames(typeof(FogDenoisingMode))), 0, true, "", "volumetricFog"));
            Properties.Add(new DataParameterFloat("Slice Distribution Uniformity", "sliceDistributionUniformity", 0.0f, 1.0f, 0.5f, true, "volumetricFog"));

            //fog quality group
            Properties.Add(new DataParameterGroup("Fog Quality", "fogquality", ""));
            // The quality list is a fixed set of three labels, not enum names; its index (Low=0,
            // Medium=1, High=2) is written straight to fog.quality as an integer.
            Properties.Add(new DataParameterList("Quality", "quality", new List<string>(new string[] { "Low", "Medium", "High"}), 0, true, "", "fogquality"));
            // Its group key is empty, so it sits outside the "fogquality" group, unlike the
            // quality list above it.
            Properties.Add(new DataParameterBoolean("Directional Lights Only", "directionalLightsOnly", false, true, ""));

            //anisotropy
            Properties.Add(new DataParameterFloat("Anisotropy", "anisotropy", -1.0f, 1.0f, 0.0f, true, true, ""));
        }

        /// <summary>
        /// Pulls every registered value out of a Fog component into the matching parameters; a
        /// non-Fog argument makes the cast yield null.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // Each GetProperty lookup below relies on Initialize having registered that key first.
            Fog fog = volumeOverride as Fog;

            //base fog properties
            (GetProperty("active") as DataParameterBoolean).Value = fog.active;
            (GetProperty("enabled") as DataParameterBoolean).Value = fog.enabled.value;
            (GetProperty("meanFreePath") as DataParameterFloat).Value = fog.meanFreePath.value;
            (GetProperty("baseHeight") as DataParameterFloat).Value = fog.baseHeight.value;
            (GetProperty("maximumHeight") as DataParameterFloat).Value = fog.maximumHeight.value;
            (GetProperty("maxFogDistance") as DataParameterFloat).Value = fog.maxFogDistance.value;

            //sky color group
            (GetProperty("colorMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(FogColorMode)), name => name == fog.colorMode.value.ToString());
            (GetProperty("tint") as DataParameterColor).Value = fog.tint.value;
            (GetProperty("color") as DataParameterColor).Value = fog.color.value;
            (GetProperty("mipFogNear") as DataParameterFloat).Value = fog.mipFogNear.value;
            (GetProperty("mipFogFar") as DataParameterFloat).Value = fog.mipFogFar.value;
            (GetProperty("mipFogMaxMip") as DataParameterFloat).Value = fog.mipFogMaxMip.value;

            //volumetric fog group
            (GetProperty("enableVolumetricFog") as DataParameterBoolean).Value = fog.enableVolumetricFog.value;
            (GetProperty("albedo") as DataParameterColor).Value = fog.albedo.value;
            (GetProperty("globalLightProbeDimmer") as DataParameterFloat).Value = fog.globalLightProbeDimmer.value;
            (GetProperty("depthExtent") as DataParameterFloat).Value = fog.depthExtent.value;
            (GetProperty("denoisingMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(FogDenoisingMode)), name => name == fog.denoisingMode.value.ToString());
            (GetProperty("sliceDistributionUniformity") as DataParameterFloat).Value = fog.sliceDistributionUniformity.value;

            //fog quality group
            (GetProperty("quality") as DataParameterList).Value = fog.quality.value;
            (GetProperty("directionalLightsOnly") as DataParameterBoolean).Value = fog.directionalLightsOnly.value;

            //anisotropy
            (GetProperty("anisotropy") as DataParameterFloat).Value = fog.anisotropy.value;
        }

        /// <summary>
        /// Writes one parameter into the profile's Fog component, if the profile has one, and then
        /// refreshes editor visibility. Override marks the volume parameter as overridden and sets
        /// its value, so the change takes effect in the blended volume.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            Fog fog;
            // Without a Fog component in the profile nothing is written, but visibility is still
            // refreshed below.
            if (volumeProfile.TryGet(out fog))
            {
                // Dispatch is by parameter key; a key with no case is ignored silently.
                switch (property.Name)
                {
                    // active is a plain field on the component, not a volume parameter, so it is
                    // assigned rather than overridden.
                    case "active": fog.active = (property as DataParameterBoolean).Value; break;
                    case "enabled": fog.enabled.Override((property as DataParameterBoolean).Value); break;
                    case "meanFreePath": fog.meanFreePath.Override((property as DataParameterFloat).Value); break;
                    case "baseHeight": fog.baseHeight.Override((property as DataParameterFloat).Value); break;
                    case "maximumHeight": fog.maximumHeight.Override((property as DataParameterFloat).Value); break;
                    case "maxFogDistance": fog.maxFogDistance.Override((property as DataParameterFloat).Value); break;
                    // An index of -1 means the stored mode name was not found when reading, so the
                    // write is skipped and the component keeps its current color mode.
                    case "colorMode":
                        if ((property as DataParameterList).Value > -1)
                        {
                            // Turns the list index back into a name and parses it. For example,
                            // index 1 picks the second FogColorMode name in declaration order.
                            fog.colorMode.Override((FogColorMode)Enum.Parse(typeof(FogColorMode), (GetProperty("colorMode") as DataParameterList).Values[(GetProperty("colorMode") as DataParameterList).Value]));
                        }
                        break;
                    case "tint": fog.tint.Override((property as DataParameterColor).Value); break;
                    case "color": fog.color.Override((property as DataParameterColor).Value); break;
                    case "mipFogNear": fog.mipFogNear.Override((property as DataParameterFloat).Value); break;
                    case "mipFogFar": fog.mipFogFar.Override((property as DataParameterFloat).Value); break;
                    case "mipFogMaxMip": fog.mipFogMaxMip.Override((property as DataParameterFloat).Value); break;
                    case "enableVolumetricFog": fog.enableVolumetricFog.Override((property as DataParameterBoolean).Value); break;
                    case "albedo": fog.albedo.Override((property as DataParameterColor).Value); break;
                    case "globalLightProbeDimmer": fog.globalLightProbeDimmer.Override((property as DataParameterFloat).Value); break;
                    case "depthExtent": fog.depthExtent.Override((property as DataParameterFloat).Value); break;
                    // Unlike color mode, an index of -1 is not skipped; the first denoising name
                    // is written instead.
                    case "denoisingMode": 
                        if ((property as DataParameterList).Value > -1)
                        {
                            fog.denoisingMode.Override((FogDenoisingMode)Enum.Parse(typeof(FogDenoisingMode), (GetProperty("denoisingMode") as DataParameterList).Values[(GetProperty("denoisingMode") as DataParameterList).Value]));
                        }
                        else
                        {
                            // Fallback path: Values[0] is the first FogDenoisingMode name, so the
                            // component always receives a valid mode.
                            fog.denoisingMode.Override((FogDenoisingMode)Enum.Parse(typeof(FogDenoisingMode), (GetProperty("denoisingMode") as DataParameterList).Values[0]));
                        }
                        break;
                    case "sliceDistributionUniformity": fog.sliceDistributionUniformity.Override((property as DataParameterFloat).Value); break;
                    // Index -1 leaves quality untouched; otherwise the index is passed on
                    // unchanged, so "High" arrives as 2.
                    case "quality": 
                        if ((property as DataParameterList).Value > -1)
                        {
                            fog.quality.Override((property as DataParameterList).Value); 
                        }
                        break;
                    // Reads the list through GetProperty by key instead of through the passed
                    // parameter, so a parameter with this key must exist in Properties.
                    case "fogControlMode": fog.fogControlMode = (FogControl)Enum.Parse(typeof(FogControl), (GetProperty("fogControlMode") as DataParameterList).Values[(GetProperty("fogControlMode") as DataParameterList).Value]); break;
                    // Assigned directly with no Override call, the same way as "active".
                    case "volumetricFogBudget": fog.volumetricFogBudget = (property as DataParameterFloat).Value; break;
                    // Sets the backing parameter's value directly, without marking it as
                    // overridden.
                    case "resolutionDepthRatio": fog.m_ResolutionDepthRatio.value = (property as DataParameterFloat).Value; break;
                    case "screenResolutionPercentage": fog.screenResolutionPercentage.Override((property as DataParameterFloat).Value); break;
                    case "volumeSliceCount": fog.volumeSliceCount.Override((property as DataParameterInt).Value); break;
                    case "directionalLightsOnly": fog.directionalLightsOnly.Override((property as DataParameterBoolean).Value); break;
                    case "anisotropy": fog.anisotropy.Override((property as DataParameterFloat).Value); break;
                }
            }
            // Runs after every write, so a color mode change immediately swaps which sky color
            // fields the editor shows.
            SetEditorParameterVisibility();
        }

        //hides and shows the GUI parameters that are not needed for the user
        private void SetEditorParameterVisibility()
        {
            // Only applies when a color mode index is stored; with -1, the visibility flags keep
            // their previous values.
            if ((GetProperty("colorMode") as DataParameterList).Value > -1)
            {
                // In SkyColor mode the fog takes its color from the sky, so the mip and tint
                // controls apply and the flat color does not.
                if ((FogColorMode)Enum.Parse(typeof(FogColorMode), (GetProperty("colorMode") as DataParameterList).Values[(GetProperty("colorMode") as DataParameterList).Value]) == FogColorMode.SkyColor)
                {
                    GetProperty("mipFogNear").ShowOnEditor = true;
                    GetProperty("mipFogFar").ShowOnEditor = true;
                    GetProperty("mipFogMaxMip").ShowOnEditor = true;
                    GetProperty("tint").ShowOnEditor = true;
                    GetProperty("color").ShowOnEditor = false;
                }
                else
                {
                    // Any other mode shows the flat color and hides the sky-based controls.
                    GetProperty("mipFogNear").ShowOnEditor = false;
                    GetProperty("mipFogFar").ShowOnEditor = false;
                    GetProperty("mipFogMaxMip").ShowOnEditor = false;
                    GetProperty("tint").ShowOnEditor = false;
                    GetProperty("color").ShowOnEditor = true;
                }
            }
        }

        /// <summary>
        /// Returns the static display name shared by all instances of this class.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the static Fog type shared by all instances of this class.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }

    /// <summary>
    /// Editor data model for the HDRP GradientSky override: three gradient colors, diffusion,
    /// intensity and update settings.
    /// </summary>
    public class DataVolumeOverrideGradientSky : DataVolumeOverride
    {
        /// <summary>
        /// Display name returned by GetOverrideName; as a mutable static it is shared by every
        /// instance.
        /// </summary>
        static public string Name = "Gradient Sky";
        /// <summary>
        /// Override type returned by GetVolumeOverrideType, used to match this wrapper to a
        /// GradientSky component.
        /// </summary>
        static public Type VolumeOverrideType = typeof(GradientSky);

        /// <summary>
        /// Unlike the fog parameters, these are added without a group key.
        /// </summary>
        public override void Initialize()
        {
            // Runs the base setup before adding parameters, so any state the base prepares exists
            // before this method adds to Properties.
            base.Initialize();

            Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            Properties.Add(new DataParameterColor("Top", "top", Color.blue, true));
            Properties.Add(new DataParameterColor("Middle", "middle", Color.blue, true));
            Properties.Add(new DataParameterColor("Bottom", "bottom", Color.blue, true));
            Properties.Add(new DataParameterFloat("Gradient Diffusion", "gradientDiffusion", 1, 100, 1, true, true));
            // Built from all SkyIntensityMode names, but the second name is then removed, so list
            // indices after position 0 no longer equal enum positions. With names A, B, C the list
            // becomes A, C, and C sits at index 1.
            Properties.Add(new DataParameterList("Sky Intensity Mode", "skyIntensityMode", new List<string>(Enum.GetNames(typeof(SkyIntensityMode))), 0));
            ((DataParameterList)GetProperty("skyIntensityMode")).Values.RemoveAt(1);
            Properties.Add(new DataParameterFloat("Exposure", "exposure", -10f, 10f, 1f, true, true));
            Properties.Add(new DataParameterFloat("Multiplier", "multiplier", 0f, 100f, 1f, false, true));
            // Holds the EnvironmentUpdateMode names in declaration order with no removal, so an
            // index here matches the enum position.
            Properties.Add(new DataParameterList("updateMode", "updateMode", new List<string>(Enum.GetNames(typeof(EnvironmentUpdateMode))), 1));
            // Shown only in Realtime update mode, per SetEditorParameterVisibility.
            Properties.Add(new DataParameterFloat("Update period", "updatePeriod", 0, 10, 0, true, true));
        }

        /// <summary>
        /// Copies a GradientSky component's values into the parameters; a non-GradientSky argument
        /// makes the cast yield null.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // Each GetProperty lookup below relies on Initialize having registered that key first.
            GradientSky gradientSky = volumeOverride as GradientSky;

            (GetProperty("active") as DataParameterBoolean).Value = gradientSky.active;
            (GetProperty("top") as DataParameterColor).Value = gradientSky.top.value;
            (GetProperty("middle") as DataParameterColor).Value = gradientSky.middle.value;
            (GetProperty("bottom") as DataParameterColor).Value = gradientSky.bottom.value;
            (GetProperty("gradientDiffusion") as DataParameterFloat).Value = gradientSky.gradientDiffusion.value;
            (GetProperty("skyIntensityMode") as DataParameterList).Value = (GetProperty("skyIntensityMode") as DataParameterList).Values.IndexOf(gradientSky.skyIntensityMode.value.ToString());
            (GetProperty("exposure") as DataParameterFloat).Value = gradientSky.exposure.value;
            (GetProperty("multiplier") as DataParameterFloat).Value = gradientSky.multiplier.value;
            (GetProperty("updateMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(EnvironmentUpdateMode)), name => name == gradientSky.updateMode.value.ToString());
            (GetProperty("updatePeriod") as DataParameterFloat).Value = gradientSky.updatePeriod.value;
        }

        /// <summary>
        /// Writes one parameter into the profile's GradientSky component, if the profile has one,
        /// and then refreshes visibility.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            GradientSky gradientSky;
            if (volumeProfile.TryGet(out gradientSky))
            {
                // Marks every parameter of the sky as overridden before the write, so the plain
                // .value assignments below take effect without calling Override on each.
                gradientSky.SetAllOverridesTo(true);
                // Dispatch is by parameter key; a key with no case is ignored silently.
                switch (property.Name)
                {
                    case "active": gradientSky.active = (property as DataParameterBoolean).Value; break;
                    case "top": gradientSky.top.value = (property as DataParameterColor).Value; break;
                    case "middle": gradientSky.middle.value = (property as DataParameterColor).Value; break;
                    case "bottom": gradientSky.bottom.value = (property as DataParameterColor).Value; break;
                    case "gradientDiffusion": gradientSky.gradientDiffusion.value = (property as DataParameterFloat).Value; break;
                    // Maps the list index back to a name and parses it, so the removed enum entry
                    // cannot be chosen from the list.
                    case "skyIntensityMode": gradientSky.skyIntensityMode.value = (SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (property as DataParameterList).Values[(property as DataParameterList).Value]); break;
                    case "exposure": gradientSky.exposure.value = (property as DataParameterFloat).Value; break;
                    case "multiplier": gradientSky.multiplier.value = (property as DataParameterFloat).Value; break;
                    // Converts the list index to its name and parses it into
                    // EnvironmentUpdateMode.
                    case "updateMode": gradientSky.updateMode.value = (EnvironmentUpdateMode)Enum.Parse(typeof(EnvironmentUpdateMode), (property as DataParameterList).Values[(property as DataParameterList).Value]); break;
                    case "updatePeriod": gradientSky.updatePeriod.value = (property as DataParameterFloat).Value; break;
                }
            }
            // Runs even when the profile has no GradientSky, so the editor state always follows
            // the current parameter values.
            SetEditorParameterVisibility();
        }

        //hides and shows the GUI parameters that are not needed for the user
        private void SetEditorParameterVisibility()
        {
            //hide and show
            if ((SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (GetProperty("skyIntensityMode") as DataParameterList).Values[(GetProperty("skyIntensityMode") as DataParameterList).Value]) == SkyIntensityMode.Exposure)
            {
                // Exposure mode uses the exposure value, so the multiplier field is hidden.
                GetProperty("exposure").ShowOnEditor = true;
                GetProperty("multiplier").ShowOnEditor = false;
            }
            else if ((SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (GetProperty("skyIntensityMode") as DataParameterList).Values[(GetProperty("skyIntensityMode") as DataParameterList).Value]) == SkyIntensityMode.Multiplier)
            {
                // Multiplier mode shows the multiplier field and hides exposure.
                GetProperty("exposure").ShowOnEditor = false;
                GetProperty("multiplier").ShowOnEditor = true;
            }

            // The update period is shown only in Realtime mode.
            if ((EnvironmentUpdateMode)Enum.Parse(typeof(EnvironmentUpdateMode), (GetProperty("updateMode") as DataParameterList).Values[(GetProperty("updateMode") as DataParameterList).Value]) == EnvironmentUpdateMode.Realtime)
            {
                // Realtime mode: the update period field is shown.
                GetProperty("updatePeriod").ShowOnEditor = true;
            }
            else
            {
                // Any other update mode hides the update period field.
                GetProperty("updatePeriod").ShowOnEditor = false;
            }
        }

        /// <summary>
        /// Returns the static display name shared by all instances of this class.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the static GradientSky type shared by all instances of this class.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
