/*
 * Keeps the saved tracking definitions (DataTracking) apart from the live trackers built from
 * them, and each frame copies tracked position, rotation and, for FreeD, zoom and focus onto the
 * linked scene objects. AddTracking or RestoreTracking adds a definition, LoadTracking builds its
 * live tracker, and UnloadTracking or DeleteTracking closes it. Update calls every live tracker.
 * Each tracker turns raw sensor values through per-axis response curves and offsets into a sample.
 * The sample goes into a queue and is applied a set number of frames later, which gives the
 * configurable delay.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using UnityEngine;
using UnityEngine.SceneManagement;
using Antilatency.Alt.Tracking;
using Antilatency.SDK;
using TalteTix;

public class ManagerTrackings : Manager
{
    /// <summary>
    /// Saved tracking definitions; entries stay here while unloaded, so a definition can exist with
    /// no live tracker.
    /// </summary>
    public List<DataTracking> Trackings;
    /// <summary>
    /// Live trackers built from entries of Trackings; only these are updated each frame and report
    /// a status.
    /// </summary>
    private List<Tracking> trackings;

    /// <summary>
    /// Raised with the affected DataTracking as sender and null args when a tracker is loaded or a
    /// definition is deleted; unloading alone does not raise it.
    /// </summary>
    public event EventHandler TrackingListChanged;

    /// <summary>
    /// Both lists are created here, so any other member called before Initialize finds them null.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        Trackings = new List<DataTracking>();
        trackings = new List<Tracking>();
    }

    /// <summary>
    /// Builds a definition only when trackingType is exactly DataTrackingFreeD or
    /// DataTrackingAntilatency; any other type returns null and adds nothing. The new definition is
    /// not loaded, so LoadTracking must follow for it to take effect.
    /// </summary>
    public DataTracking AddTracking(Guid dataObjectId, Type trackingType)
    {
        DataTracking dataTracking = null;

        if (trackingType == typeof(DataTrackingFreeD))
        {
            dataTracking = new DataTrackingFreeD();
        }

        if (trackingType == typeof(DataTrackingAntilatency))
        {
            dataTracking = new DataTrackingAntilatency();
        }

        if (dataTracking != null)
        {
            dataTracking.Initialize();

            // Links the definition to its scene object by id; trackers later resolve the object
            // through this setting.
            dataTracking.GetSettingDataObjectId().Value = dataObjectId;

            Trackings.Add(dataTracking);
        }

        return dataTracking;
    }

    /// <summary>
    /// Loads every definition, including ones that already have a live tracker, so calling it twice
    /// creates duplicate trackers.
    /// </summary>
    public void LoadTrackings()
    {
        foreach (DataTracking dataTracking in Trackings)
        {
            LoadTracking(dataTracking);
        }
    }

    /// <summary>
    /// Picks the tracker class by the exact runtime type of the definition. Unknown types create no
    /// tracker, but the event still fires.
    /// </summary>
    public void LoadTracking(DataTracking dataTracking)
    {
        if (dataTracking == null)
        {
            return;
        }

        Tracking tracking = null;

        if (dataTracking.GetType() == typeof(DataTrackingFreeD))
        {
            tracking = new TrackingFreeD(this, dataTracking);
        }

        if (dataTracking.GetType() == typeof(DataTrackingAntilatency))
        {
            tracking = new TrackingAntilatency(this, dataTracking);
        }

        if (tracking != null)
        {
            trackings.Add(tracking);
        }

        TrackingListChanged?.Invoke(dataTracking, null);
    }

    /// <summary>
    /// Closes each tracker so it drops its event handlers and stops its receiver or sensor object,
    /// then empties the list. The definitions in Trackings are kept.
    /// </summary>
    public void UnloadTrackings()
    {
        for (int i = 0; i < trackings.Count; i++)
        {
            trackings[i].Close();
        }

        trackings.Clear();
    }

    /// <summary>
    /// Closes and removes only the first tracker whose definition id matches; an unknown id does
    /// nothing.
    /// </summary>
    public void UnloadTracking(Guid dataTrackingId)
    {
        Tracking tracking = trackings.Find(delegate (Tracking tracking)
        {
            return tracking.DataTracking.Id == dataTrackingId;
        });

        if (tracking != null)
        {
            tracking.Close();
            trackings.Remove(tracking);
        }
    }

    /// <summary>
    /// Walks backwards because DeleteTracking removes the current entry from Trackings; a forward
    /// loop would skip the item after each removal.
    /// </summary>
    public void DeleteTrackings()
    {
        for (int i = Trackings.Count - 1; i >= 0; i--)
        {
            DeleteTracking(Trackings[i].Id);
        }
    }

    /// <summary>
    /// Unloading comes first so the live tracker is closed while its definition can still be found
    /// by id.
    /// </summary>
    public void DeleteTracking(Guid dataTrackingId)
    {
        UnloadTracking(dataTrackingId);
        
        // For an unknown id this is null; the Remove then does nothing and the event fires with a
        // null sender.
        DataTracking dataTracking = GetDataTracking(dataTrackingId);
        Trackings.Remove(dataTracking);

        TrackingListChanged?.Invoke(dataTracking, null);
    }

    /// <summary>
    /// Re-adds a definition kept from an earlier delete and rebuilds its tracker; LoadTracking
    /// raises the list event.
    /// </summary>
    public void RestoreTracking(DataTracking dataTracking)
    {
        Trackings.Add(dataTracking);

        LoadTracking(dataTracking);
    }

    /// <summary>
    /// Advances every live tracker once per call, in list order. Each call pushes one sample into
    /// the delay queues and may apply one.
    /// </summary>
    private void Update()
    {
        foreach (Tracking tracking in trackings)
        {
            tracking.UpdateValues();
        }
    }

    public DataTracking GetDataTracking(Guid dataTrackingId)
    {
        return Trackings.Find(delegate (DataTracking dataTracking)
        {
            return dataTracking.Id == dataTrackingId;
        });
    }

    /// <summary>
    /// Returns only the first definition bound to the object, or null; use GetObjectDataTrackings
    /// when an object can have several.
    /// </summary>
    public DataTracking GetObjectDataTracking(Guid dataObjectId)
    {
        return Trackings.Find(delegate (DataTracking dataTracking)
        {
            return dataTracking.GetDataObjectId() == dataObjectId;
        });
    }

    public List<DataTracking> GetObjectDataTrackings(Guid dataObjectId)
    {
        return Trackings.FindAll(delegate (DataTracking dataTracking)
        {
            return dataTracking.GetDataObjectId() == dataObjectId;
        });
    }

    /// <summary>
    /// A definition that is saved but unloaded, or an unknown id, reports "Not connected";
    /// otherwise the tracker's last status string is returned.
    /// </summary>
    public string GetTrackingStatus(Guid dataTrackingId)
    {
        Tracking tracking = trackings.Find(delegate (Tracking tracking)
        {
            return tracking.DataTracking.Id == dataTrackingId;
        });

        if (tracking != null)
        {
            return tracking.Status;
        }

        return "Not connected";
    }

    /// <summary>
    /// Looks up the definition first, so an unknown id fails here before the index search. An index
    /// with no match returns null.
    /// </summary>
    public DataTracking.TrackingParameter GetTrackingParameter(Guid dataTrackingId, int trackingParameterIndex)
    {
        return GetDataTracking(dataTrackingId).TrackingParameters.Find(delegate (DataTracking.TrackingParameter trackingParameter)
        {
            return trackingParameter.Index == trackingParameterIndex;
        });
    }

    /// <summary>
    /// Shared logic for one live tracker. Subclasses write raw sensor readings into the six axis
    /// parameters' TrackingValue, and UpdateValues turns them into delayed object transforms.
    /// </summary>
    private abstract class Tracking
    {
        public ManagerTrackings ManagerTracking;

        public DataTracking DataTracking;
        public DataObject DataObject;
        public bool TrackingEnable;
        public DataTracking.TrackingParameter TrackingParameterPositionX;
        public DataTracking.TrackingParameter TrackingParameterPositionY;
        public DataTracking.TrackingParameter TrackingParameterPositionZ;
        public DataTracking.TrackingParameter TrackingParameterRotationX;
        public DataTracking.TrackingParameter TrackingParameterRotationY;
        public DataTracking.TrackingParameter TrackingParameterRotationZ;
        public Vector3 PositionOffset;
        public Vector3 RotationOffset;
        /// <summary>
        /// Counts frames since the last buffer reset, up to Delay; until it reaches Delay, samples
        /// are only queued and never applied.
        /// </summary>
        public int BufferCounter;
        /// <summary>
        /// FIFO delay lines of computed samples. After warm-up they stay Delay samples deep while a
        /// sample is queued each frame.
        /// </summary>
        public ConcurrentQueue<Vector3> TrackingPositionBuffer;
        public ConcurrentQueue<Vector3> TrackingRotationBuffer;
        public int Delay;
        public string Status = "Not connected";

        /// <summary>
        /// The base constructor does not call Initialize. Each subclass must call it once its own
        /// fields are ready, because Initialize calls overridable methods.
        /// </summary>
        public Tracking(ManagerTrackings managerTracking, DataTracking dataTracking)
        {
            ManagerTracking = managerTracking;
            DataTracking = dataTracking;

            TrackingParameterPositionX = DataTracking.GetTrackingParameter("positionX");
            TrackingParameterPositionY = DataTracking.GetTrackingParameter("positionY");
            TrackingParameterPositionZ = DataTracking.GetTrackingParameter("positionZ");
            TrackingParameterRotationX = DataTracking.GetTrackingParameter("rotationX");
            TrackingParameterRotationY = DataTracking.GetTrackingParameter("rotationY");
            TrackingParameterRotationZ = DataTracking.GetTrackingParameter("rotationZ");

            // May be null when no object matches the id; every later use checks for that.
            DataObject = ManagerTracking.ManagerObjects.GetDataObject(DataTracking.GetDataObjectId());

            TrackingPositionBuffer = new ConcurrentQueue<Vector3>();
            TrackingRotationBuffer = new ConcurrentQueue<Vector3>();

            dataTracking.GetSettingDelay().ValueChanged += OnSettingDelayValueChanged;
        }

        /// <summary>
        /// Takes current object offsets and enable and delay settings before subscribing, so the
        /// first frame already uses valid values.
        /// </summary>
        public virtual void Initialize()
        {
            UpdateObjectProperties();
            UpdateTrackingSettings();

            SetEvents();
        }

        public virtual void SetEvents()
        {
            if (DataObject != null)
            {
                DataObject.GetPropertyPosition().ValueChanged += OnObjectPropertiesValueChanged;
                DataObject.GetPropertyRotation().ValueChanged += OnObjectPropertiesValueChanged;
            }

            foreach (DataParameter setting in DataTracking.Settings)
            {
                DataTracking.GetSettingEnable().ValueChanged += OnTrackingSettingsValueChanged;
            }
        }

        public virtual void ClearEvents()
        {
            if (DataObject != null)
            {
                DataObject.GetPropertyPosition().ValueChanged -= OnObjectPropertiesValueChanged;
                DataObject.GetPropertyRotation().ValueChanged -= OnObjectPropertiesValueChanged;
            }

            foreach (DataParameter setting in DataTracking.Settings)
            {
                DataTracking.GetSettingEnable().ValueChanged -= OnTrackingSettingsValueChanged;
            }
        }

        private void OnTrackingSettingsValueChanged(object obj, EventArgs args)
        {
            UpdateTrackingSettings();
        }

        public void OnObjectPropertiesValueChanged(object obj, EventArgs args)
        {
            UpdateObjectProperties();
        }

        /// <summary>
        /// Changing the delay empties both queues and restarts the warm-up, so old samples from the
        /// old delay are never applied.
        /// </summary>
        public void OnSettingDelayValueChanged(object obj, EventArgs args)
        {
            TrackingPositionBuffer.Clear();
            TrackingRotationBuffer.Clear();

            BufferCounter = 0;
            UpdateTrackingSettings();
        }

        public virtual void UpdateTrackingSettings()
        {
            TrackingEnable = DataTracking.GetEnable();
            Delay = DataTracking.GetDelay();
        }

        public virtual void UpdateObjectProperties()
        {
            if (DataObject != null)
            {
                PositionOffset = DataObject.GetPosition();
                RotationOffset = DataObject.GetRotation();
            }
        }

        /// <summary>
        /// Worked delay with Delay = 3: frames 1 to 3 queue samples s1 to s3 and return as the
        /// counter climbs to 3. On frame 4, s4 is queued and s1 is applied, so output lags three
        /// frames.
        /// </summary>
        public virtual void UpdateValues()
        {
            // While disabled or without a live GameObject nothing is queued, but samples already
            // in the queues keep draining below.
            if (TrackingEnable && DataObject != null && DataObject.GameObject != null)
            {
                // An axis whose parameter is disabled adds 0, so the object keeps only its stored
                // offset on that axis. Enabled axes are mapped through the response curve before
                // the offset is added.
                Vector3 position = PositionOffset + new Vector3(
                    TrackingParameterPositionX.Enable.Value ? TrackingParameterPositionX.ResponseCurve.Curve.Evaluate(TrackingParameterPositionX.TrackingValue) : 0,
                    TrackingParameterPositionY.Enable.Value ? TrackingParameterPositionY.ResponseCurve.Curve.Evaluate(TrackingParameterPositionY.TrackingValue) : 0,
                    TrackingParameterPositionZ.Enable.Value ? TrackingParameterPositionZ.ResponseCurve.Curve.Evaluate(TrackingParameterPositionZ.TrackingValue) : 0
                );

                TrackingPositionBuffer.Enqueue(position);

                Vector3 rotation = RotationOffset + new Vector3(
                    TrackingParameterRotationX.Enable.Value ? TrackingParameterRotationX.ResponseCurve.Curve.Evaluate(TrackingParameterRotationX.TrackingValue) : 0,
                    TrackingParameterRotationY.Enable.Value ? TrackingParameterRotationY.ResponseCurve.Curve.Evaluate(TrackingParameterRotationY.TrackingValue) : 0,
                    TrackingParameterRotationZ.Enable.Value ? TrackingParameterRotationZ.ResponseCurve.Curve.Evaluate(TrackingParameterRotationZ.TrackingValue) : 0
                );

                TrackingRotationBuffer.Enqueue(rotation);
            }

            // Warm-up: the first Delay calls after a reset only fill the queue.
            if (BufferCounter < Delay)
            {
                BufferCounter ++;

                return;
            }
            
            if (TrackingPositionBuffer.TryDequeue(out Vector3 positionValue))
            {
                DataObject.SetObjectPropertyPosition(positionValue);
            }
            
            if (TrackingRotationBuffer.TryDequeue(out Vector3 rotationValue))
            {
                DataObject.SetObjectPropertyRotation(rotationValue);
            }
        }

        /// <summary>
        /// Drops the delay handler added in the constructor along with the handlers cleared by
        /// ClearEvents.
        /// </summary>
        public virtual void Close()
        {
            ClearEvents();

            DataTracking.GetSettingDelay().ValueChanged -= OnSettingDelayValueChanged;

            if (DataObject != null)
            {
                DataObject.GetPropertyPosition().ValueChanged -= OnObjectPropertiesValueChanged;
                DataObject.GetPropertyRotation().ValueChanged -= OnObjectPropertiesValueChanged;
            }
        }
    }

    /// <summary>
    /// Tracker fed by a FreeDReceiver on the configured port. Besides the transform, it drives zoom
    /// and focus on the linked virtual camera.
    /// </summary>
    private class TrackingFreeD : Tracking
    {
        //PRIVATE FIELDS;
        private DataTrackingFreeD dataTrackingFreeD;
        private DataObjectVirtualCamera dataObjectVirtualCamera;
        private FreeDReceiver freeDReceiver;
        public DataTracking.TrackingParameter TrackingParameterZoom;
        public DataTracking.TrackingParameter TrackingParameterFocus;
        public ConcurrentQueue<float> TrackingZoomBuffer;
        public ConcurrentQueue<float> TrackingFocusBuffer;

        /// <summary>
        /// The base constructor has already run, so the six axis parameters exist. Initialize is
        /// called last because the overridden UpdateTrackingSettings needs dataTrackingFreeD.
        /// </summary>
        public TrackingFreeD(ManagerTrackings managerTracking, DataTracking dataTracking) : base(managerTracking, dataTracking)
        {
            dataTrackingFreeD = dataTracking as DataTrackingFreeD;
            TrackingParameterZoom = DataTracking.GetTrackingParameter("zoom");
            TrackingParameterFocus = DataTracking.GetTrackingParameter("focus");

            // The camera is looked up by the same object id as DataObject; it is null when that
            // object is not a virtual camera, and then zoom and focus are skipped.
            dataObjectVirtualCamera = ManagerTracking.ManagerObjectsVirtualCameras.GetDataVirtualCamera(dataTrackingFreeD.GetDataObjectId());

            if (dataObjectVirtualCamera != null)
            {
                dataObjectVirtualCamera.GetPropertyFocalLength().ValueChanged += OnObjectPropertiesValueChanged;
                dataObjectVirtualCamera.GetPropertyFocusDistance().ValueChanged += OnObjectPropertiesValueChanged;
            }

            TrackingZoomBuffer = new ConcurrentQueue<float>();
            TrackingFocusBuffer = new ConcurrentQueue<float>();

            Initialize();
        }

        public override void SetEvents()
        {
            base.SetEvents();

            dataTrackingFreeD.GetSettingPort().ValueChanged += OnSettingPortValueChanged;
            dataTrackingFreeD.GetSettingCameraId().ValueChanged += OnSettingCameraIdValueChanged;
        }

        public override void ClearEvents()
        {
            base.ClearEvents();

            dataTrackingFreeD.GetSettingPort().ValueChanged -= OnSettingPortValueChanged;
            dataTrackingFreeD.GetSettingCameraId().ValueChanged -= OnSettingCameraIdValueChanged;
        }

        private void OnSettingPortValueChanged(object obj, EventArgs args)
        {
            StartFreeDReceiver();
        }

        private void OnSettingCameraIdValueChanged(object obj, EventArgs args)
        {
            UpdateCameraId();
        }

        /// <summary>
        /// Replaces any running receiver with one bound to the current port. The trailing
        /// UpdateTrackingSettings stops the new receiver again when tracking is disabled, so a port
        /// change never leaves a disabled tracker listening.
        /// </summary>
        private void StartFreeDReceiver()
        {
            if (freeDReceiver != null)
            {
                freeDReceiver.StopReceiver();
            }

            freeDReceiver = new FreeDReceiver(dataTrackingFreeD.GetPort());
            UpdateCameraId();
            UpdateTrackingSettings();
        }

        private void UpdateCameraId()
        {
            if (freeDReceiver != null)
            {
                freeDReceiver.CameraId = dataTrackingFreeD.GetCameraId();
            }
        }

        /// <summary>
        /// The receiver's lifetime follows the enable flag. Enabling starts one if absent, and
        /// disabling stops and nulls it, so UpdateValues then reports "Not connected". Re-entry
        /// from StartFreeDReceiver does not recurse, because freeDReceiver is already set.
        /// </summary>
        public override void UpdateTrackingSettings()
        {
            base.UpdateTrackingSettings();

            if (freeDReceiver != null)
            {
                freeDReceiver.CameraId = dataTrackingFreeD.GetCameraId();
            }

            if (TrackingEnable)
            {
                if (freeDReceiver == null)
                {
                    StartFreeDReceiver();
                }
            }

            else
            {
                if (freeDReceiver != null)
                {
                    freeDReceiver.StopReceiver();
                    freeDReceiver = null;
                }
            }
        }

        public override void UpdateObjectProperties()
        {
            base.UpdateObjectProperties();
        }
        
        /// <summary>
        /// Takes at most one packet per frame and discards any others still queued in the receiver.
        /// Tilt feeds rotation X, pan rotation Y and roll rotation Z.
        /// </summary>
        public override void UpdateValues()
        {
            if (freeDReceiver != null)
            {
                if (freeDReceiver.TrackingBuffer.Count > 0)
                {
                    if (freeDReceiver.TrackingBuffer.TryDequeue(out FreeDReceiver.TrackingData trackingData))
                    {
                        freeDReceiver.TrackingBuffer.Clear();

                        TrackingParameterPositionX.TrackingValue = trackingData.PositionX;
                        TrackingParameterPositionY.TrackingValue = trackingData.PositionY;
                        TrackingParameterPositionZ.TrackingValue = trackingData.PositionZ;
                        TrackingParameterRotationX.TrackingValue = trackingData.Tilt;
                        TrackingParameterRotationY.TrackingValue = trackingData.Pan;
                        TrackingParameterRotationZ.TrackingValue = trackingData.Roll;
                        TrackingParameterZoom.TrackingValue = trackingData.Zoom;
                        TrackingParameterFocus.TrackingValue = trackingData.Focus;

                        // Zoom and focus samples are queued only on frames where a packet was
                        // taken. The base class queues position and rotation on every enabled
                        // frame, so the two sets of queues can hold different numbers of samples.
                        TrackingZoomBuffer.Enqueue(TrackingParameterZoom.ResponseCurve.Curve.Evaluate(TrackingParameterZoom.TrackingValue));
                        TrackingFocusBuffer.Enqueue(TrackingParameterFocus.ResponseCurve.Curve.Evaluate(TrackingParameterFocus.TrackingValue));

                        if (freeDReceiver.StatusBuffer.Count > 0)
                        {
                            // The receiver's status string is written straight into Status, and
                            // older queued statuses are dropped.
                            if (freeDReceiver.StatusBuffer.TryDequeue(out Status))
                            {
                                freeDReceiver.StatusBuffer.Clear();
                            }
                        }
                    }
                }
                
                base.UpdateValues();

                // Checked after base.UpdateValues has already advanced the counter for this frame.
                if (BufferCounter >= Delay)
                {
                    bool hasZoomValue = TrackingZoomBuffer.TryDequeue(out float zoomValue);
                    bool hasFocusValue = TrackingFocusBuffer.TryDequeue(out float focusValue);

                    // Dequeuing happens even when disabled or without a camera, so stale zoom and
                    // focus samples are dropped rather than kept.
                    if (TrackingEnable && dataObjectVirtualCamera != null)
                    {
                        if (TrackingParameterZoom.Enable.Value && hasZoomValue)
                        {
                            dataObjectVirtualCamera.CameraZoom = zoomValue;
                        }

                        if (TrackingParameterFocus.Enable.Value && hasFocusValue)
                        {
                            dataObjectVirtualCamera.CameraFocus = focusValue;
                        }
                    }
                }
            }
            else
            {
                Status = "Not connected";
            }
        }

        /// <summary>
        /// Stops the receiver before unhooking the camera handlers, then lets the base remove the
        /// remaining handlers.
        /// </summary>
        public override void Close()
        {
            if (freeDReceiver != null)
            {
                freeDReceiver.StopReceiver();
                freeDReceiver = null;
            }

            if (dataObjectVirtualCamera != null)
            {
                dataObjectVirtualCamera.GetPropertyFocalLength().ValueChanged -= OnObjectPropertiesValueChanged;
                dataObjectVirtualCamera.GetPropertyFocusDistance().ValueChanged -= OnObjectPropertiesValueChanged;
            }

            base.Close();
        }
    }

    /// <summary>
    /// Tracker that reads a sensor, chosen by hardware serial number, through a created GameObject
    /// carrying AltTrackingDirectNodeSerial.
    /// </summary>
    private class TrackingAntilatency : Tracking
    {
        //PRIVATE FIELDS;
        private GameObject altTrackingGameObject;
        private AltTrackingDirectNodeSerial altTrackingDirectNodeSerial;

        public TrackingAntilatency(ManagerTrackings managerTracking, DataTracking dataTracking) : base(managerTracking, dataTracking)
        {
            // Called first because this class overrides none of the methods Initialize uses.
            Initialize();

            // Depends on an AltEnvironment and a DeviceNetwork being present in the scene; the new
            // object is parented beside the environment.
            AltEnvironment altEnvironment = GameObject.FindObjectOfType<AltEnvironment>();
            DeviceNetwork deviceNetwork = GameObject.FindObjectOfType<DeviceNetwork>();

            altTrackingGameObject = new GameObject("altTracking");
            altTrackingGameObject.transform.SetParent(altEnvironment.transform.parent);
            // The object is kept inactive while the component is configured and activated only
            // once environment, network and serial number are set.
            altTrackingGameObject.SetActive(false);

            altTrackingDirectNodeSerial = altTrackingGameObject.AddComponent<AltTrackingDirectNodeSerial>();
            altTrackingDirectNodeSerial.Environment = altEnvironment;
            altTrackingDirectNodeSerial.Network = deviceNetwork;
            altTrackingDirectNodeSerial.SensorSerialNumber = (dataTracking as DataTrackingAntilatency).GetHardwareSerialNumber();

            altTrackingGameObject.SetActive(true);

            DataTracking.GetSetting("hardwareSerialNumber").ValueChanged += OnHardwareSerialNumberValueChanged;
        }

        /// <summary>
        /// Base processing runs only on frames where a tracking state is available. Without one,
        /// nothing is queued or applied and the delay counter does not advance.
        /// </summary>
        public override void UpdateValues()
        {
            if (altTrackingDirectNodeSerial.GetTrackingState(out State state))
            {
                TrackingParameterPositionX.TrackingValue = state.pose.position.x;
                TrackingParameterPositionY.TrackingValue = state.pose.position.y;
                TrackingParameterPositionZ.TrackingValue = state.pose.position.z;
                // Unity Euler angles are in degrees in the range 0 to 360, so response curves for
                // rotation see that range rather than negative angles.
                TrackingParameterRotationX.TrackingValue = state.pose.rotation.eulerAngles.x;
                TrackingParameterRotationY.TrackingValue = state.pose.rotation.eulerAngles.y;
                TrackingParameterRotationZ.TrackingValue = state.pose.rotation.eulerAngles.z;

                base.UpdateValues();
            }
        }

        public override void Close()
        {
            DataTracking.GetSetting("hardwareSerialNumber").ValueChanged -= OnHardwareSerialNumberValueChanged;

            base.Close();

            // Destroying the created object also removes the tracking component that was added to
            // it.
            GameObject.Destroy(altTrackingGameObject);
        }

        /// <summary>
        /// Deactivating and reactivating the object makes the component pick up the new serial
        /// number.
        /// </summary>
        private void OnHardwareSerialNumberValueChanged(object obj, EventArgs args)
        {
            altTrackingGameObject.SetActive(false);
            altTrackingDirectNodeSerial.SensorSerialNumber = (DataTracking as DataTrackingAntilatency).GetHardwareSerialNumber();
            altTrackingGameObject.SetActive(true);
        }
    }
}
