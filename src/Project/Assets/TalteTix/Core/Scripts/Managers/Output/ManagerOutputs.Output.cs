/*
 * Nested output classes that send a mixer's texture to a monitor, an NDI sender, a DeckLink device
 * driven by a DeckLinkOutputManager component, or an AVPro DeckLink output component. The base
 * constructor resolves the output data, its mixer and that mixer's texture. It creates a child
 * GameObject under the manager and subscribes to TextureChanged, so each subclass can repoint its
 * sink when the texture is replaced. Subclasses subscribe to their own setting events in their
 * constructors and remove them in Close. Close also destroys the GameObject, so it has to be
 * called when an output goes away. Update only does work in the two DeckLink variants, where it
 * copies a status string into the output data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Decklink;
using DeckLinkAPI;
using UnityEngine;
using static VideoUtilities.VideoStandards;
using TalteTix;

public partial class ManagerOutputs : Manager
{
    /// <summary>
    /// Common lifetime for all output kinds: construct to start sending, override the playback and
    /// texture hooks, call Close to tear down.
    /// </summary>
    private abstract class Output
    {
        public ManagerOutputs ManagerOutputs;

        public Guid DataOutputId;

        /// <summary>
        /// Texture source of the mixer this output sends; its Texture can be swapped, which is
        /// signalled through TextureChanged.
        /// </summary>
        public DataTexture DataTextureMixer;

        /// <summary>
        /// Child of the manager that carries the per-output components (NDI sender, DeckLink
        /// output); destroyed in Close.
        /// </summary>
        public GameObject OutputGameObject;

        #region Constructor

        /// <summary>
        /// DataOutputId must be assigned before GetDataOutput is called, since the lookups below
        /// chain from it: output data, then mixer, then texture.
        /// </summary>
        public Output(ManagerOutputs managerOutputs, Guid dataOutputId)
        {
            ManagerOutputs = managerOutputs;
            DataOutputId = dataOutputId;

            DataOutput dataOutput = ManagerOutputs.GetDataOutput(DataOutputId);
            DataMixer dataMixer = ManagerOutputs.ManagerMixers.GetDataMixer(dataOutput.MixerId);
            // The texture is fetched with the mixer's id, so one mixer maps to one source texture
            // shared by every output on that mixer.
            DataTextureMixer = ManagerOutputs.ManagerTextures.GetDataTextureSource(dataMixer.Id);

            OutputGameObject = new GameObject();
            OutputGameObject.transform.parent = ManagerOutputs.transform;
            OutputGameObject.name = dataOutput.GetSettingName().Value;

            // Subscribed here and removed in Close; the handler is abstract so each subclass
            // repoints its own sink.
            DataTextureMixer.TextureChanged += OnTextureChanged;
        }

        #endregion

        public abstract void StartPlayback();
        public abstract void StopPlayback();

        public abstract void Update();

        public abstract void OnTextureChanged(object obj, System.EventArgs args);

        /// <summary>
        /// Subclasses call this last, after their own teardown, because it destroys the GameObject
        /// their components live on.
        /// </summary>
        public virtual void Close()
        {
            DataTextureMixer.TextureChanged -= OnTextureChanged;

            Destroy(OutputGameObject);
        }
    }

    /// <summary>
    /// Display output type.
    /// </summary>
    private class OutputDisplay : Output
    {
        private DataOutputDisplay dataOutputDisplay;

        /// <summary>
        /// Canvas created by the latest StartPlayback; replaced whenever the target display setting
        /// changes.
        /// </summary>
        private DisplayCanvas displayCanvas;

        #region Constructor

        /// <summary>
        /// Playback starts right away; changes of target display rebuild the canvas through
        /// OnTargetDisplayValueChanged.
        /// </summary>
        public OutputDisplay(ManagerOutputs managerOutputs, Guid dataOutputId) : base(managerOutputs, dataOutputId)
        {
            dataOutputDisplay = ManagerOutputs.GetDataOutput(DataOutputId) as DataOutputDisplay;

            // Observe changes
            dataOutputDisplay.GetSettingTargetDisplay().ValueChanged += OnTargetDisplayValueChanged;
            
            StartPlayback();
        }

        #endregion

        /// <summary>
        /// Every call instantiates a new canvas from the UI/Common/DisplayCanvas resource, so any
        /// previous canvas must be closed first.
        /// </summary>
        public override void StartPlayback()
        {
            int targetDisplayIndex = dataOutputDisplay.GetTargetDisplayIndex();

            // Only indexes of connected displays are activated; e.g. index 2 with two displays
            // skips activation, but a canvas targeting 2 is still created.
            if (targetDisplayIndex < Display.displays.Length)
            {
                Display.displays[targetDisplayIndex].Activate();
            }

            GameObject displayCanvasGameObject = Instantiate(Resources.Load("UI/Common/DisplayCanvas"), ManagerOutputs.transform) as GameObject;
            displayCanvasGameObject.name = "Display canvas " + targetDisplayIndex.ToString();

            displayCanvas = displayCanvasGameObject.GetComponent<DisplayCanvas>();
            displayCanvas.Initialize();

            displayCanvas.SetTargetDisplay(targetDisplayIndex);
            displayCanvas.SetSreenTexture(DataTextureMixer.Texture);
        }

        /// <summary>
        /// Only detaches the texture; the canvas stays alive until Close or a display change closes
        /// it.
        /// </summary>
        public override void StopPlayback()
        {
            displayCanvas.SetSreenTexture(null);
        }

        public override void Update()
        {
        }

        // Update render target texture
        public override void OnTextureChanged(object obj, EventArgs args)
        {
            displayCanvas.SetSreenTexture(DataTextureMixer.Texture);
        }

        /// <summary>
        /// Order matters: detach the texture, close the old canvas, then StartPlayback builds a
        /// fresh canvas for the new index.
        /// </summary>
        private void OnTargetDisplayValueChanged(object obj, EventArgs args)
        {
            StopPlayback();

            displayCanvas.Close();

            StartPlayback();
        }

        /// <summary>
        /// Unsubscribes first so a late display change cannot rebuild the canvas being closed.
        /// </summary>
        public override void Close()
        {
            dataOutputDisplay.GetSettingTargetDisplay().ValueChanged -= OnTargetDisplayValueChanged;

            StopPlayback();

            displayCanvas.Close();
            
            base.Close();
        }
    }

    /// <summary>
    /// NDI output type.
    /// </summary>
    private class OutputNDI : Output
    {
        /// <summary>
        /// Component added to OutputGameObject; it is destroyed along with that object in base
        /// Close.
        /// </summary>
        public Klak.Ndi.NdiSender NdiSender;

        private DataOutputNDI dataOutputNdi;

        #region Constructor

        public OutputNDI(ManagerOutputs managerOutputs, Guid dataOutputId) : base(managerOutputs, dataOutputId)
        {
            dataOutputNdi = ManagerOutputs.GetDataOutput(DataOutputId) as DataOutputNDI;

            // Create and configure NDI
            NdiSender = OutputGameObject.AddComponent<Klak.Ndi.NdiSender>();
            NdiSender.SetResources(Resources.Load("System/NdiResources") as Klak.Ndi.NdiResources);
            // Texture capture makes the sender read sourceTexture directly, which OnTextureChanged
            // keeps current.
            NdiSender.captureMethod = Klak.Ndi.CaptureMethod.Texture;
            NdiSender.sourceTexture = DataTextureMixer.Texture;

            DataMixer dataMixer = ManagerOutputs.ManagerMixers.GetDataMixer(dataOutputNdi.MixerId);
            // Stream name is the fixed prefix plus the mixer name, kept in sync by
            // OnNameValueChanged.
            NdiSender.ndiName = "TALTETIX - " + dataMixer.GetName();

            // Picks the NDI frame rate whose FrameRate exactly equals the application video
            // standard's rate. The public static FrameRateData fields of FrameRates are read via
            // reflection and compared with float equality, e.g. a standard of 25 matches a preset
            // of 25. If several match, the last one enumerated wins; if none match, FrameRate
            // keeps its default.
            float framerate = ManagerOutputs.ManagerApplication.DataApplication.GetVideoStandard().Framerate;
            foreach (var item in typeof(Klak.Ndi.NdiSender.FrameRates).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public).Where(f => f.FieldType == typeof(Klak.Ndi.NdiSender.FrameRates.FrameRateData)).ToDictionary(f => f.Name, f => (Klak.Ndi.NdiSender.FrameRates.FrameRateData)f.GetValue(null)))
            {
                if (item.Value.FrameRate == framerate)
                {
                    NdiSender.FrameRate = (Klak.Ndi.NdiSender.FrameRates.FrameRateData)typeof(Klak.Ndi.NdiSender.FrameRates).GetField(item.Key).GetValue(null);
                }
            }

            // Observe changes
            dataMixer.GetSettingName().ValueChanged += OnNameValueChanged;

            StartPlayback();
        }

        #endregion

        /// <summary>
        /// Disabling before enabling restarts the sender even if it was already running.
        /// </summary>
        public override void StartPlayback()
        {
            StopPlayback();

            NdiSender.enabled = true;
        }

        public override void StopPlayback()
        {
            // The null test lets StopPlayback run even if the sender component no longer exists.
            if (NdiSender != null)
            {
                NdiSender.enabled = false;
            }
        }

        public override void Update()
        {
        }

        // Update render target texture
        public override void OnTextureChanged(object obj, EventArgs args)
        {
            NdiSender.sourceTexture = DataTextureMixer.Texture;
        }

        // Real-time name to be updated
        public void OnNameValueChanged(object obj, EventArgs args)
        {
            // The sender is expected to be the mixer's name parameter; its current Value becomes
            // the new stream name.
            NdiSender.ndiName = "TALTETIX - " + (obj as DataParameterString).Value;
        }

        public override void Close()
        {
            StopPlayback();

            // The mixer is looked up again by MixerId to remove the handler added in the
            // constructor.
            ManagerOutputs.ManagerMixers.GetDataMixer(dataOutputNdi.MixerId).GetSettingName().ValueChanged -= OnNameValueChanged;

            base.Close();
        }
    }

    /// <summary>
    /// DeckLink output type.
    /// </summary>
    private partial class OutputDeckLink : Output
    {
        private DataOutputDeckLink dataOutputDeckLink;

        /// <summary>
        /// Component that drives the hardware; holds the current device, display mode and pixel
        /// format.
        /// </summary>
        DeckLinkOutputManager deckLinkOutputManager;

        /// <summary>
        /// Entries parallel to the display mode setting's Values, so a setting index picks an entry
        /// here.
        /// </summary>
        private List<DeckLinkManager.DisplayModeEntry> displayModeList;
        /// <summary>
        /// Supported pixel formats, parallel to the pixel format setting's Values.
        /// </summary>
        private List<DeckLinkManager.StringObjectPair<_BMDPixelFormat>> pixelFormatList;

        #region Constructor

        public OutputDeckLink(ManagerOutputs managerOutputs, Guid dataOutputId) : base(managerOutputs, dataOutputId)
        {
            dataOutputDeckLink = ManagerOutputs.GetDataOutput(DataOutputId) as DataOutputDeckLink;

            displayModeList = new List<DeckLinkManager.DisplayModeEntry>();
            pixelFormatList = new List<DeckLinkManager.StringObjectPair<_BMDPixelFormat>>();

            deckLinkOutputManager = OutputGameObject.AddComponent<DeckLinkOutputManager>();
            deckLinkOutputManager.DeckLinkManager = ManagerOutputs.DeckLinkManager;

            // The manager takes a RenderTexture; the as-cast gives null if the mixer texture is
            // another kind.
            deckLinkOutputManager.OutputTexture = DataTextureMixer.Texture as RenderTexture;

            // Observe changes
            dataOutputDeckLink.GetSettingDeckLinkDeviceName().ValueChanged += OnDeckLinkDeviceNameValueChanged;
            dataOutputDeckLink.GetSettingDeckLinkDisplayMode().ValueChanged += OnDeckLinkDisplayModeValueChanged;
            dataOutputDeckLink.GetSettingDeckLinkPixelFormat().ValueChanged += OnDeckLinkPixelFormatValueChanged;

            // Hardware events all funnel into UpdateDeviceList so the device choices and busy
            // icons stay current.
            ManagerOutputs.DeckLinkManager.DeviceListChanged += OnDeviceListChanged;
            ManagerOutputs.DeckLinkManager.DeviceRemoved += OnDeviceRemoved;
            ManagerOutputs.DeckLinkManager.DeviceStatusChanged += OnDeviceStatusChanged;

            // Settings are applied first so the refreshes below can read the chosen device and
            // mode.
            StartPlayback();

            UpdateDeviceList();
            UpdateDisplayModeList();
            UpdatePixelFormatList();
        }

        #endregion

        /// <summary>
        /// Order matters: SetDevice rebuilds the display mode list and SetDisplayMode rebuilds the
        /// pixel format list, which each later step indexes into. Each setter also restarts
        /// playback, so the manager's StartPlayback runs several times here.
        /// </summary>
        public override void StartPlayback()
        {
            SetDevice(dataOutputDeckLink.GetSettingDeckLinkDeviceName().Value);
            SetDisplayMode(dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Value);
            SetPixelFormat(dataOutputDeckLink.GetSettingDeckLinkPixelFormat().Value);

            deckLinkOutputManager.StartPlayback();
        }

        public override void Update()
        {
            // Polls the manager's status into the output data.
            dataOutputDeckLink.Status = deckLinkOutputManager.Status;
        }

        public override void StopPlayback()
        {
            deckLinkOutputManager.StopPlayback();
        }

        private void OnDeviceListChanged(object obj, EventArgs args)
        {
            UpdateDeviceList();
        }

        private void OnDeviceRemoved(object obj, EventArgs args) => UpdateDeviceList();

        private void OnDeviceStatusChanged(object obj, DeckLinkDeviceStatusChangedEventArgs args)
        {
            // Only a change to the busy status refreshes the list, so the busy and available icons
            // update.
            if (args != null && args.StatusId == _BMDDeckLinkStatusID.bmdDeckLinkStatusBusy)
            {
                UpdateDeviceList();
            }
        }

        // Update render target texture
        public override void OnTextureChanged(object obj, EventArgs args)
        {
            deckLinkOutputManager.OutputTexture = DataTextureMixer.Texture as RenderTexture;
        }

        public void OnDeckLinkDeviceNameValueChanged(object obj, EventArgs args)
        {
            SetDevice(dataOutputDeckLink.GetSettingDeckLinkDeviceName().Value);
        }

        public void OnDeckLinkDisplayModeValueChanged(object obj, EventArgs args)
        {
            SetDisplayMode(dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Value);
        }

        public void OnDeckLinkPixelFormatValueChanged(object obj, EventArgs args)
        {
            SetPixelFormat(dataOutputDeckLink.GetSettingDeckLinkPixelFormat().Value);
        }

        /// <summary>
        /// Rebuilds device names and their busy icons in matching order, then reselects the active
        /// device by name.
        /// </summary>
        private void UpdateDeviceList()
        {
            dataOutputDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Clear();

            List<string> deviceNames = new List<string>();
            var list = ManagerOutputs.DeckLinkManager.GetPlaybackDeviceList();
            
            foreach (DeckLinkManager.StringObjectPair<DeckLinkDevice> device in list)
            {
                deviceNames.Add(device.Name);

                if (device.Value.IsBusy)
                {
                    dataOutputDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Add(ManagerOutputs.SpriteDeviceBusy);
                }
                else
                {
                    dataOutputDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Add(ManagerOutputs.SpriteDeviceAvailable);
                }
            }
            dataOutputDeckLink.GetSettingDeckLinkDeviceName().Values = deviceNames;

            // The selection is restored by name without notify, so the rebuild does not fire
            // SetDevice again. E.g. if the active device moves from position 1 to 0 in the new
            // list, the value becomes 0. With no active device, or one no longer listed, it
            // becomes -1.
            if (deckLinkOutputManager.DeckLinkOutputDevice != null)
            {
                int index = dataOutputDeckLink.GetSettingDeckLinkDeviceName().Values.IndexOf(deckLinkOutputManager.DeckLinkOutputDevice.DeviceName);

                if (index > -1)
                {
                    dataOutputDeckLink.GetSettingDeckLinkDeviceName().SetValueWithoutNotify(new DataParameterList(index));
                }
                else
                {
                    dataOutputDeckLink.GetSettingDeckLinkDeviceName().SetValueWithoutNotify(new DataParameterList(-1));
                }
            }
            else
            {
                dataOutputDeckLink.GetSettingDeckLinkDeviceName().SetValueWithoutNotify(new DataParameterList(-1));
            }
        }

        /// <summary>
        /// Rebuilds the modes of the current device; with no device, both lists end up empty.
        /// </summary>
        private void UpdateDisplayModeList()
        {
            displayModeList.Clear();

            List<string> displayModeNames = new List<string>();

            if (deckLinkOutputManager.DeckLinkOutputDevice != null)
            {
                foreach (IDeckLinkDisplayMode displayModeItem in deckLinkOutputManager.DeckLinkOutputDevice)
                {
                    displayModeList.Add(new DeckLinkManager.DisplayModeEntry(displayModeItem));

                    displayModeItem.GetName(out string name);
                    displayModeNames.Add(name);
                }
            }

            dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Values = displayModeNames;

            // A default is chosen only when no mode is selected, e.g. after SetDevice reset the
            // setting to -1.
            if (dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Value == -1)
            {
                if (displayModeList.Count > 0)
                {
                    VideoStandard videoStandard = ManagerOutputs.ManagerApplication.DataApplication.GetVideoStandard();

                    // Fallback is the first mode when nothing matches the application video
                    // standard.
                    IDeckLinkDisplayMode defaultDisplayMode = displayModeList[0].displayMode;

                    // A mode wins when width, height, integer frame rate and scan type all match;
                    // if several match, the last one wins.
                    foreach (DeckLinkManager.DisplayModeEntry displayModeItem in displayModeList)
                    {
                        // Check resolution
                        if (displayModeItem.displayMode.GetWidth() == videoStandard.Width && displayModeItem.displayMode.GetHeight() == videoStandard.Height)
                        {
                            // Check framerate
                            displayModeItem.displayMode.GetFrameRate(out long frameDuration, out long timeScale);

                            // Long integer division: timeScale 50000 over frameDuration 1000 gives
                            // 50, while 30000 over 1001 gives 29.
                            if (timeScale / frameDuration == videoStandard.Framerate)
                            {
                                // Check field dominance
                                if (videoStandard.Interlaced)
                                {
                                    // Interlaced standards accept only lower-field-first modes;
                                    // progressive ones require progressive frames.
                                    if (displayModeItem.displayMode.GetFieldDominance() == _BMDFieldDominance.bmdLowerFieldFirst)
                                    {
                                        defaultDisplayMode = displayModeItem.displayMode;
                                    }
                                }
                                else
                                {
                                    if (displayModeItem.displayMode.GetFieldDominance() == _BMDFieldDominance.bmdProgressiveFrame)
                                    {
                                        defaultDisplayMode = displayModeItem.displayMode;
                                    }
                                }
                            }
                        }
                    }

                    int index = displayModeList.FindIndex(item => item.displayMode == defaultDisplayMode);

                    if (index > -1)
                    {
                        // Unlike the device list, this goes through Value rather than
                        // SetValueWithoutNotify.
                        dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Value = index;
                    }
                    else
                    {
                        dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Value = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the pixel formats the device reports as supported for the current display mode.
        /// </summary>
        private void UpdatePixelFormatList()
        {
            pixelFormatList.Clear();

            List<string> pixelFormatNames = new List<string>();

            if (deckLinkOutputManager.DeckLinkOutputDevice != null && deckLinkOutputManager.DeckLinkDisplayMode != null)
            {
                foreach (DeckLinkManager.StringObjectPair<_BMDPixelFormat> pixelFormat in DeckLinkManager.BmdPixelFormatList.Where((pf, ret) =>
                    deckLinkOutputManager.DeckLinkOutputDevice.IsVideoModeSupported(deckLinkOutputManager.DeckLinkDisplayMode, pf.Value)))
                {
                    pixelFormatList.Add(pixelFormat);
                    pixelFormatNames.Add(pixelFormat.Name);
                }

                // If the manager's current format is not supported in this mode, it switches to
                // the first one that is. With nothing supported, the format is left unchanged.
                if (pixelFormatList.FindIndex(item => item.Value == deckLinkOutputManager.BMDPixelFormat) == -1)
                {
                    if (pixelFormatList.Count > 0)
                    {
                        deckLinkOutputManager.BMDPixelFormat = pixelFormatList[0].Value;
                    }
                }
            }

            // Published even when empty, so the setting never offers formats from a previous mode.
            dataOutputDeckLink.GetSettingDeckLinkPixelFormat().Values = pixelFormatNames;
        }

        /// <summary>
        /// The setting index is turned into a name from its Values; "None" is used when there are
        /// no devices or the index is -1.
        /// </summary>
        private void SetDevice(int deviceIndex)
        {
            string deviceName = "None";

            if (dataOutputDeckLink.GetSettingDeckLinkDeviceName().Values.Count > 0 && deviceIndex > -1)
            {
                deviceName = dataOutputDeckLink.GetSettingDeckLinkDeviceName().Values[deviceIndex];
            }
            else
            {
                // With no device, playback stops and the mode and format selections are cleared,
                // so the next mode refresh picks a default.
                deckLinkOutputManager.StopPlayback();

                dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Value = -1;
                dataOutputDeckLink.GetSettingDeckLinkPixelFormat().Value = -1;
            }

            // The device is matched by name in a freshly queried playback list rather than by
            // index.
            DeckLinkDevice device = ManagerOutputs.DeckLinkManager.GetPlaybackDeviceList().Find(device => device.Name == deviceName).Value;
            deckLinkOutputManager.SetDevice(device);

            // Update available display mode list
            UpdateDisplayModeList();

            deckLinkOutputManager.StartPlayback();
        }

        /// <summary>
        /// Resolves the selected mode by comparing each entry's ToString with the chosen name; "-"
        /// stands for no selection.
        /// </summary>
        private void SetDisplayMode(int displayModeIndex)
        {
            string displayModeName = "-";

            if (dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Values.Count > 0 && displayModeIndex > -1)
            {
                displayModeName = dataOutputDeckLink.GetSettingDeckLinkDisplayMode().Values[displayModeIndex];
            }

            IDeckLinkDisplayMode displayMode = displayModeList.Find(displayMode => displayMode.ToString() == displayModeName).displayMode;
            deckLinkOutputManager.SetDisplayMode(displayMode);

            // Update available pixel format list
            UpdatePixelFormatList();

            deckLinkOutputManager.StartPlayback();
        }

        /// <summary>
        /// Resolves the format by name from pixelFormatList the same way modes are resolved, then
        /// restarts playback.
        /// </summary>
        private void SetPixelFormat(int pixelFormatIndex)
        {
            string pixelFormatName = "-";
            if (dataOutputDeckLink.GetSettingDeckLinkPixelFormat().Values.Count > 0 && pixelFormatIndex > -1)
            {
                pixelFormatName = dataOutputDeckLink.GetSettingDeckLinkPixelFormat().Values[pixelFormatIndex];

                // Logs the chosen format name to the Unity console.
                print("pixelFormatName " + pixelFormatName);
            }

            _BMDPixelFormat displayMode = pixelFormatList.Find(pixelFormat => pixelFormat.Name == pixelFormatName).Value;
            deckLinkOutputManager.SetPixelFormat(displayMode);

            deckLinkOutputManager.StartPlayback();
        }

        /// <summary>
        /// Playback stops before the device events are unsubscribed; base Close then destroys the
        /// manager component.
        /// </summary>
        public override void Close()
        {
            StopPlayback();

            ManagerOutputs.DeckLinkManager.DeviceListChanged -= OnDeviceListChanged;
            ManagerOutputs.DeckLinkManager.DeviceRemoved -= OnDeviceRemoved;
            ManagerOutputs.DeckLinkManager.DeviceStatusChanged -= OnDeviceStatusChanged;

            dataOutputDeckLink.GetSettingDeckLinkDeviceName().ValueChanged -= OnDeckLinkDeviceNameValueChanged;
            dataOutputDeckLink.GetSettingDeckLinkDisplayMode().ValueChanged -= OnDeckLinkDisplayModeValueChanged;
            dataOutputDeckLink.GetSettingDeckLinkPixelFormat().ValueChanged -= OnDeckLinkPixelFormatValueChanged;

            base.Close();
        }
    }
    
    /// <summary>
    /// AVPro DeckLink output type.
    /// </summary>
    private class OutputAvProDeckLink : Output
    {
        private DataOutputAvProDeckLink dataOutputAvProDeckLink;

        /// <summary>
        /// First AVPro DeckLink manager found in the scene; it is the source for device lookups by
        /// name or index.
        /// </summary>
        private RenderHeads.Media.AVProDeckLink.DeckLinkManager avProDeckLinkManager;
        private RenderHeads.Media.AVProDeckLink.DeckLinkOutput avProDeckLinkOutput;

        private List<DeckLinkManager.DisplayModeEntry> displayModeList;
        private List<DeckLinkManager.StringObjectPair<_BMDPixelFormat>> pixelFormatList;

        #region Constructor

        public OutputAvProDeckLink(ManagerOutputs managerOutputs, Guid dataOutputId) : base(managerOutputs, dataOutputId)
        {
            dataOutputAvProDeckLink = ManagerOutputs.GetDataOutput(DataOutputId) as DataOutputAvProDeckLink;

            displayModeList = new List<DeckLinkManager.DisplayModeEntry>();
            pixelFormatList = new List<DeckLinkManager.StringObjectPair<_BMDPixelFormat>>();

            // The manager is taken from the scene rather than created here.
            avProDeckLinkManager = FindObjectOfType<RenderHeads.Media.AVProDeckLink.DeckLinkManager>();

            // Create and configure AvPro DeckLink output
            avProDeckLinkOutput = OutputGameObject.AddComponent<RenderHeads.Media.AVProDeckLink.DeckLinkOutput>();
            // The second argument is passed as null; only the mixer texture is handed to the
            // output.
            avProDeckLinkOutput.SetSourceTexture(DataTextureMixer.Texture, null);

            // Observe changes
            dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().ValueChanged += OnDeckLinkDeviceNameValueChanged;
            dataOutputAvProDeckLink.GetSettingDeckLinkDisplayMode().ValueChanged += OnDeckLinkDisplayModeValueChanged;

            // Device and mode lists are filled before UpdateOutputSettings, which reads the
            // selected indexes from them.
            UpdateDeckLinkDeviceList();
            UpdateDeckLinkDeviceDisplayModeList();

            UpdateOutputSettings();
        }

        #endregion

        /// <summary>
        /// Always stops output first, then copies the device and mode indexes. Output begins only
        /// when both are set, so -1 in either leaves it stopped.
        /// </summary>
        private void UpdateOutputSettings()
        {
            StopPlayback();

            avProDeckLinkOutput.DeviceIndex = dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().Value;
            // The mode index also fixes the pixel format, since each mode entry pairs a mode with
            // a format.
            avProDeckLinkOutput.ModeIndex = dataOutputAvProDeckLink.GetDeckLinkDisplayMode();

            if (dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().Value != -1 && dataOutputAvProDeckLink.GetDeckLinkDisplayMode() != -1)
            {
                avProDeckLinkOutput.Begin(false);
            }
        }

        /// <summary>
        /// The device list refreshes afterwards so the busy icons reflect this output having
        /// started.
        /// </summary>
        public override void StartPlayback()
        {
            UpdateOutputSettings();

            UpdateDeckLinkDeviceList();
        }

        public override void Update()
        {
            if (avProDeckLinkOutput.Device != null)
            {
                // Reports dropped input signal count and health while a device is attached.
                dataOutputAvProDeckLink.Status = "Drop: " + avProDeckLinkOutput.Device.DroppedInputSignalCount + " Health: " + avProDeckLinkOutput.Device.HealthStatus;
            }
            else
            {
                dataOutputAvProDeckLink.Status = "Not started";
            }
        }

        public override void StopPlayback()
        {
            avProDeckLinkOutput.StopOutput();
        }

        // Update render target texture
        public override void OnTextureChanged(object obj, EventArgs args)
        {
            avProDeckLinkOutput.SetSourceTexture(DataTextureMixer.Texture, null);
        }

        /// <summary>
        /// A newly chosen device that is busy for input or output is rejected by resetting the
        /// selection to -1. Reselecting the device already in use is allowed.
        /// </summary>
        public void OnDeckLinkDeviceNameValueChanged(object obj, EventArgs args)
        {
            RenderHeads.Media.AVProDeckLink.Device device = avProDeckLinkManager.GetDeviceByName(dataOutputAvProDeckLink.GetDeckLinkDeviceName());
            if (device != null && device != avProDeckLinkOutput.Device)
            {
                if (device.IsInputBusy || device.IsOutputBusy)
                {
                    dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().Value = -1;
                }
            }

            // Lists are refreshed before settings are reapplied, so the mode list matches the new
            // device.
            UpdateDeckLinkDeviceList();
            UpdateDeckLinkDeviceDisplayModeList();

            UpdateOutputSettings();
        }

        /// <summary>
        /// Settings are applied first, then the mode list is refreshed for the current device.
        /// </summary>
        public void OnDeckLinkDisplayModeValueChanged(object obj, EventArgs args)
        {
            UpdateOutputSettings();

            UpdateDeckLinkDeviceDisplayModeList();
        }

        /// <summary>
        /// Names and busy icons are added in device index order, so the setting value equals the
        /// AVPro device index.
        /// </summary>
        private void UpdateDeckLinkDeviceList()
        {
            dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().Values.Clear();
            dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Clear();

            List<string> StringList = new List<string>();
            for (int i = 0; i < avProDeckLinkManager.NumDevices; i++)
            {
                StringList.Add(avProDeckLinkManager.GetDeviceByDeviceIndex(i).Name);

                if (avProDeckLinkManager.GetDeviceByDeviceIndex(i).IsInputBusy || avProDeckLinkManager.GetDeviceByDeviceIndex(i).IsOutputBusy)
                {
                    dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Add(ManagerOutputs.SpriteDeviceBusy);
                }
                else
                {
                    dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Add(ManagerOutputs.SpriteDeviceAvailable);
                }
            }
            dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().Values = StringList;
        }

        private void UpdateDeckLinkDeviceDisplayModeList()
        {
            dataOutputAvProDeckLink.GetSettingDeckLinkDisplayMode().Values.Clear();

            List<string> StringList = new List<string>();

            // Each entry joins the mode and pixel format descriptions, so one index selects both.
            RenderHeads.Media.AVProDeckLink.Device device = avProDeckLinkManager.GetDeviceByName(dataOutputAvProDeckLink.GetDeckLinkDeviceName());
            if (device != null)
            {
                for (int i = 0; i < device.NumOutputModes; i++)
                {
                    StringList.Add(device.OutputModes[i].ModeDescription + " - " + device.OutputModes[i].PixelFormatDescription);
                }
            }
            dataOutputAvProDeckLink.GetSettingDeckLinkDisplayMode().Values = StringList;
        }

        /// <summary>
        /// Stops output before unsubscribing; base Close then destroys the AVPro output component.
        /// </summary>
        public override void Close()
        {
            StopPlayback();

            dataOutputAvProDeckLink.GetSettingDeckLinkDeviceName().ValueChanged -= OnDeckLinkDeviceNameValueChanged;
            dataOutputAvProDeckLink.GetSettingDeckLinkDisplayMode().ValueChanged -= OnDeckLinkDisplayModeValueChanged;

            base.Close();
        }
    }
}
