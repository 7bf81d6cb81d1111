/*
 * Mirrors the HDRP vignette volume component as a set of editor parameters keyed by lowercase
 * names. Initialize builds them, SetPropertiesFromVolumeOverride reads a vignette component into
 * them, and SetVolumeOverrideProperty writes a single changed parameter back into the vignette of
 * a given profile by matching on the parameter's key. The keys used in Initialize, in the
 * GetProperty calls and in the switch cases must stay identical for a parameter to round-trip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

// vignette
namespace TalteTix
{
    [Serializable]
    public class DataVolumeOverrideVignette : DataVolumeOverride
    {
        // properties
        public static string Name = "Vignette";
        public static System.Type VolumeOverrideType = typeof(UnityEngine.Rendering.HighDefinition.Vignette);
        public override void Initialize()
        {
            base.Initialize();
            // initialize the properties list
            Properties.Add(new DataParameterBoolean("Active", "active", true, false, ""));
            // Mode is stored as an index into the VignetteMode names in Enum.GetNames order, and
            // both the read and the write paths rely on that same order.
            Properties.Add(new DataParameterList("Mode", "mode", new List<string>(System.Enum.GetNames(typeof(VignetteMode))), 0, false, "", ""));
            Properties.Add(new DataParameterVector2("Center", "center", new Vector2(0.5f, 0.5f)));
            Properties.Add(new DataParameterFloat("Intensity", "intensity", 0, 1, 0.2f, true, true, ""));
            Properties.Add(new DataParameterFloat("Smoothness", "smoothness", 0, 1, 0.1f, true, true, ""));
            Properties.Add(new DataParameterFloat("Roundness", "roundness", 0, 1, 0.1f, true, true, ""));
            Properties.Add(new DataParameterBoolean("Rounded", "rounded", true, true, ""));
            Properties.Add(new DataParameterColor("Color", "color", Color.black, true, ""));
        }


        // set the properties of a volume override
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            var vignette = volumeOverride as UnityEngine.Rendering.HighDefinition.Vignette;
            (GetProperty("active") as DataParameterBoolean).Value = vignette.active;
            (GetProperty("mode") as DataParameterList).Value = Array.FindIndex(System.Enum.GetNames(typeof(VignetteMode)), name => name == vignette.mode.value.ToString());
            (GetProperty("center") as DataParameterVector2).Value = vignette.center.value;
            (GetProperty("intensity") as DataParameterFloat).Value = vignette.intensity.value;
            (GetProperty("smoothness") as DataParameterFloat).Value = vignette.smoothness.value;
            (GetProperty("roundness") as DataParameterFloat).Value = vignette.roundness.value;
            (GetProperty("rounded") as DataParameterBoolean).Value = vignette.rounded.value;
            (GetProperty("color") as DataParameterColor).Value = vignette.color.value;
        }


        // set a property of a volume profile for a volume override
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            UnityEngine.Rendering.HighDefinition.Vignette vignette;

            if (volumeProfile.TryGet(out vignette))
            {
                // Assigning .value to a volume parameter does not mark it as overridden. Every
                // vignette parameter is therefore flagged as overridden first; otherwise the
                // values written below would not take effect when volumes are blended.
                vignette.SetAllOverridesTo(true);

                switch (property.Name)
                {
                    case "active": vignette.active = (property as DataParameterBoolean).Value; break;
                    // Mode goes through Override, which sets the value and its override flag
                    // together. The stored index is mapped back to a name with Values[Value]
                    // before it is parsed.
                    case "mode": vignette.mode.Override((VignetteMode)Enum.Parse(typeof(VignetteMode), (property as DataParameterList).Values[(property as DataParameterList).Value])); break;
                    case "center": vignette.center.value = (property as DataParameterVector2).Value; break;
                    case "intensity": vignette.intensity.value = (property as DataParameterFloat).Value; break;
                    case "smoothness": vignette.smoothness.value = (property as DataParameterFloat).Value; break;
                    case "roundness": vignette.roundness.value = (property as DataParameterFloat).Value; break;
                    case "rounded": vignette.rounded.value = (property as DataParameterBoolean).Value; break;
                    case "color": vignette.color.value = (property as DataParameterColor).Value; break;
                }
            }


            // This runs whether or not the profile holds a vignette component.
            SetEditorParameterVisibility();
        }


        // set the visibility of the parameters in the editor
        void SetEditorParameterVisibility()
        {

        }


        // get the name of this volume override
        public override string GetOverrideName()
        {
            return Name;
        }

        public override System.Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
