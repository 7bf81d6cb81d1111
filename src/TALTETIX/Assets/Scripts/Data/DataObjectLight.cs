/*
 * Describes a scene light as a set of editor settings kept in step with its runtime Light and
 * HDAdditionalLightData components, which are held in arrays and left out of XML. The class is
 * abstract, and subclasses supply the concrete light. Initialize adds three groups of settings:
 * light intensity and range, shadows, and volumetrics. SetSettingsFromObject pulls the current
 * values out of the components into the settings, while SetObjectSetting pushes one changed
 * setting to every HD light.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public abstract class DataObjectLight : DataObject
    {
        /// <summary>
        /// These plain public fields are serialized with the item and copied by Clone.
        /// </summary>
        public string DeviceName;

        public string VendorName;

        /// <summary>
        /// These are arrays, so one data object can drive several light components;
        /// SetObjectSetting applies each change to all of them.
        /// </summary>
        [XmlIgnore]
        public Light[] Lights;

        [XmlIgnore]
        public HDAdditionalLightData[] HDLights;

        public DataObjectLight() : base()
        {
        }

        #region Get & Set

        /// <summary>
        /// Getters for the two name fields, which can also be read directly because they are
        /// public.
        /// </summary>
        public string GetVendorName()
        {
            return VendorName;
        }

        public string GetDeviceName()
        {
            return DeviceName;
        }

        #endregion Get & Set

        #region Data Object Light

        public override void Initialize()
        {
            base.Initialize();

            // Each DataParameterGroup entry is followed by the parameters that name it as their
            // last argument: "light", "shadows" and "volumetric".
            Settings.Add(new DataParameterGroup("Light", "light"));
            // The values set here are replaced from the components when SetSettingsFromObject
            // runs.
            Settings.Add(new DataParameterFloat("Intensity", "intensity", 0f, 40000f, 3000f, true, "light"));
            Settings.Add(new DataParameterFloat("Range", "range", 0f, 100f, 10f, true, "light"));

            Settings.Add(new DataParameterGroup("Shadows", "shadows"));
            Settings.Add(new DataParameterBoolean("Enable Shadows", "enableShadows", true, true, "shadows"));
            // The list holds ShadowUpdateMode names and its Value is an index; the other methods
            // cast it to and from the enum directly.
            Settings.Add(new DataParameterList("Shadow Update Mode", "shadowUpdateMode", new System.Collections.Generic.List<string>(System.Enum.GetNames(typeof(ShadowUpdateMode))), 0, "shadows"));
            Settings.Add(new DataParameterFloat("Shadow Near Plane", "shadowNearPlane", 0.01f, 10f, 0.01f, true, "shadows"));
            Settings.Add(new DataParameterBoolean("Use Ray Traced Shadows", "useRayTracedShadows", false, true, "shadows"));
            Settings.Add(new DataParameterFloat("Shadow Dimmer", "shadowDimmer", 0f, 1f, 1f, true, "shadows"));
            Settings.Add(new DataParameterBoolean("Use Screen Space Shadows", "useScreenSpaceShadows", false, true, "shadows"));
            Settings.Add(new DataParameterBoolean("Use Contact Shadow", "useContactShadow", false, true, "shadows"));
            Settings.Add(new DataParameterBoolean("Ray Trace Contact Shadow", "rayTraceContactShadow", false, true, "shadows"));
            Settings.Add(new DataParameterInt("Shadow Resolution", "shadowResolution", 128, 4096, 1024, true, true, "shadows"));
            Settings.Add(new DataParameterColor("Shadow Tint", "shadowTint", Color.black, "shadows"));
            Settings.Add(new DataParameterBoolean("Penumbra Tint", "penumbraTint", false, true, "shadows"));

            Settings.Add(new DataParameterGroup("Volumetric", "volumetric"));
            Settings.Add(new DataParameterBoolean("Affects Volumetric", "affectsVolumetric", true, true, "volumetric"));
            Settings.Add(new DataParameterFloat("Volumetric Dimmer", "volumetricDimmer", 0f, 16f, 5f, true, "volumetric"));
            Settings.Add(new DataParameterFloat("Volumetric Shadow Dimmer", "volumetricShadowDimmer", 0f, 1f, 1f, true, "volumetric"));
            Settings.Add(new DataParameterFloat("Volumetric Fade Distance", "volumetricFadeDistance", 0f, 1000f, 50f, true, "volumetric"));
        }

        /// <summary>
        /// Requires Lights and HDLights to be assigned, since both are iterated; the base settings
        /// are read first.
        /// </summary>
        public override void SetSettingsFromObject()
        {
            base.SetSettingsFromObject();

            // enableShadows is true unless the light's shadows are LightShadows.None; with several
            // lights, the last one in the array decides.
            foreach (var light in Lights)
            {
                if (light.shadows == LightShadows.None)
                    (GetSetting("enableShadows") as DataParameterBoolean).Value = false;
                else
                    (GetSetting("enableShadows") as DataParameterBoolean).Value = true;
            }

            // Each HD light overwrites the same settings, so with more than one, the last light's
            // values remain. The @ prefix lets the keyword override be used as the field name on
            // useContactShadow and shadowResolution.
            foreach (var hdLight in HDLights)
            {
                (GetSetting("intensity") as DataParameterFloat).Value = hdLight.intensity;
                (GetProperty("dimmer") as DataParameterFloat).Value = 50;
                (GetSetting("range") as DataParameterFloat).Value = hdLight.range;
                (GetSetting("shadowUpdateMode") as DataParameterList).Value = (int)hdLight.shadowUpdateMode;
                (GetSetting("shadowNearPlane") as DataParameterFloat).Value = hdLight.shadowNearPlane;
                (GetSetting("useRayTracedShadows") as DataParameterBoolean).Value = hdLight.useRayTracedShadows;
                (GetSetting("shadowDimmer") as DataParameterFloat).Value = hdLight.shadowDimmer;
                (GetSetting("useScreenSpaceShadows") as DataParameterBoolean).Value = hdLight.useScreenSpaceShadows;
                (GetSetting("useContactShadow") as DataParameterBoolean).Value = hdLight.useContactShadow.@override;
                (GetSetting("rayTraceContactShadow") as DataParameterBoolean).Value = hdLight.rayTraceContactShadow;
                (GetSetting("shadowResolution") as DataParameterInt).Value = hdLight.shadowResolution.@override;
                (GetSetting("shadowTint") as DataParameterColor).Value = hdLight.shadowTint;
                (GetSetting("penumbraTint") as DataParameterBoolean).Value = hdLight.penumbraTint;
                (GetSetting("affectsVolumetric") as DataParameterBoolean).Value = hdLight.affectsVolumetric;
                (GetSetting("volumetricDimmer") as DataParameterFloat).Value = hdLight.volumetricDimmer;
                (GetSetting("volumetricShadowDimmer") as DataParameterFloat).Value = hdLight.volumetricShadowDimmer;
                (GetSetting("volumetricFadeDistance") as DataParameterFloat).Value = hdLight.volumetricFadeDistance;
            }
        }

        /// <summary>
        /// Applies one changed setting, by name, to every HD light.
        /// </summary>
        public override void SetObjectSetting(DataParameter setting)
        {
            if (setting != null)
            {
                foreach (var hdLight in HDLights)
                {
                    switch (setting.Name)
                    {
                        case "intensity":
                            hdLight.intensity = (setting as DataParameterFloat).Value;

                            break;
                        case "range":
                            hdLight.range = (setting as DataParameterFloat).Value;

                            break;
                        case "enableShadows":
                            // The read side uses Light.shadows on the Lights array, while this
                            // write goes to the HD light through EnableShadows.
                            hdLight.EnableShadows((setting as DataParameterBoolean).Value);

                            break;
                        case "shadowUpdateMode":
                            // Casts the stored list index back to ShadowUpdateMode, the reverse of
                            // the int cast in SetSettingsFromObject.
                            hdLight.shadowUpdateMode = (ShadowUpdateMode)(setting as DataParameterList).Value;

                            break;
                        case "shadowNearPlane":
                            hdLight.shadowNearPlane = (setting as DataParameterFloat).Value;

                            break;
                        case "useRayTracedShadows":
                            hdLight.useRayTracedShadows = (setting as DataParameterBoolean).Value;

                            break;
                        case "shadowDimmer":
                            hdLight.shadowDimmer = (setting as DataParameterFloat).Value;

                            break;
                        case "useScreenSpaceShadows":
                            hdLight.useScreenSpaceShadows = (setting as DataParameterBoolean).Value;

                            break;
                        case "useContactShadow":
                            // Writes the @override value, the same field that
                            // SetSettingsFromObject reads.
                            hdLight.useContactShadow.@override = (setting as DataParameterBoolean).Value;

                            break;
                        case "rayTraceContactShadow":
                            hdLight.rayTraceContactShadow = (setting as DataParameterBoolean).Value;

                            break;
                        case "shadowResolution":
                            hdLight.shadowResolution.@override = (setting as DataParameterInt).Value;

                            break;
                        case "shadowTint":
                            hdLight.shadowTint = (setting as DataParameterColor).Value;

                            break;
                        case "penumbraTint":
                            hdLight.penumbraTint = (setting as DataParameterBoolean).Value;

                            break;
                        case "affectsVolumetric":
                            hdLight.affectsVolumetric = (setting as DataParameterBoolean).Value;

                            break;
                        case "volumetricDimmer":
                            hdLight.volumetricDimmer = (setting as DataParameterFloat).Value;

                            break;
                        case "volumetricShadowDimmer":
                            hdLight.volumetricShadowDimmer = (setting as DataParameterFloat).Value;

                            break;
                        case "volumetricFadeDistance":
                            hdLight.volumetricFadeDistance = (setting as DataParameterFloat).Value;

                            break;
                        // Other names go to the DataObject handling.
                        default:
                            base.SetObjectSetting(setting);
                            break;
                    }
                }
            }
        }
        public override DataItem Clone()
        {
            // The component arrays are not set on the clone here.
            var dataObjectLight = base.Clone() as DataObjectLight;

            dataObjectLight.DeviceName = DeviceName;
            dataObjectLight.VendorName = VendorName;

            return dataObjectLight;
        }

        #endregion Data Object Light
    }
}
