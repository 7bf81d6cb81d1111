/*
 * Describes a recursive variant of the refractive transparent material that derives directly from
 * DataMaterial, so its Initialize builds the full parameter list itself: main map and color,
 * refraction, surface, mask remapping, transparency and texture coordinates. The main-color and
 * main-map accessors find parameters in that list by name, so they work only after Initialize has
 * added them. GetMainMapName returns the same name that the map accessors search for.
 */
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialLitTransparentRefraction_Rc : DataMaterial
    {
        public static string MaterialLabel = "Transparent refraction Recursive";
        public static string AssetPath = "Recursives/TransparentRefraction_Rc"; 

        public DataMaterialLitTransparentRefraction_Rc() : base() { }

        public override void Initialize()
        {
            base.Initialize();

            // The main texture and color are added before any group and with no associatedGroup,
            // as DataMaterialUnlit does for its main pair.
            Properties.Add(new DataParameterMap("Main texture", "_BaseColorMap", System.Guid.Empty));
            Properties.Add(new DataParameterColor("Main color", "_BaseColor", Color.white));
            // GetProperty looks the parameter up by name, so this line must follow the Add above;
            // marking the color linkable matches what DataMaterialUnlit does for _UnlitColor.
            GetProperty("_BaseColor").Linkable = true;

            Properties.Add(new DataParameterGroup("Refraction", "refraction", "", false));
            Properties.Add(new DataParameterFloat("Index of refraction", "_Ior", 1.0f, 2.5f, 1.2f, animatable: true, associatedGroup: "refraction"));

            Properties.Add(new DataParameterGroup("Surface", "surface", "", false));
            Properties.Add(new DataParameterFloat("Metallic", "_Metallic", 0.0f, 1.0f, 0.0f, animatable: true, unlockable: true, associatedGroup: "surface"));
            Properties.Add(new DataParameterFloat("Smoothness", "_Smoothness", 0.0f, 1.0f, 0.5f, animatable: true, unlockable: true, associatedGroup: "surface"));
            Properties.Add(new DataParameterMap("Normal texture", "_NormalMap", System.Guid.Empty, unlockable: true, associatedGroup: "surface"));
            Properties.Add(new DataParameterFloat("Normal scale", "_NormalScale", 0.0f, 8.0f, 1.0f, animatable: true, unlockable: true, associatedGroup: "surface"));
            // The mask map and the six remap floats all attach to "mapMask", paired as a min and a
            // max for metallic, smoothness and AO.
            Properties.Add(new DataParameterGroup("Map Mask", "mapMask", "", false));
            Properties.Add(new DataParameterMap("Mask Map", "_MaskMap", System.Guid.Empty, unlockable: true, associatedGroup: "mapMask"));
            Properties.Add(new DataParameterFloat("Metalic Remap Min", "_MetallicRemapMin", 0.0f, 1.0f, 0.0f, animatable: true, unlockable: true, associatedGroup: "mapMask"));
            Properties.Add(new DataParameterFloat("Metalic Remap Max", "_MetallicRemapMax", 0.0f, 1.0f, 0.5f, animatable: true, unlockable: true, associatedGroup: "mapMask"));
            Properties.Add(new DataParameterFloat("SmoothnessRemapMni", "_SmoothnessRemapMin", 0.0f, 1.0f, 0.0f, animatable: true, unlockable: true, associatedGroup: "mapMask"));
            Properties.Add(new DataParameterFloat("Smoothness Remap Max", "_SmoothnessRemapMax", 0.0f, 1.0f, 0.5f, animatable: true, unlockable: true, associatedGroup: "mapMask"));
            Properties.Add(new DataParameterFloat("AO Remap Min", "_AORemapMin", 0.0f, 1.0f, 0.0f, animatable: true, unlockable: true, associatedGroup: "mapMask"));
            Properties.Add(new DataParameterFloat("AO Remap Max", "_AORemapMax", 0.0f, 1.0f, 1.0f, animatable: true, unlockable: true, associatedGroup: "mapMask"));
            Properties.Add(new DataParameterGroup("Transparency options", "transparency", "", false));
            Properties.Add(new DataParameterBoolean("Preserve Specular Lighting", "_EnableBlendModePreserveSpecularLighting", false, unlockable: true, associatedGroup: "transparency"));
            Properties.Add(new DataParameterColor("Transmittance Color", "_TransmittanceColor", Color.white, animatable: true, associatedGroup: "transparency"));
            // Each of the main, emissive and normal maps gets a scale and offset pair. A scale of
            // (1,1) with an offset of (0,0) is the identity UV transform, so textures start
            // unscaled and unshifted.
            Properties.Add(new DataParameterGroup("Textures coordinates", "mapsCoordinates", "", false));
            Properties.Add(new DataParameterVector2("Main texture scale", "_BaseColorMapScale", new Vector2(1.0f, 1.0f), associatedGroup: "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Main texture offset", "_BaseColorMapOffset", new Vector2(0.0f, 0.0f), associatedGroup: "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Emissive texture scale", "_EmissiveColorMapScale", new Vector2(1.0f, 1.0f), associatedGroup: "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Emissive texture offset", "_EmissiveColorMapOffset", new Vector2(0.0f, 0.0f), associatedGroup: "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Normal texture scale", "_NormalMapScale", new Vector2(1.0f, 1.0f), associatedGroup: "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Normal texture offset", "_NormalMapOffset", new Vector2(0.0f, 0.0f), associatedGroup: "mapsCoordinates"));
        }

        public override string GetMaterialLabel()
        {
            return DataMaterialLitTransparentRefraction_Rc.MaterialLabel;
        }
        public override string GetAssetPath()
        {
            return DataMaterialLitTransparentRefraction_Rc.AssetPath;
        }

        /// <summary>
        /// Sets the value of the parameter named "_BaseColor". If the match is not a
        /// DataParameterColor, the as cast yields null and the assignment throws
        /// NullReferenceException.
        /// </summary>
        public override void SetMainColor(Color color)
        {
            (Properties.Find((DataParameter property) => property.Name == "_BaseColor") as DataParameterColor).Value = color;
        }

        /// <summary>
        /// Stores a texture id in "_BaseColorMap". This name must stay in step with the one added
        /// in Initialize and the one returned by GetMainMapName.
        /// </summary>
        public override void SetMainMap(System.Guid TextureId)
        {
            (Properties.Find((DataParameter property) => property.Name == "_BaseColorMap") as DataParameterMap).Value = TextureId;
        }

        /// <summary>
        /// Reads back the same parameter that SetMainColor writes, so a set followed by a get
        /// returns the stored color.
        /// </summary>
        public override Color GetMainColor()
        {
            return (Properties.Find((DataParameter property) => property.Name == "_BaseColor") as DataParameterColor).Value;
        }

        /// <summary>
        /// The id starts as System.Guid.Empty from Initialize and keeps that value until SetMainMap
        /// or other code changes it.
        /// </summary>
        public override System.Guid GetMainDataTextureId()
        {
            return (Properties.Find((DataParameter property) => property.Name == "_BaseColorMap") as DataParameterMap).Value;
        }

        /// <summary>
        /// This is the key used by SetMainMap and GetMainDataTextureId, so callers can use it to
        /// reach the main map parameter.
        /// </summary>
        public override string GetMainMapName()
        {
            return "_BaseColorMap";
        }

    }
}
