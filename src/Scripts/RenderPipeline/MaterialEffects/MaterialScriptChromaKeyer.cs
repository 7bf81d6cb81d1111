/*
 * Keys a live video texture onto a plane that can turn to face a mixer camera, and can also key an
 * optional external matte texture. Initialize binds the plane's data object and its chroma-keyer
 * material data, then subscribes to their change events. UpdateDataMaterialChromaKeyer rebuilds
 * the ordered filter chain and starts a coroutine that waits for the keyer material. That
 * coroutine sets the initialized flag, and Update and LateUpdate do nothing until it is set. Each
 * frame, Update copies the shading parameters and positions and turns the plane. LateUpdate
 * ping-pongs each source texture through the keyer material and the filter chain, and can also
 * build a normal map, fill a monitor texture and save a capture.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;

/// <summary>
/// Drives one camera-facing plane. Its GameObject must carry a SelectableObject with at least two
/// components that have renderers, and a child whose own first child is the plane mesh.
/// </summary>
public class MaterialScriptChromaKeyer : Manager
{

    #region Private Fields
    /// <summary>
    /// Identifies the data object in ManagerObjects. UpdateFacingTarget and Close look it up again
    /// by this id instead of using the cached property.
    /// </summary>
    private Guid dataObjectId;

    /// <summary>
    /// Data wrapper for the video being keyed. Its TextureChanged event is subscribed only while it
    /// is the current input, and the subscription moves whenever the input id changes.
    /// </summary>
    private DataTexture dataTextureInput;
    /// <summary>
    /// Data wrapper for the external matte texture. It is subscribed and swapped the same way as
    /// the input wrapper.
    /// </summary>
    private DataTexture dataTextureMateKeyer;

    /// <summary>
    /// Raw input texture taken from dataTextureInput. LateUpdate compares its size with
    /// renderTextureEffect to decide whether the buffers must be rebuilt.
    /// </summary>
    private Texture textureInput;
    private Texture textureMateMap;

    /// <summary>
    /// Keyer material read from DataMaterialChromaKeyer.Material once the coroutine sees it is
    /// non-null. UpdateMaterials and the first blit of every chain read their parameters from it.
    /// </summary>
    private Material materialChromaLiveRT;
    /// <summary>
    /// Per-instance material of the first selectable component's renderer. It receives the
    /// processed colour, the normal map and the matte.
    /// </summary>
    private Material materialTransparentPass;
    /// <summary>
    /// Per-instance material of the second selectable component's renderer. Initialize also assigns
    /// it to ReflectionMask, so ReflectionMask must be set before Initialize runs.
    /// </summary>
    private Material materialChromaAlphaMask;

    public Material unlitShader;
    public Material litShader;
    [SerializeField]
    private Material materialHistogram;
    [SerializeField]
    private Material materialCleanup;
    [SerializeField]
    private Material materialGaussianBlur;
    [SerializeField]
    private Material materialDepthToNormalMat;

    /// <summary>
    /// Scratch target for the filter ping-pong, at the input texture's size. Both the colour chain
    /// and the matte chain write into it.
    /// </summary>
    private RenderTexture renderTextureFilter;
    /// <summary>
    /// Normal map at a quarter of renderTextureEffect's size. GenerateNormalMap creates it on
    /// demand, and it is destroyed whenever normal map generation is off.
    /// </summary>
    private RenderTexture renderTextureNormalMap;
    /// <summary>
    /// Final keyed and filtered colour. It is bound as _MainTex and as the base and emissive maps.
    /// </summary>
    private RenderTexture renderTextureEffect;
    /// <summary>
    /// Final processed matte, sized to the matte texture by InitializeMatBuffers.
    /// </summary>
    private RenderTexture renderTextureMatMap;
    #endregion Private Fields


    #region Public Properties

    public DataObjectMeshCameraFacingPlane dataObjectMeshCameraFacingPlane { get; private set; }
    public DataMaterialChromaKeyer DataMaterialChromaKeyer { get; private set; }
    public GameObject ReflectionMask { get; set; }

    #endregion Public Properties


    #region Private Fields

    private GameObject facingCameraTarget = null;
    /// <summary>
    /// Portrait mode: 1 rolls the plane -90 degrees about Z, 2 rolls it +90, and any other value
    /// leaves it unrolled.
    /// </summary>
    private int portraitMode = 0;

    private bool deepBrainVideoChange = false;
    private bool externalMatteInvert = false;
    private bool externalMatte = false;
    /// <summary>
    /// When true, LateUpdate writes a copy or a histogram into the keyer data's
    /// RenderTextureMonitor each frame.
    /// </summary>
    private bool showMonitor = false;
    /// <summary>
    /// Source for the monitor: 0 means the raw source texture, and any other value means the
    /// processed result.
    /// </summary>
    private int monitorSource = 0;
    private bool showHistogram = false;
    private bool generateNormalMap = false;

    /// <summary>
    /// Ordered chain of extra filter passes that LateUpdate runs after the keyer material. The
    /// toggle handlers append to its end, so the pass order follows the order in which the filters
    /// were switched on.
    /// </summary>
    [SerializeField]
    private List<Material> filterMaterials;

    private Transform pivot;
    private Transform plane;

    /// <summary>
    /// Stays false until WaitInitialization finishes, which keeps Update and LateUpdate from using
    /// the keyer material before it exists.
    /// </summary>
    private bool initialized = false;
    /// <summary>
    /// Material data waiting to replace DataMaterialChromaKeyer. UpdateDataMaterialChromaKeyer
    /// swaps it in and then clears it.
    /// </summary>
    private DataMaterialChromaKeyer nextDataMaterialChromaKeyer = null;
    #endregion Private Fields


    #region Public Methods

    /// <summary>
    /// Sets the instance up for one data object and one chroma-keyer material. Call it once before
    /// use, because Update and LateUpdate rely on the pivot, the plane and the materials it
    /// resolves.
    /// </summary>
    public void Initialize(Guid dataObjectId, Guid materialId)
    {
        this.FindManagers();
        this.dataObjectId = dataObjectId;

        // Replaces any list serialized in the inspector, so the chain holds only the filters
        // enabled by the material data.
        filterMaterials = new();

        // The cast gives null if the object is not a camera-facing plane, and the next line would
        // then throw.
        dataObjectMeshCameraFacingPlane = ManagerObjects.GetDataObject(dataObjectId) as DataObjectMeshCameraFacingPlane;
        dataObjectMeshCameraFacingPlane.NewDataMaterial += OnNewDataMaterial;
        dataObjectMeshCameraFacingPlane.GetSettingTargetMixerId().ValueChanged += OnMixerIdFacingTargetValueChanged;

        SelectableObject selectableObject = gameObject.GetComponent<SelectableObject>();
        // Renderer.material gives each renderer its own material instance, so the parameter writes
        // below affect only this plane.
        materialTransparentPass = selectableObject.Components[0].GetComponent<Renderer>().material;
        materialChromaAlphaMask = selectableObject.Components[1].GetComponent<Renderer>().material;

        // The hierarchy is fixed by child index: child 0 is the pivot that Update resets, and its
        // child 0 is the plane that Update offsets and rolls.
        pivot = transform.GetChild(0);
        plane = pivot.GetChild(0);

        materialHistogram = new Material(Shader.Find("HistogramShader"));
        materialHistogram.SetFloat("_128", 128);
        materialHistogram.SetFloat("_Contrast", 0.001f);
        materialHistogram.SetFloat("_Float1", 0.001f);

        materialDepthToNormalMat = new Material(Shader.Find("Hidden/DepthToNormal"));
        materialDepthToNormalMat.SetFloat("_strength", 1);

        // With no pending material, the call below rebuilds the chain and subscriptions around
        // this material in place.
        DataMaterialChromaKeyer = ManagerMaterials.GetDataMaterial(materialId) as DataMaterialChromaKeyer;
        ReflectionMask.GetComponent<Renderer>().material = materialChromaAlphaMask;
        UpdateDataMaterialChromaKeyer();
    }

    /// <summary>
    /// Runs as a coroutine because the keyer data may not yet have its Material. It waits for that
    /// material, then rebinds both texture wrappers and sets the initialized flag.
    /// </summary>
    private IEnumerator WaitInitialization()
    {
        yield return new WaitUntil(() => DataMaterialChromaKeyer.Material != null);
        materialChromaLiveRT = DataMaterialChromaKeyer.Material;
        // Removes the old handlers before looking up new wrappers, so a wrapper that stays the
        // same does not end up subscribed twice.
        if (dataTextureInput != null)
        {
            dataTextureInput.TextureChanged -= OnTextureChanged;
        }
        if (dataTextureMateKeyer != null)
        {
            dataTextureMateKeyer.TextureChanged -= OnMattKeyerTextureChanged;
        }
        Guid textureInputId = DataMaterialChromaKeyer.GetInputTexture();
        dataTextureInput = ManagerTextures.GetDataTexture(textureInputId);

        Guid textureMateKeyerId = DataMaterialChromaKeyer.GetMateKeyerTexture();
        dataTextureMateKeyer = ManagerTextures.GetDataTexture(textureMateKeyerId);

        // A missing input id leaves the wrapper null with no subscription, and textureInput keeps
        // whatever it held before.
        if (dataTextureInput != null)
        {
            dataTextureInput.TextureChanged += OnTextureChanged;
            UpdateTextureInput();
        }
        if (dataTextureMateKeyer != null)
        {
            dataTextureMateKeyer.TextureChanged += OnMattKeyerTextureChanged;
            UpdateTexturedMateKeye();
        }
        initialized = true;
    }

    #endregion Public Methods


    #region Private Methods

    /// <summary>
    /// Fires when the data object receives a new material. The new data is stored as pending, and
    /// the rebuild swaps it in after detaching from the old one.
    /// </summary>
    private void OnNewDataMaterial(object obj, (int submeshIndex, Guid dataMaterialId) eventArgs)
    {
        nextDataMaterialChromaKeyer = ManagerMaterials.GetDataMaterial(eventArgs.dataMaterialId) as DataMaterialChromaKeyer;
        UpdateDataMaterialChromaKeyer();
    }

    private void OnMixerIdFacingTargetValueChanged(object obj, EventArgs args)
    {
        UpdateFacingTarget();
    }

    private void OnDeepBrainVideoChange(object obj, EventArgs args)
    {
        deepBrainVideoChange = DataMaterialChromaKeyer.GetDeepbrainVideo();
    }

    private void OnExtenallMatteInvertChange(object obj, EventArgs args)
    {
        externalMatteInvert = DataMaterialChromaKeyer.GetExmatteInvert();
    }

    private void OnExtenallMatteChange(object obj, EventArgs args)
    {
        externalMatte = DataMaterialChromaKeyer.GetExmatte();
    }

    private void OnShowMonitorValueChanged(object obj, EventArgs args)
    {
        showMonitor = DataMaterialChromaKeyer.GetShowMonitor();
    }

    private void OnMonitorSourceValueChanged(object obj, EventArgs args)
    {
        monitorSource = DataMaterialChromaKeyer.GetMonitorSource();
    }

    private void OnShowHistogramValueChanged(object obj, EventArgs args)
    {
        showHistogram = DataMaterialChromaKeyer.GetShowHistogram();
    }

    private void OnGenerateNormalMapValueChanged(object obj, EventArgs args)
    {
        generateNormalMap = DataMaterialChromaKeyer.GetGenerateNormalMap();
    }

    /// <summary>
    /// Keeps the cleanup pass in the chain exactly as often as the flag asks: once when the flag is
    /// on and not at all when it is off. The index check stops a repeated event from adding it
    /// twice.
    /// </summary>
    private void OnEnableMaskCleanupMapValueChanged(object obj, EventArgs args)
    {
        int materialIndex = filterMaterials.FindIndex(filterMaterial => {
            return filterMaterial == materialCleanup;
        });

        if(DataMaterialChromaKeyer.GetUseMaskCleanup())
        {
            if (materialIndex < 0)
            {
                filterMaterials.Add(materialCleanup);
            }
        }
        else
        {
            if (materialIndex >= 0)
            {
                filterMaterials.RemoveAt(materialIndex);
            }
        }
    }

    /// <summary>
    /// Adds the colour correction pass at the end of the chain and refreshes its parameters only
    /// when it is newly added. It removes the pass when the flag is turned off.
    /// </summary>
    private void OnEnableColorCorrectionValueChanged(object obj, EventArgs args)
    {
        int materialIndex = filterMaterials.FindIndex(filterMaterial => {
            return filterMaterial == DataMaterialChromaKeyer.FilterMaterialColorCorrection;
        });

        if (DataMaterialChromaKeyer.GetUseColorCorrection())
        {
            if (materialIndex < 0)
            {
                filterMaterials.Add(DataMaterialChromaKeyer.FilterMaterialColorCorrection);
                DataMaterialChromaKeyer.UpdateFilterMaterialColorCorrection();
            }
        }
        else
        {
            if (materialIndex >= 0)
            {
                filterMaterials.RemoveAt(materialIndex);
            }
        }
    }

    /// <summary>
    /// Same add-once and remove pattern as colour correction, for the sharpen pass.
    /// </summary>
    private void OnEnableSharpenValueChanged(object obj, EventArgs args)
    {
        int materialIndex = filterMaterials.FindIndex(filterMaterial => {
            return filterMaterial == DataMaterialChromaKeyer.FilterMaterialSharpen;
        });

        if (DataMaterialChromaKeyer.GetUseSharpen())
        {
            if (materialIndex < 0)
            {
                filterMaterials.Add(DataMaterialChromaKeyer.FilterMaterialSharpen);
                DataMaterialChromaKeyer.UpdateFilterMaterialSharpen();
            }
        }
        else
        {
            if (materialIndex >= 0)
            {
                filterMaterials.RemoveAt(materialIndex);
            }
        }
    }

    /// <summary>
    /// Same add-once and remove pattern, for the blurring pass. Enabling the three passes in the
    /// order blur, sharpen and then colour gives that pass order.
    /// </summary>
    private void OnEnableBlurringValueChanged(object obj, EventArgs args)
    {
        int materialIndex = filterMaterials.FindIndex(filterMaterial => {
            return filterMaterial == DataMaterialChromaKeyer.FilterMaterialBlurring;
        });

        if (DataMaterialChromaKeyer.GetUseBlurring())
        {
            if (materialIndex < 0)
            {
                filterMaterials.Add(DataMaterialChromaKeyer.FilterMaterialBlurring);
                DataMaterialChromaKeyer.UpdateFilterMaterialBlurring();
            }
        }
        else
        {
            if (materialIndex >= 0)
            {
                filterMaterials.RemoveAt(materialIndex);
            }
        }
    }

    private void OnTextureChanged(object obj, EventArgs args)
    {
        UpdateTextureInput();
    }

    private void OnMattKeyerTextureChanged(object obj, EventArgs args)
    {
        UpdateTexturedMateKeye();
    }

    private void OnPortraitModeValueChanged(object obj, EventArgs args)
    {
        UpdatePortraitMode();
    }

    /// <summary>
    /// Runs when the material's input-texture id changes. It moves the TextureChanged subscription
    /// to the new wrapper and reallocates the buffers for the new texture.
    /// </summary>
    private void OnInputTextureValueChanged(object obj, EventArgs args)
    {

        if(dataTextureInput != null)
        {
            dataTextureInput.TextureChanged -= OnTextureChanged;
        }

        Guid textureInputId = DataMaterialChromaKeyer.GetInputTexture();
        dataTextureInput = ManagerTextures.GetDataTexture(textureInputId);

        if (dataTextureInput != null)
        {
            dataTextureInput.TextureChanged += OnTextureChanged;
            UpdateTextureInput();
        }
    }

    /// <summary>
    /// Matte counterpart of OnInputTextureValueChanged. It moves the subscription and resizes
    /// renderTextureMatMap.
    /// </summary>
    private void OnMateKeyerTextureValueChanged(object obj, EventArgs args)
    {
        if (dataTextureMateKeyer != null)
        {
            dataTextureMateKeyer.TextureChanged -= OnMattKeyerTextureChanged;
        }
        Guid textureMateKeyerId = DataMaterialChromaKeyer.GetMateKeyerTexture();
        dataTextureMateKeyer = ManagerTextures.GetDataTexture(textureMateKeyerId);

        if (dataTextureMateKeyer != null)
        {
            dataTextureMateKeyer.TextureChanged += OnMattKeyerTextureChanged;
            UpdateTexturedMateKeye();
        }
    }

    /// <summary>
    /// Rebuilds everything that depends on the current material data. It detaches from the old data
    /// and destroys its filter materials, swaps in any pending data, then creates new filter
    /// materials, a new chain, new subscriptions and a new wait coroutine.
    /// </summary>
    private void UpdateDataMaterialChromaKeyer()
    {

        if(DataMaterialChromaKeyer != null)
        {
            DataMaterialChromaKeyer.GetPropertyExmatte().ValueChanged -= OnExtenallMatteChange;
            DataMaterialChromaKeyer.GetSettingShowMonitor().ValueChanged -= OnShowMonitorValueChanged;
            DataMaterialChromaKeyer.GetSettingMonitorSource().ValueChanged -= OnMonitorSourceValueChanged;
            DataMaterialChromaKeyer.GetSettingShowHistogram().ValueChanged -= OnShowHistogramValueChanged;
            DataMaterialChromaKeyer.GetPropertyInputTexture().ValueChanged -= OnInputTextureValueChanged;
            DataMaterialChromaKeyer.GetPropertyMateKeyer().ValueChanged -= OnMateKeyerTextureValueChanged;
            DataMaterialChromaKeyer.GetPropertyGenerateNormalMap().ValueChanged -= OnGenerateNormalMapValueChanged;
            DataMaterialChromaKeyer.GetPropertyUseMaskCleanup().ValueChanged -= OnEnableMaskCleanupMapValueChanged;
            DataMaterialChromaKeyer.GetPropertyUseColorCorrection().ValueChanged -= OnEnableColorCorrectionValueChanged;
            DataMaterialChromaKeyer.GetPropertyUseSharpen().ValueChanged -= OnEnableSharpenValueChanged;
            DataMaterialChromaKeyer.GetPropertyUseBlurring().ValueChanged -= OnEnableBlurringValueChanged;
            DataMaterialChromaKeyer.GetPropertyPortraitMode().ValueChanged -= OnPortraitModeValueChanged;

            // The filter materials are recreated just below, so the old ones are destroyed and the
            // chain is emptied to avoid keeping references to destroyed materials.
            Destroy(materialCleanup);
            Destroy(DataMaterialChromaKeyer.FilterMaterialColorCorrection);
            Destroy(DataMaterialChromaKeyer.FilterMaterialSharpen);
            Destroy(DataMaterialChromaKeyer.FilterMaterialBlurring);
            filterMaterials.Clear();
        }
        if (nextDataMaterialChromaKeyer != null)
        {
            DataMaterialChromaKeyer = nextDataMaterialChromaKeyer;
            nextDataMaterialChromaKeyer = null;
        }
        // Small placeholder monitor target. InitializeBuffers replaces it with a 1024 by 1024 one
        // once an input texture exists.
        DataMaterialChromaKeyer.RenderTextureMonitor = new RenderTexture(256, 64, 32, RenderTextureFormat.ARGB32);
        showMonitor = DataMaterialChromaKeyer.GetShowMonitor();
        monitorSource = DataMaterialChromaKeyer.GetMonitorSource();
        showHistogram = DataMaterialChromaKeyer.GetShowHistogram();
        generateNormalMap = DataMaterialChromaKeyer.GetGenerateNormalMap();

        materialCleanup = new Material(Shader.Find("CleanupProcess"));
        DataMaterialChromaKeyer.FilterMaterialColorCorrection = new Material(Shader.Find("ColorCorrection"));
        DataMaterialChromaKeyer.FilterMaterialSharpen = new Material(Shader.Find("Sharpen"));
        DataMaterialChromaKeyer.FilterMaterialBlurring = new Material(Shader.Find("Blurring"));

        externalMatte = DataMaterialChromaKeyer.GetExmatte();

        // The initial chain order is fixed here: cleanup, colour correction, sharpen, blurring.
        // Only the enabled passes are added.
        if (DataMaterialChromaKeyer.GetUseMaskCleanup())
        {
            filterMaterials.Add(materialCleanup);
        }
        if (DataMaterialChromaKeyer.GetUseColorCorrection())
        {
            filterMaterials.Add(DataMaterialChromaKeyer.FilterMaterialColorCorrection);
            DataMaterialChromaKeyer.UpdateFilterMaterialColorCorrection();
        }
        if (DataMaterialChromaKeyer.GetUseSharpen())
        {
            filterMaterials.Add(DataMaterialChromaKeyer.FilterMaterialSharpen);
            DataMaterialChromaKeyer.UpdateFilterMaterialSharpen();
        }
        if (DataMaterialChromaKeyer.GetUseBlurring())
        {
            filterMaterials.Add(DataMaterialChromaKeyer.FilterMaterialBlurring);
            DataMaterialChromaKeyer.UpdateFilterMaterialBlurring();
        }

        DataMaterialChromaKeyer.GetPropertyExmatte().ValueChanged -= OnExtenallMatteChange;
        DataMaterialChromaKeyer.GetSettingShowMonitor().ValueChanged += OnShowMonitorValueChanged;
        DataMaterialChromaKeyer.GetSettingMonitorSource().ValueChanged += OnMonitorSourceValueChanged;
        DataMaterialChromaKeyer.GetSettingShowHistogram().ValueChanged += OnShowHistogramValueChanged;
        DataMaterialChromaKeyer.GetPropertyInputTexture().ValueChanged += OnInputTextureValueChanged;
        DataMaterialChromaKeyer.GetPropertyMateKeyer().ValueChanged += OnMateKeyerTextureValueChanged;
        DataMaterialChromaKeyer.GetPropertyGenerateNormalMap().ValueChanged += OnGenerateNormalMapValueChanged;
        DataMaterialChromaKeyer.GetPropertyUseMaskCleanup().ValueChanged += OnEnableMaskCleanupMapValueChanged;
        DataMaterialChromaKeyer.GetPropertyUseColorCorrection().ValueChanged += OnEnableColorCorrectionValueChanged;
        DataMaterialChromaKeyer.GetPropertyUseSharpen().ValueChanged += OnEnableSharpenValueChanged;
        DataMaterialChromaKeyer.GetPropertyUseBlurring().ValueChanged += OnEnableBlurringValueChanged;

        DataMaterialChromaKeyer.GetPropertyPortraitMode().ValueChanged += OnPortraitModeValueChanged;

        UpdateFacingTarget();
        UpdatePortraitMode();
        // Stops any WaitInitialization still waiting on the previous material, so only one
        // coroutine rebinds the textures and sets the flag.
        StopAllCoroutines();
        StartCoroutine(WaitInitialization());
    }

    /// <summary>
    /// Resolves the mixer named by the data object's target setting. Its camera's GameObject
    /// becomes the facing target, and a missing mixer or camera clears the target.
    /// </summary>
    private void UpdateFacingTarget()
    {
        DataObjectMeshCameraFacingPlane dataObject = ManagerObjects.GetDataObject(dataObjectId) as DataObjectMeshCameraFacingPlane;
        DataMixer dataMixer = ManagerMixers.GetDataMixer(dataObject.GetTargetMixerId());

        if (dataMixer != null)
        {
            if (dataMixer.Camera != null)
            {
                facingCameraTarget = dataMixer.Camera.gameObject;
            }
            else
            {
                facingCameraTarget = null;
            }
        }
        else
        {
            facingCameraTarget = null;
        }
    }


    /// <summary>
    /// Caches the wrapper's current texture and reallocates the buffers to its size. This method
    /// needs dataTextureInput to be non-null, which both callers check.
    /// </summary>
    private void UpdateTextureInput()
    {
        textureInput = dataTextureInput.Texture;
        InitializeBuffers();
    }

    private void UpdateTexturedMateKeye()
    {
        textureMateMap = dataTextureMateKeyer.Texture;
        InitializeMatBuffers();
    }

    /// <summary>
    /// Reads the portrait setting and asks the data object to refresh its properties. Update
    /// applies the roll on the next frame.
    /// </summary>
    private void UpdatePortraitMode()
    {
        portraitMode = DataMaterialChromaKeyer.GetPortraitMode();
        dataObjectMeshCameraFacingPlane.UpdateObjectProperties();
    }


    /// <summary>
    /// Pushes the matte texture and the three matte flags, as 0 or 1 floats, into the alpha-mask
    /// material.
    /// </summary>
    private void UpdateMattMaterials()
    {
        materialChromaAlphaMask.SetTexture("_MatMap", renderTextureMatMap);
        materialChromaAlphaMask.SetFloat("_ExtrenalMatte", DataMaterialChromaKeyer.GetPropertyExmatte().Value ? 1 : 0);
        materialChromaAlphaMask.SetFloat("_InvertMatte", DataMaterialChromaKeyer.GetPropertyExmatteInvert().Value ? 1 : 0);
        materialChromaAlphaMask.SetFloat("_Deepbrain_Video", DataMaterialChromaKeyer.GetPropertyDeepBriainvideo().Value ? 1 : 0);
    }

    /// <summary>
    /// Copies the keyer material's shading values into both display materials each frame. It does
    /// nothing until the coroutine has cached the keyer material.
    /// </summary>
    private void UpdateMaterials()
    {
        if(materialChromaLiveRT != null && materialTransparentPass != null)
        {
            materialTransparentPass.SetFloat("_Deepbrain_Video", DataMaterialChromaKeyer.GetPropertyDeepBriainvideo().Value ? 1 : 0);
            materialTransparentPass.SetFloat("_ExtrenalMatte", DataMaterialChromaKeyer.GetPropertyExmatte().Value ? 1 : 0);
            materialTransparentPass.SetFloat("_InvertMatte", DataMaterialChromaKeyer.GetPropertyExmatteInvert().Value ? 1 : 0);

            materialTransparentPass.SetTexture("_BaseColorMap", renderTextureEffect);
            materialTransparentPass.SetTexture("_EmissiveColorMap", renderTextureEffect);
            materialTransparentPass.SetTexture("_NormalMap", renderTextureNormalMap);
            materialTransparentPass.SetTexture("_MatMap", renderTextureMatMap);
            materialTransparentPass.SetColor("_BaseColor", materialChromaLiveRT.GetColor("_BaseColor"));
            // Emissive colour is scaled by 24 before it reaches both display materials. For
            // example, an emissive of 0.5 becomes 12.
            materialTransparentPass.SetColor("_EmissiveColor", materialChromaLiveRT.GetColor("_EmissiveColor") * 24f);
            materialTransparentPass.SetFloat("_Smoothness", materialChromaLiveRT.GetFloat("_Smoothness"));
            materialTransparentPass.SetFloat("_Metallic", materialChromaLiveRT.GetFloat("_Metallic"));
            materialTransparentPass.SetFloat("_NormalScale", materialChromaLiveRT.GetFloat("_NormalScale"));
            materialTransparentPass.SetFloat("_DespillLumaComposite", materialChromaLiveRT.GetFloat("_DespillLumaComposite"));
            materialTransparentPass.SetFloat("_DespillComposite", materialChromaLiveRT.GetFloat("_DespillComposite"));
            // The alpha cutoff comes from the y component of the keyer's _SoftTransition vector.
            materialTransparentPass.SetFloat("_AlphaCutoff", materialChromaLiveRT.GetVector("_SoftTransition").y);

            materialTransparentPass.SetFloat("_ScreenSpace", materialChromaLiveRT.GetFloat("_ScreenSpaceProjection"));

            materialTransparentPass.SetFloat("_EnableBlendModePreserveSpecularLighting", 0);

            materialChromaAlphaMask.SetTexture("_BaseColorMap", renderTextureEffect);
            materialChromaAlphaMask.SetTexture("_EmissiveColorMap", renderTextureEffect);
            materialChromaAlphaMask.SetTexture("_NormalMap", renderTextureNormalMap);
            materialChromaAlphaMask.SetColor("_BaseColor", materialChromaLiveRT.GetColor("_BaseColor"));
            materialChromaAlphaMask.SetColor("_EmissiveColor", materialChromaLiveRT.GetColor("_EmissiveColor") * 24f);
            materialChromaAlphaMask.SetFloat("_Smoothness", materialChromaLiveRT.GetFloat("_Smoothness"));
            materialChromaAlphaMask.SetFloat("_Metallic", materialChromaLiveRT.GetFloat("_Metallic"));
            materialChromaAlphaMask.SetFloat("_NormalScale", materialChromaLiveRT.GetFloat("_NormalScale"));
            materialChromaAlphaMask.SetFloat("_DespillLumaComposite", materialChromaLiveRT.GetFloat("_DespillLumaComposite"));
            materialChromaAlphaMask.SetFloat("_DespillComposite", materialChromaLiveRT.GetFloat("_DespillComposite"));
            materialChromaAlphaMask.SetFloat("_AlphaCutoff", materialChromaLiveRT.GetVector("_SoftTransition").y);

            materialChromaAlphaMask.SetFloat("_ScreenSpace", materialChromaLiveRT.GetFloat("_ScreenSpaceProjection"));

            materialChromaAlphaMask.SetFloat("_EnableBlendModePreserveSpecularLighting", 0);

            // The cleanup filter reads the current normal map and the keyer's cleanup and range
            // values, so it follows the keyer material's settings.
            if (materialCleanup != null)
            {
                materialCleanup.SetTexture("_normalMap", renderTextureNormalMap);
                materialCleanup.SetFloat("_Cleanup", materialChromaLiveRT.GetFloat("_Cleanup"));
                materialCleanup.SetFloat("_Range", materialChromaLiveRT.GetFloat("_Range"));
            }
        }
    }

    /// <summary>
    /// Reallocates the colour buffers only when an input texture exists. It releases and destroys
    /// the effect, filter, normal-map and monitor textures, then recreates the effect and filter at
    /// the input size with a new 1024 by 1024 monitor.
    /// </summary>
    private void InitializeBuffers()
    {
        if (textureInput != null)
        {
            if (renderTextureEffect)
            {
                renderTextureEffect.Release();
            }
            if (renderTextureFilter)
            {
                renderTextureFilter.Release();
            }
            if (renderTextureNormalMap)
            {
                renderTextureNormalMap.Release();
            }
            // The monitor belongs to the material data but is recreated here together with this
            // instance's buffers.
            if (DataMaterialChromaKeyer.RenderTextureMonitor)
            {
                DataMaterialChromaKeyer.RenderTextureMonitor.Release();
            }
            if (renderTextureEffect)
            {
                DestroyImmediate(renderTextureEffect);
            }
            if (renderTextureNormalMap)
            {
                DestroyImmediate(renderTextureNormalMap);
            }
            if (renderTextureFilter)
            {
                DestroyImmediate(renderTextureFilter);
            }
            if (DataMaterialChromaKeyer.RenderTextureMonitor)
            {
                DestroyImmediate(DataMaterialChromaKeyer.RenderTextureMonitor);
            }

            // The normal map is not recreated here. A destroyed Unity object compares equal to
            // null, so GenerateNormalMap rebuilds it at the new size.
            renderTextureEffect = new RenderTexture(textureInput.width, textureInput.height, 32, RenderTextureFormat.ARGB32);
            renderTextureFilter = new RenderTexture(textureInput.width, textureInput.height, 32, RenderTextureFormat.ARGB32);

            DataMaterialChromaKeyer.RenderTextureMonitor = new RenderTexture(1024, 1024, 32, RenderTextureFormat.ARGB32);
        }
    }

    /// <summary>
    /// Matte counterpart of InitializeBuffers. It rebuilds only renderTextureMatMap at the matte
    /// texture's size and rebinds it on the alpha-mask material.
    /// </summary>
    private void InitializeMatBuffers()
    {
        if (textureMateMap != null)
        {
            if (renderTextureMatMap)
            {
                renderTextureMatMap.Release();
            }
            if (renderTextureMatMap)
            {
                DestroyImmediate(renderTextureMatMap);
            }
            renderTextureMatMap = new RenderTexture(textureMateMap.width, textureMateMap.height, 32, RenderTextureFormat.ARGB32);
            UpdateMattMaterials();
        }
    }

    /// <summary>
    /// Builds a normal map from the keyed colour at quarter resolution. For example, an effect of
    /// 1920 by 1080 gives 480 by 270.
    /// </summary>
    private void GenerateNormalMap()
    {
        if (renderTextureNormalMap == null)
        {
            renderTextureNormalMap = new RenderTexture(renderTextureEffect.width / 4, renderTextureEffect.height / 4, 24, RenderTextureFormat.ARGB32);
        }
        if (materialGaussianBlur == null)
        {
            // The blur material is created once and kept hidden. Its pass 0 downsamples, and
            // passes 1 and 2 are applied as a pair.
            materialGaussianBlur = new Material(Shader.Find("Hidden/Gaussian Blur Filter Chroma")) { hideFlags = HideFlags.HideAndDontSave };
        }
        
        // The iteration count is the floor of the keyer's _iterations value. A value of 2.7 gives
        // 2 pairs, and 0 or a negative value gives none.
        int iterations = Mathf.FloorToInt(materialChromaLiveRT.GetFloat("_iterations"));
        RenderTexture renderTextureSource = RenderTexture.GetTemporary(renderTextureEffect.width / 4, renderTextureEffect.height / 4);
        RenderTexture renderTextureTemp = RenderTexture.GetTemporary(renderTextureEffect.width / 4, renderTextureEffect.height / 4);

        Graphics.Blit(renderTextureEffect, renderTextureSource, materialGaussianBlur, 0);

        for (int i = 0; i < iterations; i++)
        {
            // Each iteration goes source to temp and back again, so the blurred result always ends
            // in renderTextureSource.
            Graphics.Blit(renderTextureSource, renderTextureTemp, materialGaussianBlur, 1);
            Graphics.Blit(renderTextureTemp, renderTextureSource, materialGaussianBlur, 2);
        }

        materialDepthToNormalMat.SetFloat("_ColorInfluence", materialChromaLiveRT.GetFloat("_ColorInfluence"));

        Graphics.Blit(renderTextureSource, renderTextureNormalMap, materialDepthToNormalMat);

        // The temporaries come from Unity's pool and must be returned on every call, or the pool
        // grows each frame.
        RenderTexture.ReleaseTemporary(renderTextureSource);
        RenderTexture.ReleaseTemporary(renderTextureTemp);
    }

    /// <summary>
    /// Saves the given texture as a PNG in the project's imported-textures folder. It then
    /// registers the file as a bitmap texture if none exists, loads it, and points the material's
    /// _garbageMatte parameter at it.
    /// </summary>
    private void CaptureImage(Texture textureInput)
    {
        // The flag is cleared first, so each request captures once. When both textures exist, the
        // matte block in LateUpdate sees the flag already cleared and skips its own capture.
        DataMaterialChromaKeyer.Capture = false;
        DataParameterMap parameterMap = DataMaterialChromaKeyer.GetProperty("_garbageMatte") as DataParameterMap;
        var glbMatteGuid = parameterMap.Value;
        DataTextureBitmap dataTextureBitMap = ManagerTextures.GetDataTextureSource(DataMaterialChromaKeyer.Id) as DataTextureBitmap;

        string filePath = Path.Combine(ManagerProject.ProjectDirectory, ManagerProject.ImportedTexturesSubfolderName);
        string fileName = DataMaterialChromaKeyer.GetName() + ".png";

        // An earlier capture for this material is overwritten under its existing file name.
        // Otherwise the file is named after the material, for example Key1.png.
        if (dataTextureBitMap != null)
        {
            filePath = Path.Combine(filePath, dataTextureBitMap.GetFileName());
        }
        else
        {
            filePath = Path.Combine(filePath, fileName);
        }

        Texture2D texture2D = new Texture2D(textureInput.width, textureInput.height);
        RenderTexture renderTexture = new RenderTexture(textureInput.width, textureInput.height, 32);
        // Only a texture in CPU memory can be encoded to PNG, so the source is copied into a
        // render target and its pixels are read back into texture2D.
        Graphics.Blit(textureInput, renderTexture);

        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, textureInput.width, textureInput.height), 0, 0);
        texture2D.Apply();
        byte[] bytes = texture2D.EncodeToPNG();
        File.WriteAllBytes(filePath, bytes);

        if (dataTextureBitMap == null)
        {
            dataTextureBitMap = new DataTextureBitmap();
            dataTextureBitMap.Initialize();
            dataTextureBitMap.GetSettingName().Value = fileName;
            dataTextureBitMap.GetSettingFileName().Value = fileName;
            dataTextureBitMap.GetSettingSourceFilePath().Value = filePath;
            dataTextureBitMap.SourceId = DataMaterialChromaKeyer.Id;
            ManagerTextures.AddDataTexture(dataTextureBitMap);
        }

        ManagerTextures.LoadTexture(dataTextureBitMap, () =>
        {
        });
        // The parameter is set to the bitmap's id whether or not the bitmap was just created.
        parameterMap.Value = dataTextureBitMap.Id;
    }

    /// <summary>
    /// Tears the instance down. It stops the coroutine, removes every event handler, releases this
    /// instance's render textures and the shared monitor, and destroys the GameObject.
    /// </summary>
    public void Close()
    {
        initialized = false;
        StopAllCoroutines();

        DataObjectMeshCameraFacingPlane dataObjectMeshCameraFacingPlane = ManagerObjects.GetDataObject(dataObjectId) as DataObjectMeshCameraFacingPlane;
        if (dataObjectMeshCameraFacingPlane != null)
        {
            dataObjectMeshCameraFacingPlane.NewDataMaterial -= OnNewDataMaterial;
            dataObjectMeshCameraFacingPlane.GetSettingTargetMixerId().ValueChanged -= OnMixerIdFacingTargetValueChanged;
        }

        // Removing a handler that was never added does nothing in C#, so this list can safely
        // include more handlers than were subscribed.
        if (DataMaterialChromaKeyer != null)
        {
            DataMaterialChromaKeyer.GetPropertyDeepBriainvideo().ValueChanged -= OnDeepBrainVideoChange;
            DataMaterialChromaKeyer.GetPropertyExmatte().ValueChanged -= OnExtenallMatteChange;
            DataMaterialChromaKeyer.GetSettingShowMonitor().ValueChanged -= OnShowMonitorValueChanged;
            DataMaterialChromaKeyer.GetSettingMonitorSource().ValueChanged -= OnMonitorSourceValueChanged;
            DataMaterialChromaKeyer.GetSettingShowHistogram().ValueChanged -= OnShowHistogramValueChanged;
            DataMaterialChromaKeyer.GetPropertyInputTexture().ValueChanged -= OnInputTextureValueChanged;
            DataMaterialChromaKeyer.GetPropertyMateKeyer().ValueChanged -= OnMateKeyerTextureValueChanged;
            DataMaterialChromaKeyer.GetPropertyGenerateNormalMap().ValueChanged -= OnGenerateNormalMapValueChanged;
            DataMaterialChromaKeyer.GetPropertyUseMaskCleanup().ValueChanged -= OnEnableMaskCleanupMapValueChanged;
            DataMaterialChromaKeyer.GetPropertyUseColorCorrection().ValueChanged -= OnEnableColorCorrectionValueChanged;
            DataMaterialChromaKeyer.GetPropertyUseSharpen().ValueChanged -= OnEnableSharpenValueChanged;
            DataMaterialChromaKeyer.GetPropertyUseBlurring().ValueChanged -= OnEnableBlurringValueChanged;
            DataMaterialChromaKeyer.GetPropertyPortraitMode().ValueChanged -= OnPortraitModeValueChanged;

            if (DataMaterialChromaKeyer.RenderTextureMonitor)
            {
                DataMaterialChromaKeyer.RenderTextureMonitor.Release();
            }
            Destroy(DataMaterialChromaKeyer.RenderTextureMonitor);
        }

        if (dataTextureInput != null)
        {
            dataTextureInput.TextureChanged -= OnTextureChanged;
        }
        if (dataTextureMateKeyer != null)
        {
            dataTextureMateKeyer.TextureChanged -= OnMattKeyerTextureChanged;
        }

        if (renderTextureFilter != null)
        {
            renderTextureFilter.Release();
            Destroy(renderTextureFilter);
        }
        if (renderTextureNormalMap != null)
        {
            renderTextureNormalMap.Release();
            Destroy(renderTextureNormalMap);
        }
        if (renderTextureEffect != null)
        {
            renderTextureEffect.Release();
            Destroy(renderTextureEffect);
        }
        if (renderTextureMatMap != null)
        {
            renderTextureMatMap.Release();
            Destroy(renderTextureMatMap);
        }

        Destroy(gameObject);
    }
    #endregion Private Methods


    #region UnityMethods

    /// <summary>
    /// Each frame after initialization, this refreshes the material parameters, turns the instance
    /// toward the facing camera, and places and rolls the plane.
    /// </summary>
    void Update()
    {
        if (initialized)
        {
            if (textureInput != null)
            {
                UpdateMaterials();
                UpdateMattMaterials();
            }

            // With screen-space projection on, the transform is not turned toward any camera.
            if (DataMaterialChromaKeyer != null && !DataMaterialChromaKeyer.GetScreenSpaceProjection())
            {
                if (facingCameraTarget != null)
                {
                    Vector3 vectorDirection = facingCameraTarget.transform.position - transform.position;
                    // A direction shorter than 0.01 is skipped, because a near-zero look vector
                    // gives no usable rotation.
                    if (Vector3.Distance(facingCameraTarget.transform.position, transform.position) >= 0.01f)
                    {
                        Quaternion lookRotation = Quaternion.LookRotation(vectorDirection, Vector3.up);
                        // Only the yaw is kept, with 180 degrees added, so the instance stays
                        // upright and turns away from the camera.
                        transform.rotation = Quaternion.Euler(0.0f, lookRotation.eulerAngles.y + 180, 0.0f);
                    }
                }
                else
                {
                    pivot.localEulerAngles = Vector3.zero;
                }
            }

            // Plane size in local units is the mesh bounds times the local scale. A 1 by 1 mesh at
            // scale (4, 2) gives 4 by 2.
            float xSize = plane.gameObject.GetComponent<MeshFilter>().mesh.bounds.size.x * plane.transform.localScale.x;
            float ySize = plane.gameObject.GetComponent<MeshFilter>().mesh.bounds.size.y * plane.transform.localScale.y;
            // PivotOffset is in percent. With a width of 4 and PivotOffset.x at 10, the x offset
            // is 0.4.
            float xPosOffset = xSize * DataMaterialChromaKeyer.PivotOffset.x * 0.01f;
            // With a height of 2, a PivotOffset.y of 0 gives y = 1 and a PivotOffset.y of 50 gives
            // y = 0.
            float yPosOffset = ySize / 2.0f - ySize * DataMaterialChromaKeyer.PivotOffset.y * 0.01f;
            plane.localPosition = new Vector3(xPosOffset, yPosOffset, plane.localPosition.z);

            float rotation = 0.0f;
            if (portraitMode == 1)
            {
                rotation = -90.0f;
            }
            else if (portraitMode == 2)
            {
                rotation = 90.0f;
            }

            plane.localEulerAngles = new Vector3(plane.localEulerAngles.x, plane.localEulerAngles.y, rotation);
        }
    }

    /// <summary>
    /// Runs the image passes after Update has set the material parameters. The input texture goes
    /// into renderTextureEffect and the matte texture into renderTextureMatMap, each with an
    /// optional normal map and monitor output.
    /// </summary>
    void LateUpdate()
    {
        if (initialized && textureInput != null)
        {
            if (DataMaterialChromaKeyer.Capture)
            {
                CaptureImage(textureInput);
            }
            // Buffers are rebuilt when missing or when the input size changes. For example, a
            // switch from 1280 by 720 to 1920 by 1080 reallocates them.
            if (renderTextureEffect == null)
            {
                InitializeBuffers();
            }
            else
            if (textureInput.width != renderTextureEffect.width || textureInput.height != renderTextureEffect.height)
            {
                InitializeBuffers();
            }

            // The keyer writes into renderTextureFilter, then the passes alternate: even indices
            // go from filter to effect and odd indices from effect to filter.
            if (filterMaterials.Count > 0)
            {
                Graphics.Blit(textureInput, renderTextureFilter, materialChromaLiveRT);
                for (int i = 0; i < filterMaterials.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        Graphics.Blit(renderTextureFilter, renderTextureEffect, filterMaterials[i]);
                    }
                    else
                    {
                        Graphics.Blit(renderTextureEffect, renderTextureFilter, filterMaterials[i]);
                    }
                }
                // With an odd count the last pass, at an even index, already wrote
                // renderTextureEffect. With an even count the result sits in renderTextureFilter,
                // so it is copied over. For example, 2 passes run keyer to filter, filter to
                // effect, effect to filter, then the copy.
                if (filterMaterials.Count % 2 == 0)
                {
                    Graphics.Blit(renderTextureFilter, renderTextureEffect);
                }
            }
            else
            {
                Graphics.Blit(textureInput, renderTextureEffect, materialChromaLiveRT);
            }

            if (generateNormalMap)
            {
                GenerateNormalMap();
            }
            else
            {
                // With generation off, the normal map is freed. When generation turns back on,
                // GenerateNormalMap recreates it because the destroyed reference compares equal to
                // null.
                if (renderTextureNormalMap)
                {
                    renderTextureNormalMap.Release();
                }
                Destroy(renderTextureNormalMap);
            }
            
            if (showMonitor)
            {
                if (monitorSource == 0)
                {
                    // For the raw source, the histogram uses the keyer's pre-correction gamma. For
                    // the processed result, the gamma is 1.
                    if (showHistogram)
                    {
                        materialHistogram.SetFloat("_PreCorrectGamma", materialChromaLiveRT.GetFloat("_PreCorrectGamma"));
                        Graphics.Blit(textureInput, DataMaterialChromaKeyer.RenderTextureMonitor, materialHistogram);
                    }
                    else
                    {
                        Graphics.Blit(textureInput, DataMaterialChromaKeyer.RenderTextureMonitor);
                    }
                }
                else
                {
                    if (showHistogram)
                    {
                        materialHistogram.SetFloat("_PreCorrectGamma", 1);
                        Graphics.Blit(renderTextureEffect, DataMaterialChromaKeyer.RenderTextureMonitor, materialHistogram);
                    }
                    else
                    {
                        Graphics.Blit(renderTextureEffect, DataMaterialChromaKeyer.RenderTextureMonitor);
                    }
                }
            }
            // Hands the processed colour back to the keyer data's material as _MainTex.
            DataMaterialChromaKeyer.Material.SetTexture("_MainTex", renderTextureEffect);
        }

        // Same pipeline for the matte texture, with renderTextureMatMap in place of
        // renderTextureEffect. It shares renderTextureFilter, which is sized to the input texture.
        if (initialized && textureMateMap != null)
        {
            if (DataMaterialChromaKeyer.Capture)
            {
                CaptureImage(textureMateMap);
            }
            if (renderTextureMatMap == null)
            {
                InitializeMatBuffers();
            }
            else
            if (textureMateMap.width != renderTextureMatMap.width || textureMateMap.height != renderTextureMatMap.height)
            {
                InitializeMatBuffers();
            }
            if (filterMaterials.Count > 0)
            {
                Graphics.Blit(textureMateMap, renderTextureFilter, materialChromaLiveRT);
                for (int i = 0; i < filterMaterials.Count; i++)
                {
                    if (i % 2 == 0)
                    {
                        Graphics.Blit(renderTextureFilter, renderTextureMatMap, filterMaterials[i]);
                    }
                    else
                    {
                        Graphics.Blit(renderTextureMatMap, renderTextureFilter, filterMaterials[i]);
                    }
                }
                if (filterMaterials.Count % 2 == 0)
                {
                    Graphics.Blit(renderTextureFilter, renderTextureMatMap);
                }
            }
            else
            {
                Graphics.Blit(textureMateMap, renderTextureMatMap, materialChromaLiveRT);
            }

            if (generateNormalMap)
            {
                // GenerateNormalMap reads renderTextureEffect, so the normal map here still comes
                // from the keyed colour, not from the matte.
                GenerateNormalMap();
            }
            else
            {
                if (renderTextureNormalMap)
                {
                    renderTextureNormalMap.Release();
                }
                Destroy(renderTextureNormalMap);
            }

            if (showMonitor)
            {
                if (monitorSource == 0)
                {
                    if (showHistogram)
                    {
                        materialHistogram.SetFloat("_PreCorrectGamma", materialChromaLiveRT.GetFloat("_PreCorrectGamma"));
                        Graphics.Blit(textureMateMap, DataMaterialChromaKeyer.RenderTextureMonitor, materialHistogram);
                    }
                    else
                    {
                        Graphics.Blit(textureMateMap, DataMaterialChromaKeyer.RenderTextureMonitor);
                    }
                }
                else
                {
                    if (showHistogram)
                    {
                        materialHistogram.SetFloat("_PreCorrectGamma", 1);
                        Graphics.Blit(renderTextureMatMap, DataMaterialChromaKeyer.RenderTextureMonitor, materialHistogram);
                    }
                    else
                    {
                        Graphics.Blit(renderTextureMatMap, DataMaterialChromaKeyer.RenderTextureMonitor);
                    }
                }
            }
            // Hands the processed matte to the keyer data's material as _MatMap.
            DataMaterialChromaKeyer.Material.SetTexture("_MatMap", renderTextureMatMap);
        }
    }

    /// <summary>
    /// Close is also public, so it can run once when called directly and again here when the
    /// GameObject is destroyed.
    /// </summary>
    void OnDestroy()
    {
        Close();
    }

    #endregion UnityMethods
}
