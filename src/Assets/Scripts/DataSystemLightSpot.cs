/*
 * Describes a spot light as a light system with settings for shape, inner and outer angle, radius,
 * width and height. Initialize registers these settings under the "light" group after the base
 * settings. SetObjectSetting pushes one changed setting onto the first Light and
 * HDAdditionalLightData entries and then refreshes which shape fields the editor shows.
 * SetSettingsFromObject runs the other way and copies the current light values back into the
 * settings. Both directions assume Lights[0] and HDLights[0] exist.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataSystemLightSpot : DataObjectLightSystem
    {
        public static string LightSystemType = "Spot";

        public DataSystemLightSpot() : base() 
        {
            
        }

        public override void Initialize()
        {
            base.Initialize();

            DeviceName = "Spot";

            // The shape list uses the SpotLightShape names with default index 0, so index and enum
            // value convert with a plain cast in both directions.
            Settings.Add(new DataParameterList("Shape", "shape", new System.Collections.Generic.List<string>(Enum.GetNames(typeof(SpotLightShape))), 0, "light"));
            // The inner angle goes to innerSpotPercent, so its 0 to 100 range is a percentage of
            // the outer cone and not degrees.
            Settings.Add(new DataParameterFloat("Inner Angle", "innerAngle", 0, 100, 30, true, "light"));
            Settings.Add(new DataParameterFloat("Outer Angle", "outerAngle", 0, 180f, 50f, true, "light"));
            Settings.Add(new DataParameterFloat("Shape Radius", "shapeRadius", 0, 5f, 0, true, "light"));
            Settings.Add(new DataParameterFloat("Shape Width", "shapeWidth", 0, 10f, 0.5f, true, "light"));
            Settings.Add(new DataParameterFloat("Shape Height", "shapeHeight", 0, 10f, 0.5f, true, "light"));
        }

        /// <summary>
        /// A null setting is ignored completely. Any name not matched here goes to the base class,
        /// and the visibility refresh still runs after every handled setting, not only after shape
        /// changes.
        /// </summary>
        [System.Obsolete]
        public override void SetObjectSetting(DataParameter setting)
        {
            if (setting != null)
            {
                switch (setting.Name)
                {
                    case "outerAngle":
                        Lights[0].spotAngle = (setting as DataParameterFloat).Value;
                        break;
                    case "innerAngle":
                        HDLights[0].innerSpotPercent = (setting as DataParameterFloat).Value;
                        break;
                    case "shapeRadius":
                        HDLights[0].shapeRadius = (setting as DataParameterFloat).Value;
                        break;
                    case "shapeWidth":
                        HDLights[0].shapeWidth = (setting as DataParameterFloat).Value;
                        break;
                    case "shapeHeight":
                        HDLights[0].shapeHeight = (setting as DataParameterFloat).Value;
                        break;
                    case "shape":
                        HDLights[0].spotLightShape = (SpotLightShape)(setting as DataParameterList).Value;
                        break;
                    default:
                        base.SetObjectSetting(setting);
                        break;
                }

                // A changed shape must show or hide the radius and size fields at once, so this
                // runs after the value has been applied.
                SetEditorParameterVisibility();
            }
        }

        [System.Obsolete]
        private void SetEditorParameterVisibility()
        {
            // The selected name is parsed back into the enum. Cone and Pyramid show the radius and
            // hide width and height, Box does the reverse, and any other shape leaves visibility
            // unchanged.
            if ((SpotLightShape)System.Enum.Parse(typeof(SpotLightShape), (GetSetting("shape") as DataParameterList).Values[(GetSetting("shape") as DataParameterList).Value]) == SpotLightShape.Cone)
            {
                GetSetting("shapeRadius").ShowOnEditor = true;
                // Only shapeWidth is null-checked; shapeHeight is assumed to exist whenever
                // shapeWidth does.
                if (GetSetting("shapeWidth") != null)
                {
                    GetSetting("shapeWidth").ShowOnEditor = false;
                    GetSetting("shapeHeight").ShowOnEditor = false;
                }
            }
            else if ((SpotLightShape)System.Enum.Parse(typeof(SpotLightShape), (GetSetting("shape") as DataParameterList).Values[(GetSetting("shape") as DataParameterList).Value]) == SpotLightShape.Pyramid)
            {
                GetSetting("shapeRadius").ShowOnEditor = true;
                if (GetSetting("shapeWidth") != null)
                {
                    GetSetting("shapeWidth").ShowOnEditor = false;
                    GetSetting("shapeHeight").ShowOnEditor = false;
                }
            }
            else if ((SpotLightShape)System.Enum.Parse(typeof(SpotLightShape), (GetSetting("shape") as DataParameterList).Values[(GetSetting("shape") as DataParameterList).Value]) == SpotLightShape.Box)
            {
                GetSetting("shapeRadius").ShowOnEditor = false;
                if (GetSetting("shapeWidth") != null)
                {
                    GetSetting("shapeWidth").ShowOnEditor = true;
                    GetSetting("shapeHeight").ShowOnEditor = true;
                }
            }
        }

        [System.Obsolete]
        public override void SetSettingsFromObject()
        {
            // The base values are copied first. After that, the light's shape enum is stored as an
            // int index, which matches the list order built in Initialize.
            base.SetSettingsFromObject();

            (GetSetting("shape") as DataParameterList).Value = (int)HDLights[0].spotLightShape;
            (GetSetting("outerAngle") as DataParameterFloat).Value = Lights[0].spotAngle;
            (GetSetting("innerAngle") as DataParameterFloat).Value = HDLights[0].innerSpotPercent;
            (GetSetting("shapeRadius") as DataParameterFloat).Value = HDLights[0].shapeRadius;
            (GetSetting("shapeWidth") as DataParameterFloat).Value = HDLights[0].shapeWidth;
            (GetSetting("shapeHeight") as DataParameterFloat).Value = HDLights[0].shapeHeight;
        }
    }
}
