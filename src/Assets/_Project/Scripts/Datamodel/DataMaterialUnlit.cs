/*
 * Abstract base for unlit materials that use the HDRP/Unlit shader. Initialize adds the main map
 * and color, an emission group, texture-coordinate pairs and two ungrouped emissive settings, and
 * the accessors read and write the main color and map by parameter name. Concrete subclasses
 * supply the asset path and may replace the label, since the label here falls back to the
 * DataMaterial static.
 */
using UnityEngine;

namespace TalteTix
{
    public abstract class DataMaterialUnlit : DataMaterial
    {
        public static string ShaderName = "HDRP/Unlit";

        public DataMaterialUnlit() { }

        public override void Initialize()
        {
            base.Initialize();

            Properties.Add(new DataParameterMap("Main texture", "_UnlitColorMap", System.Guid.Empty));
            Properties.Add(new DataParameterColor("Main color", "_UnlitColor", Color.white));
            // GetProperty finds the parameter by name, so marking the color linkable has to come
            // after its Add.
            GetProperty("_UnlitColor").Linkable = true;

            Properties.Add(new DataParameterGroup("Emission", "emission", "", false));
            // The emission group holds an LDR color, a map, an intensity and an exposure weight;
            // the LDR color is made linkable like the main color.
            Properties.Add(new DataParameterColor("Emissive Color", "_EmissiveColorLDR", Color.black, associatedGroup: "emission"));
            GetProperty("_EmissiveColorLDR").Linkable = true;
            Properties.Add(new DataParameterMap("Emissive Map", "_EmissiveColorMap", System.Guid.Empty, associatedGroup: "emission"));
            Properties.Add(new DataParameterFloat("Emissive Intensity", "_EmissiveIntensity", 0.0f, 100.0f, 1.0f, animatable: true, associatedGroup: "emission"));
            Properties.Add(new DataParameterFloat("Emissive Pre Exposure", "_EmissiveExposureWeight", 0.0f, 1.0f, 0.0f, animatable: true, associatedGroup: "emission"));


            Properties.Add(new DataParameterGroup("Textures coordinates", "mapsCoordinates", "", false));
            Properties.Add(new DataParameterVector2("Main texture scale", "_UnlitColorMapScale", new Vector2(1.0f, 1.0f), associatedGroup: "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Main texture offset", "_UnlitColorMapOffset", new Vector2(0.0f, 0.0f), associatedGroup: "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Emissive texture scale", "_EmissiveColorMapScale", new Vector2(1.0f, 1.0f), associatedGroup: "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Emissive texture offset", "_EmissiveColorMapOffset", new Vector2(0.0f, 0.0f), associatedGroup: "mapsCoordinates"));
            // These two are added last and outside any group, so they follow the coordinates group
            // in the list without belonging to it.
            Properties.Add(new DataParameterBoolean("Use Emissive Intensity", "_UseEmissiveIntensity", true));
            Properties.Add(new DataParameterColor("Emissive Color HDR", "_EmissiveColor", Color.black, false));
        }

        public override string GetShaderName()
        {
            return ShaderName;
        }

        /// <summary>
        /// Writes through an as cast, so a parameter named "_UnlitColor" that is not a
        /// DataParameterColor gives null and the assignment throws. The parameter exists only after
        /// Initialize has run.
        /// </summary>
        public override void SetMainColor(Color color)
        {
            (Properties.Find((DataParameter property) => property.Name == "_UnlitColor") as DataParameterColor).Value = color;
        }

        public override void SetMainMap(System.Guid TextureId)
        {
            (Properties.Find((DataParameter property) => property.Name == "_UnlitColorMap") as DataParameterMap).Value = TextureId;
        }

        public override Color GetMainColor()
        {
            return (Properties.Find((DataParameter property) => property.Name == "_UnlitColor") as DataParameterColor).Value;
        }

        public override System.Guid GetMainDataTextureId()
        {
            return (Properties.Find((DataParameter property) => property.Name == "_UnlitColorMap") as DataParameterMap).Value;
        }

        /// <summary>
        /// SetMainMap and GetMainDataTextureId search for this same name, so changing one without
        /// the others breaks the lookup.
        /// </summary>
        public override string GetMainMapName()
        {
            return "_UnlitColorMap";
        }

        /// <summary>
        /// Returns the DataMaterial static rather than a label of this class's own;
        /// DataMaterialUnlitOpaque overrides this with its own label.
        /// </summary>
        public override string GetMaterialLabel()
        {
            return DataMaterial.MaterialLabel;
        }

    }
}
