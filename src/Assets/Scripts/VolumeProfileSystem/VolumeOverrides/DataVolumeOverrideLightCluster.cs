/*
 * Mirrors the HDRP LightCluster volume component as editable data parameters. Initialize registers
 * an "active" boolean and a "cameraClusterRange" float. SetPropertiesFromVolumeOverride copies a
 * component's values into those parameters, and SetVolumeOverrideProperty writes one changed
 * parameter back into a profile's LightCluster. The string keys must match across all three
 * methods.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
public class DataVolumeOverrideLightCluster : DataVolumeOverride
        {

        /// <summary>
        /// Hides the base Name with new, so callers holding a base reference get this text through
        /// GetOverrideName instead.
        /// </summary>
        public new static string Name = "Light Cluster";

        public static System.Type VolumeOverrideType = typeof(LightCluster);
      

        public override void Initialize()
        {
            base.Initialize();      

            this.Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            this.Properties.Add(new DataParameterFloat("Range", "cameraClusterRange", 1, 100, 10, true));
         
        }

        /// <summary>
        /// Expects a LightCluster and both keys already registered, so Initialize must run first.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            var vo = volumeOverride as LightCluster;
            (this.GetProperty("active") as DataParameterBoolean).Value = vo.active;
            (this.GetProperty("cameraClusterRange") as DataParameterFloat).Value = vo.cameraClusterRange.value;
           
        }

        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {

            // A profile without a LightCluster is left unchanged, but the visibility call below
            // still runs.
            if (volumeProfile.TryGet(out LightCluster volume))
            {
                // Flags every parameter as overridden, so the plain value assignment to
                // cameraClusterRange takes effect in the profile.
                volume.SetAllOverridesTo(true);

                switch (property.Name)
                {
           
                    case "active": volume.active = (property as DataParameterBoolean).Value; break;
                    case "cameraClusterRange": volume.cameraClusterRange.value = (property as DataParameterFloat).Value; break;
                 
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
