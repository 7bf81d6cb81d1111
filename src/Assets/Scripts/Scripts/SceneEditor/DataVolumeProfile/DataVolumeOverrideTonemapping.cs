/*
 * Mirrors the HDRP tonemapping volume component as two editor parameters, an active flag and a
 * mode list. Initialize builds the parameters. SetPropertiesFromVolumeOverride copies a
 * component's state into them, and SetVolumeOverrideProperty writes one changed parameter back
 * into the matching component of a profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

// Tonemapping
namespace TalteTix
{
    [Serializable]
    public class DataVolumeOverrideTonemapping : DataVolumeOverride
    {
        // properties
        public static string Name = "Tonemapping";
        public static System.Type VolumeOverrideType = typeof(UnityEngine.Rendering.HighDefinition.Tonemapping);
        public override void Initialize()
        {
            base.Initialize();
            // initialize the properties list
            Properties.Add(new DataParameterBoolean("Active", "active", true, false, ""));
            // The list holds the TonemappingMode names in Enum.GetNames order, and its Value is an
            // index into that list, so the default 0 selects the first name.
            Properties.Add(new DataParameterList("Mode", "mode", new List<string>(System.Enum.GetNames(typeof(TonemappingMode))), 0));
        }


        // set the properties of a volume override
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            var tonemapping = volumeOverride as UnityEngine.Rendering.HighDefinition.Tonemapping;
            (GetProperty("active") as DataParameterBoolean).Value = tonemapping.active;
            (GetProperty("mode") as DataParameterList).Value = Array.FindIndex(System.Enum.GetNames(typeof(TonemappingMode)), name => name == tonemapping.mode.value.ToString());
        }


        // set a property of a volume profile for a volume override
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            UnityEngine.Rendering.HighDefinition.Tonemapping tonemapping;

            // TryGet looks up the profile's tonemapping component; if the profile has none, no
            // parameter is written.
            if (volumeProfile.TryGet(out tonemapping))
            {
                switch (property.Name)
                {
                    case "active": tonemapping.active = (property as DataParameterBoolean).Value; break;
                    // Values[Value] maps the stored index back to a name and Enum.Parse turns it
                    // into the enum. Override sets the value and also marks this parameter as
                    // overridden, so the new mode takes effect.
                    case "mode": tonemapping.mode.Override((TonemappingMode)Enum.Parse(typeof(TonemappingMode), (property as DataParameterList).Values[(property as DataParameterList).Value])); break;
                }
            }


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
