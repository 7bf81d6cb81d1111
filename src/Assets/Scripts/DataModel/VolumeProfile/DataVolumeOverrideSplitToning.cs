/*
 * Maps the HDRP SplitToning volume component to four data properties: an active flag, shadow and
 * highlight colours, and a balance. Values flow from the component into the properties through
 * SetPropertiesFromVolumeOverride. They flow back one property at a time through
 * SetVolumeOverrideProperty, which finds the component on a VolumeProfile and picks the field by
 * property Name.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Object = UnityEngine.Object;

namespace TalteTix
{
    public class DataVolumeOverrideSplitToning : DataVolumeOverride
    {
        public static string Name = "Split Toning";

        public static Type VolumeOverrideType = typeof(SplitToning);


        public override void Initialize()
        {
            
            base.Initialize();

            Properties.Add(new DataParameterBoolean("Active", "active", true, true));
            Properties.Add(new DataParameterColor("Shadows", "shadows", Color.gray));
            Properties.Add(new DataParameterColor("Highlights", "highlights", Color.gray));
            Properties.Add(new DataParameterFloat("Balance", "balance", -100, 100, 0));

        }


        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            // Callers must pass a SplitToning; the colours and balance are read from each
            // parameter's value whether or not that parameter is overridden.
            var splitToning = volumeOverride as SplitToning;

            (GetProperty("active") as DataParameterBoolean).Value = splitToning.active;
            (GetProperty("shadows") as DataParameterColor).Value = splitToning.shadows.value;
            (GetProperty("highlights") as DataParameterColor).Value = splitToning.highlights.value;
            (GetProperty("balance") as DataParameterFloat).Value = splitToning.balance.value;

        }


        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {

            if (volumeProfile.TryGet(out SplitToning splitToning))
            {
     
                // Unlike the other overrides, this does not call SetAllOverridesTo. Each case uses
                // Override, which sets the value and marks only that parameter as overridden,
                // while active is assigned on the component directly.
                switch (property.Name)
                {
                    case "active":
                        splitToning.active = (property as DataParameterBoolean).Value;
                        break;

                    case "shadows":
                        splitToning.shadows.Override((property as DataParameterColor).Value);
                        break;

                    case "highlights":
                        splitToning.highlights.Override((property as DataParameterColor).Value);
                        break;

                    case "balance":
                        splitToning.balance.Override((property as DataParameterFloat).Value);
                        break;


                }

            }

            // Runs whether or not the profile contained a SplitToning.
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
