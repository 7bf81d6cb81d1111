/*
 * Lists the scene's objects in a single flat list that reproduces the hierarchy by indenting
 * names. It walks the object tree depth first from the top-level objects. Adding or removing an
 * object, changing the hierarchy, or renaming any listed object all rebuild the whole list. A
 * selection change only updates the toggles. sceneListItems and sceneObjects are filled together,
 * and sceneObjects records whose name handlers must be removed before the next build or on Close.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

// The objects of the scene as their hierarchy: a click selects the object as a click in the viewport does,
// a double click opens the inspector on it. A renamed object is listed under its new name.
public class SceneWindow : Window
{
    [SerializeField] private Transform contentSceneListItems;
    [SerializeField] private ToggleGroup toggleGroupSceneListItem;

    private List<LibraryListItem> sceneListItems;
    /// <summary>
    /// These are the objects whose name change handler is attached, kept so that CloseListItems can
    /// detach exactly those handlers.
    /// </summary>
    private List<DataObject> sceneObjects;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);

        sceneListItems = new List<LibraryListItem>();
        sceneObjects = new List<DataObject>();

        ManagerObjects.ObjectsListChanged += OnObjectsListChanged;
        ManagerObjects.HierarchyChanged += OnObjectsListChanged;
        ManagerObjects.ObjectSelectedChanged += OnObjectSelectedChanged;

        BuildSceneList();

        Initialized = true;
    }

    private void BuildSceneList()
    {
        // The old items and name handlers are cleared first, so a rebuild does not duplicate rows
        // or handlers.
        CloseListItems();

        // Guid.Empty is used as the parent id for the top-level objects.
        foreach (DataObject dataObject in ManagerObjects.GetDataObjectChildren(Guid.Empty))
            CreateListItems(dataObject, 0);

        UpdateSelection();
        RebuildContentLayout();
    }

    private void CreateListItems(DataObject dataObject, int depth)
    {
        LibraryListItem sceneListItem = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/SceneWindow/SceneListItem"), contentSceneListItems) as GameObject).GetComponent<LibraryListItem>();
        sceneListItem.name = dataObject.GetName();
        // Each depth level adds two spaces: an object at depth 2 is shown after four spaces. The
        // object's Id is stored as the item's Item and cast back to a Guid in the callbacks.
        sceneListItem.Initialize(dataObject.Id, new string(' ', depth * 2) + dataObject.GetName(), null, (activatedItem) =>
        {
            // The selection is written to ManagerObjects instead of being kept by the toggle. The
            // highlighted row comes from UpdateSelection.
            ManagerObjects.DataObjectSelectedId = (Guid)activatedItem.Item;
        }, (doubleClickedItem) =>
        {
            ManagerUI.OpenWindow("InspectorWindow");
        });
        sceneListItem.Toggle.group = toggleGroupSceneListItem;
        sceneListItems.Add(sceneListItem);
        sceneObjects.Add(dataObject);
        dataObject.GetSettingName().ValueChanged += OnObjectsListChanged;

        // The recursion lists each parent immediately before its children, so the flat order
        // matches the tree.
        foreach (DataObject child in ManagerObjects.GetDataObjectChildren(dataObject.Id))
            CreateListItems(child, depth + 1);
    }

    private void UpdateSelection()
    {
        foreach (LibraryListItem sceneListItem in sceneListItems)
            sceneListItem.Toggle.SetIsOnWithoutNotify((Guid)sceneListItem.Item == ManagerObjects.DataObjectSelectedId);
    }

    private void OnObjectsListChanged(object obj, EventArgs args)
    {
        BuildSceneList();
    }

    private void OnObjectSelectedChanged(object obj, EventArgs args)
    {
        UpdateSelection();
    }

    private void CloseListItems()
    {
        foreach (LibraryListItem sceneListItem in sceneListItems)
            sceneListItem.Close();

        sceneListItems.Clear();

        // These handlers are removed only after the items close, but before the list is cleared.
        foreach (DataObject dataObject in sceneObjects)
            dataObject.GetSettingName().ValueChanged -= OnObjectsListChanged;

        sceneObjects.Clear();
    }

    public override void Close()
    {
        // The manager events are removed before the items close, so a late event cannot rebuild
        // the list during Close.
        ManagerObjects.ObjectsListChanged -= OnObjectsListChanged;
        ManagerObjects.HierarchyChanged -= OnObjectsListChanged;
        ManagerObjects.ObjectSelectedChanged -= OnObjectSelectedChanged;

        CloseListItems();

        base.Close();
    }
}
