/*
 * Describes an opaque double-sided material as a list of shader parameters, each tied to a shader
 * property key such as _BaseColor. Initialize must run before the accessors can work. It calls the
 * base setup, then appends the parameters in a fixed order, with DataParameterGroup entries
 * opening sections whose key later entries repeat as their last argument. The main colour and map
 * accessors find entries by key and cast them. The label and asset path come from public static
 * fields shared by every instance.
 */
using System;
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialLitDoubleSided_Rc : DataMaterial
    {
        /// <summary>
        /// Static, so reassigning it changes what GetMaterialLabel returns for every instance at
        /// once.
        /// </summary>
        public static string MaterialLabel = "Opaque double sided Recursive";

        /// <summary>
        /// Static like MaterialLabel; GetAssetPath returns whatever this holds at the time of the
        /// call.
        /// </summary>
        public static string AssetPath = "Recursives/DoubleSided_Rc";

        /// <summary>
        /// Does no setup of its own; the parameter entries exist only once Initialize has run.
        /// </summary>
        public DataMaterialLitDoubleSided_Rc()
        {
        }

        public override void Initialize()
        {
            // The base setup runs first, so every entry below is appended after whatever it leaves
            // in Properties.
            base.Initialize();
            Properties.Add(new DataParameterMap("Main texture", "_BaseColorMap", Guid.Empty, true));
            Properties.Add(new DataParameterColor("Main color", "_BaseColor", Color.white, true));
            // GetProperty searches by the key added on the line above, so this call must stay
            // after that Add or it would not find _BaseColor.
            GetProperty("_BaseColor").Linkable = true;
            // The group is tied to its members by the key "surface", not by its label; the next
            // four entries end with that key.
            Properties.Add(new DataParameterGroup("Surface", "surface"));
            Properties.Add(new DataParameterFloat("Metallic", "_Metallic", 0f, 1f, 0f, true, true, "surface"));
            Properties.Add(new DataParameterFloat("Smoothness", "_Smoothness", 0f, 1f, 0.5f, true, true, "surface"));
            Properties.Add(new DataParameterMap("Normal texture", "_NormalMap", Guid.Empty, true, "surface"));
            Properties.Add(new DataParameterFloat("Normal scale", "_NormalScale", 0f, 8f, 1f, true, true, "surface"));
            Properties.Add(new DataParameterGroup("Map Mask", "mapMask"));
            Properties.Add(new DataParameterMap("Mask Map", "_MaskMap", Guid.Empty, true, "mapMask"));
            Properties.Add(new DataParameterFloat("Metalic Remap Min", "_MetallicRemapMin", 0f, 1f, 0f, true, true, "mapMask"));
            Properties.Add(new DataParameterFloat("Metalic Remap Max", "_MetallicRemapMax", 0f, 1f, 0.5f, true, true, "mapMask"));
            Properties.Add(new DataParameterFloat("SmoothnessRemapMni", "_SmoothnessRemapMin", 0f, 1f, 0f, true, true, "mapMask"));
            Properties.Add(new DataParameterFloat("Smoothness Remap Max", "_SmoothnessRemapMax", 0f, 1f, 0.5f, true, true, "mapMask"));
            Properties.Add(new DataParameterFloat("AO Remap Min", "_AORemapMin", 0f, 1f, 0f, true, true, "mapMask"));
            Properties.Add(new DataParameterFloat("AO Remap Max", "_AORemapMax", 0f, 1f, 1f, true, true, "mapMask"));
            Properties.Add(new DataParameterGroup("Self emission", "emission"));
            Properties.Add(new DataParameterColor("Self emissive color", "_EmissiveColorLDR", Color.black, true, "emission"));
            // Same ordering rule as for _BaseColor: in this list, only the two colour entries are
            // marked Linkable.
            GetProperty("_EmissiveColorLDR").Linkable = true;
            Properties.Add(new DataParameterMap("Self emissive texture", "_EmissiveColorMap", Guid.Empty, true, "emission"));
            Properties.Add(new DataParameterFloat("Self emissive intensity", "_EmissiveIntensity", 0f, 100f, 1f, true, true, "emission"));
            Properties.Add(new DataParameterFloat("Pre exposure", "_EmissiveExposureWeight", 0f, 1f, 0f, true, true, "emission"));
            // The scale entries here default to (1, 1) and the offset entries to (0, 0), one scale
            // and offset pair per map.
            Properties.Add(new DataParameterGroup("Textures coordinates", "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Main texture scale", "_BaseColorMapScale", new Vector2(1f, 1f), "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Main texture offset", "_BaseColorMapOffset", new Vector2(0f, 0f), "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Emissive texture scale", "_EmissiveColorMapScale", new Vector2(1f, 1f), "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Emissive texture offset", "_EmissiveColorMapOffset", new Vector2(0f, 0f), "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Normal texture scale", "_NormalMapScale", new Vector2(1f, 1f), "mapsCoordinates"));
            Properties.Add(new DataParameterVector2("Normal texture offset", "_NormalMapOffset", new Vector2(0f, 0f), "mapsCoordinates"));
            // These last two entries pass false where the earlier ones pass true, and they carry
            // no group key, so they sit outside every group section.
            Properties.Add(new DataParameterBoolean("Use Emissive Intensity", "_UseEmissiveIntensity", true, false));
            Properties.Add(new DataParameterColor("Emissive Color HDR", "_EmissiveColor", Color.black, false));
        }

        public override string GetMaterialLabel()
        {
            return MaterialLabel;
        }

        public override string GetShaderName()
        {
            return ShaderName;
        }

        /// <summary>
        /// Precondition: Initialize has added _BaseColor as a DataParameterColor. If no entry is
        /// found, or it is another type, the as-cast yields null and assigning Value throws
        /// NullReferenceException.
        /// </summary>
        public override void SetMainColor(Color color)
        {
            (Properties.Find((DataParameter property) => property.Name == "_BaseColor") as DataParameterColor).Value = color;
        }

        /// <summary>
        /// Writes a texture id into the _BaseColorMap entry, with the same precondition and failure
        /// as SetMainColor.
        /// </summary>
        public override void SetMainMap(Guid TextureId)
        {
            (Properties.Find((DataParameter property) => property.Name == "_BaseColorMap") as DataParameterMap).Value = TextureId;
        }

        /// <summary>
        /// Reads back the value that SetMainColor writes, found by the same key search and cast.
        /// </summary>
        public override Color GetMainColor()
        {
            return (Properties.Find((DataParameter property) => property.Name == "_BaseColor") as DataParameterColor).Value;
        }

        /// <summary>
        /// Returns the texture id that SetMainMap stores, looked up the same way.
        /// </summary>
        public override Guid GetMainDataTextureId()
        {
            return (Properties.Find((DataParameter property) => property.Name == "_BaseColorMap") as DataParameterMap).Value;
        }

        /// <summary>
        /// Returns the key that SetMainMap and GetMainDataTextureId search for, so these three
        /// strings must change together.
        /// </summary>
        public override string GetMainMapName()
        {
            return "_BaseColorMap";
        }

        public override string GetAssetPath()
        {
            return AssetPath;
        }
    }
}
