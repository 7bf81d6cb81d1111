/*
 * Point light type. It adds a shape radius setting (0 to 5, default 0) in the light group and
 * writes it to the first HD light's shapeRadius. SetSettingsFromObject reads it back after the
 * base chain has filled its own settings. Other setting names fall through to the base.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataSystemLightPoint : DataObjectLightSystem
    {
        public static string LightSystemType = "Point";

        public DataSystemLightPoint() : base() 
        {
            
        }

        public override void Initialize()
        {
            base.Initialize();

            DeviceName = "Point";

            Settings.Add(new DataParameterFloat("Shape Radius", "shapeRadius", 0, 5f, 0, true, "light"));
        }

        public override void SetObjectSetting(DataParameter setting)
        {
            if (setting != null)
            {
                // Only shapeRadius is handled here; it is applied directly to HDLights[0].
                if (setting.Name == "shapeRadius")
                {
                    HDLights[0].shapeRadius = (setting as DataParameterFloat).Value;
                }
                else
                {
                    base.SetObjectSetting(setting);
                }
            }
        }

        public override void SetSettingsFromObject()
        {
            base.SetSettingsFromObject();

            (GetSetting("shapeRadius") as DataParameterFloat).Value = HDLights[0].shapeRadius;
        }
    }
}
