/*
 * Wraps the HDRP HDShadowSettings volume component with a single data property, its active flag.
 * SetPropertiesFromVolumeOverride reads the flag in, and SetVolumeOverrideProperty writes it back
 * when the profile contains the component.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Object = UnityEngine.Object;

namespace TalteTix
{
    public class DataVolumeOverrideShadows : DataVolumeOverride
    {
        public static string Name = "Shadows";

        public static Type VolumeOverrideType = typeof(HDShadowSettings);


        public override void Initialize()
        {
            base.Initialize();

            // Sets the base class's enable setting to false for this override, whereas the other
            // overrides here leave it as base.Initialize set it.
            GetSettingEnable().Value = false;

            Properties.Add(new DataParameterBoolean("Active", "active", true, false));  
        }

        
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            var shadows = volumeOverride as HDShadowSettings;

            (GetProperty("active") as DataParameterBoolean).Value = shadows.active;
        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            if (volumeProfile.TryGet(out HDShadowSettings shadows))
            {
                // All parameters of the shadow settings are flagged as overridden on each call,
                // even though only the active flag is assigned.
                shadows.SetAllOverridesTo(true);

                switch (property.Name)
                {
                    case "active":
                        shadows.active = (property as DataParameterBoolean).Value;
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
