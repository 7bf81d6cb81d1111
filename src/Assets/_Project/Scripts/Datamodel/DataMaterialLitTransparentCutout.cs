/*
 * Describes a cutout lit material. After the base parameters it appends a transparency group and
 * an animatable alpha cutoff float attached to that group.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialLitTransparentCutout : DataMaterialLit
    {
        public static string MaterialLabel = "Transparent cutout";
        public static string AssetPath = "Standards/TransparentCutout";

        public DataMaterialLitTransparentCutout() : base() { }

        public override void Initialize()
        {
            base.Initialize();
            Properties.Add(new DataParameterGroup("Transparency", "transparency", "", false));
            // Name lookups elsewhere in this code match on the second argument, so "_AlphaCutoff"
            // is the name this parameter is found by.
            Properties.Add(new DataParameterFloat("Alpha cutoff", "_AlphaCutoff", 0.0f, 1.0f, 0.5f, animatable: true, unlockable: true, associatedGroup: "transparency"));
        }

        public override string GetMaterialLabel()
        {
            return DataMaterialLitTransparentCutout.MaterialLabel;
        }
        public override string GetAssetPath()
        {
            return DataMaterialLitTransparentCutout.AssetPath;
        }
    }
}
