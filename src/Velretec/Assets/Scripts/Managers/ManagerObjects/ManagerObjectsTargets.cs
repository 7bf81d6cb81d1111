using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;

/// <summary>
/// Keeps the camera targets as data in Targets. Each loaded target also has an ObjectsTarget
/// wrapper in objectsTargets, which drives its scene object.
/// </summary>
public class ManagerObjectsTargets : Manager
{
    /// <summary>
    /// Binds one DataObjectTarget to the virtual camera that aims at it. The wrapper owns the
    /// target's GameObject and its event subscriptions.
    /// </summary>
    private class ObjectsTarget
    {
        public Guid DataObjectTargetId;

        private ManagerObjectsTargets managerObjectsTargets;

        private DataObjectTarget dataObjectTarget;

        private DataObjectVirtualCamera dataObjectVirtualCamera;

        private bool dragging = false;

        private System.Object rootGameObject;

        public ObjectsTarget(ManagerObjectsTargets managerObjectsTargets, DataObjectTarget dataObjectTarget)
        {
            this.managerObjectsTargets = managerObjectsTargets;
            this.dataObjectTarget = dataObjectTarget;
            this.DataObjectTargetId = dataObjectTarget.Id;
            // The camera is looked up once, here. Every later step reads dataObjectVirtualCamera
            // without a null check.
            dataObjectVirtualCamera = managerObjectsTargets.ManagerObjectsVirtualCameras.GetDataVirtualCameraOfTarget(dataObjectTarget.Id);
        }

        #region Load
        /// <summary>
        /// Loads the Target in the project
        /// Creates the Unity Gameobject, moves it to the position and initializes it
        /// </summary>
        public void LoadTarget(ManagerObjects.ObjectLoaded objectLoadedCallBack)
        {
            // The order matters. UpdateGameObject picks its prefab from the TargetType set by
            // UpdateTargetType. AddAllListeners needs the SelectableObject created by
            // UpdateGameObject.
            UpdateTargetName();
            UpdateTargetType();
            UpdateGameObject();
            // On a first load, Loaded is still false here, so this leaves the transform alone.
            // Update places the target on later frames.
            UpdateTargetTransform();
            AddAllListeners();

            dataObjectTarget.Loaded = true;
            objectLoadedCallBack.Invoke(dataObjectTarget);
        }

        private void UpdateTargetName()
        {
            (managerObjectsTargets.ManagerObjects.GetDataObject((Guid)dataObjectVirtualCamera.DataObjectTargetId) as DataObjectTarget).GetSettingName().Value = dataObjectVirtualCamera.GetSettingName().Value + " - Target";
        }

        private void UpdateTargetType()
        {

            // A camera locked to its target uses a free Direction target. Otherwise the target is
            // a Focus point set by the camera's focus distance.
            if (dataObjectVirtualCamera.GetLockedToTarget())
            {
                // Save the focus position in a property
                if (dataObjectTarget.Loaded)
                {
                    // The current world position is saved before leaving Focus, so the new
                    // Direction target starts where the focus point was.
                    dataObjectTarget.SetPropertyPosition(dataObjectTarget.GameObject.transform.position);
                }
                dataObjectTarget.TargetType = DataObjectTarget.TargetTypes.Direction;
            }
            else
            {
                dataObjectTarget.TargetType = DataObjectTarget.TargetTypes.Focus;
            }
        }

        /// <summary>
        /// Creates the Unity Gameobject to display the Target in the 3D scene
        /// </summary>
        private void UpdateGameObject()
        {
            // Destroy previous gameObject if exists
            if (dataObjectTarget.GameObject != null) { GameObject.Destroy(dataObjectTarget.GameObject); }
            // Create a new one
            dataObjectTarget.GameObject = GameObject.Instantiate(Resources.Load("Objects/Target" + dataObjectTarget.TargetType.ToString()) as GameObject, managerObjectsTargets.transform);
            // Set name of gameObject
            dataObjectTarget.GameObject.name = dataObjectTarget.GetSettingName().Value;
            // Set layer
            dataObjectTarget.UpdateGameObjectLayer();
            // Get the selectable object script of the gameObject
            dataObjectTarget.SelectableObject = dataObjectTarget.GameObject.GetComponent<SelectableObject>();
            // Initialize SelectableObject script
            dataObjectTarget.SelectableObject.Initialise(dataObjectTarget.Id);
            // Hook drag handlers on the new SelectableObject when the Target is recreated after load
            if (dataObjectTarget.Loaded)
            {
                dataObjectTarget.SelectableObject.EndDrag += OnSelectableEndDrag;
                dataObjectTarget.SelectableObject.Dragging += OnSelectableDragging;
            }
            // Enable or disable the gameObject
            dataObjectTarget.GameObject.SetActive(dataObjectTarget.GetEnable());
            // Set to identity the transform with no parent
            dataObjectTarget.SetObjectPropertyTransform(null);
            // A Direction target is unparented and free on X and Y. A Focus target is parented to
            // the camera with X and Y locked, and its position is rewritten every frame by
            // UpdateTargetTransform.
            switch (dataObjectTarget.TargetType)
            {
                case DataObjectTarget.TargetTypes.Direction:
                    managerObjectsTargets.ManagerObjects.SetTargetParent(dataObjectTarget.Id, Guid.Empty);
                    dataObjectTarget.XAxisLocked = false;
                    dataObjectTarget.YAxisLocked = false;
                    break;
                case DataObjectTarget.TargetTypes.Focus:
                    managerObjectsTargets.ManagerObjects.SetParent(dataObjectTarget.Id, dataObjectVirtualCamera.Id);
                    dataObjectTarget.XAxisLocked = true;
                    dataObjectTarget.YAxisLocked = true;
                    break;
            }
        }

        /// <summary>
        /// Updates the transform of the gameObject according to the dataObject
        /// </summary>
        public void UpdateTargetTransform()
        {
            // The camera's GameObject is read below, so both objects must be loaded. The target is
            // left alone while it is being dragged, so the per-frame placement doesn't fight the
            // mouse.
            if (dataObjectVirtualCamera.Loaded && dataObjectTarget.Loaded && !dragging)
            {
                switch (dataObjectTarget.TargetType)
                {
                    case DataObjectTarget.TargetTypes.Direction:
                        break;
                    case DataObjectTarget.TargetTypes.Focus:
                        if (dataObjectTarget.GameObject != null)
                        {
                            // The focus point lies CameraFocus units along the camera's forward
                            // axis. A camera at (0, 1, 0) facing +Z with focus 5 gives (0, 1, 5).
                            var focalPosition = dataObjectVirtualCamera.GameObject.transform.position + dataObjectVirtualCamera.GameObject.transform.forward * dataObjectVirtualCamera.CameraFocus;
                            dataObjectTarget.GameObject.transform.position = focalPosition;
                            dataObjectTarget.GameObject.transform.localRotation = Quaternion.identity;
                            dataObjectTarget.SetPropertyTransformFromObjectTarget();
                        }
                        else
                        {
                            Debug.Log("Target GameObject is null");
                        }
                        break;
                }
            }
        }
        #endregion

        #region Listeners
        /// <summary>
        /// Add all the needed listeners
        /// </summary>
        private void AddAllListeners()
        {
            // Each subscription here is removed in RemoveAllListeners. The SelectableObject must
            // already exist at this point.
            dataObjectVirtualCamera.GetSettingLockedToTarget().ValueChanged += OnVirtualCameraLockedToTargetValueChanged;
            dataObjectTarget.TargetTypeChanged += OnTargetTypeChanged;
            dataObjectTarget.SelectableObject.EndDrag += OnSelectableEndDrag;
            dataObjectTarget.SelectableObject.Dragging += OnSelectableDragging;
        }

        /// <summary>
        /// Remove all the listeners
        /// </summary>
        private void RemoveAllListeners()
        {
            if (dataObjectTarget != null)
            {
                dataObjectTarget.TargetTypeChanged -= OnTargetTypeChanged;
                if (dataObjectTarget.SelectableObject != null)
                {
                    dataObjectTarget.SelectableObject.Dragging -= OnSelectableDragging;
                    dataObjectTarget.SelectableObject.EndDrag -= OnSelectableEndDrag;
                }
            }
            // The camera setting is unhooked in every case, so dataObjectVirtualCamera must not be
            // null here.
            dataObjectVirtualCamera.GetSettingLockedToTarget().ValueChanged -= OnVirtualCameraLockedToTargetValueChanged;
        }

        /// <summary>
        /// Called when Target is changed from Focus to Direction and vice-versa
        /// </summary>
        private void OnTargetTypeChanged(object obj, EventArgs args)
        {
            UpdateGameObject();
        }

        /// <summary>
        /// Called when the target is locked to camera and vice versa
        /// </summary>
        private void OnVirtualCameraLockedToTargetValueChanged(object obj, EventArgs args)
        {
            UpdateTargetType();
        }

        /// <summary>
        /// Called each frame when the Target is mouse draged
        /// </summary>
        private void OnSelectableDragging(object obj, EventArgs args)
        {
            // While this flag is true, UpdateTargetTransform leaves the target where the mouse
            // puts it.
            dragging = true;
            if (dataObjectTarget.TargetType == DataObjectTarget.TargetTypes.Focus)
            {
                // When the focus is changed because the target is draged with the mouse, we update the Settings->Camera->Focus field
                var distance = Vector3.Distance(dataObjectTarget.GameObject.transform.position, dataObjectVirtualCamera.GameObject.transform.position);
                // During the drag the focus changes directly, with no command. A target dragged 4
                // units from the camera sets CameraFocus to 4.
                dataObjectVirtualCamera.CameraFocus = distance; ;
            }
        }

        /// <summary>
        /// Called when the mouse drag of the Target is ended
        /// </summary>
        private void OnSelectableEndDrag(object obj, EventArgs args)
        {
            dragging = false;
            if (dataObjectTarget.TargetType == DataObjectTarget.TargetTypes.Focus)
            {
                // once the drag if ended, we make it an undoable command so that if we press Ctrl-Z, the focus will move back to the previous value
                var dataParameter = new DataParameterFloat("focusDistance", dataObjectVirtualCamera.CameraFocus);
                // Only this final value enters the undo history, not each value reached during the
                // drag.
                managerObjectsTargets.ManagerCommands.AddCommand<ManagerCommands.SetObjectProperty>(new ManagerCommands.SetObjectProperty(dataObjectVirtualCamera.Id, dataParameter));
            }

        }
        #endregion

        /// <summary>
        /// Closes the Target
        /// </summary>
        public void Close()
        {
            dataObjectTarget.Loaded = false;
            // Listeners are removed before SelectableObject is cleared, because RemoveAllListeners
            // needs it to unhook the drag events.
            RemoveAllListeners();
            dataObjectTarget.SelectableObject = null;
            if (dataObjectTarget.GameObject != null)
            {
                GameObject.Destroy(dataObjectTarget.GameObject);
            }
        }
    }

    /// <summary>
    /// Targets holds every target's data. objectsTargets gets a wrapper only once that target's
    /// load callback has run.
    /// </summary>
    public List<DataObjectTarget> Targets { get; set; }

    private List<ObjectsTarget> objectsTargets { get; set; }

    /// <summary>
    /// The pending-load counter. The local list in LoadTargets has the same name, so the field is
    /// reached as this.targetsToLoad.
    /// </summary>
    int targetsToLoad;

    #region Targets        
    public override void Initialize()
    {
        base.Initialize();
        Targets = new List<DataObjectTarget>();
        objectsTargets = new List<ObjectsTarget>();
        Initialized = true;
    }

    /// <summary>
    /// Adds a Target to the project
    /// </summary> 
    public DataObject AddTarget()
    {
        DataObjectTarget dataObjectTarget = new DataObjectTarget();
        dataObjectTarget.Initialize();
        // This default name is replaced by the camera's name when the target loads.
        dataObjectTarget.GetSettingName().Value = "Camera target";
        Targets.Add(dataObjectTarget);
        ManagerObjects.OnObjectListModified(dataObjectTarget, null);
        return dataObjectTarget;
    }
    #endregion

    #region Targets
    /// <summary>
    /// Loads all targets in the project settings
    /// Skip the targets already loaded
    /// </summary> 
    public void LoadTargets(ManagerObjects.ObjectsLoaded objectsLoadedCallBack)
    {
        // Only targets not yet loaded are loaded, so calling this again doesn't create duplicate
        // wrappers.
        var targetsToLoad = Targets.FindAll(dataItem => dataItem.Loaded == false);
        List<string> targetSubSteps = new List<string>();
        foreach (var targetToLoad in targetsToLoad)
        {
            targetSubSteps.Add(targetToLoad.GetSettingName().Value);
        }
        ManagerUI.ProgressionBox.SetSubSteps("Targets", targetSubSteps);
        // The counter is set before any load starts, and each load callback lowers it by one.
        this.targetsToLoad = targetsToLoad.Count;
        foreach (var targetToLoad in targetsToLoad)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Targets", targetToLoad.GetSettingName().Value);
            LoadTarget(targetToLoad, (targetLoaded) =>
            {
                this.targetsToLoad--;
                targetLoaded.Loaded = true;
            });
            // The shown load calls its callback before returning, so the sub-step is marked
            // complete (1) right away.
            ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Targets", targetToLoad.GetSettingName().Value, 1);
        }

        StartCoroutine(WaitAllTargetsLoaded(objectsLoadedCallBack));
    }

    public void LoadTarget(DataObjectTarget target, ManagerObjects.ObjectLoaded objectLoadedCallBack)
    {
        ObjectsTarget objectsTarget = new ObjectsTarget(this, target);
        objectsTarget.LoadTarget((targetLoaded) =>
        {
            // The wrapper joins the list only after its load, so Update never drives a half-loaded
            // target.
            objectsTargets.Add(objectsTarget);
            objectLoadedCallBack(targetLoaded);
        });
    }

    private IEnumerator WaitAllTargetsLoaded(ManagerObjects.ObjectsLoaded objectsLoadedCallBack)
    {
        yield return new WaitUntil(() => targetsToLoad == 0);
        objectsLoadedCallBack();
    }

    /// <summary>
    /// Unloads all the Targets in the project settings
    /// </summary> 
    public void UnloadTargets()
    {
        // Unloading destroys the scene objects but keeps the data in Targets. DeleteTargets
        // removes the data as well.
        foreach (DataObjectTarget dataObjectTarget in Targets)
        {
            UnloadTarget(dataObjectTarget.Id);
        }
    }

    private void UnloadTarget(Guid targetId)
    {
        var dataItems = objectsTargets.Find(managerObjectsTarget => managerObjectsTarget.DataObjectTargetId == targetId);
        if (dataItems != null)
        {
            dataItems.Close();
            objectsTargets.Remove(dataItems);
            GetDataTarget(targetId).Loaded = false;
        }
    }

    /// <summary>
    /// Deletes the Targets in the project settings
    /// </summary>
    public void DeleteTargets()
    {
        // The loop runs backwards because DeleteTarget removes entries from Targets. A forward
        // loop would skip every other target.
        for (int i = Targets.Count - 1; i >= 0; i--)
        {
            DeleteTarget(Targets[i].Id);
        }
        Targets.Clear();
    }

    public void DeleteTarget(Guid targetId)
    {
        UnloadTarget(targetId);
        var dataObjectTarget = Targets.Find(target => target.Id == targetId);
        if (dataObjectTarget != null)
        {
            Targets.Remove(dataObjectTarget);
        }
    }

    /// <summary>
    /// Gets dataTarget by ID
    /// </summary>
    /// <param name="targtId">Object Id</param>
    public DataObjectTarget GetDataTarget(Guid targtId)
    {
        return Targets.Find(dataLink => dataLink.Id == targtId);
    }
    #endregion




    #region Update Targets Position
    /// <summary>
    /// Update the Targets positions every frame
    /// </summary>
    void Update()
    {
        // The guard keeps Update from running before Initialize has created the lists.
        if (Initialized)
        {
            foreach (var objectsTarget in objectsTargets)
            {
                objectsTarget.UpdateTargetTransform();
            }
        }
    }
    #endregion
}
