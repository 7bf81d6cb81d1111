/*
 * Inspector window that rebuilds its parameter editors each time the selected scene object
 * changes. Initialize wires the buttons, subscribes to the selection and object-list events and to
 * the selected object's parent-id setting, then calls BuildEditor and UpdateButtons. BuildEditor
 * closes every open editor and instantiates only those matching the object's runtime type. The
 * name editor, the parent editor and the buttons do not change objects directly; they queue
 * commands through ManagerCommands, keyed by the currently selected object's id. Close must remove
 * every subscription before closing the editors, or the window would keep receiving events after
 * it is gone.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using TalteTix;

public class InspectorWindow : Window
{
    [SerializeField] private Button buttonDeleteObject = null;
    [SerializeField] private Button buttonDuplicate = null;
    [SerializeField] private Button buttonObjectPattern = null;
    [SerializeField] private Transform contentEditors = null;
    [SerializeField] private Transform contentEditorTabs = null;

    /// <summary>
    /// Name and parent editors come from language-neutral prefabs under contentEditors, while the
    /// tabbed editors below come from per-language prefabs under contentEditorTabs.
    /// </summary>
    private ParameterEditor editorName = null;
    private ParameterEditor editorParent = null;

    private ParameterEditorTabs editorObjectGroup = null;
    private ParameterEditorTabs editorObjectMesh = null;
    private ParameterEditorTabs editorObjectDolly = null;
    private ParameterEditorTabs editorObjectDollyWayPoint = null;
    private ParameterEditorTabs editorObjectMeshCameraFacingPlane = null;
    private ParameterEditorTabs editorObjectLightFixture = null;
    private ParameterEditorTabs editorObjectVirtualCamera = null;
    private ParameterEditorTabs editorObjectTargetFocus = null;

    /// <summary>
    /// Last selected tab per editor kind, read when an editor is built and written back through its
    /// callback, so a rebuild for the next object reopens the same tab.
    /// </summary>
    private int editorObjectGroupTabSelectedIndex = 0;
    private int editorObjectMeshTabSelectedIndex = 0;
    private int editorObjectMeshCameraFacingPlaneTabSelectedIndex = 0;
    private int editorObjectLightFixtureTabSelectedIndex = 0;
    private int editorObjectVirtualCameraTabSelectedIndex = 0;
    private int editorObjectTargetFocusTabSelectedIndex = 0;

    private PopUpCreateObjectPattern popUpCreateObjectPattern = null;

    /// <summary>
    /// Dropdown entries for the parent editor; its Values list is kept index-aligned with
    /// objectList, so a dropdown index maps straight to an object id.
    /// </summary>
    private DataParameterList dataParameterListParent = null;
    private System.Collections.Generic.List<(Guid, string)> objectList = null;
    /// <summary>
    /// Object the editors are bound to; may be null when nothing is selected, in which case no
    /// editors are built and all buttons are disabled.
    /// </summary>
    private DataObject dataObject = null;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback callback, int fullScreenTargetNumber = 0)
    {
        // Base initialization runs first so the window exists before editors are parented into it.
        base.Initialize(windowName, clickCallback, callback, fullScreenTargetNumber);

        dataParameterListParent = new DataParameterList { Label = "Parent", NullValueName = "None" };
        objectList = new System.Collections.Generic.List<(Guid, string)>();

        buttonDeleteObject.onClick.AddListener(() =>
        {
            // Targets cannot be deleted; the check reads the live selection instead of the cached
            // field.
            if (ManagerObjects.GetDataObjectSelected().GetType() != typeof(DataObjectTarget))
                ManagerCommands.AddCommand(new ManagerCommands.DeleteObject(dataObject.Id));
        });

        buttonDuplicate.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.DuplicateObject(ManagerObjects.GetDataObjectSelected().Id));
        });

        buttonObjectPattern.onClick.AddListener(OpenPopUpCreateObjectPattern);

        dataObject = ManagerObjects.GetDataObjectSelected();

        buttonDuplicate.interactable = false;

        // Listens for parent changes so the dropdown's selected index follows parent edits made
        // elsewhere.
        if (dataObject != null && dataObject.GetSettingParentId() != null)
             dataObject.GetSettingParentId().ValueChanged += OnParentIdValueChanged;

        BuildEditor();
        UpdateButtons();

        // Later selections go through OnNewObjectSelected, which moves the parent-id subscription
        // to the new object.
        ManagerObjects.ObjectSelectedChanged += OnNewObjectSelected;
        ManagerObjects.ObjectsListChanged += OnObjectsListChanged;
    }

    private void BuildEditor()
    {
        // Clears all previous editors first, so switching from a mesh to a light leaves no mesh
        // tabs behind.
        CloseEditors();

        // Addressable UI objects get no editors at all; the content area is only activated for
        // other types.
        if (dataObject != null && dataObject.GetType() != typeof(DataObjectAddressableUI))
        {
            contentEditors.gameObject.SetActive(true);
            BuildEditorName();
            // Waypoints get no parent editor; they are also left out of the parent list built in
            // UpdateDataParameterListParent.
            if (dataObject.GetType() != typeof(DataObjectDollyWayPoint))
            {
                BuildEditorParent();
            }

            // Exact type checks are used, so subclasses of these types do not match except where
            // IsSubclassOf is tested.
            if (dataObject.GetType() == typeof(DataObjectGroup))
            {
                BuildEditorObjectGroup();
            }
            else if (dataObject.GetType() == typeof(DataObjectMesh) || dataObject.GetType().IsSubclassOf(typeof(DataObjectMesh)))
            {
                // Meshes that are not editable get the group editor instead of mesh tabs; the
                // camera-facing plane is tested first because it is itself a DataObjectMesh
                // subclass.
                if ((dataObject as DataObjectMesh).Editable)
                {
                    if (dataObject.GetType() == typeof(DataObjectMeshCameraFacingPlane))
                    {
                        BuildEditorObjectMeshCameraFacingPlane();
                    }
                    else
                    {
                        BuildEditorObjectMesh();
                    }
                }
                else
                {
                    BuildEditorObjectGroup();
                }
            }
            else if (dataObject.GetType().IsSubclassOf(typeof(DataObjectLight)))
            {
                BuildEditorLightFixture();
            }
            else if (dataObject.GetType() == typeof(DataObjectVirtualCamera))
            {
                BuildEditorVirtualCamera();
            }
            else if (dataObject.GetType() == typeof(DataObjectTarget))
            {
                BuildEditorObjectVirtualCameraTarget();
            }
            else if (dataObject.GetType() == typeof(DataObjectDolly))
            {
                BuildEditorObjectDolly();
            }
            else if (dataObject.GetType() == typeof(DataObjectDollyWayPoint))
            {
                BuildEditorObjectDollyWayPoint();
            }
        }

        // Every child RectTransform is rebuilt, then the window itself, so the newly instantiated
        // editors are laid out in the same frame rather than on the next layout pass.
        RectTransform[] rectTransformChildren = GetComponentsInChildren<RectTransform>();

        foreach (RectTransform child in rectTransformChildren)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(child);
        }

        RectTransform rectTransform = GetComponent<RectTransform>();

        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    private void BuildEditorName()
    {
        if (editorName != null)
        {
            editorName.Close();
        }

        // Objects without a name setting get no name editor.
        DataParameterString dataParameterName = dataObject.GetSettingName();

        if (dataParameterName != null)
        {
            editorName = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorInputField"), contentEditors) as GameObject).GetComponent<ParameterEditorInputField>();
            editorName.Initialize(dataParameterName, dataObject.Id);
            editorName.ValueChanged += (object obj, EventArgs args) =>
            {
                string value = (obj as ParameterEditorInputField).Value;
                ManagerCommands.AddCommand(new ManagerCommands.SetObjectSetting(ManagerObjects.GetDataObjectSelected().Id, new DataParameterString("name", value)));
            };
        }
    }

    private void BuildEditorParent()
    {
        if (editorParent != null)
        {
            editorParent.Close();
        }

        // Refreshed before the dropdown is built so it opens on the current parent.
        UpdateDataParameterListParent();

        // Immovable objects get no parent editor, although the list is still rebuilt.
        if (dataObject.IsMovable)
        {
            editorParent = (Instantiate(Resources.Load("UI/Common/ParameterEditors/ParameterEditorDropdown"), contentEditors) as GameObject).GetComponent<ParameterEditorDropdown>();
            editorParent.Initialize(dataParameterListParent, dataObject.Id);
            editorParent.ValueChanged += (object obj, EventArgs args) =>
            {
                int value = (obj as ParameterEditorDropdown).Value;
                // A negative index is the dropdown's "None" entry and clears the parent with
                // Guid.Empty; otherwise the index picks the id from objectList, e.g. index 1 of
                // [(A, "Cube"), (C, "Lamp")] sends C's id.
                if (value > -1)
                    ManagerCommands.AddCommand(new ManagerCommands.SetObjectParent(ManagerObjects.GetDataObjectSelected().Id, objectList[value].Item1));
                else
                    ManagerCommands.AddCommand(new ManagerCommands.SetObjectParent(ManagerObjects.GetDataObjectSelected().Id, Guid.Empty));
            };
        }
    }

    private void BuildEditorObjectVirtualCameraTarget()
    {
        if (editorObjectTargetFocus != null)
        {
            editorObjectTargetFocus.Close();
        }

        // The prefab path contains the current language, so each language has its own tabbed
        // editor prefab.
        editorObjectTargetFocus = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/EditorObjectVirtualCameraTarget"), contentEditorTabs) as GameObject).GetComponent<ParameterEditorTabs>();
        // Passes the remembered tab index and a callback storing the user's next choice.
        editorObjectTargetFocus.Initialize(editorObjectTargetFocusTabSelectedIndex, (value) => { editorObjectTargetFocusTabSelectedIndex = value; }, dataObject.Id);
    }

    private void BuildEditorObjectGroup()
    {
        if (editorObjectGroup != null)
        {
            editorObjectGroup.Close();
        }

        editorObjectGroup = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/EditorObjectGroup"), contentEditorTabs) as GameObject).GetComponent<ParameterEditorTabs>();
        editorObjectGroup.Initialize(editorObjectGroupTabSelectedIndex, (value) => { editorObjectGroupTabSelectedIndex = value; }, dataObject.Id);
    }

    private void BuildEditorObjectMesh()
    {
        if (editorObjectMesh != null)
        {
            editorObjectMesh.Close();
        }

        editorObjectMesh = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/EditorObjectMesh"), contentEditorTabs) as GameObject).GetComponent<ParameterEditorTabs>();
        editorObjectMesh.Initialize(editorObjectMeshTabSelectedIndex, (value) => { editorObjectMeshTabSelectedIndex = value; }, dataObject.Id);
    }

    private void BuildEditorObjectDolly()
    {
        if (editorObjectDolly != null)
        {
            editorObjectDolly.Close();
        }

        editorObjectDolly = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/EditorObjectDolly"), contentEditorTabs) as GameObject).GetComponent<ParameterEditorTabs>();
        editorObjectDolly.Initialize(editorObjectMeshTabSelectedIndex, (value) => { editorObjectMeshTabSelectedIndex = value; }, dataObject.Id);
    }

    private void BuildEditorObjectDollyWayPoint()
    {
        if (editorObjectDollyWayPoint != null)
        {
            editorObjectDollyWayPoint.Close();
        }

        editorObjectDollyWayPoint = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/EditorObjectDollyWayPoint"), contentEditorTabs) as GameObject).GetComponent<ParameterEditorTabs>();
        editorObjectDollyWayPoint.Initialize(editorObjectMeshTabSelectedIndex, (value) => { editorObjectMeshTabSelectedIndex = value; }, dataObject.Id);
        // Always opens on the first tab, replacing the restored index.
        editorObjectDollyWayPoint.SelectTab(0);
    }

    private void BuildEditorObjectMeshCameraFacingPlane()
    {
        if (editorObjectMeshCameraFacingPlane != null)
        {
            editorObjectMeshCameraFacingPlane.Close();
        }

        editorObjectMeshCameraFacingPlane = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/EditorObjectMeshCameraFacingPlane"), contentEditorTabs) as GameObject).GetComponent<ParameterEditorTabs>();
        editorObjectMeshCameraFacingPlane.Initialize(editorObjectMeshCameraFacingPlaneTabSelectedIndex, (value) => { editorObjectMeshCameraFacingPlaneTabSelectedIndex = value; }, dataObject.Id);
    }

    private void BuildEditorLightFixture()
    {
        if (editorObjectLightFixture != null)
        {
            editorObjectLightFixture.Close();
        }

        editorObjectLightFixture = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/EditorObjectLightFixture"), contentEditorTabs) as GameObject).GetComponent<ParameterEditorTabs>();
        editorObjectLightFixture.Initialize(editorObjectLightFixtureTabSelectedIndex, (value) => { editorObjectLightFixtureTabSelectedIndex = value; }, dataObject.Id);
    }

    private void BuildEditorVirtualCamera()
    {
        if (editorObjectVirtualCamera != null)
        {
            editorObjectVirtualCamera.Close();
        }

        editorObjectVirtualCamera = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/EditorObjectVirtualCamera"), contentEditorTabs) as GameObject).GetComponent<ParameterEditorTabs>();
        editorObjectVirtualCamera.Initialize(editorObjectVirtualCameraTabSelectedIndex, (value) => { editorObjectVirtualCameraTabSelectedIndex = value; }, dataObject.Id);
    }

    /// <summary>
    /// Rebuilds both parent lists from the scene's objects and selects the current parent.
    /// </summary>
    private void UpdateDataParameterListParent()
    {
        if (dataObject != null)
        {
            System.Collections.Generic.List<DataObject> dataObjects = ManagerObjects.GetDataObjects();

            // Both lists are cleared together so their indices stay aligned.
            objectList.Clear();
            dataParameterListParent.Values.Clear();

            foreach (DataObject _dataObject in dataObjects)
            {
                // The object itself is excluded so it cannot be chosen as its own parent, and
                // waypoints are never offered as parents.
                if (_dataObject.Id != dataObject.Id && _dataObject.GetType() != typeof(DataObjectDollyWayPoint))
                {                   
                    objectList.Add((_dataObject.Id, _dataObject.GetSettingName().Value));
                    dataParameterListParent.Values.Add(_dataObject.GetSettingName().Value);
                }
            }

            // FindIndex gives -1 when no listed object has the parent id, e.g. an unparented
            // object whose parent id is Guid.Empty, so the dropdown shows its "None" entry; with
            // [A, C] and parent C the value is 1.
            dataParameterListParent.Value = objectList.FindIndex(item => item.Item1 == dataObject.GetSettingParentId().Value);
        }
    }

    private void UpdateButtons()
    {
        // No selection, or a target: every button is disabled and the method returns early.
        if (dataObject == null || dataObject.GetType() == typeof(DataObjectTarget))
        {
            buttonDeleteObject.interactable = false;
            buttonDuplicate.interactable = false;
            buttonObjectPattern.interactable = false;
            return;
        }
        else if (dataObject != null && (dataObject.GetType() == typeof(DataObjectMeshImported) || dataObject.GetType() == typeof(DataObjectMeshImportedSubObject) || dataObject.Imported))
        {
            buttonDeleteObject.interactable = true;
            buttonDuplicate.interactable = false;
            buttonObjectPattern.interactable = false;
        }
        else
        {
            buttonDeleteObject.interactable = true;
            buttonDuplicate.interactable = true;
            buttonObjectPattern.interactable = true;
        }
    }

    private void OpenPopUpCreateObjectPattern()
    {
        // Only one pop-up is opened while the reference is set; a second click does nothing.
        if (popUpCreateObjectPattern == null)
        {
            // Parented to the root canvas rather than this window, so the pop-up is not laid out
            // inside the inspector.
            Transform rootCanvasAncestor = GetComponentInParent<Canvas>().rootCanvas.transform;
            popUpCreateObjectPattern = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/InspectorWindow/PopUpCreateObjectPattern"), rootCanvasAncestor) as GameObject).GetComponent<PopUpCreateObjectPattern>();
            popUpCreateObjectPattern.Initialize();
        }
    }

    /// <summary>
    /// Parent changes only refresh the list data; the editors themselves are not rebuilt.
    /// </summary>
    private void OnParentIdValueChanged(object obj, EventArgs args)
    {
        UpdateDataParameterListParent();
    }

    /// <summary>
    /// Adding, removing or renaming objects changes the dropdown entries, so the parallel lists are
    /// rebuilt.
    /// </summary>
    private void OnObjectsListChanged(object obj, EventArgs args)
    {
        UpdateDataParameterListParent();
    }

    private void OnNewObjectSelected(object obj, EventArgs args)
    {
        // Unsubscribes from the previous object's parent setting before the field is replaced, so
        // changes to that object no longer refresh this window.
        if (dataObject != null && dataObject.GetSettingParentId() != null)
            dataObject.GetSettingParentId().ValueChanged -= OnParentIdValueChanged;

        // The event sender is the newly selected object; a failed cast yields null, which
        // BuildEditor and UpdateButtons treat as no selection.
        dataObject = obj as DataObject;

        if (dataObject != null && dataObject.GetSettingParentId() != null)
            dataObject.GetSettingParentId().ValueChanged += OnParentIdValueChanged;

        BuildEditor();
        UpdateButtons();
    }

    /// <summary>
    /// Closes each editor that has been built, plus the pattern pop-up; the references are not
    /// cleared, so later builds call Close on them again before replacing them.
    /// </summary>
    private void CloseEditors()
    {
        if (editorName != null)
            editorName.Close();
        if (editorParent != null)
            editorParent.Close();
        if (editorObjectTargetFocus != null)
            editorObjectTargetFocus.Close();
        if (editorObjectGroup != null)
            editorObjectGroup.Close();
        if (editorObjectMesh != null)
            editorObjectMesh.Close();
        if (editorObjectDolly != null)
            editorObjectDolly.Close();
        if (editorObjectDollyWayPoint != null)
            editorObjectDollyWayPoint.Close();
        if (editorObjectMeshCameraFacingPlane != null)
            editorObjectMeshCameraFacingPlane.Close();
        if (editorObjectLightFixture != null)
            editorObjectLightFixture.Close();
        if (editorObjectVirtualCamera != null)
            editorObjectVirtualCamera.Close();
        if (popUpCreateObjectPattern != null)
            popUpCreateObjectPattern.Close();
    }

    public override void Close()
    {
        // Subscriptions are removed first so no event arrives while the editors are being torn
        // down.
        if (dataObject != null && dataObject.GetSettingParentId() != null)
            dataObject.GetSettingParentId().ValueChanged -= OnParentIdValueChanged;

        ManagerObjects.ObjectsListChanged -= OnObjectsListChanged;
        ManagerObjects.ObjectSelectedChanged -= OnNewObjectSelected;

        CloseEditors();

        // Base close runs last, after all editors and handlers owned by this window are released.
        base.Close();
    }
}
