/*
 * Area light type. It adds shape, width, height, radius and affect-specular settings in the light
 * group, pushes changes onto the first HD light, and reads the same values back from it in
 * SetSettingsFromObject. Setting names it does not handle pass to the base chain.
 */
using System;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataSystemLightArea : DataObjectLightSystem
    {
        public static string LightSystemType = "Area";

        public DataSystemLightArea() : base() 
        {
            
        }

        public override void Initialize()
        {
            base.Initialize();

            DeviceName = "Area";

            // The options follow AreaLightShape declaration order, so the list index matches the
            // enum value while that enum's values run consecutively from 0, and
            // SetSettingsFromObject stores (int)areaLightShape as the index.
            Settings.Add(new DataParameterList("Shape", "shape", new System.Collections.Generic.List<string>(Enum.GetNames(typeof(AreaLightShape))), 0, "light"));
            // Width, height and radius each range from 0 to 30, defaulting to 2.
            Settings.Add(new DataParameterFloat("Shape width", "shapeWidth", 0, 30f, 2f, true, "light"));
            Settings.Add(new DataParameterFloat("Shape height", "shapeHeight", 0, 30f, 2f, true, "light"));
            Settings.Add(new DataParameterFloat("Shape radius", "shapeRadius", 0, 30f, 2f, true, "light"));
            Settings.Add(new DataParameterBoolean("Affect Specular", "affectSpecular", true, true, "light"));
        }

        public override void SetObjectSetting(DataParameter setting)
        {
            if (setting != null)
            {
                switch (setting.Name)
                {
                    case "shape":
                        break;
                    case "shapeWidth":
                        HDLights[0].shapeWidth = (setting as DataParameterFloat).Value;
                        break;
                    case "shapeHeight":
                        HDLights[0].shapeHeight = (setting as DataParameterFloat).Value;
                        break;
                    case "shapeRadius":
                        HDLights[0].shapeRadius = (setting as DataParameterFloat).Value;
                        break;
                    case "affectSpecular":
                        HDLights[0].affectSpecular = (setting as DataParameterBoolean).Value;
                        break;
                    default:
                        // Any other name, including inherited settings, goes to the base chain.
                        base.SetObjectSetting(setting);
                        break;
                }
            }
        }

        public override void SetSettingsFromObject()
        {
            // The base runs first, then the area-specific settings are filled from HDLights[0].
            base.SetSettingsFromObject();

            (GetSetting("shape") as DataParameterList).Value = (int)HDLights[0].areaLightShape;
            (GetSetting("shapeWidth") as DataParameterFloat).Value = HDLights[0].shapeWidth;
            (GetSetting("shapeHeight") as DataParameterFloat).Value = HDLights[0].shapeHeight;
            (GetSetting("shapeRadius") as DataParameterFloat).Value = HDLights[0].shapeRadius;
            (GetSetting("affectSpecular") as DataParameterBoolean).Value = HDLights[0].affectSpecular;
        }
    }
}
