/*
 * Binds the HDRP Exposure volume component to editor parameters for active, mode, compensation,
 * metering mode, fixed exposure and the two limits. Initialize registers them,
 * SetPropertiesFromVolumeOverride copies a component's values in, and SetVolumeOverrideProperty
 * writes a single changed parameter to the Exposure found in a VolumeProfile. The two enum
 * settings travel as list indices that are cast to and from ExposureMode and MeteringMode.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using System;
using System.Collections.Generic;

namespace TalteTix
{
    public class DataVolumeOverrideExposure : DataVolumeOverride
    {
        public static string Name = "Exposure";
        public static Type VolumeOverrideType = typeof(Exposure);

        public override void Initialize()
        {
            base.Initialize();
            Properties.Add(new DataParameterBoolean("Active", "active", true, false, ""));

            // The list holds the Enum.GetNames entries in order, and its index is cast straight to
            // ExposureMode. List position and enum value must therefore line up. The default is
            // the index equal to (int)ExposureMode.Fixed.
            Properties.Add(new DataParameterList("Mode", "mode", new List<string>(Enum.GetNames(typeof(ExposureMode))), (int)ExposureMode.Fixed, false, "", ""));
            Properties.Add(new DataParameterFloat("Compensation", "compensation", -100, 100, 0));

            // Metering mode follows the same index-equals-enum-value rule, with default
            // (int)MeteringMode.Average.
            Properties.Add(new DataParameterList("Metering Mode", "meteringMode", new List<string>(Enum.GetNames(typeof(MeteringMode))), (int)MeteringMode.Average, false, "", ""));

            // Fixed exposure and both limits share a range of -5 to 15 with default 2.
            Properties.Add(new DataParameterFloat("Fixed Exposure", "fixedExposure",  -5, 15, 2, false, false, ""));
            Properties.Add(new DataParameterFloat("Limit Min", "limitMin",  -5, 15, 2, false, false, ""));
            Properties.Add(new DataParameterFloat("Mimit Max", "limitMax",  -5, 15, 2, false, false, ""));
        }

        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // Any other component type leaves exposure null, so the reads below throw.
            Exposure exposure = volumeOverride as Exposure;

            (GetProperty("active") as DataParameterBoolean).Value = exposure.active;

            (GetProperty("mode") as DataParameterList).Value = (int)exposure.mode.value;
            (GetProperty("meteringMode") as DataParameterList).Value = (int)exposure.meteringMode.value;
            (GetProperty("fixedExposure") as DataParameterFloat).Value = exposure.fixedExposure.value;
            (GetProperty("limitMin") as DataParameterFloat).Value = exposure.limitMin.value;
            (GetProperty("limitMax") as DataParameterFloat).Value = exposure.limitMax.value;
            (GetProperty("compensation") as DataParameterFloat).Value = exposure.compensation.value;
        }

        public override void SetVolumeOverrideProperty (VolumeProfile volumeProfile, DataParameter property)
        {
            Exposure exposure = null;
            // If the profile has no Exposure, nothing is written, but the visibility step still
            // runs.
            if (volumeProfile.TryGet<Exposure>(out exposure))
            {
                switch (property.Name)
                {
                    case "active": exposure.active = (property as DataParameterBoolean).Value; break;

                    // The stored index is cast back to the enum without a range check. Override
                    // then sets both the value and overrideState.
                    case "mode": exposure.mode.Override((ExposureMode)(property as DataParameterList).Value); break;
                    case "meteringMode": exposure.meteringMode.Override((MeteringMode)(property as DataParameterList).Value); break;
                    case "fixedExposure": exposure.fixedExposure.Override((property as DataParameterFloat).Value); break;
                    case "limitMin": exposure.limitMin.Override((property as DataParameterFloat).Value); break;
                    case "limitMax": exposure.limitMax.Override((property as DataParameterFloat).Value); break;
                    case "compensation": exposure.compensation.Override((property as DataParameterFloat).Value); break;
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
