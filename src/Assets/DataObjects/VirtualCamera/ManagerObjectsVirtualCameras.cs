/*
 * Keeps two parallel lists: persistent virtual-camera data objects, and runtime wrappers that own
 * each camera's scene object, target link, listeners and thumbnail rendering. Data objects are
 * first added to VirtualCameras, then LoadVirtualCameras builds a wrapper for each unloaded one,
 * updates the progress box and waits on a shared counter before calling back. Unload closes
 * wrappers but keeps the data; delete also removes the data object and its target. The Set*
 * methods write camera values and start a coroutine that waits until edits settle, then records a
 * single store command. Every frame, LateUpdate re-aims cameras that are locked to a target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;
using TalteTix;
using UnityEngine.Rendering.HighDefinition;


/// <Summary> 
/// The ManagerVirtualCameras is a class that loads and manages Virtual Cameras in the Scene
/// </Summary>
public class ManagerObjectsVirtualCameras : Manager
{
    #region Properties

    /// <summary>
    /// Runtime wrappers, only for cameras that have finished loading; matched to data objects by
    /// id.
    /// </summary>
    private List<VirtualCamera> virtualCameras;

    /// <summary>
    /// Every virtual-camera data object, loaded or not; this is the list the load, unload and
    /// delete paths iterate.
    /// </summary>
    public List<DataObjectVirtualCamera> VirtualCameras { get; set; }

    /// <summary>
    /// Serialized texture slot; UpdateThumbnail assigns it to the most recently created thumbnail.
    /// </summary>
    [SerializeField]
    private RenderTexture thumnbailTexture;

    /// <summary>
    /// Shared countdown: LoadVirtualCameras sets it and each load callback decrements it;
    /// WaitAllVirtualCamerasLoaded finishes once it reaches zero.
    /// </summary>
    private int numberOfVirtualCamerasToLoad;

    #endregion


    #region Base functions

    /// <summary>
    /// Both lists are created here, so this must run before any other member is used; LateUpdate is
    /// also gated on Initialized.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        VirtualCameras = new List<DataObjectVirtualCamera>();
        virtualCameras = new List<VirtualCamera>();

        Initialized = true;
    }

    #endregion  


    #region Load, Unload & Delete

    /// <summary>
    /// Only creates and registers the data object; nothing is put in the scene until
    /// LoadVirtualCameras or LoadVirtualCamera runs for it.
    /// </summary>
    public DataObject AddObjectVirtualCamera(Camera camera = null)
    {
        var tempDataObjectVirtualCamera = new DataObjectVirtualCamera();
        tempDataObjectVirtualCamera.Initialize();

        // With a camera, name, settings and properties are copied from it; without one, the new
        // camera is placed at the editor camera's current pose.
        if (camera != null)
        {
            tempDataObjectVirtualCamera.GetSettingName().Value = camera.name;
            tempDataObjectVirtualCamera.SetSettingsFromCamera(camera);
            tempDataObjectVirtualCamera.SetPropertiesFromCamera(camera);
        }
        else
        {
            // The number is list count plus one, e.g. with two cameras present the name is "Camera
            // 3"; after a deletion an existing name can come up again.
            tempDataObjectVirtualCamera.GetSettingName().Value = "Camera " + (VirtualCameras.Count + 1).ToString();
            tempDataObjectVirtualCamera.SetPropertyPosition(ManagerUI.EditorCamera.transform.position);
            tempDataObjectVirtualCamera.SetPropertyRotation(ManagerUI.EditorCamera.transform.eulerAngles);
        }

        VirtualCameras.Add(tempDataObjectVirtualCamera);

        return tempDataObjectVirtualCamera;
    }

    public void LoadVirtualCameras(ManagerObjects.ObjectsLoaded objectsLoadedCallBack)
    {
        // Only data objects with Loaded false are picked, so calling this again skips cameras that
        // are already in the scene.
        var dataVirtualCamerasToLoad = VirtualCameras.FindAll(dataItem => dataItem.Loaded == false);

        var ListSubStepsNames = new List<string>();
        foreach (DataObject dataVirtualCamera in dataVirtualCamerasToLoad)
        {
            ListSubStepsNames.Add(dataVirtualCamera.GetSettingName().Value);
        }
        // All sub-step names are registered first, so the progress box knows the full list before
        // any step is marked done.
        ManagerUI.ProgressionBox.SetSubSteps("Virtual Cameras", ListSubStepsNames);

        // Initialize the variable to wait for all the objects to be loaded
        numberOfVirtualCamerasToLoad = dataVirtualCamerasToLoad.Count;

        foreach (DataObject dataVirtualCamera in dataVirtualCamerasToLoad)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Virtual Cameras", dataVirtualCamera.GetSettingName().Value);
            // The callback marks this camera's sub-step as complete, lowers the shared counter and
            // sets Loaded again on the data object.
            LoadVirtualCamera(dataVirtualCamera as DataObjectVirtualCamera, dataObjectLoaded =>
            {
                ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Virtual Cameras", dataObjectLoaded.GetSettingName().Value, 1);
                numberOfVirtualCamerasToLoad -= 1;
                dataObjectLoaded.Loaded = true;
            });
        }

        // With nothing to load the counter is already zero, so the coroutine calls back without
        // waiting on any load.
        StartCoroutine(WaitAllVirtualCamerasLoaded(objectsLoadedCallBack));
    }

    // Add a new virtual camera
    public void LoadVirtualCamera(DataObjectVirtualCamera dataVirtualCamera, ManagerObjects.ObjectLoaded objectLoadedCallBack)
    {
        // The wrapper is added to virtualCameras only inside the load callback, so lookups like
        // UpdateThumbnail(data) find it only after loading has finished.
        var newVirtualCamera = new VirtualCamera(this, dataVirtualCamera);
        newVirtualCamera.LoadVirtualCamera(virtualCameraLoaded =>
        {
            virtualCameras.Add(newVirtualCamera);
            objectLoadedCallBack(virtualCameraLoaded);
            // Notifies ManagerObjects that the object list changed once the caller's own callback
            // has run.
            ManagerObjects.OnObjectListModified(virtualCameraLoaded, null);
        });
    }

    // Wait For All virtual cameras are loaded
    private IEnumerator WaitAllVirtualCamerasLoaded(ManagerObjects.ObjectsLoaded objectsLoadedCallBack)
    {
        // Polls the counter every frame; if a load callback never fires, the final callback never
        // runs.
        yield return new WaitWhile(() => numberOfVirtualCamerasToLoad > 0);

        objectsLoadedCallBack();
    }

    // Unload all virtual camreas
    public void UnloadVirtualCameras()
    {
        // UnloadVirtualCamera only changes virtualCameras, never VirtualCameras, so enumerating
        // VirtualCameras here stays valid.
        foreach (DataObjectVirtualCamera dataVirtualCamera in VirtualCameras)
        {
            UnloadVirtualCamera(dataVirtualCamera.Id);
        }
    }

    // Unload on virtualCamerae by it's Id
    private void UnloadVirtualCamera(Guid virtualCameraId)
    {
        // A camera that never loaded has no wrapper; then only its Loaded flag is reset.
        VirtualCamera virtualCameraToUnload = virtualCameras.Find(virtualCamera => virtualCamera.DataObjectVirtualCameratId == virtualCameraId);
        if (virtualCameraToUnload != null)
        {
            virtualCameraToUnload.Close();
            virtualCameras.Remove(virtualCameraToUnload);
        }
        // Expects the id to be present in VirtualCameras, since the result is dereferenced
        // directly.
        GetDataVirtualCamera(virtualCameraId).Loaded = false;
    }

    // Delete all virtual cameras
    public void DeleteVirtualCameras()
    {
        // Goes from the end because DeleteVirtualCamera removes entries from VirtualCameras;
        // forward indexing would skip items after each removal.
        for (int i = VirtualCameras.Count - 1; i >= 0; i -= 1)
        {
            DeleteVirtualCamera(VirtualCameras[i].Id);
        }
        VirtualCameras.Clear();
    }

    // Delete virtualCamerae by it's Id
    public void DeleteVirtualCamera(Guid virtualCameraId)
    {
        // Unloading first closes the wrapper and destroys its GameObject before the data and its
        // target are removed.
        UnloadVirtualCamera(virtualCameraId);

        var dataVirtualCamera = VirtualCameras.Find(virtualCamera => virtualCamera.Id == virtualCameraId);
        // The linked target is deleted together with the camera; the camera data has to exist in
        // the list for this lookup to succeed.
        ManagerObjectsTargets.DeleteTarget(dataVirtualCamera.DataObjectTargetId);

        VirtualCameras.Remove(dataVirtualCamera);
    }

    #endregion


    #region Functions

    // Get the DataObjectVirtualCamera with the DataObjectVirtualCamera Id
    public DataObjectVirtualCamera GetDataVirtualCamera(Guid dataObjectVirtualCameraId)
    {
        // Returns null both for an empty list and for an id that is not found.
        if (VirtualCameras.Count > 0)
        {
            return VirtualCameras.Find(dataObjectVirtualCamera => dataObjectVirtualCamera.Id == dataObjectVirtualCameraId);
        }
        return null;
    }

    // Get the DataObjectVirtualCamera Index with the DataObjectVirtualCamera Id
    public int GetDataVirtualCameraIndex(Guid dataObjectVirtualCameraId)
    {
        // Returns -1 when no data object has this id.
        return VirtualCameras.FindIndex(dataObjectVirtualCamera => dataObjectVirtualCamera.Id == dataObjectVirtualCameraId);
    }

    // Get DataObjectVirtualCamera of a target
    public DataObjectVirtualCamera GetDataVirtualCameraOfTarget(Guid dataObjectTargetId)
    {
        // Returns the first camera pointing at the target, or null if none does.
        return VirtualCameras.Find(virtualCamera => virtualCamera.DataObjectTargetId == dataObjectTargetId);
    }

    #endregion


    #region Values

    /// <summary>
    /// Each Set* method writes one value, then starts the settle coroutine only when none is
    /// running for this camera, so a continuous drag leads to one stored command instead of one per
    /// change.
    /// </summary>
    public void SetCameraPan(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraPan = value;

        if (!virtualCamera.IsBeingModified)
        {
            // StartCoroutine runs the coroutine up to its first yield at once, so IsBeingModified
            // is already true before this call returns and later setters skip starting another
            // one.
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraTilt(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraTilt = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraRoll(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraRoll = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraOrientation(Guid virtualCameraId, Vector3 value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraOrientation = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraPositionX(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraPositionX = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraPositionY(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraPositionY = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraPositionZ(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraPositionZ = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraPosition(Guid virtualCameraId, Vector3 value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraPosition = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraIso(Guid virtualCameraId, int value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraIso = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraShutterSpeed(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraShutterSpeed = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraAperture(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraAperture = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraZoom(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraZoom = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    public void SetCameraFocus(Guid virtualCameraId, float value)
    {
        var virtualCamera = GetDataVirtualCamera(virtualCameraId);
        virtualCamera.CameraFocus = value;

        if (!virtualCamera.IsBeingModified)
        {
            StartCoroutine(WaitForTheEndOfTheModification(virtualCameraId));
        }
    }

    /// <summary>
    /// Takes a snapshot of tilt, pan, roll, X/Y/Z position, zoom, focus and aperture, waits 0.1 s,
    /// and repeats until a whole 0.1 s window shows no change in any of them.
    /// </summary>
    private IEnumerator WaitForTheEndOfTheModification(Guid virtualCameraId)
    {
        var dataVirtualCamera = GetDataVirtualCamera(virtualCameraId);
        dataVirtualCamera.IsBeingModified = true;

        Vector3 lastPositionValue, newPositionValue;
        Vector3 lastOrientationValue, newOrientationValue;
        float lastZoomValue, lastFocusValue, lastApertureValue;
        float newZoomValue, newFocusValue, newApertureValue;
        do
        {
            // The first vector holds tilt, pan and roll and the second holds X, Y and Z position;
            // the variable names do not match their contents, but each comparison only checks for
            // change.
            lastPositionValue = new Vector3(dataVirtualCamera.CameraTilt, dataVirtualCamera.CameraPan, dataVirtualCamera.CameraRoll);
            lastOrientationValue = new Vector3(dataVirtualCamera.CameraPositionX, dataVirtualCamera.CameraPositionY, dataVirtualCamera.CameraPositionZ);
            lastZoomValue = dataVirtualCamera.CameraZoom;
            lastFocusValue = dataVirtualCamera.CameraFocus;
            lastApertureValue = dataVirtualCamera.CameraAperture;
            // Example: a slider dragged for one second changes values in about ten windows; the
            // loop exits in the first window after release, and one command is added.
            yield return new WaitForSeconds(0.1f);
            newPositionValue = new Vector3(dataVirtualCamera.CameraTilt, dataVirtualCamera.CameraPan, dataVirtualCamera.CameraRoll);
            newOrientationValue = new Vector3(dataVirtualCamera.CameraPositionX, dataVirtualCamera.CameraPositionY, dataVirtualCamera.CameraPositionZ);
            newZoomValue = dataVirtualCamera.CameraZoom;
            newFocusValue = dataVirtualCamera.CameraFocus;
            newApertureValue = dataVirtualCamera.CameraAperture;
        }
        // Exact comparisons, so any difference keeps the loop going; ISO and shutter speed are not
        // compared, so a change to only those ends after the first window.
        while (Vector3.Distance(lastPositionValue, newPositionValue) != 0 ||
               Vector3.Distance(lastOrientationValue, newOrientationValue) != 0 ||
               lastZoomValue - newZoomValue != 0 ||
               lastFocusValue - newFocusValue != 0 ||
        lastApertureValue - newApertureValue != 0);

        // Records the settled camera state as one command only after editing stops; the flag is
        // cleared afterwards so the next edit starts a new wait.
        ManagerCommands.AddCommand(new ManagerCommands.StoreVirtualCameraProperties(virtualCameraId));
        dataVirtualCamera.IsBeingModified = false;
    }

    #endregion


    #region Thumbnails

    // Update the thumnails of each virtual camera
    public void UpdateThumbnails()
    {
        // Only loaded wrappers are refreshed; unloaded data objects keep the thumbnail they
        // already have.
        foreach (VirtualCamera virtualCamera in virtualCameras)
        {
            virtualCamera.UpdateThumbnail();
        }
    }

    public void UpdateThumbnail(DataObjectVirtualCamera dataVirtualCamera)
    {
        // Expects the camera to be loaded, since Find returns null when it has no wrapper and the
        // result is used directly.
        virtualCameras.Find(virtualCamera => virtualCamera.DataObjectVirtualCameratId == dataVirtualCamera.Id).UpdateThumbnail();
    }

    #endregion


    #region Update Orientation

    // Update the orientation of the virtual cameras
    private void LateUpdate()
    {
        // LateUpdate runs after every Update call, so cameras aim at where targets ended up in
        // this frame.
        if (Initialized)
        {
            foreach (VirtualCamera virtualCamera in virtualCameras)
            {
                virtualCamera.UpdateOrientation();
            }
        }
    }

    #endregion


    #region Private class VirtualCamera

    /// <summary>
    /// Runtime counterpart of one DataObjectVirtualCamera: instantiates its scene object, links or
    /// creates its target, reacts to the lock setting and renders its thumbnail.
    /// </summary>
    private class VirtualCamera
    {
        /// <summary>
        /// Id copied at construction so the manager can match the wrapper without going through the
        /// data object.
        /// </summary>
        public Guid DataObjectVirtualCameratId;

        private ManagerObjectsVirtualCameras managerObjectsVirtualCameras;

        private DataObjectVirtualCamera dataObjectVirtualCamera;
        /// <summary>
        /// Resolved in LoadVirtualCamera; stays null when the data object is marked Deleted.
        /// </summary>
        private DataObjectTarget dataObjectTarget;

        /// <summary>
        /// Cached copy of the locked-to-target setting, refreshed by UpdateLockedToTarget when the
        /// setting changes.
        /// </summary>
        private bool lockedToTarget;

        // Variable used for thumbnails
        private RenderTexture thumbnailTexture;
        /// <summary>
        /// Per-render temporary camera and texture; both are replaced on every UpdateThumbnail
        /// call.
        /// </summary>
        private Camera thumbnailCamera;

        public VirtualCamera(ManagerObjectsVirtualCameras managerObjectsVirtualCameras, DataObjectVirtualCamera dataObjectVirtualCamera)
        {
            this.managerObjectsVirtualCameras = managerObjectsVirtualCameras;

            this.dataObjectVirtualCamera = dataObjectVirtualCamera;
            DataObjectVirtualCameratId = dataObjectVirtualCamera.Id;
        }


        #region Load, Close
        
        /// <summary>
        /// When the data object is marked Deleted the scene object and target setup are skipped,
        /// but listeners, Loaded, the thumbnail and the callback still run.
        /// </summary>
        public void LoadVirtualCamera(ManagerObjects.ObjectLoaded objectLoadedCallBack)
        {
            // To add a virtual camera, instantiate it's 3D object
            if (!dataObjectVirtualCamera.Deleted)
            {
                dataObjectVirtualCamera.GameObject = Instantiate(Resources.Load("Objects/VirtualCamera")) as GameObject;
                dataObjectVirtualCamera.GameObject.name = dataObjectVirtualCamera.GetSettingName().Value;
                // Parenting under the manager groups all camera objects in the hierarchy under
                // this component.
                dataObjectVirtualCamera.GameObject.transform.parent = managerObjectsVirtualCameras.transform;
                dataObjectVirtualCamera.UpdateGameObjectLayer();

                // Get the selectableObject class
                dataObjectVirtualCamera.SelectableObject = dataObjectVirtualCamera.GameObject.GetComponent<SelectableObject>();
                // Passes the data object's id to the SelectableObject component on the
                // instantiated prefab.
                dataObjectVirtualCamera.SelectableObject.Initialise(dataObjectVirtualCamera.Id);

                // A missing or non-target object gives null, and a new target is created and
                // linked so a locked camera always has something to aim at.
                dataObjectTarget = managerObjectsVirtualCameras.ManagerObjects.GetDataObject(dataObjectVirtualCamera.DataObjectTargetId) as DataObjectTarget;
                if (dataObjectTarget == null)
                {
                    dataObjectTarget = managerObjectsVirtualCameras.ManagerObjectsTargets.AddTarget() as DataObjectTarget;
                    dataObjectVirtualCamera.DataObjectTargetId = dataObjectTarget.Id;
                }

                if (!dataObjectTarget.Loaded)
                {
                    // The callback is empty and nothing waits on it; the camera keeps loading
                    // without waiting for the target.
                    managerObjectsVirtualCameras.ManagerObjectsTargets.LoadTarget(dataObjectTarget, targetLoaded =>
                    {
                        return;
                    });
                }

                // Settings and properties are pushed to the new GameObject only once it exists.
                dataObjectVirtualCamera.UpdateObjectSettings();
                dataObjectVirtualCamera.UpdateObjectProperties();
            }

            UpdateLockedToTarget();

            AddAllListeners();

            // Loaded is set before the thumbnail render and the caller's callback, and
            // UpdateOrientation checks it.
            dataObjectVirtualCamera.Loaded = true;

            UpdateThumbnail();

            objectLoadedCallBack(dataObjectVirtualCamera);
        }

        /// <summary>
        /// While locked, rotation and focus distance are driven by UpdateOrientation, so both are
        /// hidden in the editor; unlocking shows them again.
        /// </summary>
        private void UpdateLockedToTarget()
        {
            lockedToTarget = dataObjectVirtualCamera.GetLockedToTarget();

            dataObjectVirtualCamera.GetProperty("rotation").ShowOnEditor = !lockedToTarget;
            dataObjectVirtualCamera.GetProperty("focusDistance").ShowOnEditor = !lockedToTarget;
        }

        /// <summary>
        /// Runs every frame from LateUpdate; it does nothing unless the camera is loaded, locked
        /// and the target has a GameObject.
        /// </summary>
        public void UpdateOrientation()
        {
            if (dataObjectVirtualCamera.Loaded && lockedToTarget && dataObjectTarget.GameObject != null)
            {
                var lookAtDir = Quaternion.LookRotation(dataObjectTarget.GameObject.transform.position - dataObjectVirtualCamera.GameObject.transform.position);
                // Keeps the look-at pitch and yaw but replaces the Z angle with the stored roll,
                // so roll stays user-controlled while locked.
                lookAtDir.eulerAngles = new Vector3(lookAtDir.eulerAngles.x, lookAtDir.eulerAngles.y, dataObjectVirtualCamera.CameraRoll);
                dataObjectVirtualCamera.GameObject.transform.rotation = lookAtDir;
                // The computed rotation is written back to the data object so its stored
                // orientation follows the aim.
                dataObjectVirtualCamera.CameraOrientation = dataObjectVirtualCamera.GameObject.transform.eulerAngles;

                var distance = Vector3.Distance(dataObjectTarget.GameObject.transform.position, dataObjectVirtualCamera.GameObject.transform.position);
                // Focus is set to the camera-to-target distance each frame, e.g. a target 5 units
                // away gives CameraFocus 5.
                dataObjectVirtualCamera.CameraFocus = distance;
            }
        }

        /// <summary>
        /// Must be balanced by RemoveAllListeners in Close; if it is called twice without a Close,
        /// handlers are subscribed twice.
        /// </summary>
        private void AddAllListeners()
        {
            dataObjectVirtualCamera.GetSettingLockedToTarget().ValueChanged += OnLockedToTarget;
            if (dataObjectVirtualCamera.SelectableObject != null)
            {
                dataObjectVirtualCamera.SelectableObject.EndDrag += OnSelectableEndDrag;
                dataObjectVirtualCamera.SelectableObject.Dragging += OnSelectableDragging;
            }
        }

        private void RemoveAllListeners()
        {
            dataObjectVirtualCamera.GetSettingLockedToTarget().ValueChanged -= OnLockedToTarget;
            if (dataObjectVirtualCamera.SelectableObject != null)
            {
                dataObjectVirtualCamera.SelectableObject.EndDrag -= OnSelectableEndDrag;
                dataObjectVirtualCamera.SelectableObject.Dragging -= OnSelectableDragging;
            }
        }

        private void OnLockedToTarget(System.Object obj, EventArgs args)
        {
            UpdateLockedToTarget();
        }

        private void OnSelectableDragging(System.Object obj, EventArgs args)
        {
        }

        private void OnSelectableEndDrag(System.Object obj, EventArgs args)
        {
        }

        #endregion


        #region Methods
        
        // Update virtual camera thumbnail
        public void UpdateThumbnail()
        {
            // The persistent 320x180 thumbnail is created only once per data object; later calls
            // reuse it and just render into it again.
            if (dataObjectVirtualCamera.Thumbnail == null)
            {
                dataObjectVirtualCamera.Thumbnail = new RenderTexture(320, 180, 24);
                managerObjectsVirtualCameras.thumnbailTexture = dataObjectVirtualCamera.Thumbnail;
                // Tells listeners that a new thumbnail texture object now exists.
                dataObjectVirtualCamera.OnThumbnailChanged();
            }

            // Create a temporary camera to set the thumbnail render
            thumbnailCamera = new GameObject("Thumbnail camera").AddComponent<Camera>();
            var hdCamData = thumbnailCamera.gameObject.AddComponent<HDAdditionalCameraData>();
            thumbnailCamera.transform.SetParent(managerObjectsVirtualCameras.transform);
            
            thumbnailCamera.usePhysicalProperties = true;
            // Each line sets the bit for one named layer, so the camera draws only the Default,
            // Outputs and Mixer-1111 layers.
            thumbnailCamera.cullingMask = 1 << LayerMask.NameToLayer("Default");
            thumbnailCamera.cullingMask |= 1 << LayerMask.NameToLayer("Outputs");
            thumbnailCamera.cullingMask |= 1 << LayerMask.NameToLayer("Mixer-1111");
            // Volumes are limited to the Default and Outputs layers, so post-processing comes from
            // those layers only.
            hdCamData.volumeLayerMask = (LayerMask)(1 << LayerMask.NameToLayer("Default"));
            hdCamData.volumeLayerMask |= 1 << LayerMask.NameToLayer("Outputs");
            if (dataObjectVirtualCamera != null)
            {
                // Copies the virtual camera's parameters onto the temporary camera so the
                // thumbnail looks like this camera's view.
                dataObjectVirtualCamera.UpdateCameraParameters(thumbnailCamera);
            }

            // A temporary texture with no depth buffer; it is released in OnCompleteReadback.
            thumbnailTexture = RenderTexture.GetTemporary(320, 160, 0 , RenderTextureFormat.ARGB32);
            thumbnailCamera.targetTexture = thumbnailTexture;
            thumbnailCamera.Render();

            // Locals capture this render's camera and texture; if UpdateThumbnail runs again
            // before the readback ends, the fields are overwritten, and the callback puts back the
            // matching pair before cleanup.
            var readbackCamera = thumbnailCamera;
            var readbackTexture = thumbnailTexture;
            // The rest of the work runs when the GPU readback finishes, in a later frame, not
            // within this call.
            AsyncGPUReadback.Request(thumbnailTexture, 0, request =>
            {
                thumbnailCamera = readbackCamera;
                thumbnailTexture = readbackTexture;
                OnCompleteReadback(request);
            });
        }

        // Callback when the asyncronous readback is done
        private void OnCompleteReadback(AsyncGPUReadbackRequest asyncGPUReadbackRequest)
        {
            // Set pixels in the texture
            Texture2D thumb = new Texture2D(320, 160, thumbnailTexture.graphicsFormat, UnityEngine.Experimental.Rendering.TextureCreationFlags.None);
            thumb.LoadRawTextureData(asyncGPUReadbackRequest.GetData<byte>());
            Destroy(thumb);

            //  Copy thumbnail from the render to the final texture
            Graphics.Blit(thumbnailTexture, dataObjectVirtualCamera.Thumbnail);

            // Once the copy is done the temporary camera and its texture are disposed, so each
            // render's temporaries live only until its readback ends.
            if (thumbnailCamera != null)
            {
                thumbnailCamera.targetTexture = null;
                Destroy(thumbnailCamera.gameObject);
            }

            RenderTexture.ReleaseTemporary(thumbnailTexture);
        }

        /// <summary>
        /// Loaded is cleared first so UpdateOrientation skips this camera; listeners are then
        /// removed while SelectableObject is still set, so its handlers can be detached.
        /// </summary>
        public void Close()
        {
            dataObjectVirtualCamera.Loaded = false;

            RemoveAllListeners();
            dataObjectVirtualCamera.SelectableObject = null;

            // Delete the virtual camera's gameobject
            if (dataObjectVirtualCamera.GameObject != null)
            {
                // Only the scene object is destroyed; the data object, its thumbnail and its
                // target are kept so the camera can be loaded again.
                Destroy(dataObjectVirtualCamera.GameObject);
            }
        }
        #endregion
    }

    #endregion

}
