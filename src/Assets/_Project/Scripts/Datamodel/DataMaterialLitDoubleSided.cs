/*
 * Describes a lit material that keeps its base parameters unchanged and supplies only its own
 * label and asset path.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialLitDoubleSided : DataMaterialLit
    {
        public static string MaterialLabel = "Opaque double sided";
        public static string AssetPath = "Standards/DoubleSided";

        public DataMaterialLitDoubleSided() : base() { }

        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Static fields are not virtual, so this override is what lets callers holding a base
        /// reference get this class's label.
        /// </summary>
        public override string GetMaterialLabel()
        {
            return DataMaterialLitDoubleSided.MaterialLabel;
        }
        public override string GetAssetPath()
        {
            return DataMaterialLitDoubleSided.AssetPath;
        }
    }
}
