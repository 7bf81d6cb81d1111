/*
 * Describes the plain opaque lit material, which has only the base parameters and its own label
 * and asset path returned by the overrides.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialLitOpaque : DataMaterialLit
    {
        public static string MaterialLabel = "Opaque";
        public static string AssetPath = "Standards/Opaque";

        public DataMaterialLitOpaque() : base() { }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override string GetMaterialLabel()
        {
            return DataMaterialLitOpaque.MaterialLabel;
        }
        /// <summary>
        /// Returns this class's own static, which a caller holding a base-typed reference could not
        /// reach through the hidden field.
        /// </summary>
        public override string GetAssetPath()
        {
            return DataMaterialLitOpaque.AssetPath;
        }
    }
}
