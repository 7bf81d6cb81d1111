/*
 * Keeps dolly camera paths in two parallel lists: the public Dollys holds the data records, and
 * the private dollys holds one runtime wrapper for each record that has been loaded into the
 * scene. AddDolly only creates a record. LoadDollys or LoadDolly must then build the wrapper,
 * which instantiates the prefab and waypoint objects, feeds waypoint values into the Cinemachine
 * smooth path and subscribes to their changes. Update drives every wrapper each frame, so a
 * pending path change is rebuilt over two frames and redrawn as marker objects. The control
 * methods take a Guid, a list index or a record, and only set the record's cart speed and
 * position.
 */
using Cinemachine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;
using static ManagerObjects;

public class ManagerObjectsDolly : Manager
{
    /// <summary>
    /// Must run before anything else: it creates both lists and sets Initialized, which Update
    /// checks before touching the wrappers.
    /// </summary>
    public override void Initialize()
    {
        FindManagers();

        Dollys = new List<DataObjectDolly>();
        dollys = new List<Dolly>();

        Initialized = true;
    }

    public List<DataObjectDolly> Dollys { get; set; }

    /// <summary>
    /// Add a new dolly.
    /// </summary>
    public DataObjectDolly AddDolly()
    {
        // The record is only added to Dollys. No scene object is created, and the record stays
        // unloaded until LoadDollys or LoadDolly picks it up.
        DataObjectDolly dataObjectDolly = new();

        dataObjectDolly.Initialize();
        dataObjectDolly.GetSettingName().Value = "My dolly";

        Dollys.Add(dataObjectDolly);
        return dataObjectDolly;
    }
    /// <summary>
    /// Builds on AddDolly, then replaces the default name with the given object's name and copies
    /// that object's transform into the record.
    /// </summary>
    public DataObject AddDolly(GameObject empty)
    {
        DataObjectDolly dataObjectDolly = AddDolly();
        dataObjectDolly.GetSettingName().Value = empty.name;
        dataObjectDolly.SetPropertyTransform(empty.transform);
        return dataObjectDolly;
    }

    /// <summary>
    /// Load existing dollys.
    /// </summary>
    public void LoadDollys(ObjectsLoaded objectsLoadedCallBack)
    {
        // Only records not yet flagged Loaded are taken, so calling this again does not build
        // duplicate wrappers. Their names become the progress box sub-steps.
        List<DataObjectDolly> dataObjectDollys = Dollys.FindAll(dataItem => !dataItem.Loaded);
        List<string> names = new();
        foreach (DataObjectDolly dataObject in dataObjectDollys) { names.Add(dataObject.GetSettingName().Value); }
        ManagerUI.ProgressionBox.SetSubSteps("Dollys", names);

        // The counter starts at the number of pending records and each completion callback lowers
        // it by one. With three pending it goes 3, 2, 1, 0, and the coroutine fires the caller's
        // callback once it reads zero. With none pending it starts at zero.
        dollysToLoad = dataObjectDollys.Count;
        foreach (DataObjectDolly dataObjectDolly in dataObjectDollys)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Dollys", dataObjectDolly.GetSettingName().Value);
            LoadDolly(dataObjectDolly, delegate (DataObject dataObjectLoaded)
            {
                // The progress box must exist when LoadDollys starts, because the calls above use
                // it without a check. Here it is only updated if it is still present.
                if (ManagerUI.ProgressionBox != null) ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Dollys", dataObjectLoaded.GetSettingName().Value, 1);
                dollysToLoad--;
            });
        }

        StartCoroutine(WaitAllDollysLoaded(objectsLoadedCallBack));
    }

    private int dollysToLoad;
    /// <summary>
    /// WaitUntil re-tests the counter until it is zero, then the caller's callback runs once.
    /// </summary>
    private IEnumerator WaitAllDollysLoaded(ObjectsLoaded objectsLoadedCallBack)
    {
        yield return new WaitUntil(() => dollysToLoad == 0);
        objectsLoadedCallBack();
    }

    /// <summary>
    /// Load a dolly.
    /// </summary>
    /// <param name="dataObject">DataObjectDolly loaded from the file.</param>
    public void LoadDolly(DataObject dataObject, ObjectLoaded objectLoadedCallBack)
    {
        // The wrapper constructor builds the scene objects and subscriptions immediately, so the
        // callback below runs before this method returns.
        Dolly dolly = new(dataObject as DataObjectDolly, transform);
        dollys.Add(dolly);

        // The Loaded flag keeps LoadDollys from building a second wrapper for this record.
        dataObject.Loaded = true;
        ManagerObjects.OnObjectListModified(dataObject);

        objectLoadedCallBack(dataObject);
    }

    #region Dolly Get Set
    public DataObjectDolly GetDataObjectDolly(Guid dataObjectDollyId)
    {
        // Returns null when no record has that Id.
        return Dollys.Find(dolly => dolly.Id == dataObjectDollyId);
    }
    #endregion

    #region Dolly Delete
    /// <summary>
    /// Unload dolly from the scene
    /// </summary>
    /// <param name="dataObjectId">ID of the dollyDataObject to unload</param>
    private void UnloadDolly(Guid dataObjectId)
    {
       // A missing wrapper is tolerated: Close is skipped, and removing null leaves the list
       // unchanged.
       Dolly dolly = dollys.Find(dolly => dolly.DataObjectDolly.Id == dataObjectId);
       dolly?.Close();

       dollys.Remove(dolly);
    }

    /// <summary>
    /// Delete dolly from the scene and in itself
    /// </summary>
    /// <param name="dataObjectId">ID of the dollyDataObject to unload</param>
    public void DeleteObjectDolly(Guid dataObjectId)
    {
        // Destroys the scene objects first, then drops the record. With an unknown Id both steps
        // do nothing.
        UnloadDolly(dataObjectId);
        DataObjectDolly dataObject = Dollys.Find(dolly => dolly.Id == dataObjectId);
        Dollys.Remove(dataObject);
    }
    #endregion
    public int GetDataDollyIndex(Guid dollyId)
    {
        // Returns -1 when no record has that Id.
        return Dollys.FindIndex(dolly => dolly.Id == dollyId);
    }

    #region Dolly Control Functions
    /// <summary>
    /// Each control action has three overloads. The Id and index forms look up the record and pass
    /// it to the record form, which ignores null. Play restores the stored speed without moving the
    /// cart, so playback resumes where Pause left it.
    /// </summary>
    public void DollyPlay(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = Dollys.Find(dataObjectDolly => dataObjectDolly.Id == dataObjectDollyId);
        DollyPlay(dataObjectDolly);
    }
    public void DollyPlay(int dollyIndex)
    {
        // Indexes at or above the number of loaded wrappers are ignored.
        if (dollyIndex >= dollys.Count) return;
        DollyPlay(Dollys[dollyIndex]);
    }
    public void DollyPlay(DataObjectDolly dataObjectDolly)
    {
        if (dataObjectDolly == null) return;
        dataObjectDolly.CinemachineDollyCartCustom.m_Speed = dataObjectDolly.GetSpeed();
    }

    public void DollyPlayfrombeginning(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = Dollys.Find(dataObjectDolly => dataObjectDolly.Id == dataObjectDollyId);
        DollyPlayfrombeginning(dataObjectDolly);
    }
    public void DollyPlayfrombeginning(int dollyIndex)
    {
        if (dollyIndex >= dollys.Count) return;
        DataObjectDolly dataObjectDolly = Dollys[dollyIndex];

        DollyPlayfrombeginning(dataObjectDolly);
    }
    public void DollyPlayfrombeginning(DataObjectDolly dataObjectDolly)
    {
        if (dataObjectDolly == null) return;
        // The position is reset before the speed is restored, so the cart starts moving from
        // position 0.
        dataObjectDolly.CinemachineDollyCartCustom.m_Position = 0;
        dataObjectDolly.CinemachineDollyCartCustom.m_Speed = dataObjectDolly.GetSpeed();
    }

    public void DollyStop(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = Dollys.Find(dataObjectDolly => dataObjectDolly.Id == dataObjectDollyId);
        DollyStop(dataObjectDolly);
    }
    public void DollyStop(int dollyIndex)
    {
        if (dollyIndex >= dollys.Count) return;
        DataObjectDolly dataObjectDolly = Dollys[dollyIndex];

        DollyStop(dataObjectDolly);
    }
    public void DollyStop(DataObjectDolly dataObjectDolly)
    {
        if (dataObjectDolly == null) return;
        // Stop differs from Pause only in that it also rewinds the position to 0.
        dataObjectDolly.CinemachineDollyCartCustom.m_Speed = 0;
        dataObjectDolly.CinemachineDollyCartCustom.m_Position = 0;
    }

    public void DollyPause(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = Dollys.Find(dataObjectDolly => dataObjectDolly.Id == dataObjectDollyId);
        DollyPause(dataObjectDolly);
    }
    public void DollyPause(int dollyIndex)
    {
        if (dollyIndex >= dollys.Count) return;
        DataObjectDolly dataObjectDolly = Dollys[dollyIndex];

        DollyPause(dataObjectDolly);
    }
    public void DollyPause(DataObjectDolly dataObjectDolly)
    {
        if (dataObjectDolly == null) return;
        dataObjectDolly.CinemachineDollyCartCustom.m_Speed = 0;
    }

    public void DollyPrevious(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = Dollys.Find(dataObjectDolly => dataObjectDolly.Id == dataObjectDollyId);
        DollyPrevious(dataObjectDolly);
    }
    public void DollyPrevious(int dollyIndex)
    {
        if (dollyIndex >= dollys.Count) return;
        DataObjectDolly dataObjectDolly = Dollys[dollyIndex];
        DollyPrevious(dataObjectDolly);
    }
    public void DollyPrevious(DataObjectDolly dataObjectDolly)
    {
        if (dataObjectDolly == null) return;
        // Only the position changes. A playing cart keeps its speed from the new position, and a
        // paused cart stays still.
        dataObjectDolly.CinemachineDollyCartCustom.m_Position = 0;
    }

    public void DollyNext(Guid dataObjectDollyId)
    {
        DataObjectDolly dataObjectDolly = Dollys.Find(dataObjectDolly => dataObjectDolly.Id == dataObjectDollyId);
        DollyNext(dataObjectDolly);
    }
    public void DollyNext(int dollyIndex)
    {
        if (dollyIndex >= dollys.Count) return;
        DataObjectDolly dataObjectDolly = Dollys[dollyIndex];
        DollyNext(dataObjectDolly);
    }
    public void DollyNext(DataObjectDolly dataObjectDolly)
    {
        if (dataObjectDolly == null) return;
        dataObjectDolly.CinemachineDollyCartCustom.m_Position = 1;
    }
    #endregion

    /// <summary>
    /// Runs every frame once Initialize has finished, which gives each wrapper the chance to finish
    /// a pending path rebuild.
    /// </summary>
    private void Update()
    {
        if (Initialized && dollys != null && dollys.Count > 0)
        {
            foreach (Dolly dolly in dollys) { dolly.UpdateValues(); }
        }
    }

    /// <summary>
    /// Runtime counterpart of one DataObjectDolly. It owns the instantiated prefab, the waypoint
    /// objects and the curve markers, and keeps the smooth path in step with the record's waypoint
    /// values.
    /// </summary>
    private class Dolly
    {
        public DataObjectDolly DataObjectDolly;

        public Dolly(DataObjectDolly dataObjectDolly, Transform parent)
        {
            DataObjectDolly = dataObjectDolly;
            this.parent = parent;

            curvePoints = new List<GameObject>();

            Initialize();
        }

        public void Initialize()
        {
            // For a live record, the record's existing GameObject is reused if there is one.
            // Otherwise the prefab is instantiated under the manager.
            if (!DataObjectDolly.Deleted)
            {
                if (DataObjectDolly.GameObject == null) { DataObjectDolly.GameObject = Instantiate(Resources.Load("Objects/Dolly/Dolly"), parent) as GameObject; }

                // An existing SelectableObject is reused, and only a newly added one gets the
                // dolly object registered in its Components. In both cases it is bound to the
                // record's Id.
                if (!DataObjectDolly.GameObject.TryGetComponent(out SelectableObject dollySelectable))
                {
                    dollySelectable = DataObjectDolly.GameObject.AddComponent<SelectableObject>();
                    dollySelectable.Components.Add(DataObjectDolly.GameObject);
                }
                dollySelectable.Initialise(DataObjectDolly.Id);

                // The cart and the path are cached on the record because the manager's control
                // methods and UpdateObjectProperties reach them through it.
                DataObjectDolly.CinemachineDollyCartCustom = DataObjectDolly.GameObject.GetComponentInChildren<CinemachineDollyCartCustom>();
                DataObjectDolly.CinemachineSmoothPath = DataObjectDolly.GameObject.GetComponentInChildren<CinemachineSmoothPath>();

                // Waypoints
                foreach (DataObjectDollyWayPoint dataWayPoint in DataObjectDolly.WayPoints)
                {
                    // Each data waypoint gets a new marker object, placed at its stored position
                    // and rotated by its stored Euler angles.
                    dataWayPoint.GameObject = Instantiate(Resources.Load("Objects/Dolly/DollyWayPoint"), DataObjectDolly.GameObject.transform) as GameObject;

                    dataWayPoint.GameObject.transform.parent = DataObjectDolly.GameObject.transform;
                    dataWayPoint.GameObject.transform.SetPositionAndRotation(dataWayPoint.GetPosition(), Quaternion.Euler(dataWayPoint.GetRotation()));

                    if (!dataWayPoint.GameObject.TryGetComponent(out SelectableObject dollyWayPointselectable))
                    {
                        dollyWayPointselectable = dataWayPoint.GameObject.AddComponent<SelectableObject>();
                        dollyWayPointselectable.Components.Add(dataWayPoint.GameObject);
                    }
                    dollyWayPointselectable.Initialise(dataWayPoint.Id);
                }

                DataObjectDolly.UpdateGameObjectLayer();
                DataObjectDolly.UpdateObjectProperties();
                DataObjectDolly.UpdateObjectSettings();
            }
            else { DataObjectDolly.GameObject.SetActive(false); }

            // Runs in both branches: copies the waypoint values into the path and subscribes to
            // their changes.
            UpdateObjectProperties();
            SetEvents();
        }

        public void SetEvents()
        {
            // A change to the resolution setting, or to any waypoint's position or rotation,
            // reruns UpdateObjectProperties, which schedules a redraw.
            DataObjectDolly.GetSetting("resolution").ValueChanged += OnObjectPropertiesValueChanged;

            foreach (DataObjectDollyWayPoint dataPoint in DataObjectDolly.WayPoints)
            {
                dataPoint.GetPropertyPosition().ValueChanged += OnObjectPropertiesValueChanged;
                dataPoint.GetPropertyRotation().ValueChanged += OnObjectPropertiesValueChanged;
            }
        }
        /// <summary>
        /// Mirrors SetEvents handler for handler. The waypoints must still be in the list for their
        /// handlers to be removed.
        /// </summary>
        public void ClearEvents()
        {
            DataObjectDolly.GetSetting("resolution").ValueChanged -= OnObjectPropertiesValueChanged;

            foreach (DataObjectDollyWayPoint dataPoint in DataObjectDolly.WayPoints)
            {
                dataPoint.GetPropertyPosition().ValueChanged -= OnObjectPropertiesValueChanged;
                dataPoint.GetPropertyRotation().ValueChanged -= OnObjectPropertiesValueChanged;
            }
        }

        public void OnObjectPropertiesValueChanged(object obj, EventArgs args)
        {
            UpdateObjectProperties();
        }

        public void UpdateObjectProperties()
        {
            // Data waypoint i is written to path waypoint i, so the path must hold at least as
            // many waypoints as the record. Only the Z rotation is used, and it becomes the roll.
            for (int i = 0; i < DataObjectDolly.WayPoints.Count; i++)
            {
                DataObjectDolly.CinemachineSmoothPath.m_Waypoints[i].position = DataObjectDolly.WayPoints[i].GetPropertyPosition().Value;
                DataObjectDolly.CinemachineSmoothPath.m_Waypoints[i].roll = DataObjectDolly.WayPoints[i].GetPropertyRotation().Value.z;
            }
            // The redraw is left to UpdateValues, so several changes within one frame lead to a
            // single rebuild.
            refreshPath = true;
        }

        /// <summary>
        /// Draw curve from the dolly
        /// </summary>
        private void DrawCurve()
        {
            //Clear
            for (int i = 0; i < curvePoints.Count; i++) { Destroy(curvePoints[i]); }
            // Old markers are destroyed and the list is emptied before new ones are made, so
            // markers never pile up across redraws.
            curvePoints.Clear();

            //Draw
            for (int i = 0; i < DataObjectDolly.CinemachineSmoothPath.m_Resolution; i++)
            {
                // Markers sit at evenly spaced normalized positions, i divided by the resolution.
                // With resolution 4 they are at 0, 0.25, 0.5 and 0.75, so no marker is placed at
                // the path's very end.
                Vector3 PointPosition = DataObjectDolly.CinemachineSmoothPath.EvaluatePositionAtUnit(i * (1.0f / DataObjectDolly.CinemachineSmoothPath.m_Resolution), CinemachinePathBase.PositionUnits.Normalized);

                GameObject GO = Instantiate(Resources.Load("Objects/Dolly/CurvePoint"), PointPosition, Quaternion.identity, DataObjectDolly.GameObject.transform) as GameObject;
                curvePoints.Add(GO);
            }
        }

        public void UpdateValues()
        {
            // A pending refresh takes two calls. The first flips the path's loop flag, and the
            // second flips it back and redraws. The loop setting ends as it started, while the
            // path sees two changes on consecutive frames.
            if (refreshPath)
            {
                if (!refreshingPath)
                {
                    DataObjectDolly.CinemachineSmoothPath.m_Looped = !DataObjectDolly.CinemachineSmoothPath.Looped;
                    refreshingPath = true;
                }
                else
                {
                    DataObjectDolly.CinemachineSmoothPath.m_Looped = !DataObjectDolly.CinemachineSmoothPath.Looped;
                    refreshingPath = false;

                    refreshPath = false;

                    DrawCurve();
                }
            }
        }

        /// <summary>
        /// Destroys the waypoint objects and empties the record's waypoint list, then destroys the
        /// dolly object, whose children include the curve markers.
        /// </summary>
        public void Close()
        {
            foreach (DataObjectDollyWayPoint dataPoint in DataObjectDolly.WayPoints)
            {
                Destroy(dataPoint.GameObject);
            }
            DataObjectDolly.WayPoints.Clear();
            Destroy(DataObjectDolly.GameObject);
        }
        private Transform parent;
        /// <summary>
        /// Set whenever waypoint values are copied into the path, and cleared by UpdateValues just
        /// before the redraw.
        /// </summary>
        private bool refreshPath;
        /// <summary>
        /// True between the two halves of the loop-flag toggle in UpdateValues.
        /// </summary>
        private bool refreshingPath;

        private List<GameObject> curvePoints;
    }

    /// <summary>
    /// Holds one wrapper for each loaded record. Update walks this list every frame.
    /// </summary>
    private List<Dolly> dollys { get; set; }
}
