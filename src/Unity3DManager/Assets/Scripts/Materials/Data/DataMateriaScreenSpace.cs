/*
 * Describes the "Screenspace" material: the shader name, the asset path and the editable
 * properties with their defaults.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace TalteTix
{
    public class DataMateriaScreenSpace : DataMaterial
    {
        public static string ShaderName = "Screenspace";
        public static string AssetPath = "FX/Screenspace";

        /// <summary>
        /// base.Initialize runs first, so anything the base class puts in Properties comes before
        /// these entries.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            Properties.Add(new DataParameterMap("Main texture", "_Main_texture", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterColor("Main color", "_Main_Color", Color.white, true, ""));
            // For float parameters the numbers are minimum, maximum and default. Saturation
            // therefore ranges from 0 to 2 and starts at 0.5.
            Properties.Add(new DataParameterFloat("Saturation", "_Saturation", 0, 2, 0.5f, true, true, ""));
            Properties.Add(new DataParameterFloat("Metallic", "_Metallic", 0, 1, 0, true, true, ""));
            Properties.Add(new DataParameterFloat("Smoothness", "_Smoothness", 0, 1, 0.5f, true, true, ""));

            Properties.Add(new DataParameterMap("Self emissive texturee", "_Self_Emissive_Texture", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterColor("Self emissive color", "_Self_Emissive_color", Color.white, true, ""));
            // Intensity ranges from 0 to 5000 and starts at 1.
            Properties.Add(new DataParameterFloat("Self emissive intensity", "_Self_Emissive_intensity", 0, 5000, 1, true, true, ""));
        }

        /// <summary>
        /// Returns the public static field as it is at call time, so reassigning ShaderName changes
        /// the result for every instance.
        /// </summary>
        public override string GetShaderName()
        {
            return ShaderName;
        }
        public override string GetAssetPath()
        {
            return AssetPath;
        }
    }
}
