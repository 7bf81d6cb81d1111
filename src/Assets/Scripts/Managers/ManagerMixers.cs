/*
 * Keeps a list of mixer data records and, for each one that is loaded, a runtime mixer that
 * renders a program picture into the mixer's own render texture every frame. AddMixer or
 * RestoreMixer puts a record in Mixers, and LoadMixer then builds its runtime mixer, which
 * subscribes to the record's events. SetPreview chooses the next source and can store a trigger
 * command line, and DoTransition sets the flag that UpdateMixer reads to play a cut, a fade or a
 * camera move toward that source. Each frame, Update runs every runtime mixer and draws the
 * overlays on top. UnloadMixer, DeleteMixer and ReloadMixers close runtime mixers and release
 * their cameras, objects and textures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;

public class ManagerMixers : Manager
{
    /// <summary>
    /// Raised with the affected data mixer as sender after a mixer is loaded and after one is
    /// deleted; the event args are always null.
    /// </summary>
    public event EventHandler MixersListChanged;

    /// <summary>
    /// Mask texture that the alpha mask material applies to every overlay texture before the
    /// overlay is blended onto the output.
    /// </summary>
    public Texture2D mask;

    /// <summary>
    /// One runtime mixer for each loaded record in Mixers, matched by DataMixerId; records that are
    /// not loaded have no entry here.
    /// </summary>
    private List<Mixer> mixers;
    [SerializeField]
    private Texture WaterMark;
    [SerializeField]
    private AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    /// <summary>
    /// Every mixer record, loaded or not; list order sets the mixer index used by SetPreview,
    /// DoTransition and output window names.
    /// </summary>
    public List<TalteTix.DataMixer> Mixers { get; set; }

    public override void Initialize()
    {
        base.Initialize();

        Mixers = new List<TalteTix.DataMixer>();
        mixers = new List<Mixer>();

        // Update does nothing until this flag is set, so the lists above exist before the first
        // frame that uses them.
        Initialized = true;
    }

    /// <summary>
    /// Builds a record on the lowest layer bit that no other mixer uses and names it after that
    /// bit; it is only added to Mixers, and LoadMixer must be called to render it.
    /// </summary>
    public TalteTix.DataMixer AddMixer()
    {
        TalteTix.DataMixer dataMixer = new TalteTix.DataMixer();

        dataMixer.Initialize();

        int index = 0;
        // Finds the first free bit: with existing masks 1 and 4, index 0 is taken and index 1 is
        // free, so the new mixer gets mask 2 and the name "Mixer 2".
        while (Mixers.Exists(item => item.LayerMask == 1 << index))
        {
            index++;
        }
        dataMixer.GetSettingName().Value = "Mixer " + (index + 1);
        dataMixer.LayerMask = 1 << index;
        // A new mixer starts with the first virtual camera as its program when one exists.
        if (ManagerObjectsVirtualCameras.VirtualCameras.Count > 0)
        {
            dataMixer.GetPropertyProgramSourceId().Value = ManagerObjectsVirtualCameras.VirtualCameras[0].Id;
        }

        Mixers.Add(dataMixer);

        return dataMixer;
    }

    /// <summary>
    /// Loads only the records still flagged as not loaded, so records that already have a runtime
    /// mixer are not loaded again.
    /// </summary>
    public void LoadMixers()
    {
        // load mixer references
        List<TalteTix.DataMixer> loadingMixers = Mixers.FindAll(dataItem => !dataItem.Loaded);

        // The progression box is optional; when present it first gets one sub-step per mixer name
        // and then marks each one complete after loading.
        if (ManagerUI.ProgressionBox != null)
        {
            List<string> mixerNames = new List<string>();
            foreach (TalteTix.DataMixer dataMixer in loadingMixers)
                mixerNames.Add(dataMixer.GetSettingName().Value);
            ManagerUI.ProgressionBox.SetSubSteps("Mixers", mixerNames);
        }

        foreach (TalteTix.DataMixer dataMixer in loadingMixers)
        {
            if (ManagerUI.ProgressionBox != null)
            {
                ManagerUI.ProgressionBox.SetCurrentProgressionStep("Mixers", dataMixer.GetSettingName().Value);
            }

            LoadMixer(dataMixer);

            if (ManagerUI.ProgressionBox != null)
            {
                ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Mixers", dataMixer.GetSettingName().Value, 1);
            }
        }
    }

    /// <summary>
    /// Brings the watermark overlay in line with demo mode, then creates the runtime mixer. The
    /// record must already be in Mixers, because the Mixer constructor looks it up there by id.
    /// </summary>
    public void LoadMixer(TalteTix.DataMixer dataMixer)
    {
        TalteTix.DataMixer.Overlay watermarkOverlay = dataMixer.Overlays.Find(overlay => overlay.GetWatermark());
        // In demo mode a watermark overlay is added once if missing; outside demo mode any
        // existing watermark overlay is removed.
        if (ManagerApplication.DataApplication.DemoMode)
        {
            if (watermarkOverlay == null)
            {
                // add watermark overlay
                dataMixer.AddWatermarkOverlay();

                ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Add watermark", true);
            }
        }
        else
        {
            if (watermarkOverlay != null)
            {
                // remove watermark overlay
                dataMixer.Overlays.Remove(watermarkOverlay);

                ManagerUI.MainWindow.StatusDisplay.DisplayMessage("Remove watermark", false);
            }
        }

        Mixer mixer = new Mixer(this, dataMixer.Id);
        mixers.Add(mixer);

        // Setting Loaded keeps LoadMixers from creating a second runtime mixer for this record.
        dataMixer.Loaded = true;

        MixersListChanged?.Invoke(dataMixer, null);
    }

    /// <summary>
    /// Closes the runtime mixer and flags the record as not loaded, but keeps it in Mixers so it
    /// can be loaded again later.
    /// </summary>
    public void UnloadMixer(Guid dataMixerId)
    {
        Mixer mixer = mixers.Find(mixer => mixer.DataMixerId == dataMixerId);
        if (mixer != null)
        {
            mixer.Close();
        }

        mixers.Remove(mixer);
        GetDataMixer(dataMixerId).Loaded = false;
    }

    /// <summary>
    /// Order matters: outputs go first, and UnloadMixer runs while the record is still in Mixers,
    /// because closing the runtime mixer uses its index to find the output window and looks the
    /// record up by id.
    /// </summary>
    public void DeleteMixer(Guid dataMixerId)
    {
        ManagerOutputs.DeleteOutputs(dataMixerId);

        UnloadMixer(dataMixerId);

        TalteTix.DataMixer dataMixer = GetDataMixer(dataMixerId);

        Mixers.Remove(dataMixer);

        MixersListChanged?.Invoke(dataMixer, null);
    }

    /// <summary>
    /// Walks the list backwards because each DeleteMixer removes the current record, which would
    /// shift later indexes in a forward loop.
    /// </summary>
    public void DeleteMixers()
    {
        for (int i = Mixers.Count - 1; i >= 0; i--)
        {
            DeleteMixer(Mixers[i].Id);
        }

        Mixers.Clear();
    }

    /// <summary>
    /// Puts a record built elsewhere back into Mixers and loads it; the add must come first for the
    /// Mixer constructor to find it.
    /// </summary>
    public void RestoreMixer(TalteTix.DataMixer dataMixer)
    {
        Mixers.Add(dataMixer);

        LoadMixer(dataMixer);
    }

    /// <summary>
    /// Closes every runtime mixer and reloads all unloaded records, so each one gets a new camera,
    /// materials and event subscriptions.
    /// </summary>
    public void ReloadMixers()
    {
        foreach (Mixer mixer in mixers)
        {
            mixer.Close();
            GetDataMixer(mixer.DataMixerId).Loaded = false;
        }
        mixers.Clear();

        LoadMixers();
    }

    /// <summary>
    /// Applies the same preview choice to every mixer in turn.
    /// </summary>
    public void SetPreview(TalteTix.DataMixer.SourceTypes mixerSourceType, int sourceIndex, int triggerIndex = -1)
    {
        foreach (TalteTix.DataMixer dataMixer in Mixers)
        {
            SetPreview(GetDataMixerIndex(dataMixer.Id), mixerSourceType, sourceIndex, triggerIndex);
        }
    }

    /// <summary>
    /// Sets the preview source of one mixer from a source type and an index into that type's list.
    /// A negative or out-of-range mixer index, or a negative source index, changes nothing. An
    /// index past the end of the chosen list clears the preview to Guid.Empty.
    /// </summary>
    public void SetPreview(int dataMixerIndex, TalteTix.DataMixer.SourceTypes mixerSourceType, int sourceIndex, int triggerIndex = -1)
    {
        if (dataMixerIndex > -1 && dataMixerIndex < Mixers.Count)
        {
            if (sourceIndex > -1)
            {
                TalteTix.DataMixer dataMixer = Mixers[dataMixerIndex];
                TalteTix.DataItem source = null;
                switch (mixerSourceType)
                {
                    case TalteTix.DataMixer.SourceTypes.Input:
                        if (sourceIndex < ManagerInputs.Inputs.Count)
                        {
                            source = ManagerInputs.Inputs[sourceIndex];
                        }
                        break;
                    case TalteTix.DataMixer.SourceTypes.MediaPlayer:
                        if (sourceIndex < ManagerMediaPlayers.MediaPlayers.Count)
                        {
                            source = ManagerMediaPlayers.MediaPlayers[sourceIndex];
                        }
                        break;
                    case TalteTix.DataMixer.SourceTypes.VirtualCamera:
                        if (sourceIndex < ManagerObjectsVirtualCameras.VirtualCameras.Count)
                        {
                            source = ManagerObjectsVirtualCameras.VirtualCameras[sourceIndex];
                        }
                        break;
                    case TalteTix.DataMixer.SourceTypes.Mixer:
                        if (sourceIndex < ManagerMixers.Mixers.Count)
                        {
                            source = ManagerMixers.Mixers[sourceIndex];
                        }
                        break;
                }

                if (source != null)
                {
                    dataMixer.GetPropertyPreviewSourceId().Value = source.Id;
                }
                else
                {
                    dataMixer.GetPropertyPreviewSourceId().Value = Guid.Empty;
                }

                // When a trigger is found, its command line is stored and runs at the start of the
                // next DoTransition for this mixer.
                TalteTix.DataControlPanelTrigger trigger = ManagerControlPanel.GetTrigger(triggerIndex);

                if (trigger != null)
                {
                    dataMixer.TransitionCommandLine = trigger.GetCommandLine();
                }
            }
        }
    }

    /// <summary>
    /// Starts the same transition type and duration on every mixer.
    /// </summary>
    public void DoTransition(TalteTix.DataMixer.TransitionTypes transitionType, float duration = 2.0f)
    {
        foreach (TalteTix.DataMixer dataMixer in Mixers)
        {
            DoTransition(GetDataMixerIndex(dataMixer.Id), transitionType, duration);
        }
    }

    /// <summary>
    /// Records the transition type and duration and raises the DoTransition flag, which the runtime
    /// mixer's UpdateMixer picks up on the next frame.
    /// </summary>
    public void DoTransition(int mixerIndex, TalteTix.DataMixer.TransitionTypes transitionType, float duration = 2.0f)
    {
        if (mixerIndex < Mixers.Count)
        {
            TalteTix.DataMixer dataMixer = Mixers[mixerIndex];

            dataMixer.TransitionType = transitionType;
            dataMixer.GetPropertyTransitionDuration().Value = duration;

            // A pending trigger command line runs once and is then cleared, so it belongs to this
            // transition only.
            if (dataMixer.TransitionCommandLine != string.Empty)
            {
                ManagerCommands.ProcessCommandLine(dataMixer.TransitionCommandLine);

                dataMixer.TransitionCommandLine = string.Empty;
            }
            dataMixer.DoTransition = true;
        }
    }

    /// <summary>
    /// Returns -1 when no record has this id.
    /// </summary>
    public int GetDataMixerIndex(Guid dataMixerId)
    {
        return Mixers.FindIndex(dataMixer => dataMixer.Id == dataMixerId);
    }

    public TalteTix.DataMixer GetDataMixer(Guid dataMixerId)
    {
        return Mixers.Find(dataMixer => dataMixer.Id == dataMixerId);
    }

    /// <summary>
    /// The next three methods forward to the runtime mixer and do nothing when the mixer is not
    /// loaded. They change only the cached value used for rendering, not the overlay data.
    /// </summary>
    public void SetOverlayOpacity(Guid dataMixerId, Guid overlayId, float opacity)
    {
        Mixer mixer = mixers.Find(mixer => mixer.DataMixerId == dataMixerId);

        if (mixer != null)
        {
            mixer.SetOverlayOpacity(overlayId, opacity);
        }
    }

    public void SetOverlayPosition(Guid dataMixerId, Guid overlayId, Vector2 position)
    {
        Mixer mixer = mixers.Find(mixer => mixer.DataMixerId == dataMixerId);

        if (mixer != null)
        {
            mixer.SetOverlayPosition(overlayId, position);
        }
    }

    public void SetOverlaySize(Guid dataMixerId, Guid overlayId, Vector2 size)
    {
        Mixer mixer = mixers.Find(mixer => mixer.DataMixerId == dataMixerId);

        if (mixer != null)
        {
            mixer.SetOverlaySize(overlayId, size);
        }
    }

    /// <summary>
    /// Called every frame by Unity; renders each loaded mixer in list order.
    /// </summary>
    private void Update()
    {
        if (Initialized)
        {
            foreach (Mixer mixer in mixers)
            {
                mixer.UpdateMixer();
            }
        }
    }

    /// <summary>
    /// Renders one mixer record. It holds its own camera and helper objects, follows the record's
    /// preview, program and overlay events, and writes each frame into the render texture
    /// registered for the mixer's id.
    /// </summary>
    private class Mixer
    {
        /// <summary>
        /// Id used to match this runtime mixer with its record in ManagerMixers.Mixers.
        /// </summary>
        public Guid DataMixerId;

        /// <summary>
        /// Holds the values used to render one data overlay. It refreshes each value when the
        /// matching data property raises ValueChanged, until Close unsubscribes.
        /// </summary>
        private class Overlay
        {
            private ManagerMixers managerMixers;

            public TalteTix.DataMixer.Overlay DataOverlay { get; private set; } = null;

            public Texture Texture { get; set; } = null;
            public float Opacity { get; set; }
            public Vector2 Position { get; set; }
            public Vector2 Size { get; set; }

            /// <summary>
            /// Reads every value once so the overlay can render right away, then subscribes so
            /// later data changes replace the cached values.
            /// </summary>
            public Overlay(ManagerMixers managerMixers, TalteTix.DataMixer.Overlay dataOverlay)
            {
                this.managerMixers = managerMixers;

                DataOverlay = dataOverlay;

                UpdateTexture();
                UpdateOpacity();
                UpdatePosition();
                UpdateSize();

                DataOverlay.GetSettingSourceId().ValueChanged += OnSourceIdValueChanged;
                DataOverlay.GetPropertieOpacity().ValueChanged += OnOpacityValueChanged;
                DataOverlay.GetPropertiePosition().ValueChanged += OnPositionValueChanged;
                DataOverlay.GetPropertieSize().ValueChanged += OnSizeValueChanged;
            }

            private void OnSourceIdValueChanged(object obj, EventArgs args)
            {
                UpdateTexture();
            }

            private void OnOpacityValueChanged(object obj, EventArgs args)
            {
                UpdateOpacity();
            }

            private void OnPositionValueChanged(object obj, EventArgs args)
            {
                UpdatePosition();
            }

            private void OnSizeValueChanged(object obj, EventArgs args)
            {
                UpdateSize();
            }

            /// <summary>
            /// Watermark overlays always use the manager's watermark texture; other overlays look
            /// up the texture of their source id and show nothing when none is registered.
            /// </summary>
            private void UpdateTexture()
            {
                if (DataOverlay.GetWatermark())
                {
                    Texture = managerMixers.WaterMark;
                }
                else
                {
                    TalteTix.DataTexture texture = managerMixers.ManagerTextures.GetDataTexture(DataOverlay.GetSourceId());
                    if (texture != null)
                    {
                        Texture = texture.Texture;
                    }
                    else
                    {
                        Texture = null;
                    }
                }
            }

            private void UpdateOpacity()
            {
                Opacity = DataOverlay.GetOpacity();
            }

            private void UpdatePosition()
            {
                Position = DataOverlay.GetPosition();
            }

            private void UpdateSize()
            {
                Size = DataOverlay.GetSize();
            }

            /// <summary>
            /// Must be called before the overlay is dropped; otherwise the data properties keep
            /// references to its handlers.
            /// </summary>
            public void Close()
            {
                DataOverlay.GetSettingSourceId().ValueChanged -= OnSourceIdValueChanged;
                DataOverlay.GetPropertieOpacity().ValueChanged -= OnOpacityValueChanged;
                DataOverlay.GetPropertiePosition().ValueChanged -= OnPositionValueChanged;
                DataOverlay.GetPropertieSize().ValueChanged -= OnSizeValueChanged;
            }
        }

        private ManagerMixers managerMixers;
        private TalteTix.DataMixer dataMixer;
        /// <summary>
        /// Holds the interpolated camera values during a move; its settings are applied to the
        /// mixer camera each frame of the move.
        /// </summary>
        private TalteTix.DataObjectVirtualCamera mixerVirtualCamera = null;

        /// <summary>
        /// Snapshot of the mixer camera taken when a transition starts; a move interpolates from
        /// these values.
        /// </summary>
        private TalteTix.DataObjectVirtualCamera transitionStartVirtualCamera = null;
        /// <summary>
        /// The three target objects hold look-at points: where the move starts, the point the
        /// camera looks at now, and where it ends.
        /// </summary>
        private GameObject transitionStartCameraTarget = null;
        private GameObject transitionCurrentStateCameraTarget = null;
        private GameObject transitionEndCameraTarget = null;

        private TalteTix.DataItem previewSource = null;
        private TalteTix.DataItem programSource = null;

        /// <summary>
        /// Preview and program textures are the two inputs of a fade; a virtual camera source uses
        /// the mixer camera's own render texture.
        /// </summary>
        private Texture previewTexture = null;
        private Texture programTexture = null;
        /// <summary>
        /// The mixer's registered texture, which is the final output every frame.
        /// </summary>
        private RenderTexture outputTexture = null;

        private Material materialBlend;
        private Material materialAlphaMask;
        private Material materialAlphaBlend;

        private List<Overlay> overlays;

        /// <summary>
        /// Gets or creates the mixer's output texture, creates the blend materials and a camera
        /// from a prefab that renders at the video standard size, and creates the helper objects.
        /// It resolves the sources and overlays before subscribing to the record's events.
        /// </summary>
        public Mixer(ManagerMixers managerMixers, Guid dataMixerId)
        {
            DataMixerId = dataMixerId;

            this.managerMixers = managerMixers;

            overlays = new List<Overlay>();

            dataMixer = managerMixers.GetDataMixer(dataMixerId);
            TalteTix.DataTexture dataTexture = managerMixers.ManagerTextures.GetDataTextureSource(dataMixerId);
            if (dataTexture == null)
            {
                dataTexture = managerMixers.ManagerTextures.AddDataTextureMixer(dataMixerId);
                // A newly added mixer texture is loaded here right away with an empty callback,
                // because outputTexture below is read from it.
                managerMixers.ManagerTextures.LoadTexture(dataTexture, delegate () { return; });
            }

            materialBlend = new Material(Shader.Find("VideoUtility/Blend"));
            materialAlphaBlend = new Material(Shader.Find("VideoUtility/AlphaBlend"));
            materialAlphaMask = new Material(Shader.Find("VideoUtility/AlphaMask"));

            outputTexture = dataTexture.Texture as RenderTexture;

            dataMixer.Camera = (Instantiate(Resources.Load("System/CameraMixer"), managerMixers.transform) as GameObject).GetComponent<Camera>();
            dataMixer.Camera.name = "Camera Mixer " + dataMixer.GetSettingName().Value;
            dataMixer.Camera.targetTexture = new RenderTexture(managerMixers.ManagerApplication.DataApplication.GetVideoStandard().Width, managerMixers.ManagerApplication.DataApplication.GetVideoStandard().Height, 0, RenderTextureFormat.ARGB32);

            SetCameraCullingMask((LayerMask)dataMixer.LayerMask, dataMixer.Camera);

            // Setting the elapsed time to the full duration makes the mixer start in the state of
            // a finished transition.
            dataMixer.TransitionTime = dataMixer.GetTransitionDuration();

            transitionStartVirtualCamera = new TalteTix.DataObjectVirtualCamera();
            transitionStartVirtualCamera.Initialize();
            transitionStartVirtualCamera.GameObject = new GameObject(dataMixer.GetName() + " transition start virtual camera");
            transitionStartVirtualCamera.GameObject.transform.SetParent(managerMixers.transform);

            mixerVirtualCamera = new TalteTix.DataObjectVirtualCamera();
            mixerVirtualCamera.Initialize();
            mixerVirtualCamera.GameObject = new GameObject(dataMixer.GetName() + " mixer virtual camera");
            mixerVirtualCamera.GameObject.transform.SetParent(managerMixers.transform);

            transitionStartCameraTarget = new GameObject(dataMixer.GetName() + " transition start camera target");
            transitionStartCameraTarget.transform.SetParent(managerMixers.transform);
            transitionCurrentStateCameraTarget = new GameObject(dataMixer.GetName() + " transition current state camera target");
            transitionCurrentStateCameraTarget.transform.SetParent(managerMixers.transform);
            transitionEndCameraTarget = new GameObject(dataMixer.GetName() + " transition end camera target");
            transitionEndCameraTarget.transform.SetParent(managerMixers.transform);

            // A mixer without a program source gets the first virtual camera, as in AddMixer, when
            // one exists.
            if (dataMixer.GetProgramSourceId() == Guid.Empty)
            {
                if (managerMixers.ManagerObjectsVirtualCameras.VirtualCameras.Count > 0)
                {
                    dataMixer.GetPropertyProgramSourceId().Value = managerMixers.ManagerObjectsVirtualCameras.VirtualCameras[0].Id;
                }
            }

            UpdatePreviewSource();
            UpdateProgramSource();
            UpdateOverlayList();

            dataMixer.OverlaysListChanged += OnOverlaysListChanged;
            dataMixer.GetPropertyPreviewSourceId().ValueChanged += OnPreviewSourceIdValueChanged;
            dataMixer.GetPropertyProgramSourceId().ValueChanged += OnProgramSourceIdValueChanged;
            dataMixer.StartTransition += OnStartTransition;
        }

        public void OnOverlaysListChanged(object obj, EventArgs args)
        {
            UpdateOverlayList();
        }

        public void OnPreviewSourceIdValueChanged(object obj, EventArgs args)
        {
            UpdatePreviewSource();
        }

        private void OnProgramSourceIdValueChanged(object obj, EventArgs args)
        {
            UpdateProgramSource();
        }

        public void OnPreviewSourceTextureChanged(object obj, EventArgs args)
        {
            UpdatePreviewTexture();
        }

        public void OnProgramSourceTextureChanged(object obj, EventArgs args)
        {
            UpdateProgramTexture();
        }

        private void OnStartTransition(object obj, EventArgs args)
        {
            StartTransition();
        }


        /// <summary>
        /// First removes layers 10 to 24 from the camera's culling mask, then adds layers derived
        /// from the mixer's layer mask.
        /// </summary>
        public void SetCameraCullingMask(LayerMask dataMixerLayerMask, Camera camera)
        {
            LayerMask mentLayerMask = 0;
            for (int i = 10; i < 25; i++)
            {
                if ((i >= 10) & (i <= 25)) mentLayerMask |= 1 << i;
            }
            camera.cullingMask &= ~mentLayerMask;

            LayerMask mixersLayerMask = 0;
            for (int i = 0; i < 16; i++)
            {
                int maskValue = i;
                maskValue &= dataMixerLayerMask;
                mixersLayerMask |= (maskValue > 0 ? 1 : 0) << (i + 10);
            }
            camera.cullingMask |= mixersLayerMask;
        }

        /// <summary>
        /// Looks the id up in inputs, media players, virtual cameras and mixers, in that order, and
        /// returns the first match or null.
        /// </summary>
        private TalteTix.DataItem GetSource(Guid sourceId)
        {
            TalteTix.DataItem source = managerMixers.ManagerInputs.GetDataInput(sourceId);

            if (source == null)
            {
                source = managerMixers.ManagerMediaPlayers.GetDataMediaPlayer(sourceId);
            }

            if (source == null)
            {
                source = managerMixers.ManagerObjectsVirtualCameras.GetDataVirtualCamera(sourceId);
            }

            if (source == null)
            {
                source = managerMixers.ManagerMixers.GetDataMixer(sourceId);
            }

            return source;
        }

        /// <summary>
        /// Rebuilds every overlay wrapper from the record's current list; old wrappers are closed
        /// first so their handlers are removed.
        /// </summary>
        private void UpdateOverlayList()
        {
            // remove old references
            foreach (Overlay overlay in overlays)
            {
                overlay.Close();
            }
            overlays.Clear();

            // load overlay references
            foreach (TalteTix.DataMixer.Overlay dataOverlay in dataMixer.Overlays)
            {
                Overlay overlay = new Overlay(managerMixers, dataOverlay);
                overlays.Add(overlay);
            }
        }

        /// <summary>
        /// Moves the texture-changed subscription from the old preview source to the new one. If
        /// the preview changes during a transition from a virtual camera, the camera's current
        /// state becomes the new start point and the time restarts at 0, so the move continues from
        /// where it is.
        /// </summary>
        private void UpdatePreviewSource()
        {
            if (previewSource != null)
            {
                TalteTix.DataTexture dataTexture = managerMixers.ManagerTextures.GetDataTextureSource(previewSource.Id);
                if (dataTexture != null)
                {
                    dataTexture.TextureChanged -= OnPreviewSourceTextureChanged;
                }

                if (dataMixer.DoTransition)
                {
                    if (previewSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
                    {
                        transitionStartVirtualCamera.SetPropertiesFromCamera(dataMixer.Camera);
                        transitionStartCameraTarget.transform.position = transitionCurrentStateCameraTarget.transform.position;
                        dataMixer.TransitionTime = 0;
                    }
                }
            }

            previewSource = GetSource(dataMixer.GetPreviewSourceId());

            if (previewSource != null)
            {
                // Virtual cameras render through the mixer camera, so only other sources need
                // their texture-changed event.
                if (previewSource.GetType() != typeof(TalteTix.DataObjectVirtualCamera))
                {
                    TalteTix.DataTexture dataTexture = managerMixers.ManagerTextures.GetDataTextureSource(previewSource.Id);
                    if (dataTexture != null)
                    {
                        dataTexture.TextureChanged += OnPreviewSourceTextureChanged;
                    }
                }
            }

            UpdatePreviewTexture();
        }

        /// <summary>
        /// Moves the texture-changed subscription to the new program source; a virtual camera
        /// program instead updates the move start snapshot from the mixer camera.
        /// </summary>
        private void UpdateProgramSource()
        {
            if (programSource != null)
            {
                if (programSource.GetType() != typeof(TalteTix.DataObjectVirtualCamera))
                {
                    TalteTix.DataTexture dataTexture = managerMixers.ManagerTextures.GetDataTextureSource(programSource.Id);
                    if (dataTexture != null)
                    {
                        dataTexture.TextureChanged -= OnProgramSourceTextureChanged;
                    }
                }
            }

            programSource = GetSource(dataMixer.GetProgramSourceId());

            if (programSource != null)
            {
                if (programSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
                {
                    transitionStartVirtualCamera.SetPropertiesFromCamera(dataMixer.Camera);
                }
                else
                {
                    TalteTix.DataTexture dataTexture = managerMixers.ManagerTextures.GetDataTextureSource(dataMixer.GetProgramSourceId());
                    if (dataTexture != null)
                    {
                        dataTexture.TextureChanged += OnProgramSourceTextureChanged;
                    }
                }
            }

            UpdateProgramTexture();
        }

        /// <summary>
        /// When the source is missing or has no registered texture, the previous preview texture
        /// stays in use.
        /// </summary>
        private void UpdatePreviewTexture()
        {
            if (previewSource != null)
            {
                if (previewSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
                {
                    previewTexture = dataMixer.Camera.targetTexture;
                }
                else
                {
                    TalteTix.DataTexture dataTexture = managerMixers.ManagerTextures.GetDataTextureSource(previewSource.Id);
                    if (dataTexture != null)
                    {
                        previewTexture = dataTexture.Texture;
                    }
                }
            }
        }

        /// <summary>
        /// For a virtual camera program, the camera texture becomes the program, and the start
        /// snapshot, the mixer virtual camera and both look-at points are reset from the current
        /// camera and the program's target. Other sources use their registered texture, or keep the
        /// previous one when none is found.
        /// </summary>
        private void UpdateProgramTexture()
        {
            if (programSource != null)
            {
                if (programSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera) && dataMixer.Camera != null)
                {
                    programTexture = dataMixer.Camera.targetTexture;

                    transitionStartVirtualCamera.SetPropertiesFromCamera(dataMixer.Camera);
                    mixerVirtualCamera.SetPropertiesFromCamera(dataMixer.Camera);

                    TalteTix.DataObjectTarget dataObjectTarget = managerMixers.ManagerObjectsTargets.GetDataTarget((programSource as TalteTix.DataObjectVirtualCamera).DataObjectTargetId);
                    if (dataObjectTarget != null && dataObjectTarget.GameObject != null)
                    {
                        transitionStartCameraTarget.transform.position = dataObjectTarget.GameObject.transform.position;
                        transitionCurrentStateCameraTarget.transform.position = dataObjectTarget.GameObject.transform.position;
                    }
                }
                else
                {
                    TalteTix.DataTexture dataTexture = managerMixers.ManagerTextures.GetDataTextureSource(programSource.Id);
                    if (dataTexture != null)
                    {
                        programTexture = dataTexture.Texture;
                    }
                }
            }
        }

        public void SetOverlayOpacity(Guid overlayId, float opacity)
        {
            Overlay overlay = overlays.Find(overlay => overlay.DataOverlay.Id == overlayId);

            if (overlay != null)
            {
                overlay.Opacity = opacity;
            }
        }

        public void SetOverlayPosition(Guid overlayId, Vector2 position)
        {
            Overlay overlay = overlays.Find(overlay => overlay.DataOverlay.Id == overlayId);

            if (overlay != null)
            {
                overlay.Position = position;
            }
        }

        public void SetOverlaySize(Guid overlayId, Vector2 size)
        {
            Overlay overlay = overlays.Find(overlay => overlay.DataOverlay.Id == overlayId);

            if (overlay != null)
            {
                overlay.Size = size;
            }
        }


        /// <summary>
        /// Runs when the record raises StartTransition. Identical preview and program sources end
        /// the transition at once. Otherwise the current camera and target are stored as the start
        /// and the elapsed time restarts at 0.
        /// </summary>
        private void StartTransition()
        {
            if (previewSource != programSource)
            {
                transitionStartVirtualCamera.SetPropertiesFromCamera(dataMixer.Camera);

                if (programSource != null && programSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
                {
                    TalteTix.DataObjectTarget dataObjectTarget = managerMixers.ManagerObjectsTargets.GetDataTarget((programSource as TalteTix.DataObjectVirtualCamera).DataObjectTargetId);
                    if (dataObjectTarget != null && dataObjectTarget.GameObject != null)
                    {
                        transitionStartCameraTarget.transform.position = dataObjectTarget.GameObject.transform.position;
                    }
                }

                dataMixer.TransitionTime = 0;

                // assuming camera is preview
                if (previewSource != null && previewSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera) &&
                    programSource != null && programSource.GetType() != typeof(TalteTix.DataObjectVirtualCamera))
                {
                    (previewSource as TalteTix.DataObjectVirtualCamera).UpdateCameraParameters(dataMixer.Camera);

                    // Placing the camera at the preview camera's pose now gives the fade a preview
                    // picture to show, since the camera texture is the preview texture.
                    dataMixer.Camera.transform.position = (previewSource as TalteTix.DataObjectVirtualCamera).GameObject.transform.position;
                    dataMixer.Camera.transform.rotation = (previewSource as TalteTix.DataObjectVirtualCamera).GameObject.transform.rotation;
                }
            }
            else
            {
                dataMixer.DoTransition = false;
            }
        }

        /// <summary>
        /// One frame of a camera move from the start snapshot toward the preview virtual camera.
        /// Properties and settings are interpolated, the camera is aimed at a look-at point moving
        /// between the two targets, and the camera texture is copied to the output.
        /// </summary>
        private void TransitionMove(float transitionPercentage)
        {
            TalteTix.DataObjectVirtualCamera end = previewSource as TalteTix.DataObjectVirtualCamera;

            // lerp virtual camera properties and settings
            foreach (TalteTix.DataParameter dataParameter in transitionStartVirtualCamera.Properties)
            {
                if (dataParameter.Name == "position")
                {
                    mixerVirtualCamera.SetObjectProperty(LerpDataParameter(dataParameter, new TalteTix.DataParameterVector3(end.GameObject.transform.position), transitionPercentage));
                }
                else if (dataParameter.Name == "rotation")
                {
                    // rotation is converted into eulerAngles as Vector3
                    Quaternion lerpRotation = Quaternion.Lerp(Quaternion.Euler((dataParameter as TalteTix.DataParameterVector3).Value), end.GameObject.transform.rotation, transitionPercentage);
                    // Rotation uses the raw progress, not the curve, while every other property
                    // goes through LerpDataParameter and is eased.
                    mixerVirtualCamera.SetObjectProperty(new TalteTix.DataParameterVector3("rotation", lerpRotation.eulerAngles));
                }
                else
                {
                    mixerVirtualCamera.SetObjectProperty(LerpDataParameter(dataParameter, end.GetProperty(dataParameter.Name), transitionPercentage));
                }
            }

            foreach (TalteTix.DataParameter dataParameter in transitionStartVirtualCamera.Settings)
            {
                mixerVirtualCamera.SetObjectSetting(LerpDataParameter(dataParameter, (previewSource as TalteTix.DataObjectVirtualCamera).GetSetting(dataParameter.Name), transitionPercentage));
            }

            // set camera parameters
            mixerVirtualCamera.UpdateCameraParameters(dataMixer.Camera);

            TalteTix.DataObjectTarget previewTarget = managerMixers.ManagerObjectsTargets.GetDataTarget((previewSource as TalteTix.DataObjectVirtualCamera).DataObjectTargetId);
            if (previewTarget != null && previewTarget.GameObject != null)
            {
                // The end point is read every frame, so a target that moves during the move is
                // still followed.
                transitionEndCameraTarget.transform.position = previewTarget.GameObject.transform.position;
            }
            transitionCurrentStateCameraTarget.transform.position = Vector3.Lerp(transitionStartCameraTarget.transform.position, transitionEndCameraTarget.transform.position, managerMixers.curve.Evaluate(transitionPercentage));

            // The look direction comes from the eased look-at point, and the roll is taken from
            // the interpolated camera values instead of from LookRotation.
            Quaternion rotation = Quaternion.LookRotation(transitionCurrentStateCameraTarget.transform.position - dataMixer.Camera.transform.position, Vector3.up);
            dataMixer.Camera.transform.rotation = Quaternion.Euler(rotation.eulerAngles.x, rotation.eulerAngles.y, mixerVirtualCamera.CameraRoll);

            // set render texture
            if (programTexture != null)
            {
                Graphics.Blit(programTexture, outputTexture);
            }
        }

        /// <summary>
        /// Interpolates two parameters of the same type using the eased progress. The start
        /// parameter's type picks the case, and a type not listed returns null. Ints are rounded:
        /// with the default curve, start 2, end 5 and 0.5 give 3.5, which Mathf.Round turns into 4.
        /// </summary>
        private TalteTix.DataParameter LerpDataParameter(TalteTix.DataParameter startDataParameter, TalteTix.DataParameter endDataParameter, float percentage)
        {
            TalteTix.DataParameter result = null;

            if (startDataParameter.GetType() == typeof(TalteTix.DataParameterVector2))
            {
                Vector2 start = (startDataParameter as TalteTix.DataParameterVector2).Value;
                Vector2 end = (endDataParameter as TalteTix.DataParameterVector2).Value;
                result = new TalteTix.DataParameterVector2(startDataParameter.Name, Vector2.Lerp(start, end, managerMixers.curve.Evaluate(percentage)));
            }
            else if (startDataParameter.GetType() == typeof(TalteTix.DataParameterVector3))
            {
                Vector3 start = (startDataParameter as TalteTix.DataParameterVector3).Value;
                Vector3 end = (endDataParameter as TalteTix.DataParameterVector3).Value;
                result = new TalteTix.DataParameterVector3(startDataParameter.Name, Vector3.Lerp(start, end, managerMixers.curve.Evaluate(percentage)));
            }
            else if (startDataParameter.GetType() == typeof(TalteTix.DataParameterFloat))
            {
                float start = (startDataParameter as TalteTix.DataParameterFloat).Value;
                float end = (endDataParameter as TalteTix.DataParameterFloat).Value;
                result = new TalteTix.DataParameterFloat(startDataParameter.Name, Mathf.Lerp(start, end, managerMixers.curve.Evaluate(percentage)));
            }
            else if (startDataParameter.GetType() == typeof(TalteTix.DataParameterInt))
            {
                int start = (startDataParameter as TalteTix.DataParameterInt).Value;
                int end = (endDataParameter as TalteTix.DataParameterInt).Value;
                result = new TalteTix.DataParameterInt(startDataParameter.Name, (int)Mathf.Round(Mathf.Lerp(start, end, managerMixers.curve.Evaluate(percentage))));
            }

            return result;
        }

        /// <summary>
        /// Blends program into preview with the raw, uneased progress as the blend factor. When
        /// either texture is missing the output is not written this frame.
        /// </summary>
        private void TransitionFade(float transitionPercentage)
        {
            if (previewTexture != null && programTexture != null)
            {
                materialBlend.SetTexture("_MainTex", programTexture);
                materialBlend.SetTexture("_BlendText", previewTexture);
                materialBlend.SetFloat("_Blend", transitionPercentage);
                Graphics.Blit(programTexture, outputTexture, materialBlend);
            }
        }

        /// <summary>
        /// Advances a running transition or copies the live program to the output, then draws every
        /// overlay on top of the output.
        /// </summary>
        public void UpdateMixer()
        {
            if (dataMixer.DoTransition)
            {
                // Example: with a 2 second duration and 0.5 second frames, progress is 0.25, 0.5
                // and 0.75, and at 2.0 the time is no longer below the duration, so the transition
                // completes.
                dataMixer.TransitionTime += Time.deltaTime;

                // A cut, a zero duration or a finished time skips to completion; the transition is
                // a move only when both the preview and the program are virtual cameras, otherwise
                // it is a fade.
                if (dataMixer.TransitionType != TalteTix.DataMixer.TransitionTypes.Cut &&
                    dataMixer.GetTransitionDuration() > 0 && dataMixer.TransitionTime < dataMixer.GetTransitionDuration())
                {
                    float transitionPercentage = dataMixer.TransitionTime / dataMixer.GetTransitionDuration();

                    // move transition
                    if (previewSource != null && previewSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera) &&
                        programSource != null && programSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
                    {
                        TransitionMove(transitionPercentage);
                    }
                    else // fade transition
                    {
                        TransitionFade(transitionPercentage);
                    }
                }
                else
                {
                    // Completing a transition makes the preview source the program and clears the
                    // flag.
                    dataMixer.GetPropertyProgramSourceId().Value = dataMixer.GetPreviewSourceId();

                    dataMixer.DoTransition = false;
                }
            }
            else
            {
                // With no transition running, a virtual camera program keeps driving the mixer
                // camera every frame.
                if (programSource != null && programSource.GetType() == typeof(TalteTix.DataObjectVirtualCamera))
                {
                    (programSource as TalteTix.DataObjectVirtualCamera).UpdateCameraParameters(dataMixer.Camera);
                }

                if (programTexture != null)
                {
                    Graphics.Blit(programTexture, outputTexture);
                }
            }

            // add overlays
            if (overlays.Count > 0)
            {
                foreach (Overlay overlay in overlays)
                {
                    // An overlay is drawn only when it has a texture and a program texture exists,
                    // because the temporary textures take the program texture's size.
                    if (overlay.Texture != null && programTexture != null)
                    {
                        RenderTexture src = RenderTexture.GetTemporary(programTexture.width, programTexture.height, 0);
                        // The current output is copied first because the blend below reads from it
                        // while it writes back into outputTexture.
                        Graphics.Blit(outputTexture, src);

                        RenderTexture renderTexture = RenderTexture.GetTemporary(programTexture.width, programTexture.height, 0);

                        materialAlphaMask.SetTexture("_MainTex", renderTexture);
                        materialAlphaMask.SetTexture("_MaskTex", managerMixers.mask);
                        // The overlay texture passes through the mask material into the second
                        // temporary texture.
                        Graphics.Blit(overlay.Texture, renderTexture, materialAlphaMask);

                        materialAlphaBlend.SetTexture("_MainTex", src);
                        materialAlphaBlend.SetTexture("_OverlayTex", renderTexture);
                        materialAlphaBlend.SetFloat("_Opacity", overlay.Opacity);
                        materialAlphaBlend.SetVector("_Position", overlay.Position);
                        materialAlphaBlend.SetVector("_Size", overlay.Size);
                        // Blends the masked overlay onto the copy using its opacity, position and
                        // size, writes the result to the output, and releases both temporary
                        // textures so none are kept between overlays or frames.
                        Graphics.Blit(src, outputTexture, materialAlphaBlend);

                        RenderTexture.ReleaseTemporary(src);
                        RenderTexture.ReleaseTemporary(renderTexture);
                    }
                }
            }
        }

        /// <summary>
        /// Unsubscribes from the record, closes the output window named after the mixer's 1-based
        /// index, and destroys the camera, its render texture, the helper objects and materials,
        /// and the mixer's registered texture. The record must still be in Mixers for the window
        /// lookup.
        /// </summary>
        public void Close()
        {
            dataMixer.OverlaysListChanged -= OnOverlaysListChanged;
            dataMixer.GetPropertyPreviewSourceId().ValueChanged -= OnPreviewSourceIdValueChanged;
            dataMixer.GetPropertyProgramSourceId().ValueChanged -= OnProgramSourceIdValueChanged;
            dataMixer.StartTransition -= OnStartTransition;
            int outputWindowIndex = managerMixers.Mixers.IndexOf(dataMixer);
            if (outputWindowIndex > -1)
                managerMixers.ManagerUI.CloseWindow("OutputWindow" + (outputWindowIndex + 1));

            RenderTexture cameraTexture = dataMixer.Camera.targetTexture;
            // The camera is detached from its render texture before that texture is released and
            // destroyed.
            dataMixer.Camera.targetTexture = null;
            if (cameraTexture != null)
            {
                cameraTexture.Release();
                UnityEngine.Object.Destroy(cameraTexture);
            }
            UnityEngine.Object.Destroy(dataMixer.Camera.gameObject);
            UnityEngine.Object.Destroy(transitionStartVirtualCamera.GameObject);
            UnityEngine.Object.Destroy(mixerVirtualCamera.GameObject);
            UnityEngine.Object.Destroy(transitionStartCameraTarget);
            UnityEngine.Object.Destroy(transitionCurrentStateCameraTarget);
            UnityEngine.Object.Destroy(transitionEndCameraTarget);
            UnityEngine.Object.Destroy(materialBlend);
            UnityEngine.Object.Destroy(materialAlphaMask);
            UnityEngine.Object.Destroy(materialAlphaBlend);

            TalteTix.DataTexture dataTexture = managerMixers.ManagerTextures.GetDataTextureSource(DataMixerId);
            managerMixers.ManagerTextures.DeleteTexture(dataTexture.Id);
        }

    }
}
