/*
 * Exposes HDRP's Bloom override as editor parameters and copies values in both directions.
 * SetPropertiesFromVolumeOverride reads a Bloom component into the parameters.
 * SetVolumeOverrideProperty writes one edited parameter, chosen by its key, back into the
 * profile's Bloom through Override, which also marks that value as overridden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataVolumeOverrideBloom : DataVolumeOverride
    {
        public static string Name = "Bloom";
        public static System.Type VolumeOverrideType = typeof(Bloom);

        public override void Initialize()
        {
            base.Initialize();

            Properties.Add(new DataParameterBoolean("Active", "active", true, false));
            // Options are the ScalableSettingLevelParameter.Level names in declaration order, so
            // the selected index goes straight to quality.Override as the level's int value.
            Properties.Add(new DataParameterList("Quality", "quality", new List<string>(System.Enum.GetNames(typeof(ScalableSettingLevelParameter.Level)))));

            Properties.Add(new DataParameterFloat("Threshold", "threshold", 0, 10, 0.5f));
            Properties.Add(new DataParameterFloat("Intensity", "intensity", 0, 1, 0.5f));
            Properties.Add(new DataParameterFloat("Scatter", "scatter", 0, 1, 0.5f));
            Properties.Add(new DataParameterColor("Tint", "tint", Color.white));
        }

        /// <summary>
        /// Expects a Bloom; for any other type the as-cast is null and the first read throws.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            Bloom bloom = volumeOverride as Bloom;

            (GetProperty("active") as DataParameterBoolean).Value = bloom.active;
            (GetProperty("quality") as DataParameterList).Value = bloom.quality.value;
            (GetProperty("threshold") as DataParameterFloat).Value = bloom.threshold.value;
            (GetProperty("intensity") as DataParameterFloat).Value = bloom.intensity.value;
            (GetProperty("scatter") as DataParameterFloat).Value = bloom.scatter.value;
            (GetProperty("tint") as DataParameterColor).Value = bloom.tint.value;
        }

        /// <summary>
        /// If the profile holds no Bloom nothing is written, and unknown keys are ignored. active
        /// is a plain field and is assigned directly; the rest go through Override.
        /// </summary>
        public override void SetVolumeOverrideProperty(UnityEngine.Rendering.VolumeProfile volumeProfile, DataParameter property)
        {
            if (volumeProfile.TryGet(out Bloom bloom))
            {
                switch (property.Name)
                {
                    case "active":
                        bloom.active = (property as DataParameterBoolean).Value;
                        break;
                    case "quality":
                        bloom.quality.Override((property as DataParameterList).Value); 
                        break;
                    case "threshold":
                        bloom.threshold.Override((property as DataParameterFloat).Value); 
                        break;
                    case "intensity":
                        bloom.intensity.Override((property as DataParameterFloat).Value);
                        break;
                    case "scatter":
                        bloom.scatter.Override((property as DataParameterFloat).Value);
                        break;
                    case "tint":
                        bloom.tint.Override((property as DataParameterColor).Value);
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

        public override System.Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
