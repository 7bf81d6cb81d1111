/*
 * Describes a river water shader as a DataMaterial. Initialize appends its parameters to
 * Properties after the base ones. Each names a shader property with its default and, for numbers,
 * a range, and the DataMaterial methods push these to the material or read them back. The static
 * name, label, asset path and import flag hide the base fields of the same names, and the getter
 * overrides return these. Main color and main map access goes through parameters named _UnlitColor
 * and _UnlitColorMap.
 */
using System;
using UnityEngine;

namespace TalteTix
{
    public class DataMaterialWaterRiver : DataMaterial
    {

        /// <summary>
        /// Hides DataMaterial.ShaderName rather than assigning it, so the base field keeps its own
        /// value; only the getter overrides below expose these through a DataMaterial reference.
        /// </summary>
        public static string ShaderName = "NatureManufacture Shaders/Water/Water River Offset Vertex Color Flow";
        public static string MaterialLabel = "Water River";
        public static string AssetPath = "Extend/WaterRiver";
        /// <summary>
        /// Returned by GetImportMaterialProperties; true here, while the base field is left at the
        /// default false.
        /// </summary>
        public static bool ImportMaterialProperties = true;

        public DataMaterialWaterRiver()
        { }

        public override void Initialize()
        {
            // Base parameters come first, so UpdateMaterial applies them before the entries
            // appended here.
            base.Initialize();
            // In each numeric entry the first string is the label and the second the shader
            // property name the material setters use, followed by minimum, maximum and default;
            // Global Tiling ranges from -50 to 50 and starts at 1.
            Properties.Add(new DataParameterFloat("Global Tiling", "_GlobalTiling", -50, 50, 1f, true, true, ""));
            // Sent to the shader as float 1 or 0; only _DoubleSidedEnable triggers extra work, so
            // this sets just its own value.
            Properties.Add(new DataParameterBoolean("UVV Direction1U Direction0 Intensity", "_UVVDirection1UDirection0", true, true, ""));
            // Speeds and tilings are Vector4 parameters, so they go straight to SetVector; the
            // Scale/Offset name rule applies only to Vector2 parameters. The zw part of these
            // defaults is 0.
            Properties.Add(new DataParameterVector4("_SlowWaterSpeed", "_SlowWaterSpeed", new Vector4(0.3f, 0.3f, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterVector4("Slow Water Mix Speed", "_SlowWaterMixSpeed", new Vector4(0.3f, 0.3f, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterVector4("Small Cascade Main Speed", "_SmallCascadeMainSpeed", new Vector4(0.3f, 0.3f, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterVector4("Big Cascade Main Speed", "_BigCascadeMainSpeed", new Vector4(0.3f, 0.3f, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterFloat("Edge Falloff Multiply", "_EdgeFalloffMultiply", 0, 50, 5.19f, true, true, ""));
            Properties.Add(new DataParameterFloat("Edge Falloff Power", "_EdgeFalloffPower", 0, 50, 0.74f, true, true, ""));
            Properties.Add(new DataParameterFloat("Clean Falloff Multiply", "_CleanFalloffMultiply", 0, 50, 1.29f, true, true, ""));
            Properties.Add(new DataParameterFloat("Clean Falloff Power", "_CleanFalloffPower", 0, 50, 0.38f, true, true, ""));
            // Colors named anything but _EmissiveColorLDR are set unchanged with SetColor and read
            // back with GetColor; both start black.
            Properties.Add(new DataParameterColor("Shalow Color", "_ShalowColor", Color.black, true, ""));
            Properties.Add(new DataParameterFloat("Shalow Falloff Multiply", "_ShalowFalloffMultiply", 0, 50, 1.043f, true, true, ""));
            Properties.Add(new DataParameterFloat("Shalow Falloff Power", "_ShalowFalloffPower", 0, 50, 3.9f, true, true, ""));
            Properties.Add(new DataParameterColor("DeepColor", "_DeepColor", Color.black, true, ""));
            Properties.Add(new DataParameterFloat("Water Alpha Multiply", "_WaterAlphaMultiply", 0, 50, 0.66f, true, true, ""));
            Properties.Add(new DataParameterFloat("Water Alpha Power", "_WaterAlphaPower", 0, 50, 1.39f, true, true, ""));
            // This distance may go up to 200, while the other translucency settings stop at 10.
            Properties.Add(new DataParameterFloat("Wave Translucency FallOff Distance", "_WaveTranslucencyFallOffDistance", 0, 200, 30f, true, true, ""));
            Properties.Add(new DataParameterFloat("Wave Translucency Power", "_WaveTranslucencyPower", 0, 10, 2.33f, true, true, ""));
            Properties.Add(new DataParameterFloat("Wave Translucency Hardness", "_WaveTranslucencyHardness", 0, 10, 0.7f, true, true, ""));
            Properties.Add(new DataParameterFloat("Wave Translucency Multiply", "_WaveTranslucencyMultiply", 0, 10, 0.16f, true, true, ""));
            Properties.Add(new DataParameterFloat("Slow Water Translucency Multiply", "_SlowWaterTranslucencyMultiply", 0, 10, 1, true, true, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Translucency Multiply", "_SmallCascadeTranslucencyMultiply", 0, 10, 1, true, true, ""));
            Properties.Add(new DataParameterFloat("Big Cascade Translucency Multiply", "_BigCascadeTranslucencyMultiply", 0, 10, 1, true, true, ""));
            Properties.Add(new DataParameterFloat("_WaterSmoothness", "_WaterSmoothness", 0, 1, 0.95f, true, true, ""));
            Properties.Add(new DataParameterFloat("Distortion", "_Distortion", 0, 1, 0.1f, true, true, ""));
            Properties.Add(new DataParameterFloat("Backface Alpha", "_BackfaceAlpha", 0, 1, 0.85f, true, true, ""));
            // A float whose name contains "Scale" is still set with SetFloat under its full name,
            // because the suffix handling covers only Vector2 parameters.
            Properties.Add(new DataParameterFloat("Micro Wave Normal Scale", "_MicroWaveNormalScale", 0, 2, 0.15f, true, true, ""));
            Properties.Add(new DataParameterVector4("Micro Wave Tiling", "_MicroWaveTiling", new Vector4(1.1f, 1.1f, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterFloat("Macro Wave Normal Scale", "_MacroWaveNormalScale", 0, 2, 0.15f, true, true, ""));
            Properties.Add(new DataParameterVector4("Macro Wave Tiling", "_MacroWaveTiling", new Vector4(10, 10, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            // Texture slots start at Guid.Empty. The material gets whatever the texture manager
            // resolves the GUID to, and once a texture is assigned it follows that DataTexture's
            // changes.
            Properties.Add(new DataParameterMap("Slow Water Normal", "_SlowWaterNormal", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterVector4("Slow Water Tiling", "_SlowWaterTiling", new Vector4(1, 1, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterFloat("Slow Normal Scale", "_SlowNormalScale", 0, 1, 0.3f, true, true, ""));
            Properties.Add(new DataParameterFloat("Far Normal Power", "_FarNormalPower", 0, 1, 0.5f, true, true, ""));
            Properties.Add(new DataParameterFloat("Far Normal Blend Start Distance", "_FarNormalBlendStartDistance", 0, 1, 20f, true, true, ""));
            Properties.Add(new DataParameterFloat("Far Normal Blend Threshold", "_FarNormalBlendThreshold", 0, 10, 10f, true, true, ""));
            // The lower bound of 0.001 keeps the angle above zero, unlike the zero-based ranges
            // around it.
            Properties.Add(new DataParameterFloat("Small Cascade Angle", "_SmallCascadeAngle", 0.001f, 90, 0.6f, true, true, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Angle Falloff", "_SmallCascadeAngleFalloff", 0, 800, 2f, true, true, ""));
            Properties.Add(new DataParameterMap("Small Cascade Normal", "_SmallCascadeNormal", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterVector4("Small Cascade Tiling", "_SmallCascadeTiling", new Vector4(2, 2, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Normal Scale", "_SmallCascadeNormalScale", 0, 50, 0.5f, true, true, ""));
            Properties.Add(new DataParameterMap("Small Cascade", "_SmallCascade", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterVector4("Small Cascade", "_SmallCascadeColor", new Vector4(20, 20, 20, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Normal Scale", "_SmallCascadeFoamFalloff", 0, 10, 4.11f, true, true, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Smoothness", "_SmallCascadeSmoothness", 0, 1, 0f, true, true, ""));
            Properties.Add(new DataParameterFloat("Big Cascade Angle", "_BigCascadeAngle", 0.001f, 90, 10.2f, true, true, ""));
            Properties.Add(new DataParameterFloat("Big Cascade Angle Falloff", "_BigCascadeAngleFalloff", 0, 80, 2.3f, true, true, ""));
            Properties.Add(new DataParameterMap("Big Cascade Normal", "_BigCascadeNormal", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterFloat("Big Cascade Normal Scale", "_BigCascadeNormalScale", 0, 50, 0.6f, true, true, ""));
            Properties.Add(new DataParameterVector4("Big Cascade Tiling", "_BigCascadeTiling", new Vector4(1, 1, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterMap("Big Cascade", "_BigCascade", System.Guid.Empty, true, ""));
            // Cascade colors are Vector4 parameters rather than Color ones, so they are written
            // with SetVector and read back with GetVector.
            Properties.Add(new DataParameterVector4("Big Cascade Color", "_BigCascadeColor", new Vector4(40, 40, 40, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterFloat("Big Cascade Foam Falloff", "Big_Cascade_Foam_Falloff", 0, 10, 2.86f, true, true, ""));
            Properties.Add(new DataParameterFloat("Big Cascade Transparency", "_BigCascadeTransparency", 0, 1, 0.005f, true, true, ""));
            Properties.Add(new DataParameterFloat("_BigCascadeSmoothness", "_BigCascadeSmoothness", 0, 1, 0f, true, true, ""));
            Properties.Add(new DataParameterMap("Slow Water Tesselation", "_SlowWaterTesselation", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterFloat("Slow WaterTess Scale", "_SlowWaterTessScale", 0, 50, 0.05f, true, true, ""));
            Properties.Add(new DataParameterFloat("Macro Wave TessScale", "MacroWaveTessScale", 0, 50, 0.05f, true, true, ""));
            Properties.Add(new DataParameterMap("Small Cascade Water Tess", "_SmallCascadeWaterTess", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Water Tess Scale", "_SmallCascadeWaterTessScale", 0, 50, 0.1f, true, true, ""));
            Properties.Add(new DataParameterMap("Big Cascade Water Tess", "BigCascadeWaterTess", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Noise Power", "_SmallCascadeNoisePower", 0, 10, 8.4f, true, true, ""));
            Properties.Add(new DataParameterFloat("Big Cascade Noise Power", "_BigCascadeNoisePower", 0, 10, 10f, true, true, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Noise Multiply", "_SmallCascadeNoiseMultiply", 0, 40, 28.7f, true, true, ""));
            Properties.Add(new DataParameterFloat("Big Cascade Noise Multiply", "_BigCascadeNoiseMultiply", 0, 40, 20, true, true, ""));
            Properties.Add(new DataParameterMap("Foam", "_Foam", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterVector4("Foam Tiling", "_FoamTiling", new Vector4(3, 3, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterVector4("Foam Speed", "_FoamSpeed", new Vector4(0.3f, 0.3f, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            // Unlike the other Vector4 entries, foam color uses the Slider editor type with
            // component labels x, y, z and w.
            Properties.Add(new DataParameterVector4("_FoamColor", "_FoamColor", new Vector4(4, 4, 4, 0), true, "x", "y", "z", "w", DataParameterVector4.EditorTypes.Slider, ""));
            Properties.Add(new DataParameterFloat("Foam Depth", "_FoamDepth", 0, 10, 0.99f, true, true, ""));
            // The only range lying entirely at or below zero: from -100 to 0, with default -15.
            Properties.Add(new DataParameterFloat("Foam Falloff", "_FoamFalloff", -100, 0, -15f, true, true, ""));
            Properties.Add(new DataParameterFloat("Foam Wave Hardness", "_FoamWaveHardness", 0, 10, 2.91f, true, true, ""));
            Properties.Add(new DataParameterFloat("Foam Wave Power", "_FoamWavePower", 0, 10, 4.39f, true, true, ""));
            Properties.Add(new DataParameterFloat("Foam Wave Multiply", "_FoamWaveMultiply", 0, 10, 6.17f, true, true, ""));
            Properties.Add(new DataParameterFloat("Foam Smoothness", "_FoamSmoothness", 0, 1, 0f, true, true, ""));
            Properties.Add(new DataParameterMap("Noise", "_Noise", System.Guid.Empty, true, ""));
            Properties.Add(new DataParameterVector4("Noise Tiling", "_NoiseTiling", new Vector4(2, 2, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterVector4("Noise Speed", "_NoiseSpeed", new Vector4(3, 3, 0, 0), true, DataParameterVector4.EditorTypes.Coordinates, ""));
            Properties.Add(new DataParameterFloat("AO Power", "_AOPower", 0, 1, 1f, true, true, ""));
            Properties.Add(new DataParameterFloat("Water Flow UV Refres Speed", "_WaterFlowUVRefresSpeed", 0, 1, 0.15f, true, true, ""));
            Properties.Add(new DataParameterFloat("Small Cascade Flow UV Refresh Speed", "_SmallCascadeFlowUVRefreshSpeed", 0, 1, 0.15f, true, true, ""));
            Properties.Add(new DataParameterFloat("Big Cascade FlowUV Refresh Speed", "_BigCascadeFlowUVRefreshSpeed", 0, 1, 0.4f, true, true, ""));
            // Handled like any float: SetFloat on apply, GetFloat when SetDataFromMaterial
            // imports.
            Properties.Add(new DataParameterFloat("_DiffusionProfileHash", "_DiffusionProfileHash", 0, 1, 0f, true, true, ""));
        }

        /// <summary>
        /// The unqualified ShaderName binds to this class's hiding field, so a call through a
        /// DataMaterial reference returns the river shader name rather than the base value.
        /// </summary>
        public override string GetShaderName()
        {
            return ShaderName;
        }

        /// <summary>
        /// Writes the color into the first parameter in Properties whose Name is _UnlitColor, found
        /// with List.Find.
        /// </summary>
        public override void SetMainColor(Color color)
        {
            (Properties.Find(property => property.Name == "_UnlitColor") as DataParameterColor).Value = color;
        }
        /// <summary>
        /// Stores the texture GUID in the _UnlitColorMap parameter, the same name that
        /// GetMainDataTextureId reads and GetMainMapName returns.
        /// </summary>
        public override void SetMainMap(Guid TextureId)
        {
            (Properties.Find(property => property.Name == "_UnlitColorMap") as DataParameterMap).Value = TextureId;
        }

        /// <summary>
        /// Reads back the value SetMainColor stores, from the same parameter.
        /// </summary>
        public override Color GetMainColor()
        {
            return (Properties.Find(property => property.Name == "_UnlitColor") as DataParameterColor).Value;
        }

        public override Guid GetMainDataTextureId()
        {
            return (Properties.Find(property => property.Name == "_UnlitColorMap") as DataParameterMap).Value;
        }

        /// <summary>
        /// Returns the slot name as a constant, matching the name SetMainMap and
        /// GetMainDataTextureId look up.
        /// </summary>
        public override string GetMainMapName()
        {
            return "_UnlitColorMap";
        }
        
        /// <summary>
        /// Like GetShaderName, these return this class's hiding statics: "Water River",
        /// "Extend/WaterRiver" and true.
        /// </summary>
        public override string GetMaterialLabel()
        {
            return MaterialLabel;
        }
        public override string GetAssetPath()
        {
            return AssetPath;
        }
        public override bool GetImportMaterialProperties()
        {
            return ImportMaterialProperties;
        }
    }
}
