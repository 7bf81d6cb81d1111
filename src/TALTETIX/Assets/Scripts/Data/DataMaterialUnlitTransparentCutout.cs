/*
 * Describes the unlit transparent cutout material: it keeps the base unlit initialization and
 * reports its own label and asset path through overrides that return the two static fields.
 */
namespace TalteTix
{
    public class DataMaterialUnlitTransparentCutout : DataMaterialUnlit
    {
        public static string MaterialLabel = "Unlit transparent cutout";

        public static string AssetPath = "Standards/UnlitTransparentCutout";

        public DataMaterialUnlitTransparentCutout() : base()
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override string GetMaterialLabel()
        {
            return MaterialLabel;
        }

        public override string GetAssetPath()
        {
            return AssetPath;
        }
    }
}
