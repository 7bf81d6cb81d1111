/*
 * Shows one editor block per mixer, each with its overlays and outputs, and rebuilds every block
 * from scratch whenever the mixer list, the output list or any mixer's overlay list changes. Most
 * user edits are not applied directly: they become commands queued on ManagerCommands. The
 * exception is overlay opacity, position and size, which are also pushed straight to
 * ManagerMixers. Each frame, Update asks every output editor to refresh its status. Close removes
 * the event handlers before tearing the editors down, so that the data objects stop calling into
 * destroyed UI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MixersWindow : Window
{
    [SerializeField]
    private Button buttonAddMixer;
    [SerializeField]
    private Transform contentMixerEditors;

    /// <summary>
    /// Owned editors, one per mixer, in the order of ManagerMixers.Mixers. It is created in
    /// Initialize, so Update and CloseEditors must not run before that.
    /// </summary>
    private List<MixerEditor> mixerEditors;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);

        mixerEditors = new List<MixerEditor>();

        // The button only queues an AddMixer command. The editor for the new mixer appears later,
        // through the MixersListChanged rebuild.
        buttonAddMixer.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddMixer());
        });

        // Output changes also rebuild every mixer editor, because each mixer block lists the
        // outputs attached to it.
        ManagerMixers.MixersListChanged += OnMixersListChanged;
        ManagerOutputs.OutputListChanged += OnOutputsListChanged;

        BuildEditors();

        // Set last so that Update does not walk mixerEditors before the first build has finished.
        Initialized = true;
    }

    /// <summary>
    /// Full rebuild with no diffing. The old editors are closed first, so their UI objects and
    /// event subscriptions are released before the replacements are created.
    /// </summary>
    private void BuildEditors()
    {
        CloseEditors();

        foreach (TalteTix.DataMixer dataMixer in ManagerMixers.Mixers)
            mixerEditors.Add(new MixerEditor(this, dataMixer, contentMixerEditors));

        RebuildContentLayout();
    }

    /// <summary>
    /// Closes every editor, including its handlers and headers, then empties the list. Running it
    /// on an empty list does nothing.
    /// </summary>
    private void CloseEditors()
    {
        foreach (MixerEditor mixerEditor in mixerEditors)
            mixerEditor.Close();

        mixerEditors.Clear();
    }

    private void OnMixersListChanged(System.Object obj, EventArgs args)
    {
        BuildEditors();
    }

    private void OnOutputsListChanged(System.Object obj, EventArgs args)
    {
        BuildEditors();
    }

    /// <summary>
    /// The handlers are removed before the editors are closed. Otherwise a list change during
    /// teardown could rebuild editors in a window that is closing.
    /// </summary>
    public override void Close()
    {
        ManagerMixers.MixersListChanged -= OnMixersListChanged;
        ManagerOutputs.OutputListChanged -= OnOutputsListChanged;

        CloseEditors();

        base.Close();
    }

    /// <summary>
    /// Runs every frame. Only the DeckLink output editors do any work here; the other UpdateStatus
    /// overrides are empty.
    /// </summary>
    void Update()
    {
        if (Initialized)
        {
            foreach (MixerEditor mixerEditor in mixerEditors)
                mixerEditor.UpdateStatus();
        }
    }

    /// <summary>
    /// UI for one mixer. There is a header for the mixer itself, and inside its parameter area an
    /// "Overlays" section and an "Outputs" section, each holding one editor per item.
    /// </summary>
    private class MixerEditor
    {
        private MixersWindow mixersWindow;
        private TalteTix.DataMixer mixer;
        private ParameterEditorHeader mixerEditorHeader;
        private ParameterEditorHeader overlayEditorsHeader;
        private List<OverlayEditor> overlayEditors = new List<OverlayEditor>();
        private ParameterEditorHeader outputEditorsHeader;
        private List<OutputEditor> outputEditors = new List<OutputEditor>();
        private PopUpAddOutput popUpAddOutput;

        /// <summary>
        /// The header is built first, because the overlay and output sections are parented to its
        /// ParametersEditorBuilder transform.
        /// </summary>
        public MixerEditor(MixersWindow MixersWindow, TalteTix.DataMixer mixer, Transform contentMixerEditors)
        {
            this.mixersWindow = MixersWindow;
            this.mixer = mixer;

            mixerEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), contentMixerEditors) as GameObject).GetComponent<ParameterEditorHeader>();
            mixerEditorHeader.Initialize(mixer.GetSettingName().Value, true, false, false, false, false, true, mixer.ShowSettings, true);
            // Keeps the header label in step with renames. Close must remove this handler, because
            // the mixer's setting object outlives the editor.
            mixer.GetSettingName().ValueChanged += OnNameValueChanged;
            mixerEditorHeader.RemovePressedCallBack = () =>
            {
                MixersWindow.ManagerCommands.AddCommand(new ManagerCommands.DeleteMixer(mixer.Id));
            };
            mixerEditorHeader.ToggleShowContentChangedCallBack = (bool value) =>
            {
                mixer.ShowSettings = value;
            };
            // Only the name setting gets an editor here. The first callback is empty, so a rename
            // takes effect only through the queued SetMixerSetting command.
            mixerEditorHeader.ParametersEditorBuilder.BuildParameterEditor(mixer.GetSettingName(),
                delegate { }, (TalteTix.DataParameter dataParameterResult) =>
                {
                    MixersWindow.ManagerCommands.AddCommand(new ManagerCommands.SetMixerSetting(mixer.Id, dataParameterResult));
                }, mixer.Id, null);

            BuildOverlaysEditor();
            BuildOutputsEditor();

            // Subscribed after both sections are built. A change in the overlay list rebuilds the
            // whole window, not just this section.
            mixer.OverlaysListChanged += OnOverlaysListChanged;
        }

        /// <summary>
        /// Watermark overlays are skipped, so the overlay editors can be fewer than
        /// mixer.Overlays.Count.
        /// </summary>
        private void BuildOverlaysEditor()
        {
            overlayEditorsHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), mixerEditorHeader.ParametersEditorBuilder.transform) as GameObject).GetComponent<ParameterEditorHeader>();
            overlayEditorsHeader.Initialize("Overlays", true, false, false, false, true, false, mixer.ShowOverlayList, true);
            overlayEditorsHeader.ToggleShowContentChangedCallBack = (bool value) =>
            {
                mixer.ShowOverlayList = value;
            };
            overlayEditorsHeader.AddPressedCallBack = () =>
            {
                // Only queues the command. The new overlay appears through the OverlaysListChanged
                // rebuild.
                mixersWindow.ManagerCommands.AddCommand(new ManagerCommands.AddMixerOverlay(mixer.Id));
            };

            foreach (TalteTix.DataMixer.Overlay overlay in mixer.Overlays)
            {
                if (!overlay.GetWatermark())
                {
                    OverlayEditor overlayEditor = new OverlayEditor(mixersWindow, mixer.Id, overlay, overlayEditorsHeader.ParametersEditorBuilder.transform);
                    overlayEditors.Add(overlayEditor);
                }
            }
        }

        private void BuildOutputsEditor()
        {
            outputEditorsHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), mixerEditorHeader.ParametersEditorBuilder.transform) as GameObject).GetComponent<ParameterEditorHeader>();
            outputEditorsHeader.Initialize("Outputs", true, false, false, false, true, false, mixer.ShowOutputList, true);
            outputEditorsHeader.ToggleShowContentChangedCallBack = (bool value) =>
            {
                mixer.ShowOutputList = value;
            };
            // At most one pop-up is created per editor. While the field is non-null, further
            // clicks do nothing.
            outputEditorsHeader.AddPressedCallBack = () =>
            {
                if (popUpAddOutput == null)
                {
                    // The pop-up prefab path includes the current application language, for
                    // example "UI/" + language + "/MixersWindow/PopUpAddOutput". It is parented to
                    // the window, not to the editor.
                    popUpAddOutput = (Instantiate(Resources.Load("UI/" + mixersWindow.ManagerApplication.DataApplication.GetLanguage() + "/MixersWindow/PopUpAddOutput"), mixersWindow.gameObject.transform) as GameObject).GetComponent<PopUpAddOutput>();
                    popUpAddOutput.Initialize(mixer.Id);
                }
            };

            // The concrete editor is chosen by exact runtime type. A subclass of one of these four
            // output types matches none of the branches.
            foreach (TalteTix.DataOutput dataOutput in mixersWindow.ManagerOutputs.GetMixerOutputs(mixer.Id))
            {
                OutputEditor outputEditor = null;

                if (dataOutput.GetType() == typeof(TalteTix.DataOutputDisplay))
                    outputEditor = new OutputEditorDisplay(mixersWindow, mixer.Id, dataOutput.Id, outputEditorsHeader.ParametersEditorBuilder.transform);
                else if (dataOutput.GetType() == typeof(TalteTix.DataOutputNDI))
                    outputEditor = new OutputEditorNDI(mixersWindow, mixer.Id, dataOutput.Id, outputEditorsHeader.ParametersEditorBuilder.transform);
                else if (dataOutput.GetType() == typeof(TalteTix.DataOutputDeckLink))
                    outputEditor = new OutputEditorDeckLink(mixersWindow, mixer.Id, dataOutput.Id, outputEditorsHeader.ParametersEditorBuilder.transform);
                else if (dataOutput.GetType() == typeof(TalteTix.DataOutputAvProDeckLink))
                    outputEditor = new OutputEditorAvProDeckLink(mixersWindow, mixer.Id, dataOutput.Id, outputEditorsHeader.ParametersEditorBuilder.transform);

                outputEditors.Add(outputEditor);
            }
        }

        /// <summary>
        /// Called every frame from MixersWindow.Update.
        /// </summary>
        public void UpdateStatus()
        {
            foreach (OutputEditor outputEditor in outputEditors)
                outputEditor.UpdateStatus();
        }

        private void OnNameValueChanged(System.Object obj, EventArgs args)
        {
            mixerEditorHeader.SetLabel((obj as TalteTix.DataParameterString).Value);
        }

        private void OnOverlaysListChanged(System.Object obj, EventArgs args)
        {
            mixersWindow.BuildEditors();
        }

        /// <summary>
        /// Handlers are removed first. Then children are closed before the section headers that
        /// contain them, and the mixer header is closed last.
        /// </summary>
        public void Close()
        {
            mixer.GetSettingName().ValueChanged -= OnNameValueChanged;
            mixer.OverlaysListChanged -= OnOverlaysListChanged;

            // The pop-up is closed only if this editor created it. The field is not reset because
            // the editor is being discarded.
            if (popUpAddOutput != null)
                popUpAddOutput.Close();

            foreach (OutputEditor outputEditor in outputEditors)
                outputEditor.Close();

            outputEditors.Clear();

            outputEditorsHeader.Close();

            foreach (OverlayEditor overlayEditor in overlayEditors)
                overlayEditor.Close();

            overlayEditors.Clear();

            overlayEditorsHeader.Close();

            mixerEditorHeader.Close();
        }

        /// <summary>
        /// One overlay row, with reorder, remove, settings and property editors. It holds the mixer
        /// Id rather than the mixer and looks the mixer up again on each button press.
        /// </summary>
        private class OverlayEditor
        {
            private MixersWindow mixersWindow;
            private Guid dataMixerId;
            private TalteTix.DataMixer.Overlay overlay;
            private ParameterEditorHeader overlayEditorHeader;

            public OverlayEditor(MixersWindow mixersWindow, Guid dataMixerId, TalteTix.DataMixer.Overlay overlay, Transform content)
            {
                this.mixersWindow = mixersWindow;
                this.dataMixerId = dataMixerId;
                this.overlay = overlay;

                overlayEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), content) as GameObject).GetComponent<ParameterEditorHeader>();
                overlayEditorHeader.Initialize(overlay.GetName(), true, false, false, true, false, true, overlay.ShowSettings, true);
                overlayEditorHeader.ToggleShowContentChangedCallBack = (bool value) =>
                {
                    overlay.ShowSettings = value;
                };

                // Moves the overlay one slot toward the end unless it is already last. For
                // example, with 3 overlays, index 1 passes the check (1 <= 1) and becomes 2, while
                // index 2 is rejected. The count includes watermark overlays that have no row.
                overlayEditorHeader.MoveDownPressedCallBack = () =>
                {
                    TalteTix.DataMixer dataMixer = mixersWindow.ManagerMixers.GetDataMixer(dataMixerId);
                    int overlayIndex = dataMixer.GetOverlayIndex(overlay.Id);

                    if (overlayIndex <= dataMixer.Overlays.Count - 2)
                        mixersWindow.ManagerMixers.ManagerCommands.AddCommand(new ManagerCommands.SetMixerOverlayIndex(dataMixer.Id, overlay.Id, overlayIndex + 1));
                };
                overlayEditorHeader.MoveUpPressedCallBack = () =>
                {
                    TalteTix.DataMixer dataMixer = mixersWindow.ManagerMixers.GetDataMixer(dataMixerId);
                    int overlayIndex = dataMixer.GetOverlayIndex(overlay.Id);

                    // Index 0 is already first, so only indices of 1 or more move up.
                    if (overlayIndex >= 1)
                        mixersWindow.ManagerMixers.ManagerCommands.AddCommand(new ManagerCommands.SetMixerOverlayIndex(dataMixer.Id, overlay.Id, overlayIndex - 1));
                };
                // Queues the delete and then rebuilds every editor at once, without waiting for a
                // list-change event.
                overlayEditorHeader.RemovePressedCallBack = () =>
                {
                    mixersWindow.ManagerCommands.AddCommand(new ManagerCommands.DeleteMixerOverlay(dataMixerId, overlay.Id));
                    mixersWindow.BuildEditors();
                };

                // Settings change only through the queued SetMixerOverlaySetting command; the
                // first callback is empty.
                foreach (TalteTix.DataParameter dataParameter in overlay.Settings)
                {
                    overlayEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameter,
                        delegate { }, delegate (TalteTix.DataParameter dataParameterResult)
                        {
                            mixersWindow.ManagerCommands.AddCommand(new ManagerCommands.SetMixerOverlaySetting(dataMixerId, overlay.Id, dataParameterResult));
                        }, overlay.Id, null);
                }

                // Properties get two callbacks. The first writes opacity, position or size
                // straight to ManagerMixers without a command, and any other property name is
                // ignored there. The second queues SetMixerOverlayProperty.
                foreach (TalteTix.DataParameter property in overlay.Properties)
                {
                    overlayEditorHeader.ParametersEditorBuilder.BuildParameterEditor(property,
                        delegate (TalteTix.DataParameter dataParameterResult)
                        {
                            if (property.Name == "opacity")
                            {
                                float opacityOutput = (dataParameterResult as TalteTix.DataParameterFloat).Value;
                                mixersWindow.ManagerMixers.SetOverlayOpacity(dataMixerId, overlay.Id, opacityOutput);
                            }
                            else if (property.Name == "position")
                            {
                                Vector2 positionOutput = (dataParameterResult as TalteTix.DataParameterVector2).Value;
                                mixersWindow.ManagerMixers.SetOverlayPosition(dataMixerId, overlay.Id, positionOutput);
                            }
                            else if (property.Name == "size")
                            {
                                Vector2 sizeOutput = (dataParameterResult as TalteTix.DataParameterVector2).Value;
                                mixersWindow.ManagerMixers.SetOverlaySize(dataMixerId, overlay.Id, sizeOutput);
                            }
                        }, delegate (TalteTix.DataParameter dataParameterResult)
                        {
                            mixersWindow.ManagerCommands.AddCommand(new ManagerCommands.SetMixerOverlayProperty(dataMixerId, overlay.Id, dataParameterResult));
                        }, overlay.Id, null);
                }

                // Keeps the row label in step with renames. Close removes the handler.
                overlay.GetSettingName().ValueChanged += OnSettingNameValueChanged;
            }

            private void OnSettingNameValueChanged(System.Object obj, EventArgs args)
            {
                overlayEditorHeader.SetLabel((obj as TalteTix.DataParameterString).Value);
            }

            public void Close()
            {
                overlay.GetSettingName().ValueChanged -= OnSettingNameValueChanged;

                overlayEditorHeader.Close();
            }
        }

        /// <summary>
        /// Shared base for output rows. It builds the header, the remove button and one editor per
        /// output setting. Subclasses add status display through UpdateStatus.
        /// </summary>
        private abstract class OutputEditor
        {
            public MixersWindow MixersWindow;
            public Guid MixerId;
            public Guid OutputId;
            public Transform Content;
            public ParameterEditorHeader OutputEditorHeader;

            public OutputEditor(MixersWindow mixersWindow, Guid mixerId, Guid outputId, Transform content)
            {
                MixersWindow = mixersWindow;
                MixerId = mixerId;
                OutputId = outputId;
                Content = content;

                // The data output is fetched once here, and the callbacks below capture that
                // instance.
                TalteTix.DataOutput dataOutput = MixersWindow.ManagerOutputs.GetDataOutput(OutputId);
                OutputEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), Content) as GameObject).GetComponent<ParameterEditorHeader>();
                // The first flag passed to the header is true only when the output has more than
                // two settings.
                OutputEditorHeader.Initialize(dataOutput.GetName(), dataOutput.Settings.Count > 2, false, false, false, false, true, dataOutput.ShowSettings, false);
                OutputEditorHeader.ToggleShowContentChangedCallBack = (bool value) =>
                {
                    dataOutput.ShowSettings = value;
                };
                OutputEditorHeader.RemovePressedCallBack = () =>
                {
                    MixersWindow.ManagerCommands.AddCommand(new ManagerCommands.DeleteOutput(outputId));
                };

                // Each setting change is queued as a SetOutputSetting command for this output.
                foreach (TalteTix.DataParameter dataParameter in dataOutput.Settings)
                {
                    OutputEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameter,
                        delegate { }, delegate (TalteTix.DataParameter dataParameterResult)
                        {
                            MixersWindow.ManagerCommands.AddCommand(new ManagerCommands.SetOutputSetting(outputId, dataParameterResult));
                        }, dataOutput.Id, null);
                }
            }

            public abstract void UpdateStatus();

            public virtual void Close()
            {
                OutputEditorHeader.Close();
            }
        }

        /// <summary>
        /// Fills the target-display choices with one entry per display target, for example "Display
        /// 1 - 1920 x 1080" for the first target. The base constructor has already built the
        /// setting editors before this list is assigned.
        /// </summary>
        private class OutputEditorDisplay : OutputEditor
        {
            public OutputEditorDisplay(MixersWindow mixersWindow, Guid mixerId, Guid outputId, Transform content) : base(mixersWindow, mixerId, outputId, content)
            {
                TalteTix.DataOutputDisplay dataOutputDisplay = MixersWindow.ManagerOutputs.GetDataOutput(OutputId) as TalteTix.DataOutputDisplay;

                List<string> values = new List<string>();

                for (int i = 0; i < MixersWindow.ManagerUI.DisplayTargets.Count; i++)
                {
                    string value = "Display " + (i + 1).ToString() + " - " + MixersWindow.ManagerUI.DisplayTargets[i].Item1.renderingDisplaySize.x.ToString() + " x " + MixersWindow.ManagerUI.DisplayTargets[i].Item1.renderingDisplaySize.y.ToString();
                    values.Add(value);
                }

                dataOutputDisplay.GetSettingTargetDisplay().Values = values;
            }

            public override void UpdateStatus()
            {
            }
        }

        private class OutputEditorNDI : OutputEditor
        {
            public OutputEditorNDI(MixersWindow mixersWindow, Guid mixerId, Guid outputId, Transform content) : base(mixersWindow, mixerId, outputId, content)
            {
                MixersWindow.ManagerOutputs.GetDataOutput(OutputId);
            }

            public override void UpdateStatus()
            {
            }
        }

        /// <summary>
        /// Adds a read-only "Status" row. The status is held in a local parameter that is not part
        /// of the output's settings, and it is refreshed each frame from the output.
        /// </summary>
        private class OutputEditorDeckLink : OutputEditor
        {
            private TalteTix.DataParameterString outputDeckLinkStatus;
            private ParameterEditor outputDeckLinkStatusParameterEditor;

            public OutputEditorDeckLink(MixersWindow mixersWindow, Guid mixerId, Guid outputId, Transform content) : base(mixersWindow, mixerId, outputId, content)
            {
                MixersWindow.ManagerOutputs.GetDataOutput(OutputId);

                outputDeckLinkStatus = new TalteTix.DataParameterString("Status", "");

                outputDeckLinkStatusParameterEditor = OutputEditorHeader.ParametersEditorBuilder.AddInfos(outputDeckLinkStatus);
            }

            /// <summary>
            /// The output is looked up again on every frame. If it is missing or of another type,
            /// the cast gives null and the last shown status stays.
            /// </summary>
            public override void UpdateStatus()
            {
                TalteTix.DataOutputDeckLink dataOutputDeckLink = MixersWindow.ManagerOutputs.GetDataOutput(OutputId) as TalteTix.DataOutputDeckLink;

                if (dataOutputDeckLink != null)
                    outputDeckLinkStatus.Value = dataOutputDeckLink.Status;
            }
        }

        /// <summary>
        /// Same status row as the DeckLink editor, but it reads from the AvProDeckLink output type.
        /// </summary>
        private class OutputEditorAvProDeckLink : OutputEditor
        {
            private TalteTix.DataParameterString outputDeckLinkStatus;
            private ParameterEditor outputDeckLinkStatusParameterEditor;

            public OutputEditorAvProDeckLink(MixersWindow mixersWindow, Guid mixerId, Guid outputId, Transform content) : base(mixersWindow, mixerId, outputId, content)
            {
                MixersWindow.ManagerOutputs.GetDataOutput(OutputId);

                outputDeckLinkStatus = new TalteTix.DataParameterString("Status", "");

                outputDeckLinkStatusParameterEditor = OutputEditorHeader.ParametersEditorBuilder.AddInfos(outputDeckLinkStatus);
            }

            public override void UpdateStatus()
            {
                TalteTix.DataOutputAvProDeckLink dataOutputDeckLink = MixersWindow.ManagerOutputs.GetDataOutput(OutputId) as TalteTix.DataOutputAvProDeckLink;

                if (dataOutputDeckLink != null)
                    outputDeckLinkStatus.Value = dataOutputDeckLink.Status;
            }
        }
    }
}
