/*
 * Defines a material with one colour parameter, _ShadowTint, which defaults to opaque black and is
 * appended after the base setup; its shader name and asset path come from public static fields.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialShadowMate : DataMaterial
    {
        public static string ShaderName = "ShadowMate";

        public static string AssetPath = "FX/ShadowMate";

        public DataMaterialShadowMate()
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            Properties.Add(new DataParameterColor("Shadow Tint", "_ShadowTint", new Color(0f, 0f, 0f, 1f), true));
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
