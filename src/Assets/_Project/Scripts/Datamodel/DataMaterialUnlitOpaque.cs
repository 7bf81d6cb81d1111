/*
 * Concrete opaque unlit material that keeps the DataMaterialUnlit parameters and shader, adding
 * only its own label and asset path.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialUnlitOpaque : DataMaterialUnlit
    {
        public static string MaterialLabel = "Unlit opaque";
        public static string AssetPath = "Standards/UnlitOpaque";

        public DataMaterialUnlitOpaque() : base() { }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Replaces the DataMaterial label that the unlit base returns.
        /// </summary>
        public override string GetMaterialLabel()
        {
            return DataMaterialUnlitOpaque.MaterialLabel;
        }
        public override string GetAssetPath()
        {
            return DataMaterialUnlitOpaque.AssetPath;
        }
    }
}
