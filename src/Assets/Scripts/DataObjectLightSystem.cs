/*
 * Base for the built-in light types. It marks them non-scalable, sets the vendor name, and adds
 * linkable color and dimmer properties that drive the first HD light. The dimmer scales the
 * intensity setting as a percentage. SetPropertiesFromObject reads color back from the first Light
 * and resets the dimmer to full.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public abstract class DataObjectLightSystem : DataObjectLight
    {
        public static string LightSystemType;

        public DataObjectLightSystem() : base() 
        {
            IsScalable = false;
        }


        public override void Initialize()
        {
            base.Initialize();

            
            VendorName = "StandardLights";

            Properties.Add(new DataParameterColor("Color", "color", Color.white));
            GetProperty("color").Linkable = true;
            // Range 0 to 100, defaulting to 100, read as a percentage.
            Properties.Add(new DataParameterFloat("Dimmer", "dimmer", 0, 100f, 100f));
            GetProperty("dimmer").Linkable = true;
        }

        public override void SetObjectProperty(DataParameter property)
        {
            if (property != null)
            {
                switch (property.Name)
                {
                    case "color":
                        HDLights[0].SetColor((property as DataParameterColor).Value);
                        break;
                    case "dimmer":
                        // For example, intensity 1000 with dimmer 50 gives 1000 * 50 * 0.01 = 500.
                        HDLights[0].SetIntensity((GetSetting("intensity") as DataParameterFloat).Value * (property as DataParameterFloat).Value * 0.01f);
                        break;
                    default:
                        base.SetObjectProperty(property);
                        break;
                }
            }
        }

        public override void SetPropertiesFromObject()
        {
            // The dimmer is not derived from the light; it is reset to 100 after the color is read
            // back.
            base.SetPropertiesFromObject();

            (GetProperty("color") as DataParameterColor).Value = Lights[0].color;
            (GetProperty("dimmer") as DataParameterFloat).Value = 100f;
        }
    }
}
