/*
 * Manages group records: creating them, building their scene objects on load, and finding them by
 * addressable id. Unlike dolly records, a new group notifies ManagerObjects as soon as it is
 * added, and again when it is loaded. Loading gives each live group an empty GameObject under the
 * manager, a gizmo prefab child registered with its SelectableObject, and the record's transform
 * and layer. LoadGroups counts completions down and calls the caller's callback from a coroutine
 * once all are done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;
using static ManagerObjects;

public class ManagerObjectsGroups : Manager
{
    public override void Initialize()
    {
        FindManagers();

        Groups = new ();
        
        Initialized = true;
    }

    public List<DataObjectGroup> Groups { get; set; }
    /// <summary>
    /// Add a new group.
    /// </summary>
    public DataObjectGroup AddGroup()
    {
        DataObjectGroup dataObjectGroup = new();

        dataObjectGroup.Initialize();
        dataObjectGroup.GetSettingName().Value = "My group";

        Groups.Add(dataObjectGroup);

        // Listeners are notified here, before AddGroup(GameObject) renames the record, so they
        // first see the default name.
        ManagerObjects.OnObjectListModified(dataObjectGroup);

        return dataObjectGroup;
    }
    public DataObject AddGroup(GameObject empty)
    {
        DataObjectGroup dataObjectGroup = AddGroup();
        dataObjectGroup.GetSettingName().Value = empty.name;
        dataObjectGroup.SetPropertyTransform(empty.transform);
        return dataObjectGroup;
    }

    /// <summary>
    /// Load existing groups.
    /// </summary>
    public void LoadGroups(ObjectsLoaded objectsLoadedCallBack)
    {
        List<DataObjectGroup> dataObjectGroups = Groups.FindAll(dataItem => !dataItem.Loaded);
        List<string> names = new();
        foreach (DataObjectGroup dataObject in dataObjectGroups) { names.Add(dataObject.GetSettingName().Value); }
        ManagerUI.ProgressionBox.SetSubSteps("Groups", names);

        // LoadGroup calls back before returning, so this counter normally reaches zero inside the
        // loop. The progress box must exist here, because only the callback checks it for null.
        groupsToLoad = dataObjectGroups.Count;
        foreach (DataObjectGroup dataObjectGroup in dataObjectGroups)
        {
            ManagerUI.ProgressionBox.SetCurrentProgressionStep("Groups", dataObjectGroup.GetSettingName().Value);
            LoadGroup(dataObjectGroup, delegate (DataObject dataObjectLoaded)
            {
                if (ManagerUI.ProgressionBox != null) ManagerUI.ProgressionBox.SetSubStepPercentageCompleted("Groups", dataObjectLoaded.GetSettingName().Value, 1);
                groupsToLoad--;
            });
        }

        StartCoroutine(WaitAllGroupsLoaded(objectsLoadedCallBack));
    }

    private int groupsToLoad;
    private IEnumerator WaitAllGroupsLoaded(ObjectsLoaded objectsLoadedCallBack)
    {
        yield return new WaitUntil(() => groupsToLoad == 0);
        objectsLoadedCallBack();
    }

    /// <summary>
    /// Load a group.
    /// </summary>
    /// <param name="dataObject">DataObject loaded from the file.</param>
    public void LoadGroup(DataObject dataObject, ObjectLoaded objectLoadedCallBack)
    {
        if (!dataObject.Deleted)
        {
            // A record without a GameObject gets a bare object named after the record and parented
            // under the manager. An existing object is kept.
            if (dataObject.GameObject == null)
            {
                dataObject.GameObject = new(dataObject.GetName());
                dataObject.GameObject.transform.SetParent(transform);
            }

            // A new gizmo child is created on every call for a live record, so loading the same
            // record twice adds a second gizmo. LoadGroups skips records already flagged Loaded.
            GameObject gameObject = Instantiate(Resources.Load("Objects/GizmoGroup"), dataObject.GameObject.transform) as GameObject;
            if (!dataObject.GameObject.TryGetComponent(out SelectableObject selectable))
            {
                selectable = dataObject.GameObject.AddComponent<SelectableObject>();
            }
            // The gizmo is added to Components after Initialise, whether the SelectableObject is
            // new or reused.
            selectable.Initialise(dataObject.Id);
            selectable.Components.Add(gameObject);

            // Applies the record's stored transform to its GameObject, then its layer.
            dataObject.SetObjectPropertyTransform();

            dataObject.UpdateGameObjectLayer();
        }
        else if (dataObject.GameObject != null) { dataObject.GameObject.SetActive(false); }

        // Deleted records are also marked Loaded and reported, so LoadGroups does not pick them up
        // again.
        dataObject.Loaded = true;

        ManagerObjects.OnObjectListModified(dataObject);
        objectLoadedCallBack(dataObject);
    }

    public DataObjectGroup GetAddressableDataObjectGroup(Guid dataAddressableId)
    {
        // Matches on AddressableId rather than Id, and returns null when no group matches.
        return Groups.Find(dataObjectGroup => dataObjectGroup.AddressableId == dataAddressableId);
    }
}
