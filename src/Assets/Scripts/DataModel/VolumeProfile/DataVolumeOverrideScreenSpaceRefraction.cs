/*
 * Mirrors the HDRP ScreenSpaceRefraction volume component as two editable data properties: an
 * active flag and the screen fade distance. Initialize registers the properties, and
 * SetPropertiesFromVolumeOverride copies the component's current values into them.
 * SetVolumeOverrideProperty pushes one changed property back into the component found on a
 * VolumeProfile, choosing the field by the property's Name.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Object = UnityEngine.Object;

namespace TalteTix
{
    public class DataVolumeOverrideScreenSpaceRefraction : DataVolumeOverride
    {
        public static string Name = "Screen Space Refraction";

        public static Type VolumeOverrideType = typeof(ScreenSpaceRefraction);


        public override void Initialize()
        {
            base.Initialize();
            
            // The lowercase second argument is the key that GetProperty and the switch cases below
            // look up, so the two must stay identical.
            Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            
            Properties.Add(new DataParameterFloat("Screen Fade Distance", "screenFadeDistance", 0.0001f, 1, 0.1f));
        }
        
        
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // Callers must pass a ScreenSpaceRefraction, since the as-cast result is used without
            // a check.
            var screenSpaceRefraction = volumeOverride as ScreenSpaceRefraction;

            (GetProperty("active") as DataParameterBoolean).Value = screenSpaceRefraction.active;

            (GetProperty("screenFadeDistance") as DataParameterFloat).Value = screenSpaceRefraction.screenFadeDistance.value;
        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {

            // If the profile holds no ScreenSpaceRefraction, no value is written.
            if (volumeProfile.TryGet(out ScreenSpaceRefraction screenSpaceRefraction))
            {
                // Every parameter is marked as overridden before .value is assigned, so the new
                // value takes effect in the profile; assigning .value alone leaves the override
                // state unchanged.
                screenSpaceRefraction.SetAllOverridesTo(true);

                switch (property.Name)
                {
                    case "active":
                        screenSpaceRefraction.active = (property as DataParameterBoolean).Value;
                        break;

                    case "screenFadeDistance":
                        screenSpaceRefraction.screenFadeDistance.value = (property as DataParameterFloat).Value;
                        break;
                }

            }

            SetEditorParameterVisibility();
        }


        private void SetEditorParameterVisibility()
        {
         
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
