/*
 * Exposes the HDRP ColorAdjustments volume component as editor parameters keyed active,
 * postExposure, contrast and saturation. Initialize registers them,
 * SetPropertiesFromVolumeOverride copies a component's current values into them, and
 * SetVolumeOverrideProperty pushes one changed parameter back into the ColorAdjustments found in a
 * VolumeProfile. The key strings must match across all three methods. GetProperty results are cast
 * with as and dereferenced at once, so a missing key throws NullReferenceException.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using System;

namespace TalteTix
{
    public class DataVolumeOverrideColorAdjustement : DataVolumeOverride
    {
        /// <summary>
        /// GetOverrideName and GetVolumeOverrideType return these fields. They are static and not
        /// readonly, so assigning either one changes what every instance reports.
        /// </summary>
        public static string Name = "ColorAdjustments";
        public static Type VolumeOverrideType = typeof(ColorAdjustments);

        public override void Initialize()
        {
            base.Initialize();
            Properties.Add(new DataParameterBoolean("Active", "active", true));
            // Each float parameter ranges from -100 to 100 with default 0, and active defaults to
            // true.
            Properties.Add(new DataParameterFloat("Post Exposure", "postExposure", -100, 100, 0));
            Properties.Add(new DataParameterFloat("Contrast", "contrast", -100, 100, 0));
            Properties.Add(new DataParameterFloat("Saturation", "saturation", -100, 100, 0));
        }

        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // Any argument that is not a ColorAdjustments makes colorAdjust null, so the first
            // read below throws.
            ColorAdjustments colorAdjust = volumeOverride as ColorAdjustments;

            (GetProperty("active") as DataParameterBoolean).Value = colorAdjust.active;
            (GetProperty("postExposure") as DataParameterFloat).Value = colorAdjust.postExposure.value;
            (GetProperty("contrast") as DataParameterFloat).Value = colorAdjust.contrast.value;
            (GetProperty("saturation") as DataParameterFloat).Value = colorAdjust.saturation.value;
        }

        public override void SetVolumeOverrideProperty (VolumeProfile volumeProfile, DataParameter property)
        {
            ColorAdjustments colorAdjust = null;
            // If the profile holds no ColorAdjustments, nothing is written, but
            // SetEditorParameterVisibility is still called.
            if (volumeProfile.TryGet<ColorAdjustments>(out colorAdjust))
            {
                switch (property.Name)
                {
                    // active is a plain bool on the component, so it is assigned directly. The
                    // other cases use Override, which sets the parameter's overrideState as well
                    // as its value so the profile applies it. Names that match no case are
                    // ignored.
                    case "active": colorAdjust.active = (property as DataParameterBoolean).Value; break;
                    case "postExposure": colorAdjust.postExposure.Override((property as DataParameterFloat).Value); break;
                    case "contrast": colorAdjust.contrast.Override((property as DataParameterFloat).Value); break;
                    case "saturation": colorAdjust.saturation.Override((property as DataParameterFloat).Value); break;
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
