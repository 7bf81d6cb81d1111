/*
 * Directional light type. It names the device and raises the intensity setting's maximum to
 * 400000, which requires base.Initialize to have created that setting already.
 */
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;

namespace TalteTix
{
    public class DataSystemLightDirectionnal : DataObjectLightSystem
    {
        public static string LightSystemType = "Directionnal";

        public DataSystemLightDirectionnal() : base() 
        {
            
        }

        public override void Initialize()
        {
            base.Initialize();

            DeviceName = "Directionnal";

            (GetSetting("intensity") as DataParameterFloat).MaxValue = 400000f;
        }
    }
}
