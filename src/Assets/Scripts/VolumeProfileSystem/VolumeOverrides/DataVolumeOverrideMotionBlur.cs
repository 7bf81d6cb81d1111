/*
 * Mirrors the HDRP MotionBlur volume component with a single "active" boolean. Initialize
 * registers it, SetPropertiesFromVolumeOverride reads the component's active flag into it, and
 * SetVolumeOverrideProperty writes it back into a profile's MotionBlur. The base enable setting
 * starts off.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
public class DataVolumeOverrideMotionBlur : DataVolumeOverride
        {

        public new static string Name = "Motion Blur";

        public static System.Type VolumeOverrideType = typeof(MotionBlur);
      

        public override void Initialize()
        {
            base.Initialize();      

            // The base enable setting starts off, and it is set before the parameter is added.
            this.GetSettingEnable().Value = false;
            this.Properties.Add(new DataParameterBoolean("Active", "active", true, false));
         
        }

        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            var vo = volumeOverride as MotionBlur;
            (this.GetProperty("active") as DataParameterBoolean).Value = vo.active;
          
           
        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {

            if (volumeProfile.TryGet(out MotionBlur volume))
            {
                // Runs even when the key matches no case, so any call flags every MotionBlur
                // parameter as overridden.
                volume.SetAllOverridesTo(true);

                switch (property.Name)
                {
           
                    case "active": volume.active = (property as DataParameterBoolean).Value;  break;
                 
                }
            }
            // Runs whether or not the profile holds a MotionBlur.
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
