using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalteTix
{
    public class DataRenderSettings : DataItem
    {
        private Guid renderingPresetActiveId;

        /// <summary>
        /// List of rendering preset used for rendering.
        /// </summary>
        public List<DataVolumeProfile> RenderingPresets { get; set; }

        /// <summary>
        /// Id of the active rendering preset
        /// </summary>
        public Guid RenderingPresetActiveId
        {
            get => renderingPresetActiveId;
            set
            {
                renderingPresetActiveId = value;
                // Fires on every assignment, even when the id is unchanged, and passes null event
                // args.
                RenderingPresetActiveIdChanged?.Invoke(this, null);
            }
        }

        public event EventHandler RenderingPresetsChanged;
        public event EventHandler RenderingPresetActiveIdChanged;

        public DataRenderSettings()
        {
            RenderingPresets = new List<DataVolumeProfile>();
        }

        public override void Initialize()
        {
            base.Initialize();

            GetSettingName().ShowOnEditor = true;
            // The name "renderQuality" is the key that GetRenderQuality and
            // GetSettingRenderQuality look up, so it must stay in sync with them.
            Settings.Add(new DataParameterInt("Render Quality", "renderQuality", 1, 100, 100));
        }

        /// <summary>
        /// Add a rendering preset to the list
        /// </summary>
        /// <param name="renderingPreset">Rendering preset</param>
        public void AddRenderingPreset(DataVolumeProfile renderingPreset)
        {
            RenderingPresets.Add(renderingPreset);
            RenderingPresetsChanged?.Invoke(this, null);

        }
        /// <summary>
        /// Delete a rendering preset form the list
        /// </summary>
        /// <param name="renderingPresetId">Id of the rendering preset to delete</param>
        public void DeleteRenderingPreset(Guid renderingPresetId)
        {
            // If no preset has this id, nothing is removed, but RenderingPresetsChanged still
            // fires.
            RenderingPresets.Remove(GetRenderingPreset(renderingPresetId));
            // The preset is removed first, so index 0 is never the deleted one. If the list is now
            // empty, the active id still names the deleted preset and GetActiveRenderingPreset
            // returns null. Here RenderingPresetActiveIdChanged fires before
            // RenderingPresetsChanged.
            if (renderingPresetActiveId == renderingPresetId && RenderingPresets.Count > 0)
                RenderingPresetActiveId = RenderingPresets[0].Id;
            RenderingPresetsChanged?.Invoke(this, null);
        }
        /// <summary>
        /// Get a rendering preset from its Id.
        /// </summary>
        /// <param name="renderingPresetId">id of the rendering preset to retrieve</param>
        /// <returns>Rendering preset</returns>
        public DataVolumeProfile GetRenderingPreset(Guid renderingPresetId)
        {
            // Returns null when no preset has this id.
            return RenderingPresets.Find((DataVolumeProfile renderingPreset) => { return renderingPreset.Id == renderingPresetId; });
        }
        /// <summary>
        /// Get the rendering preset set as active.
        /// </summary>
        /// <returns></returns>
        public DataVolumeProfile GetActiveRenderingPreset()
        {
            return RenderingPresets.Find((DataVolumeProfile renderingPreset) => { return renderingPreset.Id == renderingPresetActiveId; });
        }
        /// <summary>
        /// Retrieve a volume profile from its name.
        /// </summary>
        /// <param name="name">Name of the volume profile to retreive.</param>
        /// <returns>The volume profile.</returns>
        public DataVolumeProfile GetDataVolumeProfile(string name)
        {
            // With duplicate names, the first preset in list order wins. Returns null if none
            // match.
            return RenderingPresets.Find((DataVolumeProfile dataVolumeProfile) => { return dataVolumeProfile.GetSettingName().Value == name; });
        }
        /// <summary>
        /// Get the value of the setting "renderQuality".
        /// </summary>
        /// <returns>The value of "renderQuality"</returns>
        public int GetRenderQuality()
        {
            // Initialize must have run first, otherwise the lookup yields null and reading Value
            // throws.
            return (Settings.Find((DataParameter setting) => { return setting.Name == "renderQuality"; }) as DataParameterInt).Value;
        }

        /// <summary>
        /// Get the field of the setting "renderQuality" in render settings.
        /// </summary>
        /// <returns>The field as DataParameterInt.</returns>
        public DataParameterInt GetSettingRenderQuality()
        {
            return Settings.Find((DataParameter setting) => { return setting.Name == "renderQuality"; }) as DataParameterInt;
        }
    }
}
