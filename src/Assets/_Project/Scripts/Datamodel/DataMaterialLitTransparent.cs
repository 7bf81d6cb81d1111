/*
 * Describes a transparent lit material. It runs the base setup, then appends a transparency group
 * and one boolean specular-lighting option assigned to that group.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialLitTransparent : DataMaterialLit
    {
        public static string MaterialLabel = "Transparent";
        public static string AssetPath = "Standards/Transparent";

        public DataMaterialLitTransparent() : base() { }

        public override void Initialize()
        {
            base.Initialize();

            // These are added after base.Initialize, so they follow the base parameters in the
            // list. The group key "transparency" is what the boolean below names as its
            // associatedGroup.
            Properties.Add(new DataParameterGroup("Transparency options", "transparency"));
            Properties.Add(new DataParameterBoolean("Preserve Specular Lighting", "_EnableBlendModePreserveSpecularLighting", false, unlockable: true, associatedGroup: "transparency"));
        }

        public override string GetMaterialLabel()
        {
            return DataMaterialLitTransparent.MaterialLabel;
        }
        public override string GetAssetPath()
        {
            return DataMaterialLitTransparent.AssetPath;
        }
    }
}
