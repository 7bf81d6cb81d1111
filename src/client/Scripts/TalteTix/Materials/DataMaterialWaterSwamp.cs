/*
 * Describes a flowing swamp water material as a long list of shader parameters, which Initialize
 * appends after the base setup, keyed by names such as _GlobalTiling. No entry here passes a group
 * key and no DataParameterGroup is added, unlike the double-sided material. The main colour and
 * map accessors search Properties for the _UnlitColor and _UnlitColorMap keys. The shader name,
 * label, asset path and property-import flag come from public static fields shared by all
 * instances.
 */
using System;
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialWaterSwamp : DataMaterial
    {
        /// <summary>
        /// GetShaderName returns this full slash-separated path unchanged; because it is static,
        /// reassigning it affects every instance.
        /// </summary>
        public static string ShaderName = "NatureManufacture Shaders/Water/Water Swamp Offset Vertex Color Flow";

        public static string MaterialLabel = "Water Swamp";

        public static string AssetPath = "Extend/WaterSwamp";

        /// <summary>
        /// Static flag passed through by GetImportMaterialProperties; it starts true, and changing
        /// it switches the result for every instance at once.
        /// </summary>
        public static bool ImportMaterialProperties = true;

        /// <summary>
        /// Does no setup; Properties has these entries only after Initialize runs.
        /// </summary>
        public DataMaterialWaterSwamp()
        {
        }

        /// <summary>
        /// Entries are only appended, so Properties lists them in exactly the order written here,
        /// after any entries that base.Initialize leaves.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The float entries in this class pass five arguments, without the two booleans and
            // group key that the double-sided material's float entries add.
            Properties.Add(new DataParameterFloat("Global Tiling", "_GlobalTiling", 0.001f, 100f, 4.6f));
            Properties.Add(new DataParameterBoolean("UVV Direction1U Direction0 Intensity", "_UVVDirection1UDirection0", true, true));
            // The speed vectors that follow use only x and y; z and w are zero in each of these
            // defaults, for example (1, 0.1, 0, 0).
            Properties.Add(new DataParameterVector4("Slow Water Speed", "_SlowWaterSpeed", new Vector4(1f, 0.1f, 0f, 0f)));
            Properties.Add(new DataParameterVector4("Slow Water Mix Speed", "_SlowWaterMixSpeed", new Vector4(0.002f, 0.005f, 0f, 0f)));
            Properties.Add(new DataParameterVector4("Cascade Main Speed", "_CascadeMainSpeed", new Vector4(2f, 2f, 0f, 0f)));
            Properties.Add(new DataParameterVector4("Detail1 Main Speed", "_Detail1MainSpeed", new Vector4(0.1f, 0.1f, 0f, 0f)));
            Properties.Add(new DataParameterVector4("Detail 2 Main Speed", "_Detail2MainSpeed", new Vector4(0.1f, 0.1f, 0f, 0f)));
            Properties.Add(new DataParameterFloat("Edge Falloff Multiply", "_EdgeFalloffMultiply", 0f, 50f, 1.41f));
            Properties.Add(new DataParameterFloat("Edge Falloff Power", "_EdgeFalloffPower", 0f, 50f, 1.08f));
            Properties.Add(new DataParameterFloat("Clean Falloff Multiply", "_CleanFalloffMultiply", 0f, 50f, 2.97f));
            Properties.Add(new DataParameterFloat("Clean Falloff Power", "_CleanFalloffPower", 0f, 50f, 0.02f));
            // Shallow and deep colour are the only colour entries in this list, and both start as
            // black.
            Properties.Add(new DataParameterColor("Shalow Color", "_ShalowColor", Color.black, true));
            Properties.Add(new DataParameterFloat("Shalow Falloff Multiply", "_ShalowFalloffMultiply", 0f, 50f, 4.15f));
            Properties.Add(new DataParameterFloat("Shalow Falloff Power", "_ShalowFalloffPower", 0f, 50f, 1.17f));
            Properties.Add(new DataParameterColor("Deep Color", "_DeepColor", Color.black, true));
            Properties.Add(new DataParameterFloat("Water Alpha Multiply", "_WaterAlphaMultiply", 0f, 200f, 8f));
            Properties.Add(new DataParameterFloat("Water Alpha Power", "_WaterAlphaPower", 0f, 50f, 1.93f));
            Properties.Add(new DataParameterFloat("Wave Translucency FallOff Distance", "_WaveTranslucencyFallOffDistance", 0f, 100f, 30f));
            Properties.Add(new DataParameterFloat("Wave Translucency Power", "_WaveTranslucencyPower", 0f, 10f, 0.97f));
            Properties.Add(new DataParameterFloat("Wave Translucency Hardness", "_WaveTranslucencyHardness", 0f, 10f, 0.73f));
            Properties.Add(new DataParameterFloat("Wave Translucency Multiply", "_WaveTranslucencyMultiply", 0f, 10f, 0.05f));
            Properties.Add(new DataParameterFloat("Water Translucency Multiply", "_WaterTranslucencyMultiply", 0f, 10f, 1.98f));
            Properties.Add(new DataParameterFloat("Cascade Translucency Multiply", "_CascadeTranslucencyMultiply", 0f, 1f, 1.02f));
            Properties.Add(new DataParameterFloat("Water Smoothness", "_WaterSmoothness", 0f, 1f, 1f));
            Properties.Add(new DataParameterFloat("Distortion", "_Distortion", 0f, 1f, 0.183f));
            Properties.Add(new DataParameterFloat("Backface Alpha", "_BackfaceAlpha", 0f, 1f, 496f));
            Properties.Add(new DataParameterVector4("Micro Wave Tiling", "_MicroWaveTiling", new Vector4(5f, 5f, 0f, 0f)));
            // The first of the map entries; every map here starts from Guid.Empty with the same
            // trailing true.
            Properties.Add(new DataParameterMap("Micro Wave Normal", "_MicroWaveNormal", Guid.Empty, true));
            Properties.Add(new DataParameterFloat("Micro Wave Normal Scale", "_MicroWaveNormalScale", 0f, 2f, 0.05f));
            Properties.Add(new DataParameterVector4("Micro Wave Tiling", "_MicroWaveTiling", new Vector4(5f, 5f, 0f, 0f)));
            Properties.Add(new DataParameterFloat("Macro Wave Normal Scale", "_MacroWaveNormalScale", 0f, 2f, 0.05f));
            Properties.Add(new DataParameterVector4("Macro Wave Tiling", "_MacroWaveTiling", new Vector4(10f, 10f, 0f, 0f)));
            Properties.Add(new DataParameterMap("Slow Water Normal", "_SlowWaterNormal", Guid.Empty, true));
            // The two-argument Vector4 constructor sets z and w to zero, so (3, 3) becomes (3, 3,
            // 0, 0), which matches the explicit four-value defaults above.
            Properties.Add(new DataParameterVector4("Slow Water Tiling", "_SlowWaterTiling", new Vector4(3f, 3f)));
            Properties.Add(new DataParameterFloat("Slow Normal Scale", "_SlowNormalScale", 0.001f, 10f, 0.2f));
            Properties.Add(new DataParameterFloat("Far Normal Power", "_FarNormalPower", 0f, 1f, 0.3f));
            Properties.Add(new DataParameterFloat("Far Normal Blend Start Distance", "_FarNormalBlendStartDistance", 0f, 100f, 30f));
            Properties.Add(new DataParameterFloat("Far Normal Blend Threshold", "_FarNormalBlendThreshold", 0f, 10f, 0.5f));
            Properties.Add(new DataParameterFloat("Cascade Angle", "_CascadeAngle", 0.001f, 90f, 15f));
            Properties.Add(new DataParameterFloat("Cascade Angle Falloff", "_CascadeAngleFalloff", 0f, 80f, 0.7f));
            Properties.Add(new DataParameterVector4("Cascade Tiling", "_CascadeTiling", new Vector4(2f, 2f)));
            Properties.Add(new DataParameterFloat("Cascade Normal Scale", "_CascadeNormalScale", 0f, 10f, 0.54f));
            Properties.Add(new DataParameterFloat("Cascade Transparency", "_CascadeTransparency", 0f, 1f, 0f));
            Properties.Add(new DataParameterMap("Detail 1GSm Detail 2ASm", "_Detail1GSmDetail2ASm", Guid.Empty, true));
            Properties.Add(new DataParameterMap("Detail Albedo", "_DetailAlbedo", Guid.Empty, true));
            Properties.Add(new DataParameterVector4("Detail 1 Tiling", "_Detail1Tiling", new Vector4(3f, 3f)));
            Properties.Add(new DataParameterVector4("Detail Albedo Color", "_DetailAlbedoColor", new Vector4(3f, 3f)));
            Properties.Add(new DataParameterMap("Detail Normal", "_DetailNormal", Guid.Empty, true));
            Properties.Add(new DataParameterFloat("Detail Normal Scale", "_DetailNormalScale", 0f, 10f, 1f));
            Properties.Add(new DataParameterFloat("Detail Smoothness", "_DetailSmoothness", 0f, 1f, 1f));
            Properties.Add(new DataParameterVector4("Detail 2 Tiling", "_Detail2Tiling", new Vector4(1f, 1f)));
            Properties.Add(new DataParameterMap("Detail 2 Albedo", "_Detail2Albedo", Guid.Empty, true));
            // Unlike the tiling vectors, this vector sets z to 1, giving (1, 1, 1, 0).
            Properties.Add(new DataParameterVector4("Detail 2 AlbedoColor", "_Detail2AlbedoColor", new Vector4(1f, 1f, 1f, 0f)));
            Properties.Add(new DataParameterMap("Detail 2 Normal", "_Detail2Normal", Guid.Empty, true));
            Properties.Add(new DataParameterFloat("Detail 2 NormalScale", "_Detail2NormalScale", 0f, 10f, 0.017f));
            Properties.Add(new DataParameterFloat("Detail 2 Smoothness", "_Detail2Smoothness", 0f, 1f, 0.17f));
            Properties.Add(new DataParameterMap("Water Tesselation", "_WaterTesselation", Guid.Empty, true));
            Properties.Add(new DataParameterFloat("Water TessScale", "_WaterTessScale", 0f, 1f, 0.1f));
            Properties.Add(new DataParameterFloat("Macro Wave TessScale", "MacroWaveTessScale", 0f, 50f, 0f));
            Properties.Add(new DataParameterMap("Cascade Water Tess", "_CascadeWaterTess", Guid.Empty, true));
            Properties.Add(new DataParameterFloat("Cascade Water Tess Scale", "_CascadeWaterTessScale", 0f, 10f, 0.06f));
            Properties.Add(new DataParameterMap("Noise", "_Noise", Guid.Empty, true));
            Properties.Add(new DataParameterVector4("Noise Tiling1", "_NoiseTiling1", new Vector4(3f, 3f)));
            Properties.Add(new DataParameterFloat("Detail 1 Noise Power", "_Detail1NoisePower", 0f, 10f, 5.48f));
            Properties.Add(new DataParameterFloat("Detail 1 Noise Multiply", "_Detail1NoiseMultiply", 0f, 40f, 5f));
            Properties.Add(new DataParameterVector4("Noise Tiling 2", "_NoiseTiling2", new Vector4(3f, 3f)));
            Properties.Add(new DataParameterFloat("Detail 2 Noise Power", "_Detail2NoisePower", 0f, 10f, 0.67f));
            Properties.Add(new DataParameterFloat("Detail 2 Noise Multiply", "_Detail2NoiseMultiply", 0f, 40f, 1.7f));
            Properties.Add(new DataParameterFloat("Water Flow UV Refres Speed", "_WaterFlowUVRefresSpeed", 0f, 1f, 0.006f));
            Properties.Add(new DataParameterFloat("Cascade Flow UV Refresh Speed", "_CascadeFlowUVRefreshSpeed", 0f, 1f, 0.051f));
            Properties.Add(new DataParameterFloat("Detail 1 Flow UV Refresh Speed", "_Detail1FlowUVRefreshSpeed", 0f, 1f, 0.071f));
            Properties.Add(new DataParameterFloat("Detail 2 Flow UV Refresh Speed", "_Detail2FlowUVRefreshSpeed", 0f, 1f, 0f));
            // The AO power entries close the list; a parameter added after them lands at the end
            // of Properties.
            Properties.Add(new DataParameterFloat("AO Power", "_AOPower", 0f, 1f, 0.907f));
            Properties.Add(new DataParameterFloat("Detail AO Power", "_DetailAOPower", 0f, 1f, 0.175f));
            Properties.Add(new DataParameterFloat("Detail 2 AO Power", "_Detail2AOPower", 0f, 1f, 0.194f));
        }

        /// <summary>
        /// Returns the static full shader path declared at the top of the class.
        /// </summary>
        public override string GetShaderName()
        {
            return ShaderName;
        }

        /// <summary>
        /// Finds the entry whose Name is _UnlitColor, casts it with as and assigns Value. If no
        /// entry matches, or the match is not a DataParameterColor, the cast yields null and the
        /// assignment throws.
        /// </summary>
        public override void SetMainColor(Color color)
        {
            (Properties.Find((DataParameter property) => property.Name == "_UnlitColor") as DataParameterColor).Value = color;
        }

        /// <summary>
        /// Same search-and-cast pattern as SetMainColor, writing a texture id into the entry keyed
        /// _UnlitColorMap.
        /// </summary>
        public override void SetMainMap(Guid TextureId)
        {
            (Properties.Find((DataParameter property) => property.Name == "_UnlitColorMap") as DataParameterMap).Value = TextureId;
        }

        /// <summary>
        /// Reads the value that SetMainColor writes, through the same key search and cast.
        /// </summary>
        public override Color GetMainColor()
        {
            return (Properties.Find((DataParameter property) => property.Name == "_UnlitColor") as DataParameterColor).Value;
        }

        /// <summary>
        /// Returns the texture id from the _UnlitColorMap entry, found the same way as in
        /// SetMainMap.
        /// </summary>
        public override Guid GetMainDataTextureId()
        {
            return (Properties.Find((DataParameter property) => property.Name == "_UnlitColorMap") as DataParameterMap).Value;
        }

        /// <summary>
        /// Returns the key that SetMainMap and GetMainDataTextureId search for, so these three
        /// strings must stay identical.
        /// </summary>
        public override string GetMainMapName()
        {
            return "_UnlitColorMap";
        }

        /// <summary>
        /// Returns the static MaterialLabel, so reassigning that field changes the label for all
        /// instances.
        /// </summary>
        public override string GetMaterialLabel()
        {
            return MaterialLabel;
        }

        /// <summary>
        /// Reads AssetPath at call time, so a later reassignment of the static field shows up here.
        /// </summary>
        public override string GetAssetPath()
        {
            return AssetPath;
        }

        /// <summary>
        /// Of these three classes, only this one overrides GetImportMaterialProperties; it passes
        /// through the static flag, which is true unless reassigned.
        /// </summary>
        public override bool GetImportMaterialProperties()
        {
            return ImportMaterialProperties;
        }
    }
}
