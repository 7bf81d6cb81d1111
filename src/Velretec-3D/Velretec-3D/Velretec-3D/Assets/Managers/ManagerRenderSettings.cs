using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Rendering;
using TalteTix;

/// <summary>
/// Class ManagerRenderSettings.
/// </summary>
/// <seealso cref="Manager" />
public class ManagerRenderSettings : Manager
{
    #region Attributes

    /// <summary>
    /// The quality percentage
    /// </summary>
    public int RenderQualityPercentage;

    #endregion

    #region Accessors

    /// <summary>
    /// Gets or sets the data rendering settings.
    /// </summary>
    /// <value>The data rendering settings.</value>
    public DataRenderSettings DataRenderSettings { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    public override void Initialize()
    {
        FindManagers();
        DataRenderSettings = new DataRenderSettings();
        DataRenderSettings.Initialize();
        // Initialized is set only after DataRenderSettings exists and is initialized.
        Initialized = true;
    }

    /// <summary>
    /// Loads the render settings.
    /// </summary>
    public void LoadRenderSettings()
    {
        UpdateRenderQualityPercentage();
        // The delegate reads RenderQualityPercentage on every call, so the percentage is refreshed
        // before registering. Later setting changes reach the scaler through
        // OnRenderQualityValueChanged.
        DynamicResolutionHandler.SetDynamicResScaler(SetDynamicResolutionScale, DynamicResScalePolicyType.ReturnsMinMaxLerpFactor);
        LoadVolumes();
        DataRenderSettings.GetSettingRenderQuality().ValueChanged += OnRenderQualityValueChanged;
    }

    /// <summary>
    /// Called when [up] render quality value changed.
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="args">Arguments.</param>
    private void OnRenderQualityValueChanged(object obj, EventArgs args)
    {
        UpdateRenderQualityPercentage();
    }

    /// <summary>
    /// Updates the quality percentage.
    /// </summary>
    private void UpdateRenderQualityPercentage()
    {
        RenderQualityPercentage = DataRenderSettings.GetRenderQuality();
    }

    /// <summary>
    /// Sets the dynamic resolution scale.
    /// </summary>
    /// <returns>The dynamic resolution scale.</returns>
    private float SetDynamicResolutionScale()
    {
        // The scaler is registered with ReturnsMinMaxLerpFactor, so this is a 0..1 lerp factor
        // between the minimum and maximum screen percentage, not a percentage itself. For example,
        // 75 gives 0.75. The float divisor matters, because 75 / 100 in integer arithmetic is 0.
        return RenderQualityPercentage / 100.0f;
    }

    /// <summary>
    /// Loads all the volumes in the list.
    /// </summary>
    public void LoadVolumes()
    {
        // This guarantees at least one preset and a matching active id, so ActivateVolume always
        // has a volume to enable.
        if (DataRenderSettings.RenderingPresets.Count == 0)
        {
            DataVolumeProfile dataVolumeProfileDefault = new DataVolumeProfile();
            dataVolumeProfileDefault.Initialize();
            dataVolumeProfileDefault.GetSettingName().Value = "Default Rendering Preset";
            DataRenderSettings.AddRenderingPreset(dataVolumeProfileDefault);
            DataRenderSettings.RenderingPresetActiveId = dataVolumeProfileDefault.Id;
        }

        // FindAll returns a separate list, so LoadVolume can delete an imported preset from
        // RenderingPresets while this loop runs without changing the list being enumerated.
        // Presets already marked Loaded are skipped, so their GameObjects are not created again.
        var dataVolumeProfiles = DataRenderSettings.RenderingPresets.FindAll(dataItem => (!(dataItem).Loaded));
        // All names are collected first so the progression box knows every sub-step before any of
        // them starts.
        List<string> dataVolumeProfilesNames = new List<string>();
        foreach (var dataVolumeProfile in dataVolumeProfiles)
        {
            dataVolumeProfilesNames.Add(dataVolumeProfile.GetSettingName().Value);
        }
        if (ManagerUI.ProgressionBox != null)
        {
            ManagerUI.ProgressionBox.SetSubSteps("Volumes", dataVolumeProfilesNames);
        }
        foreach (var dataVolumeProfile in dataVolumeProfiles)
        {
            if (ManagerUI.ProgressionBox != null)
            {
                ManagerUI.ProgressionBox.SetCurrentProgressionStep("Volumes", dataVolumeProfile.GetSettingName().Value);
            }
            LoadVolume(dataVolumeProfile);
            if (ManagerUI.ProgressionBox != null)
            {
                ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Volumes", dataVolumeProfile.GetSettingName().Value, 1f);
            }
        }
        // DeleteVolumes removes this subscription, so each LoadVolumes call should be paired with
        // a DeleteVolumes call.
        DataRenderSettings.RenderingPresetActiveIdChanged += OnRenderingPresetActiveIdChanged;
        // This runs after every preset is loaded, so only the active preset's GameObject ends up
        // enabled.
        ActivateVolume();
    }

    /// <summary>
    /// Loads the volume corresponding to the volume profile data.
    /// </summary>
    /// <param name="dataVolumeProfile">Data volume profile.</param>
    public void LoadVolume(DataVolumeProfile dataVolumeProfile)
    {
        // A null profile is ignored and nothing is marked Loaded.
        if (dataVolumeProfile != null)
        {
            GameObject goVolume;

            // activate volumes on the default layer
            foreach (var defaultVolume in FindObjectsOfType<Volume>(true))
            {
                // This includes inactive volumes, because FindObjectsOfType is called with true.
                // Every Default-layer volume is re-enabled on each call, and ActivateVolume later
                // disables the non-active presets among them.
                if (defaultVolume.gameObject.layer == LayerMask.NameToLayer("Default"))
                {
                    defaultVolume.gameObject.SetActive(true);
                }
            }

            // GameObject.Find only returns active objects. The Default-layer loop above runs
            // first, so an imported volume that ActivateVolume disabled can still be found by name
            // if it sits on that layer.
            if (dataVolumeProfile.Imported)
            {
                // Find volume
                goVolume = GameObject.Find(dataVolumeProfile.GetSettingName().Value);
                if (goVolume != null)
                {
                    // Retrieve components
                    dataVolumeProfile.Volume = goVolume.GetComponent<Volume>();
                }
                else
                {
                    // Remove preset
                    DataRenderSettings.DeleteRenderingPreset(dataVolumeProfile.Id);
                }
            }
            else
            {
                // Create volume profile
                goVolume = new GameObject(dataVolumeProfile.GetSettingName().Value);
                dataVolumeProfile.Volume = goVolume.AddComponent<Volume>();
                dataVolumeProfile.Volume.profile = CreateVolumeProfileFromDataVolumeProfile(dataVolumeProfile);
            }
            // goVolume is null only when an imported preset was not found. That preset has been
            // deleted but is still marked Loaded below.
            if (goVolume != null)
            {
                // Keep a copy of volume profile
                if (dataVolumeProfile.Volume != null)
                {
                    // AddVolumeOverride, ClearCustomVolumeProfile and SetVolumeOverrideProperty
                    // use VolumeProfile, so they need a preset loaded with a Volume.
                    dataVolumeProfile.VolumeProfile = dataVolumeProfile.Volume.profile;
                }
                // Set parent
                goVolume.transform.SetParent(transform);
            }
            dataVolumeProfile.Loaded = true;
        }
    }

    /// <summary>
    /// Called when [rendering preset active id changed].
    /// </summary>
    /// <param name="obj">Object.</param>
    /// <param name="args">Arguments.</param>
    private void OnRenderingPresetActiveIdChanged(object obj, EventArgs args)
    {
        ActivateVolume();
    }

    /// <summary>
    /// Activates the selected volume.
    /// </summary>
    public void ActivateVolume()
    {
        foreach (var dataVolumeProfile in DataRenderSettings.RenderingPresets)
        {
            // Presets without a Volume, such as imported ones whose object was not found, are left
            // alone.
            if (dataVolumeProfile.Volume != null && dataVolumeProfile.Volume.gameObject != null)
            {
                if (dataVolumeProfile.Id == DataRenderSettings.RenderingPresetActiveId)
                {
                    dataVolumeProfile.Volume.gameObject.SetActive(true);
                }
                else
                {
                    dataVolumeProfile.Volume.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Creates the custom rendering preset from preset.
    /// </summary>
    /// <param name="dataVolumeProfile">Data volume profile.</param>
    /// <returns>DataVolumeProfile.</returns>
    public DataVolumeProfile CreateCustomRenderingPresetFromPreset(DataVolumeProfile dataVolumeProfile)
    {
        DataVolumeProfile dataVolumeProfileCust = new DataVolumeProfile();
        dataVolumeProfileCust.Initialize();
        // For example, a source named "Default Rendering Preset" gives "Custom preset from Default
        // Rendering Preset".
        dataVolumeProfileCust.GetSettingName().Value = "Custom preset from " + dataVolumeProfile.GetSettingName().Value;
        // The source overrides go through a temporary VolumeProfile and are read back. This gives
        // the custom preset freshly created DataVolumeOverride instances instead of sharing the
        // source's.
        VolumeProfile volumeProfileCust = CreateVolumeProfileFromDataVolumeProfile(dataVolumeProfile);
        volumeProfileCust.name = dataVolumeProfileCust.GetSettingName().Value;
        // Create data volume overrides from volume profile
        dataVolumeProfileCust.DataVolumeOverrides.AddRange(CreateDataVolumeOverridesFromVolumeProfile(volumeProfileCust));
        // Add preset
        DataRenderSettings.AddRenderingPreset(dataVolumeProfileCust);
        LoadVolume(dataVolumeProfileCust);
        // The preset is added and loaded before it becomes active. Any change handler then finds
        // its Volume already created.
        DataRenderSettings.RenderingPresetActiveId = dataVolumeProfileCust.Id;
        return dataVolumeProfileCust;
    }

    /// <summary>
    /// Creates the volume profile from data volume profile.
    /// </summary>
    /// <param name="dataVolumeProfile">The data volume profile.</param>
    /// <returns>VolumeProfile.</returns>
    public VolumeProfile CreateVolumeProfileFromDataVolumeProfile(DataVolumeProfile dataVolumeProfile)
    {
        VolumeProfile volumeProfile = ScriptableObject.CreateInstance<VolumeProfile>();
        volumeProfile.name = "New Volume Profile";
        foreach (var dataVolumeOverride in dataVolumeProfile.DataVolumeOverrides)
        {
            // The component is added without overriding its parameters, and
            // SetVolumeOverrideProperties then applies the values. VolumeProfile.Add throws if the
            // type is already present, so each override type must appear at most once per profile.
            volumeProfile.Add(dataVolumeOverride.GetVolumeOverrideType(), false);
            // Add required managers for some overrides
            if (dataVolumeOverride.GetType() == typeof(DataVolumeOverrideHDRISky))
            {
                (dataVolumeOverride as DataVolumeOverrideHDRISky).ManagerTextures = ManagerTextures;
            }
            else if (dataVolumeOverride.GetType() == typeof(DataVolumeOverridePhysicallyBasedSky))
            {
                (dataVolumeOverride as DataVolumeOverridePhysicallyBasedSky).ManagerTextures = ManagerTextures;
            }
            else if (dataVolumeOverride.GetType() == typeof(DataVolumeOverrideCloudLayer))
            {
                (dataVolumeOverride as DataVolumeOverrideCloudLayer).ManagerTextures = ManagerTextures;
            }
            dataVolumeOverride.SetVolumeOverrideProperties(volumeProfile);
        }
        return volumeProfile;
    }

    /// <summary>
    /// Creates the data volume profile from volume.
    /// </summary>
    /// <param name="volume">The volume.</param>
    /// <returns>DataVolumeProfile.</returns>
    public DataVolumeProfile CreateDataVolumeProfileFromVolume(Volume volume)
    {
        DataVolumeProfile dataVolumeProfile = new DataVolumeProfile();
        dataVolumeProfile.Initialize();
        dataVolumeProfile.GetSettingName().Value = volume.name;
        dataVolumeProfile.DataVolumeOverrides.AddRange(CreateDataVolumeOverridesFromVolumeProfile(volume.profile));
        DataRenderSettings.AddRenderingPreset(dataVolumeProfile);
        return dataVolumeProfile;
    }

    /// <summary>
    /// Sets the parameters of the volume profile according to a data volume profile.
    /// </summary>
    /// <param name="volumeProfile">Volume profile.</param>
    /// <param name="dataVolumeProfile">Data volume profile.</param>
    public void SetVolumeProfileParameters(VolumeProfile volumeProfile, DataVolumeProfile dataVolumeProfile)
    {
        foreach (DataVolumeOverride dataVolumeOverride in dataVolumeProfile.DataVolumeOverrides)
        {
            dataVolumeOverride.SetVolumeOverrideProperties(volumeProfile);
        }
    }

    /// <summary>
    /// Creates the data volume overrides from the volume profile.
    /// </summary>
    /// <param name="volumeProfile">The volume profile.</param>
    /// <returns>List&lt;DataVolumeOverride&gt;.</returns>
    private List<DataVolumeOverride> CreateDataVolumeOverridesFromVolumeProfile(VolumeProfile volumeProfile)
    {
        List<DataVolumeOverride> dataVolumeOverrides = new List<DataVolumeOverride>();
        // One candidate is created per known override type and kept only if the profile has that
        // component. The result follows the order of GetDataVolumeOverrideTypes, not the profile's
        // order.
        foreach (var volumeOverrideType in DataVolumeOverride.GetDataVolumeOverrideTypes())
        {
            // Activator.CreateInstance needs a public parameterless constructor on every listed
            // type.
            DataVolumeOverride dataVolumeOverride = (Activator.CreateInstance(volumeOverrideType) as DataVolumeOverride);
            if (volumeProfile.TryGet(dataVolumeOverride.GetVolumeOverrideType(), out VolumeComponent volumeOverride))
            {
                dataVolumeOverrides.Add(dataVolumeOverride);
                // Initialize
                dataVolumeOverride.Initialize();
                // Add required managers for some overrides
                if (dataVolumeOverride.GetType() == typeof(DataVolumeOverrideHDRISky))
                {
                    (dataVolumeOverride as DataVolumeOverrideHDRISky).ManagerTextures = ManagerTextures;
                }
                else if (dataVolumeOverride.GetType() == typeof(DataVolumeOverridePhysicallyBasedSky))
                {
                    (dataVolumeOverride as DataVolumeOverridePhysicallyBasedSky).ManagerTextures = ManagerTextures;
                }
                else if (dataVolumeOverride.GetType() == typeof(DataVolumeOverrideCloudLayer))
                {
                    (dataVolumeOverride as DataVolumeOverrideCloudLayer).ManagerTextures = ManagerTextures;
                }
                // The component's values are read last, after Initialize and the manager
                // assignment.
                dataVolumeOverride.SetPropertiesFromVolumeOverride(volumeOverride);
            }
        }
        return dataVolumeOverrides;
    }

    /// <summary>
    /// Adds the volume override to the selected volume profile.
    /// </summary>
    /// <param name="dataVolumeProfile">Data volume profile.</param>
    /// <param name="volumeOverrideName">Name of the volume override.</param>
    public DataVolumeOverride AddVolumeOverride(DataVolumeProfile dataVolumeProfile, String volumeOverrideName)
    {
        DataVolumeOverride dataVolumeOverride = dataVolumeProfile.AddDataVolumeOverride(volumeOverrideName);
        // The profile already has this override
        if (dataVolumeOverride == null)
        {
            return null;
        }
        // This relies on VolumeProfile having been set by LoadVolume.
        dataVolumeProfile.VolumeProfile.Add(dataVolumeOverride.GetVolumeOverrideType(), false);
        // Add required managers for some overrides
        if (dataVolumeOverride.GetType() == typeof(DataVolumeOverrideHDRISky))
        {
            (dataVolumeOverride as DataVolumeOverrideHDRISky).ManagerTextures = ManagerTextures;
        }
        else if (dataVolumeOverride.GetType() == typeof(DataVolumeOverridePhysicallyBasedSky))
        {
            (dataVolumeOverride as DataVolumeOverridePhysicallyBasedSky).ManagerTextures = ManagerTextures;
        }
        else if (dataVolumeOverride.GetType() == typeof(DataVolumeOverrideCloudLayer))
        {
            (dataVolumeOverride as DataVolumeOverrideCloudLayer).ManagerTextures = ManagerTextures;
        }
        dataVolumeOverride.SetVolumeOverrideProperties(dataVolumeProfile.VolumeProfile);
        return dataVolumeOverride;
    }

    /// <summary>
    /// Removes the volume override from the selected volume profile.
    /// </summary>
    /// <param name="dataVolumeProfile">Data volume profile.</param>
    /// <param name="volumeOverrideName">Name of the volume override.</param>
    public void RemoveVolumeOverride(DataVolumeProfile dataVolumeProfile, String volumeOverrideName)
    {
        dataVolumeProfile.RemoveVolumeOverride(volumeOverrideName);
    }

    /// <summary>
    /// Clears the custom volume profile.
    /// </summary>
    /// <param name="dataVolumeProfile">Data volume profile.</param>
    public void ClearCustomVolumeProfile(DataVolumeProfile dataVolumeProfile)
    {
        // Imported presets are left untouched. For custom ones, both the data overrides and the
        // profile components are emptied so they stay in step.
        if (!dataVolumeProfile.Imported)
        {
            dataVolumeProfile.DataVolumeOverrides.Clear();
            dataVolumeProfile.VolumeProfile.components.Clear();
            dataVolumeProfile.VolumeProfile.Reset();
        }
    }

    /// <summary>
    /// Restores the volume override.
    /// </summary>
    /// <param name="dataVolumeProfile">Data volume profile.</param>
    /// <param name="dataVolumeOverride">Data volume override.</param>
    public void RestoreVolumeOverride(DataVolumeProfile dataVolumeProfile, DataVolumeOverride dataVolumeOverride)
    {
        dataVolumeProfile.RestoreDataVolumeOverride(dataVolumeOverride);
    }

    /// <summary>
    /// Sets the volume override property.
    /// </summary>
    /// <param name="dataVolumeProfile">Data volume profile.</param>
    /// <param name="dataVolumeOverride">Data volume override.</param>
    /// <param name="dataParameter">Data parameter.</param>
    public void SetVolumeOverrideProperty(DataVolumeProfile dataVolumeProfile, DataVolumeOverride dataVolumeOverride, DataParameter dataParameter)
    {
        dataVolumeOverride.SetProperty(dataVolumeProfile.VolumeProfile, dataParameter);
    }

    /// <summary>
    /// Deletes the volumes managed by this class from the scene.
    /// </summary>
    public void DeleteVolumes()
    {
        DataRenderSettings.RenderingPresetActiveIdChanged -= OnRenderingPresetActiveIdChanged;
        foreach (var dataVolumeProfile in DataRenderSettings.RenderingPresets)
        {
            UnloadVolume(dataVolumeProfile);
        }
        // With the list empty, the next LoadVolumes call recreates the default preset.
        DataRenderSettings.RenderingPresets.Clear();
    }

    /// <summary>
    /// Unloads the volume.
    /// </summary>
    /// <param name="dataVolumeProfile">The data volume profile.</param>
    private void UnloadVolume(DataVolumeProfile dataVolumeProfile)
    {
        if (dataVolumeProfile.Volume != null)
        {
            // Unity's Destroy takes effect at the end of the frame, so the GameObject still exists
            // until then.
            Destroy(dataVolumeProfile.Volume.gameObject);
        }
        // Resetting Loaded lets a later LoadVolumes recreate the volume for a preset still in the
        // list.
        dataVolumeProfile.Loaded = false;
    }

    /// <summary>
    /// Deletes the volume and its gameObject from the scene.
    /// </summary>
    /// <param name="dataVolumeProfileId">Data volume profile ID.</param>
    public void DeleteVolume(Guid dataVolumeProfileId)
    {
        // Only the GameObject is removed; the preset stays in RenderingPresets.
        DataVolumeProfile dataVolumeProfile = GetDataVolumeProfile(dataVolumeProfileId);
        if (dataVolumeProfile != null)
        {
            UnloadVolume(dataVolumeProfile);
        }
    }

    /// <summary>
    /// Gets the data volume profile.
    /// </summary>
    /// <param name="dataVolumeProfileId">Data volume profile ID.</param>
    /// <returns>DataVolumeProfile.</returns>
    public DataVolumeProfile GetDataVolumeProfile(Guid dataVolumeProfileId)
    {
        return DataRenderSettings.RenderingPresets.Find(dataVolumeProfile => (dataVolumeProfile.Id == dataVolumeProfileId));
    }

    /// <summary>
    /// Deletes the rendering preset.
    /// </summary>
    /// <param name="dataVolumeProfileId">Data volume profile ID.</param>
    public void DeleteRenderingPreset(Guid dataVolumeProfileId)
    {
        // Find volume profile
        DataVolumeProfile dataVolumeProfile = GetDataVolumeProfile(dataVolumeProfileId);
        // Unload volume
        UnloadVolume(dataVolumeProfile);
        // Remove preset
        DataRenderSettings.DeleteRenderingPreset(dataVolumeProfileId);
    }

    #endregion
}
