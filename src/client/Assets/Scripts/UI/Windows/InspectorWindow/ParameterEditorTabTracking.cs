/*
 * Builds the inspector tab that lists the tracking systems of one object. A header's add button
 * opens a pop-up for adding a tracking, and under it sits one TrackingEditor per tracking, each
 * holding one TrackingParamaterEditor per tracking parameter. The whole editor list is closed and
 * rebuilt whenever ManagerTrackings raises TrackingListChanged. Unity's per-frame Update is passed
 * down so status and current tracking values refresh every frame. Most edits go out as
 * ManagerCommands commands, but show-content and parameter-enable toggles write to the data
 * directly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

using TalteTix;
using Antilatency.Alt.Tracking;
using Antilatency.DeviceNetwork;

public class ParameterEditorTabTracking : ParameterEditorTab
{
    /// <summary>
    /// Assigned once in Initialize from the current selection, and every later rebuild looks up
    /// trackings by this object's Id.
    /// </summary>
    DataObject dataObject;
    List<DataTracking> dataTrackings;

    ParameterEditorHeader parameterEditorHeader;
    PopUpAddTracking popUpAddTracking;
    /// <summary>
    /// Holds one editor per entry of dataTrackings; BuildEditor clears and refills it.
    /// </summary>
    List<TrackingEditor> trackingEditors;


    /// <summary>
    /// Order matters here. The lists must exist before BuildEditor, because CloseEditors walks
    /// trackingEditors. The tracking list must be loaded before the first build.
    /// </summary>
    public override void Initialize(Guid dataItemId)
    {
        base.Initialize(dataItemId);
        dataObject = DataObjectSelected;
        dataTrackings = new List<DataTracking>();
        trackingEditors = new List<TrackingEditor>();

        // This header hosts every tracking editor under its ParametersEditorBuilder transform.
        parameterEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), Content) as GameObject).GetComponent<ParameterEditorHeader>();
        parameterEditorHeader.Initialize("Tracking", false, false, false, false, true, false, true, true, null, new Guid());
        parameterEditorHeader.AddPressedCallBack = delegate ()
        {
            OpenPopUpAddTracking();
        };

        // Removed again in Close; otherwise a closed tab would keep rebuilding on list changes.
        ManagerTrackings.TrackingListChanged += OnTrackingListChanged;

        UpdateDataTrackingList();
        BuildEditor();
    }
    void UpdateDataTrackingList()
    {
        dataTrackings = ManagerTrackings.GetObjectDataTrackings(dataObject.Id);
    }


    void OpenPopUpAddTracking()
    {
        // Only one pop-up at a time. Unity's overloaded == makes a destroyed pop-up compare equal
        // to null, so a new one is created once the previous one is gone.
        if (popUpAddTracking == null)
        {
            Transform parent = GetComponentInParent<Canvas>().rootCanvas.transform;
            // The prefab path includes the application language, and the pop-up is parented to the
            // root canvas rather than to this tab's content.
            popUpAddTracking = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/PopUpAddTracking"), parent) as GameObject).GetComponent<PopUpAddTracking>();
            popUpAddTracking.Initialize(dataObject.Id);
        }
    }

    /// <summary>
    /// Any change to the list triggers a full reload and rebuild, not an incremental update.
    /// </summary>
    void OnTrackingListChanged(object obj, EventArgs args)
    {
        UpdateDataTrackingList();
        BuildEditor();
    }
    void BuildEditor()
    {
        // Previous editors are closed first so repeated rebuilds don't stack duplicate headers.
        CloseEditors();

        foreach (DataTracking dataTracking in dataTrackings)
        {
            TrackingEditor trackingEditor = new TrackingEditor(this, dataTracking, parameterEditorHeader.ParametersEditorBuilder.transform);
            trackingEditors.Add(trackingEditor);
        }
       
        // Layout is rebuilt once, after all headers have been instantiated.
        RebuildContentLayout();
    }
    /// <summary>
    /// Unity calls this every frame, and each tracking editor refreshes its status and parameter
    /// values.
    /// </summary>
    void Update()
    {
        foreach(TrackingEditor trackingEditor in trackingEditors)
        {
            trackingEditor.Update();
        }
    }

    void CloseEditors()
    {
        // Each TrackingEditor unsubscribes from its data and closes its header before the list is
        // cleared. The builder then closes any editors still attached to it.
        for(int i = 0; i < trackingEditors.Count; i++)
        {
            trackingEditors[i].Close();
        }
        trackingEditors.Clear();

        parameterEditorHeader.ParametersEditorBuilder.CloseEditors();
    }
    public override void Close()
    {
        ManagerTrackings.TrackingListChanged -= OnTrackingListChanged;
        CloseEditors();
        parameterEditorHeader.ParametersEditorBuilder.CloseEditors();
        base.Close();
    }






    /// <summary>
    /// Editor for one DataTracking: a collapsible header with an enable toggle and a remove button,
    /// one editor per setting, and nested editors for its tracking parameters.
    /// </summary>
    class TrackingEditor
    {
        private ParameterEditorTabTracking parameterEditorTabTracking;
        private DataTracking dataTracking;

        List<TrackingParamaterEditor> trackingParamaterEditors;

        private ParameterEditorHeader parameterEditorHeader;
        /// <summary>
        /// Receives the status string from ManagerTrackings on every Update.
        /// </summary>
        DataParameterString dataParameterStringTrackingDatas;


        public TrackingEditor(ParameterEditorTabTracking parameterEditorTabTracking, DataTracking dataTracking, Transform content)
        {
            this.parameterEditorTabTracking = parameterEditorTabTracking;
            this.dataTracking = dataTracking;
            trackingParamaterEditors = new List<TrackingParamaterEditor>();
            dataParameterStringTrackingDatas = new DataParameterString("Tracking datas", "trackingDatas");

            // With a null tracking no header or editors are built, and Update does nothing.
            if (dataTracking != null)
            {
                parameterEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), content) as GameObject).GetComponent<ParameterEditorHeader>();
                parameterEditorHeader.Initialize(dataTracking.GetName(), true, true, false, false, false, true, dataTracking.ShowSettings, dataTracking.GetEnable(), null, new Guid());

                // Keeps the header label in step with the name setting; Close unsubscribes it.
                dataTracking.GetSettingName().ValueChanged += OnSettingNameValueChanged;
                // The collapsed state is stored on the data and passed back into Initialize on the
                // next rebuild. The tab layout is rebuilt because the header's height changes.
                parameterEditorHeader.ToggleShowContentChangedCallBack = delegate (bool value)
                {
                    dataTracking.ShowSettings = value;
                    parameterEditorTabTracking.RebuildContentLayout();
                };
                // Enabling or disabling goes out as a SetTrackingSetting command carrying a
                // boolean parameter named "enable".
                parameterEditorHeader.ToggleIsActiveChangedCallBack = delegate (bool value)
                {
                    DataParameterBoolean dataParameterBooleanValue = new DataParameterBoolean("enable", value);
                    parameterEditorTabTracking.ManagerCommands.AddCommand<ManagerCommands.SetTrackingSetting>(new ManagerCommands.SetTrackingSetting(dataTracking.Id, dataParameterBooleanValue));
                };
                parameterEditorHeader.RemovePressedCallBack = delegate ()
                {
                    parameterEditorTabTracking.ManagerCommands.AddCommand<ManagerCommands.DeleteTracking>(new ManagerCommands.DeleteTracking(dataTracking.Id));
                };

                foreach (DataParameter dataParameter in dataTracking.Settings)
                {
                    // For Antilatency trackings the serial-number list is refilled every time the
                    // editor is built. It is cleared, "None" becomes the first option, and one
                    // entry follows per supported node on the device network, read from that
                    // node's "sys/HardwareSerialNumber" property. A DeviceNetwork component must
                    // exist in the scene, because FindObjectOfType returns null otherwise and
                    // reading NativeNetwork throws.
                    if(dataTracking.GetType() == typeof(DataTrackingAntilatency) && dataParameter.Name == "hardwareSerialNumber")
                    {
                        Antilatency.SDK.AltEnvironment environment = GameObject.FindObjectOfType<Antilatency.SDK.AltEnvironment>();
                        Antilatency.DeviceNetwork.INetwork network = GameObject.FindObjectOfType<Antilatency.SDK.DeviceNetwork>().NativeNetwork;
                        // The using block disposes the cotask constructor once the node query is
                        // done.
                        using (var constructor = Antilatency.Alt.Tracking.Library.load().createTrackingCotaskConstructor())
                        {
                            var nodes = constructor.findSupportedNodes(network);
                            (dataParameter as DataParameterList).Values.Clear();
                            (dataParameter as DataParameterList).Values.Add("None");
                            foreach (var node in nodes) 
                                (dataParameter as DataParameterList).Values.Add(network.nodeGetStringProperty(node, "sys/HardwareSerialNumber"));
                        }
                    }

                    // The first callback does nothing, so only the second one changes the
                    // tracking, through a SetTrackingSetting command.
                    parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameter,
                        delegate (DataParameter dataParameterResult)
                        {

                        },
                        delegate (DataParameter dataParameterResult)
                        {
                            parameterEditorTabTracking.ManagerCommands.AddCommand<ManagerCommands.SetTrackingSetting>(new ManagerCommands.SetTrackingSetting(dataTracking.Id, dataParameterResult));
                        });
                }
                // Each tracking parameter gets its own nested editor, placed under this tracking's
                // header.
                foreach(DataTracking.TrackingParameter trackingParameter in dataTracking.TrackingParameters)
                {
                    TrackingParamaterEditor trackingParamaterEditor = new TrackingParamaterEditor(parameterEditorTabTracking, dataTracking, trackingParameter, parameterEditorHeader.ParametersEditorBuilder.transform);
                    trackingParamaterEditors.Add(trackingParamaterEditor);
                }
            }
        }

        private void OnSettingNameValueChanged(object obj, EventArgs args)
        {
            parameterEditorHeader.SetLabel(dataTracking.GetName());
        }

        /// <summary>
        /// Called every frame by the tab's Update.
        /// </summary>
        public void Update()
        {
            if (dataTracking != null)
            {
                dataParameterStringTrackingDatas.Value = parameterEditorTabTracking.ManagerTrackings.GetTrackingStatus(dataTracking.Id);
                foreach (TrackingParamaterEditor trackingParamaterEditor in trackingParamaterEditors)
                {
                    trackingParamaterEditor.UpdateCurrentTrackingValue();
                }
            }
        }
        /// <summary>
        /// Unsubscribes, then closes the child editors before the header that contains them.
        /// </summary>
        public void Close()
        {
            if (dataTracking != null)
                dataTracking.GetSettingName().ValueChanged -= OnSettingNameValueChanged;
            for(int i = 0; i < trackingParamaterEditors.Count; i++)
            {
                trackingParamaterEditors[i].Close();
            }
            trackingParamaterEditors.Clear();
            parameterEditorHeader.Close();
        }

        /// <summary>
        /// Editor for one tracking parameter's response curve. Each curve entry is a float array
        /// holding x at [0], y at [1] and a point id at [2], which is cast to int. Selection is
        /// kept by id, and GetPointIndex turns an id into the current list index.
        /// </summary>
        class TrackingParamaterEditor
        {
            private ParameterEditorTabTracking parameterEditorTabTracking;
            private DataTracking dataTracking;
            private DataTracking.TrackingParameter trackingParameter;
            private Transform content;

            private ParameterEditorHeader parameterEditorHeader;

            /// <summary>
            /// This is the id of the selected point, not its list index.
            /// </summary>
            int responseCurvePointSelected = 0;
            DataParameterVector2 dataParameterVector2CurrentPoint;
            /// <summary>
            /// Parallel to the point entries of the dropdown: entry i holds the id of curve point
            /// i.
            /// </summary>
            List<int> responseCurvePointIds;
            DataParameterList dataParameterListResponseCurvePoints;
            DataParameterString dataParameterStringCurrentTrackingValue;
            
            public TrackingParamaterEditor(ParameterEditorTabTracking parameterEditorTabTracking, DataTracking dataTracking, DataTracking.TrackingParameter trackingParameter, Transform content)
            {
                this.parameterEditorTabTracking = parameterEditorTabTracking;
                this.dataTracking = dataTracking;
                this.trackingParameter = trackingParameter;
                this.content = content;

                responseCurvePointIds = new List<int>();
                // These three parameters are local UI values and are not part of the tracking
                // data. Their edits reach the curve only through commands.
                dataParameterVector2CurrentPoint = new DataParameterVector2("Values", "currentPoint", Vector2.zero, true, "Tracking", "Object");
                dataParameterListResponseCurvePoints = new DataParameterList("Response curve point", "responseCurvePoint", new List<string>(), 0, true, "", "Object");
                dataParameterStringCurrentTrackingValue = new DataParameterString("Current tracking value", "currentTrackingValue", "", true, "");

                // Resyncs the dropdown and the current point whenever the curve changes; Close
                // removes it.
                trackingParameter.ResponseCurve.ValueChanged += OnSettingResponseCurveValueChanged;

                // The list and current point are filled before BuildEditor so the editors open
                // showing those values.
                UpdateResponseCurvePointList();
                UpdateCurrentPoint();  
                BuildEditor();
            }
            void OnSettingResponseCurveValueChanged(object obj, EventArgs args)
            {
                UpdateResponseCurvePointList();
                UpdateCurrentPoint();
            }
            void UpdateCurrentPoint()
            {
                // GetPointIndex may return -1 or an out-of-range index. In that case the current
                // point keeps its previous value.
                int index = trackingParameter.ResponseCurve.GetPointIndex(responseCurvePointSelected);
                if (index > -1 && index < trackingParameter.ResponseCurve.Value.Count)
                {
                    dataParameterVector2CurrentPoint.Value = new Vector2(trackingParameter.ResponseCurve.Value[index][0], trackingParameter.ResponseCurve.Value[index][1]);
                }
            }
            void UpdateResponseCurvePointList()
            {       
                List<string> points = new List<string>();
                responseCurvePointIds.Clear();
                // For example, points (0,0,id 5) and (1,2,id 7) give "Point 1: 0, 0", "Point 2: 1,
                // 2", "Add point" and ids [5,7]. The entries therefore sit at index Count for "Add
                // point" and Count+1 for "Delete current point".
                for (int i = 0; i < trackingParameter.ResponseCurve.Value.Count; i++)
                {
                    points.Add("Point " + (i + 1).ToString() + ": " + trackingParameter.ResponseCurve.Value[i][0].ToString() + ", " + trackingParameter.ResponseCurve.Value[i][1].ToString());
                    responseCurvePointIds.Add((int)trackingParameter.ResponseCurve.Value[i][2]);
                }
                points.Add("Add point");
                // The delete entry is offered only while the curve has more than two points, so
                // the dropdown never offers to go below two.
                if(trackingParameter.ResponseCurve.Value.Count > 2)
                {
                    points.Add("Delete current point");
                }

                dataParameterListResponseCurvePoints.Values.Clear();
                dataParameterListResponseCurvePoints.Values = points;
                // The dropdown selection is set to the selected point's current list index.
                dataParameterListResponseCurvePoints.Value = trackingParameter.ResponseCurve.GetPointIndex(responseCurvePointSelected);

            }

            void BuildEditor()
            {
                parameterEditorHeader = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorHeader"), content) as GameObject).GetComponent<ParameterEditorHeader>();
                parameterEditorHeader.Initialize(trackingParameter.Label, true, true, false, false, false, false, trackingParameter.ShowContent, trackingParameter.Enable.Value, null, new Guid());
                parameterEditorHeader.ToggleShowContentChangedCallBack = delegate (bool value)
                {
                    trackingParameter.ShowContent = value;
                };
                parameterEditorHeader.ToggleIsActiveChangedCallBack = delegate (bool value)
                {    
                    trackingParameter.Enable.Value = value;
                };

                if (trackingParameter.EditEnable)
                {
                    parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(trackingParameter.ResponseCurve,
                        delegate (DataParameter dataParameterResult)
                        {

                        },
                        delegate (DataParameter dataParameterResult)
                        {

                        }
                    );
                    parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameterListResponseCurvePoints,
                        delegate (DataParameter dataParameterResult)
                        {
                            
                        },
                        delegate (DataParameter dataParameterResult)
                        {
                            // Dispatches on the chosen index. With three points, indices 0–2
                            // select a point, 3 adds one and 4 deletes the selected one.
                            int selectedIndex = (dataParameterResult as DataParameterList).Value;
                            if(selectedIndex == trackingParameter.ResponseCurve.Value.Count)
                            {
                                // The new point takes the live tracking value as x and the y of
                                // the currently shown point.
                                parameterEditorTabTracking.ManagerCommands.AddCommand<ManagerCommands.AddTrackingResponseCurvePoint>(new ManagerCommands.AddTrackingResponseCurvePoint(dataTracking.Id, trackingParameter.Index, new float[] { trackingParameter.TrackingValue, dataParameterVector2CurrentPoint.Value.y }));
                                responseCurvePointSelected = trackingParameter.ResponseCurve.GetLastPointId();
                            }
                            else if(selectedIndex > trackingParameter.ResponseCurve.Value.Count && trackingParameter.ResponseCurve.Value.Count >= 2)
                            {
                                parameterEditorTabTracking.ManagerCommands.AddCommand<ManagerCommands.DeleteTrackingResponseCurvePoint>(new ManagerCommands.DeleteTrackingResponseCurvePoint(dataTracking.Id, trackingParameter.Index, responseCurvePointSelected));
                                // After a delete, selection moves to the point before the deleted
                                // one, or to index 0 if it was the first. For example, deleting
                                // the point at index 2 selects index 1.
                                int index = trackingParameter.ResponseCurve.GetPointIndex(responseCurvePointSelected) - 1;
                                if (index < 0)
                                    index = 0;
                                responseCurvePointSelected = (int)trackingParameter.ResponseCurve.Value[index][2];
                            }
                            else
                            {
                                // A plain selection looks up the id of the chosen point.
                                responseCurvePointSelected = responseCurvePointIds[selectedIndex];
                            }
                            // Refreshes the dropdown labels and the shown point after any of the
                            // three cases.
                            UpdateResponseCurvePointList();
                            UpdateCurrentPoint();
                        }
                    );
                    parameterEditorHeader.ParametersEditorBuilder.BuildParameterEditor(dataParameterVector2CurrentPoint,
                        delegate (DataParameter dataParameterResult)
                        {

                        },
                        delegate (DataParameter dataParameterResult)
                        {
                            // The edited vector is sent as [x, y, id] with the selected point's
                            // id, matching the curve's entry layout.
                            float[] value = new float[] { (dataParameterResult as DataParameterVector2).Value.x, (dataParameterResult as DataParameterVector2).Value.y, responseCurvePointSelected };
                            parameterEditorTabTracking.ManagerCommands.AddCommand<ManagerCommands.SetTrackingResponseCurvePoints>(new ManagerCommands.SetTrackingResponseCurvePoints(dataTracking.Id, trackingParameter.Index, value));
                        }
                    );
                    // Replaces the selected point's x with the live tracking value and keeps its y
                    // and id.
                    parameterEditorHeader.ParametersEditorBuilder.AddButton("Set tracking value", delegate ()
                    {
                        int index = trackingParameter.ResponseCurve.GetPointIndex(responseCurvePointSelected);
                        float[] value = new float[] { trackingParameter.TrackingValue, trackingParameter.ResponseCurve.Value[index][1], trackingParameter.ResponseCurve.Value[index][2] };
                        parameterEditorTabTracking.ManagerCommands.AddCommand<ManagerCommands.SetTrackingResponseCurvePoints>(new ManagerCommands.SetTrackingResponseCurvePoints(dataTracking.Id, trackingParameter.Index, value));
                    });
                }
                // The current-value info line is added even when editing is disabled.
                parameterEditorHeader.ParametersEditorBuilder.AddInfos(dataParameterStringCurrentTrackingValue);
                
            }

            /// <summary>
            /// Called every frame through TrackingEditor.Update.
            /// </summary>
            public void UpdateCurrentTrackingValue()
            {
                dataParameterStringCurrentTrackingValue.Value = trackingParameter.TrackingValue.ToString();
            }

            /// <summary>
            /// Unsubscribes from the curve before the header is closed.
            /// </summary>
            public void Close()
            {
                trackingParameter.ResponseCurve.ValueChanged -= OnSettingResponseCurveValueChanged;
                parameterEditorHeader.Close();
            }
        }
    }
}
