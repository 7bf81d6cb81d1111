/*
 * Holds the settings and material properties of a chroma-key material and forwards edits to the
 * shader material and to three optional filter materials. Initialize fills the inherited Settings
 * and Properties lists with named, grouped parameters. Every later lookup finds its entry by that
 * same name string, so Initialize must run before any getter is called. SetMaterialProperty sends
 * colour-correction, sharpen and blurring values to their own filter materials and passes most
 * other names to the base class. The Update methods push the stored values again, for example once
 * a filter material has been assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



namespace TalteTix
{
	/// <summary>
	/// Material data for the chroma-key pass. Each parameter is keyed by a name string, and the
	/// getters below cast the looked-up parameter to its expected type.
	/// </summary>
	public class DataMaterialChromaKeyer : DataMaterial
    {
        /// <summary>
        /// GetAssetPath returns AssetPath, not this value. MaterialLabel is also not read anywhere
        /// in this class.
        /// </summary>
        public static string ShaderName = "ChromaTransparentPass";
        public static string MaterialLabel = "ChromaTransparentPass";
        /// <summary>
        /// Returned by GetAssetPath, so changing it changes which asset the material resolves to.
        /// </summary>
        public static string AssetPath = "FX/ChromaKeyer/ChromaLiveRT";

        /// <summary>
        /// Kept out of XML serialization, so these must be assigned again at runtime.
        /// SetMaterialProperty writes to a filter material only when it is non-null. Edits made
        /// while it is null reach only the stored parameter, and the matching Update method
        /// re-sends them later.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] public Material FilterMaterialColorCorrection;
        [System.Xml.Serialization.XmlIgnore] public Material FilterMaterialSharpen;
        [System.Xml.Serialization.XmlIgnore] public Material FilterMaterialBlurring;

        /// <summary>
        /// Written only by the "pivotOffset" case of SetMaterialProperty. GetPivotOffset reads the
        /// stored parameter instead, so this field lags until SetMaterialProperty is called with
        /// that parameter.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] public Vector2 PivotOffset;
        [System.Xml.Serialization.XmlIgnore] public Antilatency.InterfaceContract.Bool Unlit;

        #region Properties

        /// <summary>
        /// Set to false in the constructor. It is not serialized, so a deserialized instance gets
        /// whatever its constructor sets.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore] public bool Capture { get; set; }
        [System.Xml.Serialization.XmlIgnore] public RenderTexture RenderTextureMonitor { get; set; }

        #endregion

        #region Private/Protected Fields

        private Guid dataObjectId;
        #endregion


     
        /// <summary>
        /// Only sets Capture. The parameter lists are filled later by Initialize.
        /// </summary>
        public DataMaterialChromaKeyer()
        {
            Capture = false;
        }

        /// <summary>
        /// Calls base.Initialize before adding anything, so any entries the base class adds come
        /// before these in the lists. The last string argument of most parameters matches the name
        /// of a DataParameterGroup, which is how each parameter is tied to its group.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            #region Settings

            // Settings hold editor-side options read through GetSetting. They are kept apart from
            // Properties, which hold the material values that SetMaterialProperty handles.
            Settings.Add(new DataParameterBoolean("Show monitor", "showMonitor", false, false, ""));
            // The default index 1 selects "Output". GetMonitorSource returns this index, so 0
            // means "Input".
            Settings.Add(new DataParameterList("Monitor source", "monitorSource", new List<string> { "Input", "Output" }, 1));
            Settings.Add(new DataParameterBoolean("Show histogram", "showHistogram", false, true, ""));

            #endregion

            #region Properties

			#region Inputs

			// Guid.Empty stands for no texture assigned. GetInputTexture and SetInputMap use this
			// same "_InputTexture" name.
			Properties.Add(new DataParameterMap("Main Texture", "_InputTexture", Guid.Empty, true, ""));
			#endregion

			#region deepbrain
			// An empty third argument makes this a top-level group. "mattekey" and "maskCleanUp"
			// pass a group name there instead, which nests them.
			Properties.Add(new DataParameterGroup("Deep Brain video", "deepbrain", "", true));
 

            // Its SetMaterialProperty case does not call base, so this flag is stored but not
            // forwarded through base.SetMaterialProperty.
            Properties.Add(new DataParameterBoolean("Use Deepbrain Video", "_Deepbrain_Video", false, true, "deepbrain"));
            #endregion

            #region External Matte

            Properties.Add(new DataParameterGroup("External Matte", "exmatte", "", true));
			// "_MatMap" is also the key read by GetMatDataTextureId, GetMateKeyerTexture and
			// GetPropertyMateKeyer, and written by SetMatMap.
			Properties.Add(new DataParameterMap("External Matte", "_MatMap",Guid.Empty, true, "exmatte"));
			// The name is spelled "_ExtrenalMatte". The SetMaterialProperty case and the
			// GetExmatte and GetPropertyExmatte lookups use the same spelling, so a rename must
			// change all of them together.
			Properties.Add(new DataParameterBoolean("Use External matte", "_ExtrenalMatte", false, true, "exmatte"));
            Properties.Add(new DataParameterBoolean("Invert matte", "_InvertMatte", false, true, "exmatte"));

            #endregion

            #region Chroma Keyer

            Properties.Add(new DataParameterGroup("Chroma keyer", "chromaKeyer", "", true));
            // The default key colour is a light green: RGB 0.3, 1.0, 0.3.
            Properties.Add(new DataParameterColor("Key color", "_KeyColor", new Color(0.3f, 1.0f, 0.3f), true, "chromaKeyer"));
            Properties.Add(new DataParameterFloat("Main level", "_PreCorrectGamma", 0.0f, 1.0f, 0.3f, true, true, "chromaKeyer"));
            // The two thresholds share the same default Vector4. The bottom and top values only
            // diverge once they are edited.
            Properties.Add(new DataParameterVector4("Threshold bottom", "_ThresholdL", new Vector4(0.9f, 1.0f, 0.0f, 1.0f), "chromaKeyer"));
            Properties.Add(new DataParameterVector4("Threshold top", "_Threshold", new Vector4(0.9f, 1.0f, 0.0f, 1.0f), "chromaKeyer"));
            Properties.Add(new DataParameterFloat("Transition position", "_TransitionPosition", 0.0f, 1.0f, 0.2f, true, true, "chromaKeyer"));
            Properties.Add(new DataParameterFloat("Transition falloff", "_TransitionFalloff", 0.0f, 1.0f, 0.5f, true, true, "chromaKeyer"));
            Properties.Add(new DataParameterVector4("Soft transition", "_SoftTransition", new Vector4(0.2f, 0.8f, 0.0f, 1.0f), "chromaKeyer"));

            #region Matte Key

            // Nested under "chromaKeyer" through its third argument. Its last argument is false,
            // unlike the top-level groups.
            Properties.Add(new DataParameterGroup("Matte key", "mattekey", "chromaKeyer", false));
            Properties.Add(new DataParameterBoolean("Matte key enable", "_MatteKey", false, true, "mattekey"));
            // This matte key source is stored under "_garbageMatte", a separate key from the
            // External Matte map "_MatMap".
            Properties.Add(new DataParameterMap("Matte key source", "_garbageMatte", Guid.Empty, true, "mattekey"));

            #endregion

            #endregion

            #region Despill

            Properties.Add(new DataParameterGroup("Color killer", "despill", "", true));
            Properties.Add(new DataParameterFloat("Green cast remove", "_GreenCastRemove", 0.0f, 1.0f, 0.0F, true, true, "despill"));
            Properties.Add(new DataParameterFloat("Despill chroma", "_despillChroma", 0.0f, 2.0f, 1.0f, true, true, "despill"));
            Properties.Add(new DataParameterFloat("Despill chroma offset", "_DespilChromaOffset", 0.0f, 1.0f, 0.0f, true, true, "despill"));
            // This range runs from -1 to 5, so unlike most floats here it can take negative
            // values.
            Properties.Add(new DataParameterFloat("Despill luma", "_despillLuma", -1.0f, 5.0f, 0.0f, true, true, "despill"));
            // The two composite despill values allow the wide range of -20 to 20.
            Properties.Add(new DataParameterFloat("Despill composite luma", "_DespillLumaComposite", -20.0f, 20.0f, 0.0F, true, true, "despill"));
            Properties.Add(new DataParameterFloat("Despill composite chroma", "_DespillComposite", -20.0f, 20.0f, 0.0F, true, true, "despill"));
            #endregion

            #region Mask

            Properties.Add(new DataParameterGroup("Mask", "mask", "", true));
            Properties.Add(new DataParameterFloat("Mask Power", "_MaskPower", 0.0f, 10.0f, 2.0f, true, true, "mask"));
            // A very small range, up to 0.003. The value is passed on unscaled, so any slider step
            // must be fine enough to reach it.
            Properties.Add(new DataParameterFloat("Border defocus", "_Border", 0.0f, 0.003f, 0.0005f, true, true, "mask"));
            Properties.Add(new DataParameterMap("Custom mask", "_CustomMask", Guid.Empty, true, "mask"));

			#region Mask cleanup 
			// Nested under "mask". Its enable flag, "useMaskCleanup", is read through
			// GetUseMaskCleanup rather than any filter-material case.
			Properties.Add(new DataParameterGroup("Mask clean up", "maskCleanUp", "mask", true));
			Properties.Add(new DataParameterBoolean("Enable mask cleanup", "useMaskCleanup", false, true, "maskCleanUp"));
			Properties.Add(new DataParameterFloat("Cleanup mask", "_Cleanup", 0.0f, 0.5f, 0.0f, true, true, "maskCleanUp"));
			Properties.Add(new DataParameterFloat("Cleanup range", "_Range", 0.0f, 0.5f, 0.0f, true, true, "maskCleanUp"));
			#endregion

			#endregion

			#region Crop


			// Four independent crop amounts, each from 0 to 1. The code applies no check that top
			// plus bottom, or left plus right, stays below 1.
			Properties.Add(new DataParameterGroup("Crop", "crop", "", true));
			Properties.Add(new DataParameterFloat("Crop top", "_cropTop", 0f, 1f, 0f, true, true, "crop"));
			Properties.Add(new DataParameterFloat("Crop bottom", "_cropBottom", 0f, 1f, 0f, true, true, "crop"));
			Properties.Add(new DataParameterFloat("Crop left", "_cropLeft", 0f, 1f, 0f, true, true, "crop"));
			Properties.Add(new DataParameterFloat("Crop right", "_cropRight", 0f, 1f, 0f, true, true, "crop"));

			#endregion


			#region Surface

			Properties.Add(new DataParameterGroup("Surface", "surface", "", true));
            Properties.Add(new DataParameterColor("Main color", "_BaseColor", Color.gray, true, "surface"));
            Properties.Add(new DataParameterColor("Self illumination color", "_EmissiveColor", Color.gray, true, "surface"));
            Properties.Add(new DataParameterFloat("Smoothness", "_Smoothness", 0.0f, 1.0f, 0.0f, true, true, "surface"));
            Properties.Add(new DataParameterFloat("Metallic", "_Metallic", 0.0f, 1.0f, 0.5f, true, true, "surface"));
            Properties.Add(new DataParameterFloat("Normal scale", "_NormalScale", 0f, 10f, 1f, true, true, "surface"));

            #region Normal

            // Nested under "surface" and shown with false as its last argument, like "mattekey".
            Properties.Add(new DataParameterGroup("Normal texture from Relighting", "relighting", "surface", false));
            Properties.Add(new DataParameterBoolean("Generate normal texture", "generateNormalMap", false, true, "relighting"));
            // The only integer parameter, with a range of 0 to 16 iterations.
            Properties.Add(new DataParameterInt("Iterations", "_iterations", 0, 16, 4, true, true, "relighting"));
            Properties.Add(new DataParameterFloat("Color influence", "_ColorInfluence", 0.0f, 1.0f, 0.3f, true, true, "relighting"));

            #endregion

            #endregion

            #region Orientation

            Properties.Add(new DataParameterGroup("Orientation", "orientation", "", true));
            // "x" and "y" label the two components. The stored value reaches the PivotOffset field
            // only through the "pivotOffset" case of SetMaterialProperty.
            Properties.Add(new DataParameterVector2("Pivot offset", "pivotOffset", Vector2.zero, true, "x", "y", "orientation"));            
            // GetPortraitMode returns the selected index: 0 for "No", 1 for "Clockwise", 2 for
            // "Counterclockwise".
            Properties.Add(new DataParameterList("Portrait Mode", "portraitMode", new List<string> { "No", "Clockwise", "Counterclockwise" }, 0, "orientation"));
            Properties.Add(new DataParameterBoolean("Screen Space Projection", "_ScreenSpaceProjection", false, true, "orientation"));

            #endregion

            #region Image

            Properties.Add(new DataParameterGroup("Image", "image", "", true));            
            Properties.Add(new DataParameterFloat("Image gamma", "_Gamma", 0f, 3f, 1f, true, true, "image"));
            Properties.Add(new DataParameterFloat("Image white balance", "_whiteBallance", -1f, 1f, 0f, true, true, "image"));
            Properties.Add(new DataParameterFloat("Image tint", "_tint", -1f, 1f, 0f, true, true, "image"));

            #region Color Correction

            // Every name prefixed "ColorCorrection" except the enable flag is caught by
            // SetMaterialProperty. Those names are sent to FilterMaterialColorCorrection instead
            // of base.
            Properties.Add(new DataParameterGroup("Color correction", "ColorCorrection", "", true));
            // The enable flags for colour correction, sharpen and blurring fall to
            // base.SetMaterialProperty. Callers read them through GetUseColorCorrection,
            // GetUseSharpen and GetUseBlurring.
            Properties.Add(new DataParameterBoolean("Enable color correction", "useColorCorrection", false, true, "ColorCorrection"));
            Properties.Add(new DataParameterFloat("Color correction midpoint", "ColorCorrectionMidpoint", 0f, 1f, 0.5f, true, true, "ColorCorrection"));
            Properties.Add(new DataParameterFloat("Color correction contrast", "ColorCorrectionContrast", 0f, 2f, 1f, true, true, "ColorCorrection"));
            Properties.Add(new DataParameterFloat("Color correction saturation", "ColorCorrectionSaturation", 0f, 2f, 1f, true, true, "ColorCorrection"));
            Properties.Add(new DataParameterFloat("Color correction shadows", "ColorCorrectionShadows", -1f, 1f, 0f, true, true, "ColorCorrection"));
            Properties.Add(new DataParameterFloat("Color correction highlights", "ColorCorrectionHighlights", 0f, 2f, 1f, true, true, "ColorCorrection"));
            Properties.Add(new DataParameterFloat("Color correction luminance based", "ColorCorrectionLuminanceBased", 0f, 1f, 0f, true, true, "ColorCorrection"));

            #endregion

            #region Sharpen

            Properties.Add(new DataParameterGroup("Sharpen", "Sharpen", "", true));
            Properties.Add(new DataParameterBoolean("Enable sharpen correction", "useSharpen", false, true, "Sharpen"));
            // Sharpen and Blurring both have "Directions", "Quality" and "Size" labels. Their
            // names differ by prefix, and SetMaterialProperty maps each prefix to its own filter
            // material.
            Properties.Add(new DataParameterFloat("Directions", "SharpenDirections", 1f, 50f, 5f, true, true, "Sharpen"));
            Properties.Add(new DataParameterFloat("Quality", "SharpenQuality", 1f, 50f, 50f, true, true, "Sharpen"));
            Properties.Add(new DataParameterFloat("Size", "SharpenSize", 0f, 3f, 1.01f, true, true, "Sharpen"));
            Properties.Add(new DataParameterFloat("Strength", "SharpenStrength", 0f, 10f, 1f, true, true, "Sharpen"));

            #endregion

            #region Blurring

            Properties.Add(new DataParameterGroup("Blurring", "Blurring", "", true));
            Properties.Add(new DataParameterBoolean("Enable blurring", "useBlurring", false, true, "Blurring"));
            // Blurring directions may be 0, while sharpen directions start at 1.
            Properties.Add(new DataParameterFloat("Directions", "BlurringDirections", 0f, 50f, 16f, true, true, "Blurring"));
            Properties.Add(new DataParameterFloat("Quality", "BlurringQuality", 1f, 50f, 8f, true, true, "Blurring"));
            Properties.Add(new DataParameterFloat("Size", "BlurringSize", 0f, 30f, 1f, true, true, "Blurring"));

			#endregion
			#endregion

			#endregion
		}

		public override string GetAssetPath()
        {
            return AssetPath;

        }
        /// <summary>
        /// Does nothing when given null. Otherwise it dispatches on property.Name, so the case
        /// strings must match the names registered in Initialize exactly. Filter cases cast with
        /// "as". A parameter of another type under one of those names gives null, and reading Value
        /// then throws NullReferenceException.
        /// </summary>
        public override void SetMaterialProperty(DataParameter property)
        {

            if (property != null)
            {

                switch (property.Name)
                {

                    // Renames on the way out: "ColorCorrectionMidpoint" becomes the filter
                    // shader's "_Midpoint". A value of 0.5 is sent as SetFloat("_Midpoint", 0.5)
                    // on the colour-correction material.
                    case "ColorCorrectionMidpoint": if (FilterMaterialColorCorrection != null) FilterMaterialColorCorrection.SetFloat("_Midpoint", (property as DataParameterFloat).Value); break;
                    case "ColorCorrectionContrast": if (FilterMaterialColorCorrection != null) FilterMaterialColorCorrection.SetFloat("_Contrast", (property as DataParameterFloat).Value); break;
                    case "ColorCorrectionSaturation": if (FilterMaterialColorCorrection != null) FilterMaterialColorCorrection.SetFloat("_Saturation", (property as DataParameterFloat).Value); break;
                    case "ColorCorrectionShadows": if (FilterMaterialColorCorrection != null) FilterMaterialColorCorrection.SetFloat("_Shadows", (property as DataParameterFloat).Value); break;
                    // The filter shader property is written as "_Highligts". Matching the filter
                    // shader relies on this exact string.
                    case "ColorCorrectionHighlights": if (FilterMaterialColorCorrection != null) FilterMaterialColorCorrection.SetFloat("_Highligts", (property as DataParameterFloat).Value); break;
                    case "ColorCorrectionLuminanceBased": if (FilterMaterialColorCorrection != null) FilterMaterialColorCorrection.SetFloat("_LuminanceBased", (property as DataParameterFloat).Value); break;

                    case "SharpenDirections": if (FilterMaterialSharpen != null) FilterMaterialSharpen.SetFloat("_Directions", (property as DataParameterFloat).Value); break;
                    case "SharpenQuality": if (FilterMaterialSharpen != null) FilterMaterialSharpen.SetFloat("_Quality", (property as DataParameterFloat).Value); break;
                    case "SharpenSize": if (FilterMaterialSharpen != null) FilterMaterialSharpen.SetFloat("_Size", (property as DataParameterFloat).Value); break;
                    case "SharpenStrength": if (FilterMaterialSharpen != null) FilterMaterialSharpen.SetFloat("_Strength", (property as DataParameterFloat).Value); break;

                    case "BlurringDirections": if (FilterMaterialBlurring != null) FilterMaterialBlurring.SetFloat("_Directions", (property as DataParameterFloat).Value); break;
                    case "BlurringQuality": if (FilterMaterialBlurring != null) FilterMaterialBlurring.SetFloat("_Quality", (property as DataParameterFloat).Value); break;
                    case "BlurringSize": if (FilterMaterialBlurring != null) FilterMaterialBlurring.SetFloat("_Size", (property as DataParameterFloat).Value); break;

                    // Only caches the value in the field. This case does not reach base, so the
                    // pivot is not pushed to the main material from here.
                    case "pivotOffset": PivotOffset = (property as DataParameterVector2).Value; break;
                    // These three cases only read the stored flag through a getter and discard the
                    // result. None of them reaches base.SetMaterialProperty.
                    case "_ExtrenalMatte": GetExmatte(); break;
                    case "_InvertMatte": GetExmatteInvert(); break;
                      case "_Deepbrain_Video": GetDeepbrainVideo(); break;
                     // Every name not listed above, including the three enable flags, goes to the
                     // base class.
                     default: base.SetMaterialProperty(property); break;

                }

            }
        }

        /// <summary>
        /// Re-sends all six colour-correction values from the stored parameters. Call it after
        /// assigning FilterMaterialColorCorrection, because edits made while it was null were never
        /// applied. If GetProperty yields null for a name, SetMaterialProperty's null check skips
        /// it.
        /// </summary>
        public void UpdateFilterMaterialColorCorrection()
        {
            SetMaterialProperty(GetProperty("ColorCorrectionMidpoint"));
            SetMaterialProperty(GetProperty("ColorCorrectionContrast"));
            SetMaterialProperty(GetProperty("ColorCorrectionSaturation"));
            SetMaterialProperty(GetProperty("ColorCorrectionShadows"));
            SetMaterialProperty(GetProperty("ColorCorrectionHighlights"));
            SetMaterialProperty(GetProperty("ColorCorrectionLuminanceBased"));
        }
        /// <summary>
        /// Same pattern for the four sharpen values. It has an effect only once
        /// FilterMaterialSharpen is set.
        /// </summary>
        public void UpdateFilterMaterialSharpen()
        {
            SetMaterialProperty(GetProperty("SharpenDirections"));
            SetMaterialProperty(GetProperty("SharpenQuality"));
            SetMaterialProperty(GetProperty("SharpenSize"));
            SetMaterialProperty(GetProperty("SharpenStrength"));
        }

        /// <summary>
        /// Same pattern for the three blurring values. It has an effect only once
        /// FilterMaterialBlurring is set.
        /// </summary>
        public void UpdateFilterMaterialBlurring()
        {
            SetMaterialProperty(GetProperty("BlurringDirections"));
            SetMaterialProperty(GetProperty("BlurringQuality"));
            SetMaterialProperty(GetProperty("BlurringSize"));
        }


        #region GetProperty bool external matte


        /// <summary>
        /// Returns the parameter object itself, so callers can change or observe it. The "as" cast
        /// yields null if the entry has another type.
        /// </summary>
        public DataParameterBoolean GetPropertyDeepBriainvideo()
        {
            return GetProperty("_Deepbrain_Video") as DataParameterBoolean;
        }
        /// <summary>
        /// Reads Value straight off the cast. If the lookup yields null or a non-boolean, this
        /// throws NullReferenceException; the other value getters below behave the same way.
        /// </summary>
        public bool GetDeepbrainVideo()
        {
            return (GetProperty("_Deepbrain_Video") as DataParameterBoolean).Value;
        }
    

        public bool GetExmatteInvert()
        {
            return (GetProperty("_InvertMatte") as DataParameterBoolean).Value;
        }

        public DataParameterBoolean GetPropertyExmatteInvert()
        {
            return GetProperty("_InvertMatte") as DataParameterBoolean;
        }

        /// <summary>
        /// Reads the "_ExtrenalMatte" flag using the spelling registered in Initialize.
        /// </summary>
        public bool GetExmatte()
        {

            return (GetProperty("_ExtrenalMatte") as DataParameterBoolean).Value;
        }

        public DataParameterBoolean GetPropertyExmatte()
        {
            return GetProperty("_ExtrenalMatte") as DataParameterBoolean;
        }
        #endregion

        #region Monitor settings
        /// <summary>
        /// Reads from Settings through GetSetting, not from Properties, matching where Initialize
        /// added "showMonitor".
        /// </summary>
        public bool GetShowMonitor()
        {
            return (GetSetting("showMonitor") as DataParameterBoolean).Value;

        }

        public DataParameterBoolean GetSettingShowMonitor()
        {
            return GetSetting("showMonitor") as DataParameterBoolean;
        }

        /// <summary>
        /// Returns the list index: 0 for "Input", 1 for "Output", with 1 as the default.
        /// </summary>
        public int GetMonitorSource()
        {
            return (GetSetting("monitorSource") as DataParameterList).Value;
        }

        public DataParameterList GetSettingMonitorSource()
        {
            return GetSetting("monitorSource") as DataParameterList;
        }

        public bool GetShowHistogram()
        {
            return (GetSetting("showHistogram") as DataParameterBoolean).Value;
        }

        public DataParameterBoolean GetSettingShowHistogram()
        {
            return GetSetting("showHistogram") as DataParameterBoolean;
        }
        #endregion
        #region rest
        /// <summary>
        /// Looks "_MainTex" up directly with List.Find. Find returns null when nothing matches, and
        /// the cast and assignment then throw NullReferenceException.
        /// </summary>
        public override void SetMainMap(Guid TextureId)
        {
            (Properties.Find(property => property.Name == "_MainTex") as DataParameterMap).Value = TextureId;
        }
        /// <summary>
        /// Uses the same direct Find on "_MainTex", so it shares SetMainMap's behaviour when no
        /// entry matches.
        /// </summary>
        public override Guid GetMainDataTextureId()
        {
            return (Properties.Find(property => property.Name == "_MainTex") as DataParameterMap).Value;
        }
        /// <summary>
        /// Returns the External Matte texture id stored under "_MatMap", with Guid.Empty meaning
        /// none.
        /// </summary>
        public override Guid GetMatDataTextureId()
        {
            return (Properties.Find(property => property.Name == "_MatMap") as DataParameterMap).Value;
        }

        /// <summary>
        /// Returns the literal key used by the "_MatMap" lookups, so callers can address the
        /// property without repeating the string.
        /// </summary>
        public override string GetMatMapName()
        {
            return "_MatMap";
        }

        public override string GetMainMapName()
        {
            return "_MainTex";
        }
        /// <summary>
        /// Builds a bare DataParameterMap carrying only the name and id and hands it to
        /// SetProperty. How it merges with the registered "_InputTexture" entry is decided there.
        /// </summary>
        public void SetInputMap(Guid inputMapId)
        {
            DataParameterMap property = new DataParameterMap("_InputTexture", inputMapId);
            SetProperty(property);
        }        

        /// <summary>
        /// Same approach for the External Matte map under "_MatMap".
        /// </summary>
        public void SetMatMap(Guid matMapId)
        {
            DataParameterMap property = new DataParameterMap("_MatMap", matMapId);
            SetProperty(property);
        }

        /// <summary>
        /// Depends on GetPropertyGenerateNormalMap not returning null, otherwise reading Value
        /// throws.
        /// </summary>
        public bool GetGenerateNormalMap()
        {
            return GetPropertyGenerateNormalMap().Value;
        }

        public DataParameterBoolean GetPropertyGenerateNormalMap()
        {
            return GetProperty("generateNormalMap") as DataParameterBoolean;
        }

        public bool GetUseMaskCleanup()
        {
            return GetPropertyUseMaskCleanup().Value;
        }

        public DataParameterBoolean GetPropertyUseMaskCleanup()
        {
            return GetProperty("useMaskCleanup") as DataParameterBoolean;
        }

        public bool GetUseColorCorrection()
        {
            return GetPropertyUseColorCorrection().Value;
        }

        public DataParameterBoolean GetPropertyUseColorCorrection()
        {
            return GetProperty("useColorCorrection") as DataParameterBoolean;
        }

        public bool GetUseSharpen()
        {
            return GetPropertyUseSharpen().Value;
        }

        public DataParameterBoolean GetPropertyUseSharpen()
        {
            return GetProperty("useSharpen") as DataParameterBoolean;
        }
        
        public bool GetUseBlurring()
        {
            return GetPropertyUseBlurring().Value;
        }

        public DataParameterBoolean GetPropertyUseBlurring()
        {
            return GetProperty("useBlurring") as DataParameterBoolean;
        }
        
        public Guid GetInputTexture()
        {
            return GetPropertyInputTexture().Value;
        }
        /// <summary>
        /// Despite its name, this returns the "_MatMap" (External Matte) id, not the
        /// "_garbageMatte" matte key source.
        /// </summary>
        public Guid GetMateKeyerTexture()
        {
            return GetPropertyMateKeyer().Value;
        }

        public DataParameterMap GetPropertyInputTexture()
        {
            return GetProperty("_InputTexture") as DataParameterMap;
        }
        public DataParameterMap GetPropertyMateKeyer()
        {
            return GetProperty("_MatMap") as DataParameterMap;
        }
        /// <summary>
        /// Reads the stored parameter, which can differ from the PivotOffset field until
        /// SetMaterialProperty has handled "pivotOffset".
        /// </summary>
        public Vector2 GetPivotOffset()
        {
            return GetPropertyPivotOffset().Value;
        }
        public DataParameterVector2 GetPropertyPivotOffset()
        {
            return GetProperty("pivotOffset") as DataParameterVector2;
        }

        /// <summary>
        /// Returns the raw list index: 0 for no rotation, 1 for clockwise, 2 for counterclockwise.
        /// </summary>
        public int GetPortraitMode()
        {
            return GetPropertyPortraitMode().Value;
        }
        public DataParameterList GetPropertyPortraitMode()
        {
            return GetProperty("portraitMode") as DataParameterList;
        }
        public DataParameterBoolean GetPropertyScreenSpaceProjection()
        {
            return GetProperty("_ScreenSpaceProjection") as DataParameterBoolean;
        }
        /// <summary>
        /// Does its own lookup and cast instead of calling GetPropertyScreenSpaceProjection. The
        /// result is the same, and it throws if the entry is missing or not boolean.
        /// </summary>
        public bool GetScreenSpaceProjection()
        {
            return (GetProperty("_ScreenSpaceProjection") as DataParameterBoolean).Value;
        }
        /// <summary>
        /// Reads a boolean named "reflection" through GetPropertyReflection and throws
        /// NullReferenceException if that lookup yields null.
        /// </summary>
        public bool GetReflection()
        {
            return GetPropertyReflection().Value;
        }
        public DataParameterBoolean GetPropertyReflection()
        {
            return GetProperty("reflection") as DataParameterBoolean;
        }
        #endregion
    }
}
