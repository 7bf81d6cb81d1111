/*
 * Describes a refractive transparent lit material that appends two groups after the base
 * parameters: refraction, which holds the index of refraction, and transparency options, which
 * hold the specular-lighting flag and the transmittance color.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialLitTransparentRefraction : DataMaterialLit
    {
        public static string MaterialLabel = "Transparent refraction";
        public static string AssetPath = "Standards/TransparentRefraction"; 

        public DataMaterialLitTransparentRefraction() : base() { }

        public override void Initialize()
        {
            base.Initialize();
            // Each group is added before the parameters that name its key, so every member is
            // listed right after its group.
            Properties.Add(new DataParameterGroup("Refraction", "refraction", "", false));
            Properties.Add(new DataParameterFloat("Index of refraction", "_Ior", 1.0f, 2.5f, 1.2f, animatable: true, associatedGroup: "refraction"));
            Properties.Add(new DataParameterGroup("Transparency options", "transparency", "", false));
            Properties.Add(new DataParameterBoolean("Preserve Specular Lighting", "_EnableBlendModePreserveSpecularLighting", false, unlockable: true, associatedGroup: "transparency"));
            // The transmittance color starts as white; unlike the boolean above, it is animatable
            // but not marked unlockable.
            Properties.Add(new DataParameterColor("Transmittance Color", "_TransmittanceColor", Color.white, animatable: true, associatedGroup: "transparency"));
        }

        public override string GetMaterialLabel()
        {
            return DataMaterialLitTransparentRefraction.MaterialLabel;
        }
        public override string GetAssetPath()
        {
            return DataMaterialLitTransparentRefraction.AssetPath;
        }
    }
}
