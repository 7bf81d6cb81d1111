/*
 * Keeps the list of configured video inputs and, for each loaded one, a live capture object that
 * reads frames from an NDI receiver, a DeckLink input manager, an AVPro DeckLink input or a webcam
 * texture. The configuration records live in Inputs. LoadInput builds the nested capture class
 * that matches a record's type; that object creates a child GameObject and a texture record, and
 * it subscribes to the record's settings so edits take effect live. Every frame, Update has each
 * capture object copy its latest frame into that texture, optionally through a chain of delay
 * render textures. Deleting an input closes its capture object and removes its texture record, and
 * InputsListChanged reports loads and removals.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Diagnostics;
using System.Collections.Generic;

using Debug = UnityEngine.Debug;

using io = System.IO;

using TMPro;
using TalteTix;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

/// <summary>
/// Owns two parallel lists: the DataInput configuration records and the runtime Input capture
/// objects. They are linked by the record Id, which each capture object keeps as InputId.
/// </summary>
public class ManagerInputs : Manager
{
	//PUBLIC VARIABLES

	public DeckLinkManager DeckLinkManager;

	/// <summary>
	/// These two sprites are added as item images to the device dropdown settings, one per listed
	/// device, to mark devices as free or busy.
	/// </summary>
	public Sprite SpriteDeviceAvailable;
	public Sprite SpriteDeviceBusy;

	//PRIVATE VARIABLES

	private List<Input> inputs;

	/// <summary>
	/// Passed into each capture object's constructor. Every capture class in this file calls it at
	/// the end of its constructor, so it runs synchronously inside LoadInput.
	/// </summary>
	public delegate void InputLoadedCallBack();
	/// <summary>
	/// Handed to StopCapture. Each implementation here calls it right after stopping, which is how
	/// Close chains its cleanup after the stop.
	/// </summary>
	public delegate void InputStoppedCallBack();

	/// <summary>
	/// Holds the configuration records, loaded or not. It is null until Initialize runs, so every
	/// other member that touches it needs Initialize to have been called first.
	/// </summary>
	public List<DataInput> Inputs { get; set; }

	/// <summary>
	/// The sender is the DataInput that was loaded or deleted. When DeleteInputs clears the whole
	/// list, the sender is null.
	/// </summary>
	public event EventHandler InputsListChanged;





	// GENERAL METHODS

	public override void Initialize()
    {
		//MANAGERS
		FindManagers();

		//LISTS
		Inputs = new List<DataInput>();
		// Holds one runtime capture object per loaded record. Update iterates it every frame.
		inputs = new List<Input>();

		//SET INITIALIZED
		Initialized = true;
    }

	/// <summary>
	/// Picks a factory by the exact runtime type passed in, so subclasses of these types don't
	/// match. Any other type returns null and adds nothing.
	/// </summary>
	public DataInput AddInput(Type dataInputType)
    {
		// Each factory names the new record "Input N", with N one more than the current count.
		// With two records the next is "Input 3". After a deletion this can repeat a name that is
		// still in use.
		if (dataInputType == typeof(DataInputNDI))
			return AddInputNdi();

		else if (dataInputType == typeof(DataInputDeckLink))
			return AddInputDeckLink();

		else if (dataInputType == typeof(DataInputAvProDeckLink))
			return AddInputAvProDeckLink();

		else if (dataInputType == typeof(DataInputWDM))
			return AddInputWDM();

		// The unknown-type case: the list stays unchanged and no InputsListChanged event is
		// raised.
		return null;
    }

    /// <summary>
    /// Appends an existing record as it is, without calling Initialize, without renaming it and
    /// without raising InputsListChanged. The record stays unloaded until LoadInputs or LoadInput
    /// runs.
    /// </summary>
    public void AddInput(DataInput dataInput)
    {
        Inputs.Add(dataInput);
    }

    private DataInput AddInputNdi()
    {
        DataInputNDI dataInput = new DataInputNDI();
        dataInput.Initialize();
        // The count is read before the Add on the next line, so the name uses the count plus one.
        dataInput.GetSettingName().Value = "Input " + (Inputs.Count + 1);
        Inputs.Add(dataInput);
        return dataInput;
    }

    private DataInput AddInputDeckLink()
    {
        DataInputDeckLink dataInput = new DataInputDeckLink();
        dataInput.Initialize();
        dataInput.GetSettingName().Value = "Input " + (Inputs.Count + 1);
        Inputs.Add(dataInput);
        return dataInput;
    }

    private DataInput AddInputAvProDeckLink()
    {
        DataInputAvProDeckLink dataInput = new DataInputAvProDeckLink();
        dataInput.Initialize();
        dataInput.GetSettingName().Value = "Input " + (Inputs.Count + 1);
        Inputs.Add(dataInput);
        return dataInput;
    }

    private DataInput AddInputWDM()
    {
        DataInputWDM dataInput = new DataInputWDM();
        dataInput.Initialize();
        dataInput.GetSettingName().Value = "Input " + (Inputs.Count + 1);
        Inputs.Add(dataInput);
        return dataInput;
    }

	/// <summary>
	/// Loads only the records whose Loaded flag is false, so calling it again after new inputs are
	/// added doesn't duplicate capture objects for inputs that are already running.
	/// </summary>
	public void LoadInputs() 
	{
		//LOAD ALL BUT THE ONES ALREADY LOADED
		List <DataInput> inputsToLoad = Inputs.FindAll(dataItem => dataItem.Loaded == false);

		//SEQUENCE PROGRESSIONBOX
		List <string> movieNames = new List <string>();
		// Registers one progress sub-step per input, named after the input, before any loading
		// starts. This lets the progress box show the full list up front.
		foreach (DataInput dataInput in inputsToLoad)
			movieNames.Add(dataInput.GetSettingName().Value);
		// Together with the two progress calls below, the "Inputs" step key must match the step
		// the progress box was set up with.
		ManagerUI.ProgressionBox.SetSubSteps("Inputs", movieNames);

		//LOAD INPUTS
		foreach(DataInput dataInput in inputsToLoad)
        {
			//SET PROGRESSIONBOX CURRETNSUBSTEP
			ManagerUI.ProgressionBox.SetCurrentProgressionStep("Inputs", dataInput.GetSettingName().Value);

			// The callback sets the sub-step to 1, which is complete. Capture constructors call it
			// synchronously, so each sub-step finishes before the loop moves on. Each iteration's
			// lambda captures its own dataInput.
			LoadInput(dataInput.Id,
				delegate () {
					ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Inputs", dataInput.GetSettingName().Value, 1f);
				}
			);
		}
	}

    /// <summary>
    /// The inputId must name a record in Inputs, because the result of the lookup is dereferenced
    /// straight away. The capture class is chosen by the record's exact runtime type. Its
    /// constructor does all the setup and calls inputLoadedCallBack before it returns. After that
    /// the record is marked Loaded and listeners are told.
    /// </summary>
    public void LoadInput(Guid inputId, InputLoadedCallBack inputLoadedCallBack)
    {
        //GET DATAINPUT
        DataInput dataInput = GetDataInput(inputId);

		//PROCESS
		Input input = null;

		//NDI
		if (dataInput.GetType() == typeof(DataInputNDI))
			input = new InputNDI(this, inputId, inputLoadedCallBack);

		//DECKLINK
		else if (dataInput.GetType() == typeof(DataInputDeckLink))
			input = new InputDeckLink(this, inputId, inputLoadedCallBack);

		//AVPRODECKLINK
		else if (dataInput.GetType() == typeof(DataInputAvProDeckLink))
			input = new InputAvProDeckLink(this, inputId, inputLoadedCallBack);

		//WDM
		else if (dataInput.GetType() == typeof(DataInputWDM))
			input = new InputWDM(this, inputId, inputLoadedCallBack);

        //ADD TO LIST
        inputs.Add(input);

        //LOADED
        dataInput.Loaded = true;

        //CALLBACK
        InputsListChanged?.Invoke(dataInput, null);
	}

    /// <summary>
    /// Closes and drops the runtime capture object if there is one, and always clears the record's
    /// Loaded flag. The record itself stays in Inputs, so it can be loaded again later.
    /// </summary>
    private void UnloadInput(Guid inputId)
    {
        //GET RECORD
        Input input = inputs.Find(input => input.InputId == inputId);

        //IF FOUND
        if (input != null)
        {
			//STOP CAPTURE INPUT
			input.Close();

			//RM FROM LIST
			inputs.Remove(input);
		}

        //LOADED
        GetDataInput(inputId).Loaded = false;
	}

    /// <summary>
    /// Closes every input's capture object and texture record before clearing the list. The single
    /// event afterwards has a null sender.
    /// </summary>
    public void DeleteInputs()
    {
        //UNLOAD DRIVERS
        foreach (DataInput dataInput in Inputs)
            CloseInput(dataInput.Id);

        //DELETE ALL
        Inputs.Clear();

		//CALLBACK
		InputsListChanged?.Invoke(null, null);
	}

    /// <summary>
    /// Looks the record up before closing it, so the same reference can be removed from Inputs and
    /// passed as the event sender afterwards.
    /// </summary>
    public void DeleteInput(Guid inputId)
    {
        //GET DATA INPUT
        DataInput dataInput = GetDataInput(inputId);

        //CLOSE INPUT, STOP CAPTURE
        CloseInput(inputId);

        //RM FROM LIST
        Inputs.Remove(dataInput);

        //INFORM CALLBACK
        InputsListChanged?.Invoke(dataInput, null);
    }

    /// <summary>
    /// Unloading comes first, so the capture object stops writing into the texture before the
    /// texture record is deleted. A missing texture record is skipped.
    /// </summary>
    private void CloseInput(Guid inputId)
    {
		//UNLOAD INPUT, STOP CAPTURE
		UnloadInput(inputId);

        //GET RELATED DATATEXTURE
        DataTexture dataTexture = ManagerInputs.ManagerTextures.GetDataTextureSource(inputId);

        //IF FOUND
        if (dataTexture != null)
			ManagerInputs.ManagerTextures.DeleteTexture(dataTexture.Id);
    }

    /// <summary>
    /// Returns null when no record has the given Id. Many callers dereference the result directly.
    /// </summary>
    public DataInput GetDataInput(Guid id)
    {
        return Inputs.Find(input => input.Id == id);
    }

    /// <summary>
    /// Returns -1 when no record has the given Id, as List.FindIndex does.
    /// </summary>
    public int GetDataInputIndex(Guid id)
    {
        return Inputs.FindIndex(input => input.Id == id);
    }


	/// <summary>
	/// Unity calls this once per frame. Each capture object then applies settings changes and
	/// pushes its current frame through its delay chain into its output texture.
	/// </summary>
	private void Update()
    {
		//CHANGE AND APPLY SETTINGS, UPLOAD DATA, UPDATE CAPTURE FROM SUBSYSTEMS
		foreach (Input input in inputs)
            input.Update();
	}

    /// <summary>
    /// The shared lifecycle of a capture source. The base constructor prepares the GameObject, the
    /// output texture record, the placeholder capture texture and the delay buffer. The subclass
    /// constructor then attaches the real capture component, and Update copies InputTexture into
    /// the output each frame.
    /// </summary>
    private abstract class Input
    {
        /// <summary>
        /// The owning manager. It is used to look up the record and to reach the texture manager
        /// and the DeckLink manager.
        /// </summary>
        public ManagerInputs ManagerInputs;
        public Guid InputId;
        public InputLoadedCallBack InputLoadedCallBack;

        /// <summary>
        /// A child of the manager's transform that carries the capture components. Destroying it in
        /// Close removes them as well.
        /// </summary>
        public GameObject InputGameObject;
        /// <summary>
        /// The newest captured frame. Subclasses either assign it directly or let the base class's
        /// UpdateTexture recreate it at a new size. Update reads it each frame.
        /// </summary>
        public Texture InputTexture;
        private DataTextureInput dataTextureInput;
        /// <summary>
        /// A ring of render textures, as long as the delay in frames. Index 0 holds the newest
        /// delayed frame and the last index holds the oldest.
        /// </summary>
        private RenderTexture[] delayTextureBuffer;
        private DataInput dataInput;
        private int delay;

        public abstract void StartCapture();

        public abstract void StopCapture(InputStoppedCallBack inputStoppedCallBack);

        /// <summary>
        /// This runs before the subclass constructor body, so only base members are used here. The
        /// delay subscription made here is removed in the base Close.
        /// </summary>
        public Input(ManagerInputs managerInputs, Guid inputId, InputLoadedCallBack inputLoadedCallBack)
        {
            //REFS
            ManagerInputs = managerInputs;
            InputId = inputId;
            InputLoadedCallBack = inputLoadedCallBack;
            // Read once and kept. Later handlers use this cached record rather than looking it up
            // again.
            dataInput = ManagerInputs.GetDataInput(InputId);

            //CREATE INPUT GAMEOBJECT
            InputGameObject = new GameObject();
            InputGameObject.transform.parent = ManagerInputs.transform;
            // Naming the GameObject after the input makes each capture source identifiable in the
            // scene hierarchy.
            InputGameObject.name = dataInput.GetSettingName().Value;

            //GET TEXTURE
            dataTextureInput = ManagerInputs.ManagerTextures.GetDataTextureSource(InputId) as DataTextureInput;

            //CREATE TEXTURE
            if (dataTextureInput == null)
            {
                // Creates a texture record only if none exists for this input Id. This way
                // reloading an input reuses the texture it already had, while deleting an input
                // through CloseInput removes it.
                dataTextureInput = ManagerInputs.ManagerTextures.AddDataTextureInput(dataInput.Id);

                ManagerInputs.ManagerTextures.LoadTexture(dataTextureInput,
                    delegate ()
                    {

                    }
                );
            }

			//DELAY
			delay = dataInput.GetDelay();
			// Changing the delay setting at runtime rebuilds the buffer at once, using the new
			// frame count.
			dataInput.GetSettingDelay().ValueChanged += OnSettingDelayChanged;

            // Creates a 2x2 placeholder capture texture from the default arguments. The delay
            // buffer built next then has a size to copy until the real source reports its own
            // size.
            UpdateTexture();
            UpdateDelayBuffer();
        }

		/// <summary>
		/// Reads the delay again from the record and rebuilds the buffer to match.
		/// </summary>
		private void OnSettingDelayChanged(object obj, EventArgs args)
        {
			delay = dataInput.GetDelay();
			UpdateDelayBuffer();
		}

        /// <summary>
        /// Releases the GPU memory of every existing buffer texture, then allocates delay new ones
        /// at the current capture size. With a delay of 0 the array is empty. If there is no
        /// capture texture yet, the slots stay null, and the check in Update rebuilds them once a
        /// texture appears.
        /// </summary>
        private void UpdateDelayBuffer()
        {
            //RELEASE PREVIOUS BUFFERS
            if (delayTextureBuffer != null)
                foreach (RenderTexture renderTexture in delayTextureBuffer)
                    if (renderTexture != null)
                        renderTexture.Release();

            //CREATE NEW BUFFERS
            delayTextureBuffer = new RenderTexture[delay];
			// The buffer textures copy the capture size so that each Blit below keeps full
			// resolution.
			if (InputTexture != null)
				for (int i = 0; i < delay; i++)
					delayTextureBuffer[i] = new RenderTexture(InputTexture.width, InputTexture.height, 32);
        }

        /// <summary>
        /// First makes sure the buffer length and frame size still match the delay and the capture
        /// texture, and rebuilds it if not. Then it copies the frame. Subclasses that override this
        /// call it first.
        /// </summary>
        public virtual void Update()
        {
            //CHECK / INIT DELAYBUFFER
            if (delayTextureBuffer == null || delayTextureBuffer.Length != delay
                || (delay > 0 && InputTexture != null && (delayTextureBuffer[0] == null || delayTextureBuffer[0].width != InputTexture.width || delayTextureBuffer[0].height != InputTexture.height)))
				UpdateDelayBuffer();

			//BLIT INPUT TEXTURE
			if (InputTexture != null)
            {
                // With no delay the frame goes straight to the output. Otherwise the oldest
                // buffered frame is sent out, every frame moves one slot older, and the new frame
                // goes into slot 0. With a delay of 3, the output shows the frame captured three
                // updates earlier.
                if (delay == 0)
                    Graphics.Blit(InputTexture, dataTextureInput.Texture as RenderTexture);
                else
                {
                    //PROCESS DELAY
                    Graphics.Blit(delayTextureBuffer[delay - 1], dataTextureInput.Texture as RenderTexture);
                    // The loop runs from the oldest slot down to slot 1, so each frame is copied
                    // before its slot is overwritten. Going the other direction would copy one
                    // frame into every slot.
                    for (int i = delay - 1; i > 0; i--)
                        Graphics.Blit(delayTextureBuffer[i - 1], delayTextureBuffer[i]);
                    // Written last, after slot 0's previous frame has already moved to slot 1.
                    Graphics.Blit(InputTexture, delayTextureBuffer[0]);
                }
            }
        }

        /// <summary>
        /// Recreates the capture texture only when the size differs. A repeat call with the same
        /// size keeps the existing texture and anything rendering into it. The depth argument
        /// applies only when a new texture is made.
        /// </summary>
        public void UpdateTexture(int width = 2, int height = 2, int depth = 16)
        {
            if(InputTexture == null || InputTexture.width != width || InputTexture.height != height)
			{
                //RELEASE PREVIOUS CAPTURE TEXTURE
                if (InputTexture != null && InputTexture.GetType() == typeof(RenderTexture))
                {
                    // A render texture that is still the active render target is unbound before
                    // release, so later rendering doesn't target released memory.
                    if (RenderTexture.active == InputTexture)
                        RenderTexture.active = null;
                    (InputTexture as RenderTexture).Release();
                }

                //CREATE NEW CAPTURE TEXTURE
                InputTexture = new RenderTexture(width, height, depth);
			}
        }

        /// <summary>
        /// Subclass overrides call this from inside their StopCapture callback, so the capture has
        /// stopped before the GameObject and its components are destroyed.
        /// </summary>
        public virtual void Close()
        {
            //EVENTS LISTENERS
            dataInput.GetSettingDelay().ValueChanged -= OnSettingDelayChanged;

            //DESTROY INPUT GAMEOBJECT
            Destroy(InputGameObject);
        }
    }


    /// <summary>
    /// Receives an NDI stream by adding an NdiReceiver to the input's GameObject and having it
    /// render into InputTexture. The texture is rebuilt whenever the stream size or the source name
    /// changes.
    /// </summary>
    private class InputNDI : Input
    {
        private DataInputNDI dataInputNDI;
        /// <summary>
        /// The receiver component lives on InputGameObject, so it is destroyed together with that
        /// object in the base Close.
        /// </summary>
        private Klak.Ndi.NdiReceiver ndiReceiver;

        public InputNDI(ManagerInputs managerInputs, Guid inputId, InputLoadedCallBack inputLoadedCallBack) : base(managerInputs, inputId, inputLoadedCallBack)
        {
            //REFS
            dataInputNDI = (DataInputNDI)ManagerInputs.GetDataInput(InputId);

            //SETUP NDI RECEIVER
            ndiReceiver = InputGameObject.AddComponent<Klak.Ndi.NdiReceiver>();
            // The receiver needs its resources asset set before it is enabled in StartCapture.
            ndiReceiver.SetResources(Resources.Load("System/NdiResources") as Klak.Ndi.NdiResources);
            // The stream to receive is chosen by the source name stored in the record.
            // OnSourceNameValueChanged keeps the two in sync afterwards.
            ndiReceiver.ndiName = dataInputNDI.GetSettingSourceName().Value;

            //EVENTS
            ndiReceiver.TextureSizeChanged += OnTextureSizeChanged;
            // Subscribed before StartCapture. These two subscriptions are removed in Close, inside
            // the stop callback.
            dataInputNDI.GetSettingSourceName().ValueChanged += OnSourceNameValueChanged;

            //SET PARAMS
            StartCapture();

            //LOADED CALLBACK
            InputLoadedCallBack();
        }

        /// <summary>
        /// This parameterless overload hides the base method's defaults inside this class. It sizes
        /// InputTexture to the receiver's texture and makes it the receiver's render target, so the
        /// received frames land where the base Update reads them. With no receiver texture it
        /// requests a 0 by 0 size.
        /// </summary>
        private void UpdateTexture()
        {
            if (ndiReceiver.texture != null)
            {
                //BACKUP PREVIOUS TEXTURE
                UpdateTexture(ndiReceiver.texture.width, ndiReceiver.texture.height, ndiReceiver.texture.depth);

                //SET NDI TARGET TEXTURE
                ndiReceiver.targetTexture = (RenderTexture)InputTexture;
            }
            else
                UpdateTexture(0, 0, 0);
        }

        /// <summary>
        /// Fired by the receiver when the stream resolution changes. The target texture is rebuilt
        /// to the new size and assigned again.
        /// </summary>
        private void OnTextureSizeChanged(object obj, EventArgs args)
        {
            UpdateTexture();
        }

        /// <summary>
        /// The new source name is sent to the receiver, and the texture is resized to whatever the
        /// receiver now reports.
        /// </summary>
        private void OnSourceNameValueChanged(object obj, EventArgs args)
        {
            ndiReceiver.ndiName = dataInputNDI.GetSettingSourceName().Value;
            UpdateTexture();
        }

        /// <summary>
        /// Enabling the component starts reception, and the texture is matched to the current
        /// stream right away.
        /// </summary>
        public override void StartCapture()
        {
            ndiReceiver.enabled = true;
            UpdateTexture();
        }

        /// <summary>
        /// Disabling the receiver component stops reception. The callback then runs synchronously.
        /// </summary>
        public override void StopCapture(InputStoppedCallBack inputStoppedCallBack)
        {
            ndiReceiver.enabled = false;
            inputStoppedCallBack();
        }

        /// <summary>
        /// Unsubscribing happens inside the stop callback, after the receiver is disabled. The base
        /// Close then removes the delay subscription and destroys the GameObject.
        /// </summary>
        public override void Close()
        {
            StopCapture(delegate ()
            {
                //EVENTS
                dataInputNDI.GetSettingSourceName().ValueChanged -= OnSourceNameValueChanged;
                ndiReceiver.TextureSizeChanged -= OnTextureSizeChanged;

                //BASE
                base.Close();
            }
            );
        }
    }

    /// <summary>
    /// Captures from a DeckLink device through a DeckLinkInputManager component. It keeps the
    /// record's device list, display mode list and auto-detect option in step with the hardware,
    /// and takes its frames from the texture that component exposes.
    /// </summary>
    private class InputDeckLink : Input
    {
        private DataInputDeckLink dataInputDeckLink;
        private DeckLinkInputManager deckLinkInputManager;

        /// <summary>
        /// The settings are applied first, then the dropdown lists are refreshed, and the event
        /// subscriptions come last. Any notifications raised by writes during setup therefore don't
        /// reach these handlers.
        /// </summary>
        public InputDeckLink(ManagerInputs managerInputs, Guid inputId, InputLoadedCallBack inputLoadedCallBack) : base(managerInputs, inputId, inputLoadedCallBack)
        {
            //REFS
            dataInputDeckLink = ManagerInputs.GetDataInput(InputId) as DataInputDeckLink;

            //SETUP DECKLINK INPUT MANAGER (MIGHT TAKE TIME)
            deckLinkInputManager = InputGameObject.AddComponent<DeckLinkInputManager>();
            // The shared DeckLink manager provides the device list and busy state for this input
            // manager.
            deckLinkInputManager.DeckLinkManager = ManagerInputs.DeckLinkManager;
            deckLinkInputManager.Enable = true;

            //PARAMS
            SetDevice(dataInputDeckLink.GetSettingDeckLinkDeviceName().Value);
            // Applied after SetDevice, because this reads the selected device to check that it
            // supports format detection.
            SetDisplayModeAuto(dataInputDeckLink.GetSettingDeckLinkDisplayModeAuto().Value);
            // A display mode index selects from the record's list of mode names. SetDevice
            // refreshed that list just before.
            SetDisplayMode(dataInputDeckLink.GetSettingDeckLinkDisplayMode().Value);
            // Sets the input manager's deinterlace mode from the record.
            SetDeInterlaceMode(dataInputDeckLink.GetDeckLinkDeInterlaceMode());

            //UPDATE UI
            UpdateDeckLinkDeviceList();
            // Hides the auto-detect option in the editor when the selected device can't detect
            // formats.
            UpdateDeckLinkDeviceDisplayModeAuto();
            UpdateDeckLinkDeviceDisplayModeList();

            //EVENTS
            dataInputDeckLink.GetSettingDeckLinkDeviceName().ValueChanged += OnDeckLinkDeviceNameValueChanged;
            dataInputDeckLink.GetSettingDeckLinkDisplayModeAuto().ValueChanged += OnDeckLinkDisplayModeAutoValueChanged;
            dataInputDeckLink.GetSettingDeckLinkDisplayMode().ValueChanged += OnDeckLinkDisplayModeValueChanged;
            dataInputDeckLink.GetSettingDeckLinkDeInterlaceMode().ValueChanged += OnDeckLinkDeInterlaceModeValueChanged;
            deckLinkInputManager.TextureChanged += OnTextureChanged;
            deckLinkInputManager.VideoInputDisplayModeChanged += OnVideoInputDisplayModeChanged;
            // Device busy state belongs to the shared DeckLink manager, so busy changes from any
            // input refresh this input's device icons.
            ManagerInputs.DeckLinkManager.DeviceBusyStateChanged += OnDeviceBusyStateChanged;

            //SET PARAMS
            StartCapture();

            //LOADED CALLBACK
            InputLoadedCallBack();
        }

        /// <summary>
        /// The index selects from the capture device list. An index outside it, such as -1 for no
        /// selection, clears the device. Either way the mode list is rebuilt, because the available
        /// modes depend on the device.
        /// </summary>
        private void SetDevice(int deviceIndex)
        {
            if (deviceIndex > -1 && deviceIndex < ManagerInputs.DeckLinkManager.GetCaptureDeviceList().Count)
                deckLinkInputManager.SetDevice(ManagerInputs.DeckLinkManager.GetCaptureDeviceList()[deviceIndex].Value);
            else
                deckLinkInputManager.SetDevice(null);

            UpdateDeckLinkDeviceDisplayModeList();
        }

        private void SetDisplayModeAuto(bool displayModeAuto)
        {
            // When the selected device can't detect formats, the stored auto-detect setting is
            // forced to false. A missing device leaves the setting alone.
            Decklink.DeckLinkDevice deckLinkdDevice = ManagerInputs.DeckLinkManager.GetCaptureDevice(dataInputDeckLink.GetSettingDeckLinkDeviceName().Value);
            if (deckLinkdDevice != null && deckLinkdDevice.SupportsFormatDetection == false)
                dataInputDeckLink.GetSettingDeckLinkDisplayModeAuto().Value = false;

            deckLinkInputManager.DisplayModeAuto = displayModeAuto;
        }

        /// <summary>
        /// Indices outside the current list of mode names are ignored, which leaves the input
        /// manager's mode as it was.
        /// </summary>
        private void SetDisplayMode(int displayModeIndex)
        {
            if (displayModeIndex > -1 && displayModeIndex < dataInputDeckLink.GetSettingDeckLinkDisplayMode().Values.Count)
            {
                string selectedModeName = dataInputDeckLink.GetSettingDeckLinkDisplayMode().Values[displayModeIndex];
                deckLinkInputManager.SetDisplayMode(selectedModeName);
            }
        }

        private void SetDeInterlaceMode(DeckLinkInputManager.DeInterlaceModes deInterlaceMode)
        {
            deckLinkInputManager.DeInterlaceMode = deInterlaceMode;
        }

        /// <summary>
        /// Rebuilds the device names and their icons in the same order, one icon per device. Index
        /// i in Values and in ItemImages therefore describes the same device.
        /// </summary>
        private void UpdateDeckLinkDeviceList()
        {
            //RESET
            dataInputDeckLink.GetSettingDeckLinkDeviceName().Values.Clear();
            dataInputDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Clear();

            //UPDATE DROPDOWN DEVICE LIST
            List<string> deviceNames = new List<string>();
            foreach (DeckLinkManager.StringObjectPair<Decklink.DeckLinkDevice> deviceItem in ManagerInputs.ManagerInputs.DeckLinkManager.GetCaptureDeviceList())
            {
                deviceNames.Add(deviceItem.Name);

                //AVAILABLE
                if (!deviceItem.Value.IsBusy)
                    dataInputDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Add(ManagerInputs.SpriteDeviceAvailable);

                //BUSY
                else
                    dataInputDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Add(ManagerInputs.SpriteDeviceBusy);
            }
            // Assigning a new list replaces the names that were cleared above.
            dataInputDeckLink.GetSettingDeckLinkDeviceName().Values = deviceNames;
        }

        /// <summary>
        /// The auto-detect option is shown only for a selected device that supports format
        /// detection. An unsupported device also has the value reset to false. With no device
        /// selected the option is just hidden.
        /// </summary>
        private void UpdateDeckLinkDeviceDisplayModeAuto()
        {
            //UPDATE DETECT DISPLAY MODE OPTION
            Decklink.DeckLinkDevice deckLinkDevice = ManagerInputs.DeckLinkManager.GetCaptureDevice(dataInputDeckLink.GetSettingDeckLinkDeviceName().Value);
            if (deckLinkDevice != null)
            {
                //AUTODETECT SUPPORTED
                if (deckLinkDevice.SupportsFormatDetection)
                    dataInputDeckLink.GetSettingDeckLinkDisplayModeAuto().ShowOnEditor = deckLinkDevice.SupportsFormatDetection;
                //AUTODETECT NOT SUPPORTED, FOR CURRENT DEVICE
                else
                {
                    dataInputDeckLink.GetSettingDeckLinkDisplayModeAuto().Value = false;
                    dataInputDeckLink.GetSettingDeckLinkDisplayModeAuto().ShowOnEditor = false;
                }
            }
            else
                dataInputDeckLink.GetSettingDeckLinkDisplayModeAuto().ShowOnEditor = false;
        }

        /// <summary>
        /// The mode list comes from the input manager's DisplayModeList for its current device.
        /// Each entry's ToString text becomes one dropdown name, so the dropdown index matches the
        /// entry index.
        /// </summary>
        private void UpdateDeckLinkDeviceDisplayModeList()
        {
            //RESET
            dataInputDeckLink.GetSettingDeckLinkDisplayMode().Values.Clear();

            //UPDATE DROPDOWN DEVICE DISPLAY MODE LIST
            List<string> modeNames = new List<string>();
            foreach (DeckLinkManager.DisplayModeEntry entry in deckLinkInputManager.DisplayModeList)
                modeNames.Add(entry.ToString());
            dataInputDeckLink.GetSettingDeckLinkDisplayMode().Values = modeNames;
        }

        /// <summary>
        /// The input manager owns this texture, so InputTexture only refers to it here. The base
        /// Update copies from it each frame.
        /// </summary>
        private void UpdateTexture()
        {
            InputTexture = deckLinkInputManager.InputTexture;
        }

        /// <summary>
        /// Capture is handed to the input manager. Frames arrive through TextureChanged.
        /// </summary>
        public override void StartCapture()
        {
            deckLinkInputManager.StartCapture();
        }

        /// <summary>
        /// Stops the input manager synchronously, then runs the callback.
        /// </summary>
        public override void StopCapture(InputStoppedCallBack inputStoppedCallBack)
        {
            deckLinkInputManager.StopCapture();
            inputStoppedCallBack();
        }

        /// <summary>
        /// The sender is the device setting itself, and its Value is the selected index. A free
        /// device is selected. A busy one resets the setting to -1 and stops capture, and so does
        /// any index out of range.
        /// </summary>
        private void OnDeckLinkDeviceNameValueChanged(object obj, EventArgs args)
        {
            int deviceIndex = (obj as DataParameterList).Value;
            if (deviceIndex > -1 && ManagerInputs.DeckLinkManager.DeviceList.Count > deviceIndex)
            {
                //DEVICE AVAILABLE
                if (!ManagerInputs.DeckLinkManager.DeviceList[deviceIndex].Value.IsBusy)
                    SetDevice(deviceIndex);

                //DEVICE BUSY
                else
                {
                    // Setting -1 may notify this handler again. That call takes the out-of-range
                    // branch and only stops capture.
                    dataInputDeckLink.GetSettingDeckLinkDeviceName().Value = -1;
                    StopCapture(delegate () { });
                }
            }
            else
                StopCapture(delegate () { });
        }

        /// <summary>
        /// The sender is the boolean setting, and its value goes straight to the input manager.
        /// </summary>
        private void OnDeckLinkDisplayModeAutoValueChanged(object obj, EventArgs args)
        {
            deckLinkInputManager.DisplayModeAuto = (obj as DataParameterBoolean).Value;
        }

        /// <summary>
        /// The sender is the mode setting, and its index is turned into a mode name by
        /// SetDisplayMode.
        /// </summary>
        private void OnDeckLinkDisplayModeValueChanged(object obj, EventArgs args)
        {
            SetDisplayMode((obj as DataParameterList).Value);
        }

        /// <summary>
        /// The list index is cast straight to the enum, so the dropdown order has to match the
        /// DeInterlaceModes order.
        /// </summary>
        private void OnDeckLinkDeInterlaceModeValueChanged(object obj, EventArgs args)
        {
            deckLinkInputManager.DeInterlaceMode = (DeckLinkInputManager.DeInterlaceModes)(obj as DataParameterList).Value;
        }

        /// <summary>
        /// Picks up the input manager's new texture reference whenever it replaces its texture.
        /// </summary>
        private void OnTextureChanged(object obj, EventArgs args)
        {
            UpdateTexture();
        }

        /// <summary>
        /// When the hardware detects a new mode, the detected index is written to the record
        /// without notification. This keeps OnDeckLinkDisplayModeValueChanged from sending it back
        /// to the device as a manual selection. The name list is then rebuilt.
        /// </summary>
        private void OnVideoInputDisplayModeChanged(object obj, EventArgs args)
        {
            dataInputDeckLink.GetSettingDeckLinkDisplayMode().SetValueWithoutNotify(new DataParameterList(deckLinkInputManager.DisplayModeIndex));
            UpdateDeckLinkDeviceDisplayModeList();
        }

        /// <summary>
        /// Only the icons and names change; the current selection stays as it is.
        /// </summary>
        private void OnDeviceBusyStateChanged(object obj, EventArgs args)
        {
            UpdateDeckLinkDeviceList();
        }

        /// <summary>
        /// Inside the stop callback, the input manager is disabled before any handlers are
        /// detached. The base Close then destroys the GameObject that carries the manager.
        /// </summary>
        public override void Close()
        {
            StopCapture(delegate () {
                //STOP ANY FURTHER CAPTURE
                deckLinkInputManager.Enable = false;

                //EVENTS
                dataInputDeckLink.GetSettingDeckLinkDeviceName().ValueChanged -= OnDeckLinkDeviceNameValueChanged;
                dataInputDeckLink.GetSettingDeckLinkDisplayModeAuto().ValueChanged -= OnDeckLinkDisplayModeAutoValueChanged;
                dataInputDeckLink.GetSettingDeckLinkDisplayMode().ValueChanged -= OnDeckLinkDisplayModeValueChanged;
                dataInputDeckLink.GetSettingDeckLinkDeInterlaceMode().ValueChanged -= OnDeckLinkDeInterlaceModeValueChanged;
                deckLinkInputManager.TextureChanged -= OnTextureChanged;
                deckLinkInputManager.VideoInputDisplayModeChanged -= OnVideoInputDisplayModeChanged;
                ManagerInputs.DeckLinkManager.DeviceBusyStateChanged -= OnDeviceBusyStateChanged;

                //BASE
                base.Close();
            }
            );
        }
    }

    /// <summary>
    /// Captures through an AVPro DeckLink input component. Any settings change stops the input,
    /// rewrites the component's fields and arms a start that Update carries out some frames later.
    /// It waits first for the component to finish initializing.
    /// </summary>
    private class InputAvProDeckLink : Input
    {
        private DataInputAvProDeckLink dataInputAvProDeckLink;
        private RenderHeads.Media.AVProDeckLink.DeckLinkManager avProDeckLinkManager;
        private RenderHeads.Media.AVProDeckLink.DeckLinkInput avProDeckLinkInput;


        /// <summary>
        /// Set by UpdateInputSettings when a device is selected, and cleared by StopCapture or once
        /// Begin has been called.
        /// </summary>
        private bool starting;
        /// <summary>
        /// The number of Update frames counted since starting was set.
        /// </summary>
        private float startingCounter;
        /// <summary>
        /// The number of frames to wait. Because the check uses a post-increment with a strict
        /// greater-than, Begin runs on the twelfth Update after starting: counter values 0 through
        /// 10 fail the check and 11 passes.
        /// </summary>
        private static float startingDelay = 10;

        /// <summary>
        /// True until the component reports Initialized. Settings are first applied from Update at
        /// that moment, not in the constructor.
        /// </summary>
        private bool waitingInputInit;

        /// <summary>
        /// This looks up an existing AVPro DeckLink manager in the scene, not a new one, and adds
        /// the input component to this input's GameObject. Unlike the other capture classes it
        /// calls neither StartCapture nor any setting apply here; Update does that once the
        /// component has initialized.
        /// </summary>
        public InputAvProDeckLink(ManagerInputs managerInputs, Guid inputId, InputLoadedCallBack inputLoadedCallBack) : base(managerInputs, inputId, inputLoadedCallBack)
        {
            //REFS
            dataInputAvProDeckLink = ManagerInputs.GetDataInput(InputId) as DataInputAvProDeckLink;

            //AVPROMANAGER
            avProDeckLinkManager = GameObject.FindObjectOfType<RenderHeads.Media.AVProDeckLink.DeckLinkManager>();

            //SETUP DECKLINKINPUT COMPONENT
            avProDeckLinkInput = InputGameObject.AddComponent<RenderHeads.Media.AVProDeckLink.DeckLinkInput>();

            //UPDATE UI
            UpdateDeckLinkDeviceList();
            UpdateDeckLinkDeviceDisplayModeAuto();
            UpdateDeckLinkDeviceDisplayModeList();

            //EVENTS
            dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().ValueChanged += OnDeckLinkDeviceNameValueChanged;
            dataInputAvProDeckLink.GetSettingDeckLinkDisplayModeAuto().ValueChanged += OnDeckLinkDisplayModeAutoValueChanged;
            dataInputAvProDeckLink.GetSettingDeckLinkDisplayMode().ValueChanged += OnDeckLinkDisplayModeValueChanged;
            dataInputAvProDeckLink.GetSettingDeckLinkDeInterlaceMode().ValueChanged += OnDeckLinkDeInterlaceModeValueChanged;

            //WAITING FOR INSTANCE TO BE INITIALIZED
            waitingInputInit = true;

            //LOADED CALLBACK
            InputLoadedCallBack();
        }

        //PRIVATE
        private void UpdateInputSettings()
        {
            //DISABLE
            StopCapture(delegate () { });

            //DEVICE
            avProDeckLinkInput.DeviceIndex = dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().Value;

            //VIDEO****
            //MODE AUTO
            avProDeckLinkInput._autoDetectMode = dataInputAvProDeckLink.GetDeckLinkDisplayModeAuto();

            //MODE
            avProDeckLinkInput.ModeIndex = dataInputAvProDeckLink.GetDeckLinkDisplayMode();

            //DEINTERLACE
            if (dataInputAvProDeckLink.GetDeckLinkDeInterlaceMode() != DeckLinkInputManager.DeInterlaceModes.Disable)
            {
                avProDeckLinkInput._autoDeinterlace = true;
            }
            else
            {
                avProDeckLinkInput._autoDeinterlace = false;
            }

            //AUDIO*****
            //SILENCE AUDIO
            avProDeckLinkInput._audioVolume = 0;

            //ENABLE
            if (dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().Value != -1)
                starting = true;
        }

        /// <summary>
        /// Lists every device the AVPro manager reports and gives each the busy icon when it is
        /// busy for input or for output. Names and icons are added in the same order, so their
        /// indices line up.
        /// </summary>
        private void UpdateDeckLinkDeviceList()
        {
            //RESET
            dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().Values.Clear();
            dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Clear();

            //UPDATE DROPDOWN DEVICE LIST
            List<string> deviceNames = new List<string>();
            for (int i = 0; i < avProDeckLinkManager.NumDevices; i++)
            {
                deviceNames.Add(avProDeckLinkManager.GetDeviceByDeviceIndex(i).Name);

                //AVAILABLE
                if (!avProDeckLinkManager.GetDeviceByDeviceIndex(i).IsInputBusy && !avProDeckLinkManager.GetDeviceByDeviceIndex(i).IsOutputBusy)
                    dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Add(ManagerInputs.SpriteDeviceAvailable);

                //BUSY
                else
                    dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().ItemImages.Add(ManagerInputs.SpriteDeviceBusy);
            }
            dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().Values = deviceNames;
        }

        /// <summary>
        /// Finds the device by the name selected in the record. Its support for input-mode
        /// auto-detection decides whether the auto option is shown, and if it isn't supported the
        /// option is also reset to false.
        /// </summary>
        private void UpdateDeckLinkDeviceDisplayModeAuto()
        {
            //UPDATE DETECT DISPLAY MODE OPTION
            RenderHeads.Media.AVProDeckLink.Device avProDevice = avProDeckLinkManager.GetDeviceByName(dataInputAvProDeckLink.GetDeckLinkDeviceName());
            if (avProDevice != null)
            {
                //AUTODETECT SUPPORTED
                if (avProDevice.SupportsInputModeAutoDetection)
                    dataInputAvProDeckLink.GetSettingDeckLinkDisplayModeAuto().ShowOnEditor = true;
                //AUTODETECT NOT SUPPORTED, FOR CURRENT DEVICE
                else
                {
                    dataInputAvProDeckLink.GetSettingDeckLinkDisplayModeAuto().Value = false;
                    dataInputAvProDeckLink.GetSettingDeckLinkDisplayModeAuto().ShowOnEditor = false;
                }
            }
            else
                dataInputAvProDeckLink.GetSettingDeckLinkDisplayModeAuto().ShowOnEditor = false;
        }

        /// <summary>
        /// Each mode name combines the mode description and the pixel format, joined by " - ". With
        /// no matching device the list ends up empty.
        /// </summary>
        private void UpdateDeckLinkDeviceDisplayModeList()
        {
            //RESET
            dataInputAvProDeckLink.GetSettingDeckLinkDisplayMode().Values.Clear();

            //UPDATE DROPDOWN DEVICE DISPLAY MODE LIST
            List<string> modeNames = new List<string>();
            RenderHeads.Media.AVProDeckLink.Device avProDevice = avProDeckLinkManager.GetDeviceByName(dataInputAvProDeckLink.GetDeckLinkDeviceName());
            if (avProDevice != null)
                for (int i = 0; i < avProDevice.NumInputModes; i++)
                    modeNames.Add(avProDevice.InputModes[i].ModeDescription + " - " + avProDevice.InputModes[i].PixelFormatDescription);
            dataInputAvProDeckLink.GetSettingDeckLinkDisplayMode().Values = modeNames;
        }


        /// <summary>
        /// Starting here is only scheduling. The input begins later, from Update, after the frame
        /// delay.
        /// </summary>
        public override void StartCapture()
        {
            //UPDATE INPUT PARAMS FOR CURRENT MODE
            UpdateInputSettings();
        }

        /// <summary>
        /// Stopping cancels any start that is still pending, halts the running input and refreshes
        /// the busy icons, since this device may now be free. The callback then runs synchronously.
        /// </summary>
        public override void StopCapture(InputStoppedCallBack inputStoppedCallBack)
        {
            //STOP STARTING SEQUENCE
            starting = false;

            //END CAPTURE IF ALREADY STARTED
            avProDeckLinkInput.StopInput();

            //UPDATE UI
            UpdateDeckLinkDeviceList();

            inputStoppedCallBack();
        }

        /// <summary>
        /// A busy device is rejected by setting the selection to -1, unless it is the device this
        /// input already uses, which reports busy while it captures. Then every list is refreshed
        /// and the settings are applied again, which also restarts capture.
        /// </summary>
        private void OnDeckLinkDeviceNameValueChanged(object obj, EventArgs args)
        {
            //DEVICE IS AVAILABLE
            RenderHeads.Media.AVProDeckLink.Device avProDevice = avProDeckLinkManager.GetDeviceByName(dataInputAvProDeckLink.GetDeckLinkDeviceName());
            if (avProDevice != null)
            {
                //NOT CURRENT DEVICE
                if (avProDevice != avProDeckLinkInput.Device)
                {
                    //DEVICE BUSY
                    if (avProDevice.IsInputBusy || avProDevice.IsOutputBusy)
                        dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().Value = -1;//DISABLE SELECT
                }
            }

            //UPDATE UI
            UpdateDeckLinkDeviceList();
            UpdateDeckLinkDeviceDisplayModeAuto();
            UpdateDeckLinkDeviceDisplayModeList();

            //APPLY SETTINGS
            UpdateInputSettings();
        }

        /// <summary>
        /// Each of these setting handlers goes through UpdateInputSettings. It stops the input and
        /// schedules a fresh start with the new values.
        /// </summary>
        private void OnDeckLinkDisplayModeAutoValueChanged(object obj, EventArgs args)
        {
            //APPLY SETTINGS
            UpdateInputSettings();
        }

        private void OnDeckLinkDisplayModeValueChanged(object obj, EventArgs args)
        {
            //APPLY SETTINGS
            UpdateInputSettings();
        }

        private void OnDeckLinkDeInterlaceModeValueChanged(object obj, EventArgs args)
        {
            //APPLY SETTINGS
            UpdateInputSettings();
        }

        /// <summary>
        /// Makes InputTexture match the component's output size, or requests 0 by 0 when the
        /// component has no output yet.
        /// </summary>
        private void OnTextureChanged(object obj, EventArgs args)
        {
            if (avProDeckLinkInput.OutputTexture != null)
                UpdateTexture(avProDeckLinkInput.OutputTexture.width, avProDeckLinkInput.OutputTexture.height);
            else
                UpdateTexture(0, 0);
        }

        /// <summary>
        /// Writes the component's current mode index into the record without notification, so no
        /// restart is triggered, and then rebuilds the mode list.
        /// </summary>
        private void OnVideoInputDisplayModeChanged(object obj, EventArgs args)
        {
            dataInputAvProDeckLink.GetSettingDeckLinkDisplayMode().SetValueWithoutNotify(new DataParameterList(avProDeckLinkInput._modeIndex));
            UpdateDeckLinkDeviceDisplayModeList();
        }

        private void OnDeviceBusyStateChanged(object obj, EventArgs args)
        {
            UpdateDeckLinkDeviceList();
        }

        private void OnDeckLinkDelayValueChanged(object obj, EventArgs args)
        {
            UpdateInputSettings();
        }

        /// <summary>
        /// The base Update runs first, so the delay chain uses the texture from the previous frame
        /// before InputTexture is refreshed below.
        /// </summary>
        public override void Update()
        {
            //BASE
            base.Update();

            //AVPRO INPUT INSTANCE INIT
            if (waitingInputInit)
                if (avProDeckLinkInput.Initialized)
                {
                    // Cleared before the settings are applied, so the settings are applied once
                    // after initialization and not again on later frames.
                    waitingInputInit = false;
                    UpdateInputSettings();
                }

            //STARTING
            if (starting)
            {
                //WAIT FOR X FRAMES
                if (startingCounter++ > startingDelay)
                {
                    //BEGIN INPUT
                    avProDeckLinkInput.Begin(false);

                    //UPDATE UI
                    UpdateDeckLinkDeviceList();

                    //RESET
                    starting = false;
                    // Reset so the next scheduled start waits the full delay again.
                    startingCounter = 0;
                }
            }


            //UPDATE INPUTTEXTURE
            if (InputTexture == null && avProDeckLinkInput.OutputTexture != null)
                InputTexture = avProDeckLinkInput.OutputTexture;

            //OUTPUTTEXTURE HAS CHANGED SIZE
            if (InputTexture != null && avProDeckLinkInput.OutputTexture != null)
                if (InputTexture.width != avProDeckLinkInput.OutputTexture.width || InputTexture.height != avProDeckLinkInput.OutputTexture.height)
                {
                    // InputTexture points straight at the component's output. The size check in
                    // the base Update then rebuilds the delay buffer at the new resolution.
                    InputTexture = avProDeckLinkInput.OutputTexture;
                }
        }

        /// <summary>
        /// Detaches the setting handlers and drops the reference to the component's output texture
        /// inside the stop callback, and only then runs the base Close.
        /// </summary>
        public override void Close()
        {
            StopCapture(delegate () {

                dataInputAvProDeckLink.GetSettingDeckLinkDeviceName().ValueChanged -= OnDeckLinkDeviceNameValueChanged;
                dataInputAvProDeckLink.GetSettingDeckLinkDisplayModeAuto().ValueChanged -= OnDeckLinkDisplayModeAutoValueChanged;
                dataInputAvProDeckLink.GetSettingDeckLinkDisplayMode().ValueChanged -= OnDeckLinkDisplayModeValueChanged;
                dataInputAvProDeckLink.GetSettingDeckLinkDeInterlaceMode().ValueChanged -= OnDeckLinkDeInterlaceModeValueChanged;
                dataInputAvProDeckLink.GetSettingDeckLinkDeInterlaceMode().ValueChanged -= OnDeckLinkDelayValueChanged;

                //CLEAR INPUT TEXTURE
                InputTexture = null;

                //BASE
                base.Close();
            }
            );
        }
    }



    /// <summary>
    /// Captures from a webcam device through a WebCamTexture. The texture is recreated on every
    /// device change, with the requested size and frame rate taken from the application's video
    /// standard. The texture itself serves as InputTexture.
    /// </summary>
    private class InputWDM : Input
    {
        private DataInputWDM dataInputWDM;
        private WebCamTexture webCamTexture;

        /// <summary>
        /// A texture is created before SetDevice, because SetDevice stops and destroys the current
        /// one. The device list is filled before SetDevice, because SetDevice reads names from it.
        /// </summary>
        public InputWDM(ManagerInputs managerInputs, Guid inputId, InputLoadedCallBack inputLoadedCallBack) : base(managerInputs, inputId, inputLoadedCallBack)
        {
            //REFS
            dataInputWDM = (DataInputWDM)ManagerInputs.GetDataInput(inputId);

            //CREATE WEBCAM TEXTURE
            webCamTexture = new WebCamTexture();

            //UPDATE WDM DEVICE LIST
            UpdateWDMDeviceList();

            //PARAMS
            SetDevice(dataInputWDM.GetDeviceIndex());
            // These calls run before StartCapture, so the texture is stopped when play begins.
            SetMode(dataInputWDM.GetModeIndex());
            SetInput(dataInputWDM.GetInputIndex());

            //SET PARAMS
            StartCapture();

            //EVENTS
            dataInputWDM.GetSettingDeviceIndex().ValueChanged += OnDeviceIndexValueChanged;
            // All three settings are routed to OnDeviceIndexValueChanged. A change to any of them
            // rebuilds the device texture and restarts capture.
            dataInputWDM.GetSettingModeIndex().ValueChanged += OnDeviceIndexValueChanged;
            dataInputWDM.GetSettingInputIndex().ValueChanged += OnDeviceIndexValueChanged;

            //LOADED CALLBACK
            InputLoadedCallBack();
        }

        /// <summary>
        /// Fills the device setting's values with the names Unity reports for webcams, in that
        /// order. The device index then matches WebCamTexture.devices.
        /// </summary>
        private void UpdateWDMDeviceList()
        {
            //RESET
            dataInputWDM.GetSettingDeviceIndex().Values.Clear();

            //UPDATE DROPDOWN DEVICE NAMES LIST
            List<string> deviceNames = new List<string>();
            foreach (WebCamDevice deviceItem in WebCamTexture.devices)
                deviceNames.Add(deviceItem.name);
            dataInputWDM.GetSettingDeviceIndex().Values = deviceNames;
        }

        /// <summary>
        /// Rebuilds the texture for the stored device index and starts playing it.
        /// </summary>
        private void OnDeviceIndexValueChanged(object obj, EventArgs args)
        {
            SetDevice(dataInputWDM.GetDeviceIndex());
            StartCapture();
        }

        /// <summary>
        /// Stops the texture and plays it again.
        /// </summary>
        private void OnModeIndexValueChanged(object obj, EventArgs args)
        {
            SetMode(dataInputWDM.GetModeIndex());
            StartCapture();
        }

        private void OnInputIndexValueChanged(object obj, EventArgs args)
        {
            SetInput(dataInputWDM.GetInputIndex());
            StartCapture();
        }

        /// <summary>
        /// A webcam texture's device is set before it plays, so a fresh texture is made instead of
        /// changing the running one. An index outside the list leaves the device name unset.
        /// </summary>
        private void SetDevice(int deviceIndex)
        {
            webCamTexture.Stop();
            GameObject.Destroy(webCamTexture);
            webCamTexture = new WebCamTexture();

            if (deviceIndex > -1 && deviceIndex < dataInputWDM.GetSettingDeviceIndex().Values.Count)
                webCamTexture.deviceName = dataInputWDM.GetSettingDeviceIndex().Values[deviceIndex];

            // The size and frame rate are requests. The camera may deliver a different size, and
            // the base Update adapts the delay buffer to it.
            webCamTexture.requestedWidth = ManagerInputs.ManagerApplication.DataApplication.GetVideoStandard().Width;
            webCamTexture.requestedHeight = ManagerInputs.ManagerApplication.DataApplication.GetVideoStandard().Height;
            webCamTexture.requestedFPS = ManagerInputs.ManagerApplication.DataApplication.GetVideoStandard().Framerate;
        }

        /// <summary>
        /// Only stops the texture. A later StartCapture plays it again.
        /// </summary>
        private void SetMode(int modeIndex)
        {
            webCamTexture.Stop();
        }

        private void SetInput(int inputIndex)
        {
            webCamTexture.Stop();
        }

        /// <summary>
        /// Play is called first, so if it throws, InputTexture keeps its previous texture. The
        /// exception is logged and not passed on.
        /// </summary>
        public override void StartCapture()
        {
            try
            {
                webCamTexture.Play();

                // The base Update copies from this texture each frame and sizes the delay buffer
                // to it.
                InputTexture = webCamTexture;
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        /// <summary>
        /// Stops the webcam synchronously, then runs the callback.
        /// </summary>
        public override void StopCapture(InputStoppedCallBack inputStoppedCallBack)
        {
            webCamTexture.Stop();
            inputStoppedCallBack();
        }

        /// <summary>
        /// Unsubscribes before stopping, so no setting change can restart the webcam during
        /// shutdown. The base Close runs from the stop callback.
        /// </summary>
        public override void Close()
        {
            //EVENTS
            dataInputWDM.GetSettingDeviceIndex().ValueChanged -= OnDeviceIndexValueChanged;
            dataInputWDM.GetSettingModeIndex().ValueChanged -= OnDeviceIndexValueChanged;
            dataInputWDM.GetSettingInputIndex().ValueChanged -= OnDeviceIndexValueChanged;

            StopCapture(delegate () {

                //BASE
                base.Close();
            }
            );
        }
    }
}
