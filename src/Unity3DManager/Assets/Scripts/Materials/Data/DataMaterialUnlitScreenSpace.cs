/*
 * Describes the "Unlit Screenspace" material: a main texture with no default and a white main
 * colour.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialUnlitScreenSpace : DataMaterial
    {
        public static string ShaderName = "Unlit Screenspace";
        public static string AssetPath = "FX/Unlit Screenspace";

        public override void Initialize()
        {
            base.Initialize();

            // This texture entry uses the shader key "_UnlitColorMap", not "_Main_texture" as in
            // the lit screenspace material.
            Properties.Add(new DataParameterMap("Main texture", "_UnlitColorMap", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterColor("Main Color", "_Main_Color", Color.white, true, ""));
        }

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
