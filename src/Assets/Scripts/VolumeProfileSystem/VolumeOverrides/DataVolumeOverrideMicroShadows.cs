/*
 * Mirrors the HDRP MicroShadowing volume component as data parameters keyed "active" and
 * "opacity". It follows the same three steps: register the parameters, read them from a component,
 * and write a single change back into a profile. Unlike the other overrides, it switches the base
 * enable setting on at initialization. It also copies the active flag into the component's own
 * enable parameter.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
public class DataVolumeOverrideMicroShadows : DataVolumeOverride
        {

        public new static string Name = "Micro Shadowing";

        public static System.Type VolumeOverrideType = typeof(MicroShadowing);
      

        public override void Initialize()
        {
            base.Initialize();      

            // The base enable setting starts on, and it is set before the parameters are added.
            GetSettingEnable().Value = true;
            this.Properties.Add(new DataParameterBoolean("Active", "active", true, true));
            this.Properties.Add(new DataParameterFloat("Opacity", "opacity", 0, 1, 1, true));
         
        }

        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            var vo = volumeOverride as MicroShadowing;
            (this.GetProperty("active") as DataParameterBoolean).Value = vo.active;
            (this.GetProperty("opacity") as DataParameterFloat).Value = vo.opacity.value;
           
        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {

            if (volumeProfile.TryGet(out MicroShadowing volume))
            {
                volume.SetAllOverridesTo(true);

                switch (property.Name)
                {
           
                    // Changing "active" sets both the component's active flag and its enable
                    // parameter to the same value, so the two stay equal after each change made
                    // here.
                    case "active": volume.active = (property as DataParameterBoolean).Value; volume.enable.Override((property as DataParameterBoolean).Value);  break;
                    // Override stores the value and sets that parameter's override state in one
                    // call.
                    case "opacity": volume.opacity.Override((property as DataParameterFloat).Value); break;
                 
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

        public override System.Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
}
}
