/*
 * Exposes the settings of an HDRP PhysicallyBasedSky volume component as a flat list of editable
 * parameters, and writes edits back to the component. Initialize must run first to build the
 * parameter list, grouped by keys such as "planet" and "air". SetPropertiesFromVolumeOverride then
 * copies a component's current values into those parameters and caches the component.
 * SetVolumeOverrideProperty pushes one changed parameter at a time into the component found in a
 * VolumeProfile, then recomputes which parameters the editor shows from the chosen sky model,
 * intensity mode and update mode. Texture parameters hold texture ids resolved through
 * ManagerTextures; they are converted to cubemaps and kept in sync through TextureChanged events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using System.Xml.Serialization;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    /// <summary>
    /// Adapter between the generic DataVolumeOverride parameter model and PhysicallyBasedSky. All
    /// methods share the cached component in physicallyBasedSky, and both
    /// SetPropertiesFromVolumeOverride and each successful SetVolumeOverrideProperty call replace
    /// it.
    /// </summary>
    public class DataVolumeOverridePhysicallyBasedSky : DataVolumeOverride
    {
        /// <summary>
        /// Label returned by GetOverrideName. As a public static field it is shared by every
        /// instance and can be reassigned from outside.
        /// </summary>
        public static string Name = "Physically Based Sky";
        /// <summary>
        /// Component type returned by GetVolumeOverrideType, tying this adapter to
        /// PhysicallyBasedSky.
        /// </summary>
        public static Type VolumeOverrideType = typeof(PhysicallyBasedSky);
        /// <summary>
        /// Component that the texture update methods write to. They do nothing while it is null, so
        /// SetPropertiesFromVolumeOverride or a successful TryGet in SetVolumeOverrideProperty has
        /// to set it first.
        /// </summary>
        private PhysicallyBasedSky physicallyBasedSky;
        /// <summary>
        /// Excluded from XML serialization, so it must be assigned after loading and before any
        /// texture property is read or written. Texture ids are created and resolved through it.
        /// </summary>
        [XmlIgnore]
        public ManagerTextures ManagerTextures;
        /// <summary>
        /// Builds the parameter list in a fixed order: each DataParameterGroup is added before its
        /// members, and each member names its group by that group's key as its last string
        /// argument. The second string of each parameter is the key that GetProperty, the switch in
        /// SetVolumeOverrideProperty and SetEditorParameterVisibility look up, so renaming a key
        /// means changing it in all of those places.
        /// </summary>
        public override void Initialize()
        {
            // The base call runs before any Add, so whatever the base class sets up on Properties
            // is in place before these parameters are appended.
            base.Initialize();

            Properties.Add(new DataParameterBoolean("Active", "active", true, true, ""));
            // List parameters store an index into a list of enum names built with Enum.GetNames,
            // and the default index is taken by casting the enum value to int.
            Properties.Add(new DataParameterList("Sky Model", "skyModel", new List<string>(Enum.GetNames(typeof(PhysicallyBasedSkyModel))), (int)PhysicallyBasedSkyModel.EarthSimple, true, "", ""));

            Properties.Add(new DataParameterGroup("Planet", "planet", "", false));
            Properties.Add(new DataParameterBoolean("SphericalMode", "sphericalMode", true, true, "planet"));
            Properties.Add(new DataParameterFloat("Sea Level", "seaLevel", 0.0f, 100.0f, 0.0f, true, "planet"));
            Properties.Add(new DataParameterVector3("Planet Center Position", "planetCenterPosition", new Vector3(0.5f, -6.3781e+06f, 0.0f), "planet"));
            Properties.Add(new DataParameterFloat("Planetary Radius", "planetaryRadius", 1.0f, 9.3781e+06f, 6.3781e+06f, true, "planet"));
            Properties.Add(new DataParameterVector3("Planet Rotation", "planetRotation", new Vector3(0.0f, 0.0f, 0.0f), "planet"));
            // Texture parameters hold the Guid id of a DataTexture, with Guid.Empty meaning no
            // texture. The update methods below turn the id into a cubemap for the sky.
            Properties.Add(new DataParameterMap("Ground Color Texture", "groundColorTexture", Guid.Empty, true, "planet"));
            Properties.Add(new DataParameterColor("Ground Tint", "groundTint", Color.grey, true, "planet"));
            Properties.Add(new DataParameterMap("Ground Emission Texture", "groundEmissionTexture", Guid.Empty, true, "planet"));
            Properties.Add(new DataParameterFloat("Ground Emission Multipier", "groundEmissionMultiplier", 0.0f, 100.0f, 0.0f, true, "planet"));

            // Space settings are hidden for EarthSimple and shown for EarthAdvanced and Custom by
            // SetEditorParameterVisibility.
            Properties.Add(new DataParameterGroup("Space", "space", "", false));
            Properties.Add(new DataParameterVector3("Space Rotation", "spaceRotation", new Vector3(0.0f, 0.0f, 0.0f), "space"));
            Properties.Add(new DataParameterMap("Space Emission Texture", "spaceEmissionTexture", Guid.Empty, true, "space"));
            Properties.Add(new DataParameterFloat("Space Emission Multipier", "spaceEmissionMultiplier", 0.0f, 100.0f, 1.0f, true, "space"));

            // Air settings are shown in the editor only when the sky model is Custom.
            Properties.Add(new DataParameterGroup("Air", "air", "", false));
            Properties.Add(new DataParameterFloat("Air Maximum Altitude", "airMaximumAltitude", 1.0f, 155261.0f, 55261.0f, true, "air"));
            Properties.Add(new DataParameterFloat("Air Density R", "airDensityR", 0.0f, 1.0f, 0.04534f, true, "air"));
            Properties.Add(new DataParameterFloat("Air Density G", "airDensityG", 0.0f, 1.0f, 0.1023724f, true, "air"));
            Properties.Add(new DataParameterFloat("Air Density B", "airDensityB", 0.0f, 1.0f, 0.2326406f, true, "air"));
            Properties.Add(new DataParameterColor("Air Tint", "airTint", Color.white, true, "air"));

            // Only aerosol anisotropy and maximum altitude have visibility rules, hidden for
            // EarthSimple. Density and tint are never touched by the visibility logic.
            Properties.Add(new DataParameterGroup("Aerosol", "aerosol", "", false));
            Properties.Add(new DataParameterFloat("Aerosol Density", "aerosolDensity", 0.0f, 1.0f, 0.1f, true, "aerosol"));
            Properties.Add(new DataParameterColor("Aerosol Tint", "aerosolTint", Color.white, true, "aerosol"));
            Properties.Add(new DataParameterFloat("Aerosol Anisotropy", "aerosolAnisotropy", -1.0f, 1.0f, 0.0f, true, "aerosol"));
            Properties.Add(new DataParameterFloat("Aerosol Maximu Altitude", "aerosolMaximumAltitude", 0.0f, 100.0f, 0.011f, true, "aerosol"));

            // No rule in SetEditorParameterVisibility changes the visibility of these artistic
            // settings.
            Properties.Add(new DataParameterGroup("Artistic", "artistic", "", false));
            Properties.Add(new DataParameterFloat("Color Saturation", "colorSaturation", 0.0f, 1.0f, 1.0f, true, "artistic"));
            Properties.Add(new DataParameterFloat("Alpha Saturation", "alphaSaturation", 0.0f, 1.0f, 1.0f, true, "artistic"));
            Properties.Add(new DataParameterFloat("Alpha Multiplier", "alphaMultiplier", 0.0f, 1.0f, 1.0f, true, "artistic"));
            Properties.Add(new DataParameterColor("Horizon Tint", "horizonTint", Color.white, "artistic"));
            Properties.Add(new DataParameterFloat("Horizon Zenith Shift", "horizonZenithShift", -1.0f, 1.0f, 0.0f, true, "artistic"));
            Properties.Add(new DataParameterColor("Zenith Tint", "zenithTint", Color.white, "artistic"));

            Properties.Add(new DataParameterGroup("Miscellaneous", "miscellaneous", "", false));
            Properties.Add(new DataParameterInt("Number Of Bounces", "numberOfBounces", 1, 10, 3, true, "miscellaneous"));
            // The next statement deletes the name at the Lux position from this list's Values, so
            // every later name moves down one index. For names A, B, C with B removed, index 1
            // then refers to C. SetVolumeOverrideProperty and SetEditorParameterVisibility read
            // the name through Values and parse it, so they follow the shortened list.
            Properties.Add(new DataParameterList("Intensity Mode", "skyIntensityMode", new List<string>(Enum.GetNames(typeof(SkyIntensityMode))), (int)SkyIntensityMode.Exposure, true, "", "miscellaneous"));
            (GetProperty("skyIntensityMode") as DataParameterList).Values.RemoveAt((int)SkyIntensityMode.Lux);
            Properties.Add(new DataParameterFloat("Exposure Compensation", "exposure", -10.0f, 10.0f, 0.0f, true, "miscellaneous"));
            Properties.Add(new DataParameterFloat("Multiplier", "multiplier", 0.0f, 10.0f, 1.0f, true, "miscellaneous"));
            // Choosing Realtime in this list is what makes updatePeriod visible in
            // SetEditorParameterVisibility.
            Properties.Add(new DataParameterList("Update Mode", "updateMode", new List<string>(Enum.GetNames(typeof(EnvironmentUpdateMode))), (int)EnvironmentUpdateMode.OnDemand, true, "", "miscellaneous"));
            Properties.Add(new DataParameterFloat("Update period", "updatePeriod", 0.0f, 10.0f, 0.0f, true, "miscellaneous"));
        }

        /// <summary>
        /// Copies every value of an existing component into the matching parameter and keeps the
        /// component for later texture updates. The generic argument is cast with as, so passing
        /// anything other than a PhysicallyBasedSky leaves the field null and the first member
        /// access throws. Enum values become list indices by searching Enum.GetNames for the
        /// value's name, and Array.FindIndex yields -1 when no name matches.
        /// </summary>
        public override void SetPropertiesFromVolumeOverride<T>(T volumeOverride)
        {
            physicallyBasedSky = volumeOverride as PhysicallyBasedSky;

            (GetProperty("active") as DataParameterBoolean).Value = physicallyBasedSky.active;
            (GetProperty("skyModel") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(PhysicallyBasedSkyModel)), name => name == physicallyBasedSky.type.value.ToString());
            (GetProperty("seaLevel") as DataParameterFloat).Value = physicallyBasedSky.seaLevel.value;
            (GetProperty("sphericalMode") as DataParameterBoolean).Value = physicallyBasedSky.sphericalMode.value;
            (GetProperty("planetCenterPosition") as DataParameterVector3).Value = physicallyBasedSky.planetCenterPosition.value;
            (GetProperty("planetaryRadius") as DataParameterFloat).Value = physicallyBasedSky.planetaryRadius.value;
            (GetProperty("planetRotation") as DataParameterVector3).Value = physicallyBasedSky.planetRotation.value;
            // A texture present on the component is passed to
            // ManagerTextures.CreateDataTextureBitmapFromTexture, and the Id of the returned data
            // texture is stored in the parameter. A missing texture is stored as Guid.Empty. The
            // ground emission and space emission blocks below follow the same pattern.
            if (physicallyBasedSky.groundColorTexture.value != null)
                (GetProperty("groundColorTexture") as DataParameterMap).Value = ManagerTextures.CreateDataTextureBitmapFromTexture(physicallyBasedSky.groundColorTexture.value).Id;
            else
                (GetProperty("groundColorTexture") as DataParameterMap).Value = Guid.Empty;
            (GetProperty("groundTint") as DataParameterColor).Value = physicallyBasedSky.groundTint.value;
            if (physicallyBasedSky.groundEmissionTexture.value != null)
                (GetProperty("groundEmissionTexture") as DataParameterMap).Value = ManagerTextures.CreateDataTextureBitmapFromTexture(physicallyBasedSky.groundEmissionTexture.value).Id;
            else
                (GetProperty("groundEmissionTexture") as DataParameterMap).Value = Guid.Empty;
            (GetProperty("groundEmissionMultiplier") as DataParameterFloat).Value = physicallyBasedSky.groundEmissionMultiplier.value;
            (GetProperty("spaceRotation") as DataParameterVector3).Value = physicallyBasedSky.spaceRotation.value;
            if (physicallyBasedSky.spaceEmissionTexture.value != null)
                (GetProperty("spaceEmissionTexture") as DataParameterMap).Value = ManagerTextures.CreateDataTextureBitmapFromTexture(physicallyBasedSky.spaceEmissionTexture.value).Id;
            else
                (GetProperty("spaceEmissionTexture") as DataParameterMap).Value = Guid.Empty;
            (GetProperty("spaceEmissionMultiplier") as DataParameterFloat).Value = physicallyBasedSky.spaceEmissionMultiplier.value;
            (GetProperty("airMaximumAltitude") as DataParameterFloat).Value = physicallyBasedSky.airMaximumAltitude.value;
            (GetProperty("airDensityR") as DataParameterFloat).Value = physicallyBasedSky.airDensityR.value;
            (GetProperty("airDensityG") as DataParameterFloat).Value = physicallyBasedSky.airDensityG.value;
            (GetProperty("airDensityB") as DataParameterFloat).Value = physicallyBasedSky.airDensityB.value;
            (GetProperty("airTint") as DataParameterColor).Value = physicallyBasedSky.airTint.value;
            (GetProperty("aerosolDensity") as DataParameterFloat).Value = physicallyBasedSky.aerosolDensity.value;
            (GetProperty("aerosolTint") as DataParameterColor).Value = physicallyBasedSky.aerosolTint.value;
            (GetProperty("aerosolAnisotropy") as DataParameterFloat).Value = physicallyBasedSky.aerosolAnisotropy.value;
            (GetProperty("aerosolMaximumAltitude") as DataParameterFloat).Value = physicallyBasedSky.aerosolMaximumAltitude.value;
            (GetProperty("colorSaturation") as DataParameterFloat).Value = physicallyBasedSky.colorSaturation.value;
            (GetProperty("alphaSaturation") as DataParameterFloat).Value = physicallyBasedSky.alphaSaturation.value;
            (GetProperty("alphaMultiplier") as DataParameterFloat).Value = physicallyBasedSky.alphaMultiplier.value;
            (GetProperty("horizonTint") as DataParameterColor).Value = physicallyBasedSky.horizonTint.value;
            (GetProperty("horizonZenithShift") as DataParameterFloat).Value = physicallyBasedSky.horizonZenithShift.value;
            (GetProperty("zenithTint") as DataParameterColor).Value = physicallyBasedSky.zenithTint.value;
            (GetProperty("numberOfBounces") as DataParameterInt).Value = physicallyBasedSky.numberOfBounces.value;
            (GetProperty("skyIntensityMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(SkyIntensityMode)), name => name == physicallyBasedSky.skyIntensityMode.value.ToString());
            (GetProperty("exposure") as DataParameterFloat).Value = physicallyBasedSky.exposure.value;
            (GetProperty("multiplier") as DataParameterFloat).Value = physicallyBasedSky.multiplier.value;
            (GetProperty("updateMode") as DataParameterList).Value = Array.FindIndex(Enum.GetNames(typeof(EnvironmentUpdateMode)), name => name == physicallyBasedSky.updateMode.value.ToString());
            (GetProperty("updatePeriod") as DataParameterFloat).Value = physicallyBasedSky.updatePeriod.value;
        }

        /// <summary>
        /// Pushes one edited parameter into the PhysicallyBasedSky of the given profile. If the
        /// profile has no such component, the method returns without writing anything and without
        /// refreshing visibility.
        /// </summary>
        public override void SetVolumeOverrideProperty(VolumeProfile volumeProfile, DataParameter property)
        {
            // TryGet stores the found component in the shared field, so the texture update methods
            // called from the switch act on this profile's component.
            if (volumeProfile.TryGet(out physicallyBasedSky))
            {
                // Marks every parameter of the component as overridden on each call, so a value
                // written below takes effect in the volume instead of being ignored as not
                // overridden.
                physicallyBasedSky.SetAllOverridesTo(true);

                // Only the parameter whose key matches a case is written. A key with no case
                // writes nothing, yet visibility is still recomputed afterwards.
                switch (property.Name)
                {
                    case "active":
                        physicallyBasedSky.active = (property as DataParameterBoolean).Value;
                        break;
                    // List values are turned back into the enum by name: the stored index selects
                    // a string from Values, and Enum.Parse maps it to the enum value. The index
                    // itself therefore never has to equal the enum's numeric value.
                    case "skyModel":
                        physicallyBasedSky.type.value = (PhysicallyBasedSkyModel)Enum.Parse(typeof(PhysicallyBasedSkyModel), (property as DataParameterList).Values[(property as DataParameterList).Value]);
                        break;
                    case "seaLevel":
                        physicallyBasedSky.seaLevel.value = (property as DataParameterFloat).Value;
                        break;
                    case "sphericalMode":
                        physicallyBasedSky.sphericalMode.value = (property as DataParameterBoolean).Value;
                        break;
                    case "planetCenterPosition":
                        physicallyBasedSky.planetCenterPosition.value = (property as DataParameterVector3).Value;
                        break;
                    case "planetaryRadius":
                        physicallyBasedSky.planetaryRadius.value = (property as DataParameterFloat).Value;
                        break;
                    case "planetRotation":
                        physicallyBasedSky.planetRotation.value = (property as DataParameterVector3).Value;
                        break;
                    // Texture cases ignore the passed parameter's value. The update method reads
                    // the texture id from this object's own groundColorTexture parameter, converts
                    // the texture and subscribes to its changes.
                    case "groundColorTexture":
                        UpdateGroundColorCubeMap();
                        break;
                    case "groundTint":
                        physicallyBasedSky.groundTint.value = (property as DataParameterColor).Value;
                        break;
                    case "groundEmissionTexture":
                        UpdateGroundEmissionCubeMap();
                        break;
                    case "groundEmissionMultiplier":
                        physicallyBasedSky.groundEmissionMultiplier.value = (property as DataParameterFloat).Value;
                        break;
                    case "spaceRotation":
                        physicallyBasedSky.spaceRotation.value = (property as DataParameterVector3).Value;
                        break;
                    case "spaceEmissionTexture":
                        UpdateSpaceEmissionCubeMap();
                        break;
                    case "spaceEmissionMultiplier":
                        physicallyBasedSky.spaceEmissionMultiplier.value = (property as DataParameterFloat).Value;
                        break;
                    case "airMaximumAltitude":
                        physicallyBasedSky.airMaximumAltitude.value = (property as DataParameterFloat).Value;
                        break;
                    case "airDensityR":
                        physicallyBasedSky.airDensityR.value = (property as DataParameterFloat).Value;
                        break;
                    case "airDensityG":
                        physicallyBasedSky.airDensityG.value = (property as DataParameterFloat).Value;
                        break;
                    case "airDensityB":
                        physicallyBasedSky.airDensityB.value = (property as DataParameterFloat).Value;
                        break;
                    case "airTint":
                        physicallyBasedSky.airTint.value = (property as DataParameterColor).Value;
                        break;
                    case "aerosolDensity":
                        physicallyBasedSky.aerosolDensity.value = (property as DataParameterFloat).Value;
                        break;
                    case "aerosolTint":
                        physicallyBasedSky.aerosolTint.value = (property as DataParameterColor).Value;
                        break;
                    case "aerosolAnisotropy":
                        physicallyBasedSky.aerosolAnisotropy.value = (property as DataParameterFloat).Value;
                        break;
                    case "aerosolMaximumAltitude":
                        physicallyBasedSky.aerosolMaximumAltitude.value = (property as DataParameterFloat).Value;
                        break;
                    case "colorSaturation":
                        physicallyBasedSky.colorSaturation.value = (property as DataParameterFloat).Value;
                        break;
                    case "alphaSaturation":
                        physicallyBasedSky.alphaSaturation.value = (property as DataParameterFloat).Value;
                        break;
                    case "alphaMultiplier":
                        physicallyBasedSky.alphaMultiplier.value = (property as DataParameterFloat).Value;
                        break;
                    case "horizonTint":
                        physicallyBasedSky.horizonTint.value = (property as DataParameterColor).Value;
                        break;
                    case "horizonZenithShift":
                        physicallyBasedSky.horizonZenithShift.value = (property as DataParameterFloat).Value;
                        break;
                    case "zenithTint":
                        physicallyBasedSky.zenithTint.value = (property as DataParameterColor).Value;
                        break;
                    case "numberOfBounces":
                        physicallyBasedSky.numberOfBounces.value = (property as DataParameterInt).Value;
                        break;
                    case "skyIntensityMode":
                        physicallyBasedSky.skyIntensityMode.value = (SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (property as DataParameterList).Values[(property as DataParameterList).Value]);
                        break;
                    case "exposure":
                        physicallyBasedSky.exposure.value = (property as DataParameterFloat).Value;
                        break;
                    case "multiplier":
                        physicallyBasedSky.multiplier.value = (property as DataParameterFloat).Value;
                        break;
                    case "updateMode":
                        physicallyBasedSky.updateMode.value = (EnvironmentUpdateMode)Enum.Parse(typeof(EnvironmentUpdateMode), (property as DataParameterList).Values[(property as DataParameterList).Value]);
                        break;
                    case "updatePeriod":
                        physicallyBasedSky.updatePeriod.value = (property as DataParameterFloat).Value;
                        break;
                }

                // Recomputed after every write because skyModel, sphericalMode, skyIntensityMode
                // and updateMode decide which other parameters the editor shows.
                SetEditorParameterVisibility();
            }
        }

        /// <summary>
        /// Sets ShowOnEditor on dependent parameters from the current parameter values, not from
        /// the component. Each enum choice is recovered by parsing Values[Value] of its list, the
        /// same way SetVolumeOverrideProperty does. A branch sets only the flags it names, and a
        /// value matched by no branch leaves the flags as they were.
        /// </summary>
        private void SetEditorParameterVisibility()
        {
            // EarthSimple hides the space and air groups and every parameter listed here.
            // Parameters not listed, such as seaLevel, groundTint and the aerosol density and
            // tint, keep whatever flag they had.
            if ((PhysicallyBasedSkyModel)Enum.Parse(typeof(PhysicallyBasedSkyModel), (GetProperty("skyModel") as DataParameterList).Values[(GetProperty("skyModel") as DataParameterList).Value]) == PhysicallyBasedSkyModel.EarthSimple)
            {
                GetProperty("space").ShowOnEditor = false;
                GetProperty("air").ShowOnEditor = false;
                GetProperty("sphericalMode").ShowOnEditor = false;
                GetProperty("planetCenterPosition").ShowOnEditor = false;
                GetProperty("planetRotation").ShowOnEditor = false;
                GetProperty("groundColorTexture").ShowOnEditor = false;
                GetProperty("groundEmissionTexture").ShowOnEditor = false;
                GetProperty("groundEmissionMultiplier").ShowOnEditor = false;
                GetProperty("spaceRotation").ShowOnEditor = false;
                GetProperty("spaceEmissionTexture").ShowOnEditor = false;
                GetProperty("spaceEmissionMultiplier").ShowOnEditor = false;
                GetProperty("aerosolAnisotropy").ShowOnEditor = false;
                GetProperty("aerosolMaximumAltitude").ShowOnEditor = false;
                GetProperty("planetaryRadius").ShowOnEditor = false;
                GetProperty("airMaximumAltitude").ShowOnEditor = false;
                GetProperty("airDensityR").ShowOnEditor = false;
                GetProperty("airDensityG").ShowOnEditor = false;
                GetProperty("airDensityB").ShowOnEditor = false;
                GetProperty("airTint").ShowOnEditor = false;
            }
            else if ((PhysicallyBasedSkyModel)Enum.Parse(typeof(PhysicallyBasedSkyModel), (GetProperty("skyModel") as DataParameterList).Values[(GetProperty("skyModel") as DataParameterList).Value]) == PhysicallyBasedSkyModel.EarthAdvanced)
            {
                // EarthAdvanced shows the space settings, planet rotation, the ground textures and
                // the aerosol shape settings. It keeps the air group, planetaryRadius and the air
                // settings hidden.
                GetProperty("space").ShowOnEditor = true;
                GetProperty("air").ShowOnEditor = false;
                GetProperty("sphericalMode").ShowOnEditor = true;
                // In EarthAdvanced the editor offers either a center or a sea level. With
                // sphericalMode true, planetCenterPosition is shown and seaLevel hidden; with it
                // false, seaLevel is shown and planetCenterPosition hidden.
                if ((GetProperty("sphericalMode") as DataParameterBoolean).Value == true)
                {
                    GetProperty("planetCenterPosition").ShowOnEditor = true;
                    GetProperty("seaLevel").ShowOnEditor = false;
                }
                else
                {
                    GetProperty("planetCenterPosition").ShowOnEditor = false;
                    GetProperty("seaLevel").ShowOnEditor = true;
                }
                GetProperty("planetRotation").ShowOnEditor = true;
                GetProperty("groundColorTexture").ShowOnEditor = true;
                GetProperty("groundEmissionTexture").ShowOnEditor = true;
                GetProperty("groundEmissionMultiplier").ShowOnEditor = true;
                GetProperty("spaceRotation").ShowOnEditor = true;
                GetProperty("spaceEmissionTexture").ShowOnEditor = true;
                GetProperty("spaceEmissionMultiplier").ShowOnEditor = true;
                GetProperty("aerosolAnisotropy").ShowOnEditor = true;
                GetProperty("aerosolMaximumAltitude").ShowOnEditor = true;
                GetProperty("planetaryRadius").ShowOnEditor = false;
                GetProperty("airMaximumAltitude").ShowOnEditor = false;
                GetProperty("airDensityR").ShowOnEditor = false;
                GetProperty("airDensityG").ShowOnEditor = false;
                GetProperty("airDensityB").ShowOnEditor = false;
                GetProperty("airTint").ShowOnEditor = false;
            }
            else if ((PhysicallyBasedSkyModel)Enum.Parse(typeof(PhysicallyBasedSkyModel), (GetProperty("skyModel") as DataParameterList).Values[(GetProperty("skyModel") as DataParameterList).Value]) == PhysicallyBasedSkyModel.Custom)
            {
                // Custom shows every parameter that EarthSimple hides, including the air group
                // with its densities and tint. seaLevel keeps its previous flag here.
                GetProperty("space").ShowOnEditor = true;
                GetProperty("air").ShowOnEditor = true;
                GetProperty("sphericalMode").ShowOnEditor = true;
                GetProperty("planetCenterPosition").ShowOnEditor = true;
                GetProperty("planetRotation").ShowOnEditor = true;
                GetProperty("groundColorTexture").ShowOnEditor = true;
                GetProperty("groundEmissionTexture").ShowOnEditor = true;
                GetProperty("groundEmissionMultiplier").ShowOnEditor = true;
                GetProperty("spaceRotation").ShowOnEditor = true;
                GetProperty("spaceEmissionTexture").ShowOnEditor = true;
                GetProperty("spaceEmissionMultiplier").ShowOnEditor = true;
                GetProperty("aerosolAnisotropy").ShowOnEditor = true;
                GetProperty("aerosolMaximumAltitude").ShowOnEditor = true;
                GetProperty("planetaryRadius").ShowOnEditor = true;
                GetProperty("airMaximumAltitude").ShowOnEditor = true;
                GetProperty("airDensityR").ShowOnEditor = true;
                GetProperty("airDensityG").ShowOnEditor = true;
                GetProperty("airDensityB").ShowOnEditor = true;
                GetProperty("airTint").ShowOnEditor = true;
            }

            // Exactly one of exposure and multiplier is shown to match the intensity mode. Any
            // other mode name leaves both flags unchanged.
            if ((SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (GetProperty("skyIntensityMode") as DataParameterList).Values[(GetProperty("skyIntensityMode") as DataParameterList).Value]) == SkyIntensityMode.Exposure)
            {
                GetProperty("exposure").ShowOnEditor = true;
                GetProperty("multiplier").ShowOnEditor = false;
            }
            else if ((SkyIntensityMode)Enum.Parse(typeof(SkyIntensityMode), (GetProperty("skyIntensityMode") as DataParameterList).Values[(GetProperty("skyIntensityMode") as DataParameterList).Value]) == SkyIntensityMode.Multiplier)
            {
                GetProperty("exposure").ShowOnEditor = false;
                GetProperty("multiplier").ShowOnEditor = true;
            }

            // updatePeriod is shown only for Realtime and hidden for every other update mode.
            if ((EnvironmentUpdateMode)Enum.Parse(typeof(EnvironmentUpdateMode), (GetProperty("updateMode") as DataParameterList).Values[(GetProperty("updateMode") as DataParameterList).Value]) == EnvironmentUpdateMode.Realtime)
                GetProperty("updatePeriod").ShowOnEditor = true;
            else
                GetProperty("updatePeriod").ShowOnEditor = false;
        }

        /// <summary>
        /// Converts the texture referenced by groundColorTexture into a cubemap on the cached
        /// component and keeps it in sync with later changes to that texture. With no cached
        /// component it does nothing.
        /// </summary>
        void UpdateGroundColorCubeMap()
        {
            if (physicallyBasedSky != null)
            {
                DataParameterMap mapProperty = GetProperty("groundColorTexture") as DataParameterMap;

                // The old and new lookups both read the same mapProperty.Value, so the handler is
                // removed from and then added back to the same texture. This keeps a single
                // subscription on it, even though the method runs again each time that texture
                // raises TextureChanged.
                Guid oldDataTextureId = mapProperty.Value;
                DataTexture oldDataTexture = ManagerTextures.GetDataTexture(oldDataTextureId);
                if (oldDataTexture != null)
                    oldDataTexture.TextureChanged -= OnGroundColorValueChanged;


                // An id that ManagerTextures cannot resolve, such as Guid.Empty, clears the
                // component's texture to null.
                DataTexture texture = ManagerTextures.GetDataTexture(mapProperty.Value);
                if (texture != null)
                {
                    texture.TextureChanged += OnGroundColorValueChanged;
                    // The stored texture is cast to Texture2D and converted with
                    // TextureUtility.CubemapFromTexture2D, and the result replaces the component's
                    // texture.
                    physicallyBasedSky.groundColorTexture.value = TextureUtility.CubemapFromTexture2D(texture.Texture as Texture2D);
                }
                else
                    physicallyBasedSky.groundColorTexture.value = null;
            }
        }

        /// <summary>
        /// Same steps as UpdateGroundColorCubeMap, applied to the groundEmissionTexture parameter
        /// and the component's ground emission texture. It has its own handler so each texture slot
        /// subscribes and unsubscribes independently.
        /// </summary>
        void UpdateGroundEmissionCubeMap()
        {
            if (physicallyBasedSky != null)
            {
                DataParameterMap mapProperty = GetProperty("groundEmissionTexture") as DataParameterMap;

                Guid oldDataTextureId = mapProperty.Value;
                DataTexture oldDataTexture = ManagerTextures.GetDataTexture(oldDataTextureId);
                if (oldDataTexture != null)
                    oldDataTexture.TextureChanged -= OnGroundEmissionValueChanged;

                DataTexture texture = ManagerTextures.GetDataTexture(mapProperty.Value);
                if (texture != null)
                {
                    texture.TextureChanged += OnGroundEmissionValueChanged;
                    physicallyBasedSky.groundEmissionTexture.value = TextureUtility.CubemapFromTexture2D(texture.Texture as Texture2D);
                }
                else
                    physicallyBasedSky.groundEmissionTexture.value = null;
            }
        }

        /// <summary>
        /// Same steps again for the spaceEmissionTexture parameter and the component's space
        /// emission texture, using its own handler.
        /// </summary>
        void UpdateSpaceEmissionCubeMap()
        {
            if (physicallyBasedSky != null)
            {
                DataParameterMap mapProperty = GetProperty("spaceEmissionTexture") as DataParameterMap;

                Guid oldDataTextureId = mapProperty.Value;
                DataTexture oldDataTexture = ManagerTextures.GetDataTexture(oldDataTextureId);
                if (oldDataTexture != null)
                    oldDataTexture.TextureChanged -= OnSpaceEmissionValueChanged;

                DataTexture texture = ManagerTextures.GetDataTexture(mapProperty.Value);
                if (texture != null)
                {
                    texture.TextureChanged += OnSpaceEmissionValueChanged;
                    physicallyBasedSky.spaceEmissionTexture.value = TextureUtility.CubemapFromTexture2D(texture.Texture as Texture2D);
                }
                else
                    physicallyBasedSky.spaceEmissionTexture.value = null;
            }
        }


        /// <summary>
        /// TextureChanged handler; re-runs the conversion so an edited texture reaches the sky as a
        /// new cubemap.
        /// </summary>
        void OnGroundColorValueChanged(object obj, EventArgs args)
        {
            UpdateGroundColorCubeMap();
        }

        void OnGroundEmissionValueChanged(object obj, EventArgs args)
        {
            UpdateGroundEmissionCubeMap();
        }

        void OnSpaceEmissionValueChanged(object obj, EventArgs args)
        {
            UpdateSpaceEmissionCubeMap();
        }

        /// <summary>
        /// Returns the shared static label, so reassigning Name changes the result for every
        /// instance.
        /// </summary>
        public override string GetOverrideName()
        {
            return Name;
        }

        /// <summary>
        /// Returns the static VolumeOverrideType, which holds typeof(PhysicallyBasedSky) unless it
        /// is reassigned.
        /// </summary>
        public override Type GetVolumeOverrideType()
        {
            return VolumeOverrideType;
        }
    }
}
