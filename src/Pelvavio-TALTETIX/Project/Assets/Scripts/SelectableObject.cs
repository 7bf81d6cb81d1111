/*
 * Makes a scene object hoverable, selectable and transformable in the editor view. After
 * Initialise wires it to ManagerObjects, ManagerUI and ManagerCommands, Update raycasts from the
 * editor camera each frame to toggle a hover outline. A left click while hovered writes this
 * object's id to ManagerObjects, and the ObjectSelectedChanged handler then selects or deselects
 * each instance by comparing ids. Selecting turns the outline blue and spawns a move, rotate or
 * scale handle as a child. The handle's drag events are re-raised as Dragging and EndDrag, and
 * when a drag ends the new local transform value is recorded as a command.
 */
using Knife.HDRPOutline.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TalteTix;

public class SelectableObject : MonoBehaviour
{
    #region Properties
    /// <summary>
    /// Inspector list of the GameObjects that stand for this object; when it holds entries, hover
    /// tests and outline changes use them instead of this GameObject.
    /// </summary>
    [SerializeField]
    private List<GameObject> components;
    /// <summary>
    /// Used to look up this object's DataObject in ManagerObjects, and compared with the selected
    /// id to decide whether this instance is selected.
    /// </summary>
    public Guid DataObjectId
    {
        get;
        set;
    }

    /// <summary>
    /// Initialise always sets this to a list; an empty list means this GameObject itself is hovered
    /// and outlined.
    /// </summary>
    public List<GameObject> Components
    {
        get;
        set;
    }

    /// <summary>
    /// Current transform-tool instance parented to this object; it is destroyed and replaced each
    /// time a tool is reopened, and destroyed on deselection.
    /// </summary>
    private GameObject handle;
    /// <summary>
    /// selected follows ManagerObjects' selected id and highlighted is true while outlines are
    /// shown; RemoveHighlight acts only when selected is false, so a selected object keeps its
    /// outline when the mouse leaves it.
    /// </summary>
    private bool selected;
    private bool highlighted;
    /// <summary>
    /// Stays false until Initialise runs, which keeps Update from touching the managers before they
    /// are found.
    /// </summary>
    private bool initialized;
    private ManagerObjects managerObjects;
    private ManagerUI managerUI;
    private ManagerCommands managerCommands;

    /// <summary>
    /// Both are raised with null event args: Dragging on each handle drag step, EndDrag once per
    /// drag after the command is queued.
    /// </summary>
    public EventHandler Dragging;
    public EventHandler EndDrag;

    #endregion

    #region Initialisation & Set Up
    /// <summary>
    /// Must be called once after the object is spawned, with the id of its DataObject; the managers
    /// are located with FindObjectOfType, so they have to exist in the scene by then.
    /// </summary>
    public void Initialise(Guid objectId)
    {
        managerObjects = FindObjectOfType<ManagerObjects>();
        managerUI = FindObjectOfType<ManagerUI>();
        managerCommands = FindObjectOfType<ManagerCommands>();

        // Example: an object whose inspector list holds two child meshes hovers and outlines those
        // two, while one with no list gets an empty list and falls back to its own GameObject.
        if (components != null)
        {
            Components = components;
        }
        else
        {
            Components = new List<GameObject>();
        }

        DataObjectId = objectId;
        // These subscriptions are undone in OnDestroy.
        managerObjects.ObjectSelectedChanged += OnObjectSelected;
        managerUI.TransformToolChanged += OnTransformToolChanged;
        managerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;

        initialized = true;
    }
    #endregion
     
    #region On Selection & Highlighting
    /// <summary>
    /// Replaces any existing handle with the prefab for ManagerUI's current tool, loaded from
    /// Resources and parented to this transform with worldPositionStays false, so the prefab's
    /// local placement is kept relative to this object.
    /// </summary>
    public void OpenTransformTool()
    {
        DataObject selectedObject = managerObjects.GetDataObject(DataObjectId);

        // Check that the transform tool type is available for the selected object
        if ((managerUI.TransformTool == ManagerUI.TransformTools.Scale && !selectedObject.IsScalable) ||
            (managerUI.TransformTool == ManagerUI.TransformTools.Rotate && !selectedObject.IsOrientable))
        {
            // The fallback is written back to ManagerUI, so choosing Scale on an object whose
            // IsScalable is false shows a move handle and changes the shared tool setting to Move.
            managerUI.TransformTool = ManagerUI.TransformTools.Move;
        }

        // Open transform tool
        switch (managerUI.TransformTool)
        {
            case ManagerUI.TransformTools.Move:
                {
                    if (handle != null)
                    {
                        Destroy(handle);
                    }

                    handle = Instantiate(Resources.Load("Objects/TransformTools/TransformToolMove"), transform, false) as GameObject;
                    // The axis flags are the inverse of the lock flags: an object with only
                    // YAxisLocked set gets a move handle enabled on X and Z.
                    handle.GetComponent<TransformToolMove>().Initialize(
                        !selectedObject.XAxisLocked,
                        !selectedObject.YAxisLocked,
                        !selectedObject.ZAxisLocked);
                    // Both the step and the end events come back to this class, so the handle only
                    // reports the drag and this class decides what to record.
                    handle.GetComponent<TransformToolMove>().NewPosition += OnDragging;
                    handle.GetComponent<TransformToolMove>().EndDrag += OnEndDrag;
                    break;
                }
            case ManagerUI.TransformTools.Rotate:
                {
                    if (handle != null)
                    {
                        Destroy(handle);
                    }

                    handle = Instantiate(Resources.Load("Objects/TransformTools/TransformToolRotate"), transform, false) as GameObject;
                    handle.GetComponent<TransformToolRotate>().Initialize(
                        !selectedObject.XRotationLocked,
                        !selectedObject.YRotationLocked,
                        !selectedObject.ZRotationLocked);
                    handle.GetComponent<TransformToolRotate>().NewRotation += OnDragging;
                    handle.GetComponent<TransformToolRotate>().EndDrag += OnEndDrag;
                    break;
                }
            case ManagerUI.TransformTools.Scale:
                {
                    if (handle != null)
                    {
                        Destroy(handle);
                    }

                    handle = Instantiate(Resources.Load("Objects/TransformTools/TransformToolScale"), transform, false) as GameObject;
                    handle.GetComponent<TransformToolScale>().Initialize(
                        !selectedObject.XScaleLocked,
                        !selectedObject.YScaleLocked,
                        !selectedObject.ZScaleLocked);
                    handle.GetComponent<TransformToolScale>().NewScale += OnDragging;
                    handle.GetComponent<TransformToolScale>().EndDrag += OnEndDrag;
                    break;
                }
            // Any other tool value just removes the current handle.
            default:
                {
                    if (handle != null)
                    {
                        Destroy(handle);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// The blue outline is started only while this GameObject is active, since Unity cannot run a
    /// coroutine on an inactive object; the transform tool opens only for a DataObject that exists
    /// and is movable.
    /// </summary>
    public void SelectObject()
    {
        selected = true;
        if (gameObject.activeSelf)
        {
            StartCoroutine(HighlightSelected());
        }
        if (managerObjects.GetDataObject(DataObjectId) != null)
        {
            if (managerObjects.GetDataObject(DataObjectId).IsMovable)
            {
                OpenTransformTool();
            }
        }

    }

    /// <summary>
    /// selected is cleared before RemoveHighlight, because RemoveHighlight does nothing while
    /// selected is true.
    /// </summary>
    public void DeselectObject()
    {
        selected = false;
        RemoveHighlight();

        // Delete transform tool
        if (handle != null)
        {
            Destroy(handle);
        }
    }


    /// <summary>
    /// Enables the outlines without setting their color, so the hover outline keeps the color it
    /// last had, which is white after RemoveHighlight rather than the selection blue.
    /// </summary>
    private void HighlightMouseOver()
    {
        if (Components != null && Components.Count > 0)
        {
            foreach (GameObject component in Components)
            {
                OutlineObject outlineHighlighted = component.GetComponent<OutlineObject>();
                if (outlineHighlighted != null)
                {
                    outlineHighlighted.enabled = true;
                }
            }
        }
        else
        {
            OutlineObject outlineHighlighted = gameObject.GetComponent<OutlineObject>();
            if (outlineHighlighted != null)
            {
                outlineHighlighted.enabled = true;
            }
        }
        highlighted = true;
    }

    /// <summary>
    /// Enables the outlines at once but turns them blue only after the current frame finishes
    /// rendering, so for that frame they show their previous color.
    /// </summary>
    private IEnumerator HighlightSelected()
    {
        if (Components != null && Components.Count > 0)
        {
            foreach (GameObject component in Components)
            {
                OutlineObject outlineHighlighted = component.GetComponent<OutlineObject>();
                if (outlineHighlighted != null)
                {
                    outlineHighlighted.enabled = true;
                }
            }
        }
        else
        {
            OutlineObject outlineHighlighted = gameObject.GetComponent<OutlineObject>();
            if (outlineHighlighted != null)
            {
                outlineHighlighted.enabled = true;
            }
        }

        yield return new WaitForEndOfFrame();

        if (Components != null && Components.Count > 0)
        {
            foreach (GameObject component in Components)
            {
                OutlineObject outlineHighlighted = component.GetComponent<OutlineObject>();
                if (outlineHighlighted != null)
                {
                    outlineHighlighted.Color = Color.blue;
                }
            }
        }
        else
        {
            OutlineObject outlineHighlighted = gameObject.GetComponent<OutlineObject>();
            if (outlineHighlighted != null)
            {
                outlineHighlighted.Color = Color.blue;
            }
        }

        highlighted = true;
    }

    /// <summary>
    /// Does nothing while selected or when nothing is highlighted; otherwise it resets each outline
    /// to white and disables it, the state HighlightMouseOver later re-enables.
    /// </summary>
    private void RemoveHighlight()
    {
        if (!selected && highlighted)
        {
            if (Components != null && Components.Count > 0)
            {
                foreach (GameObject component in Components)
                {
                    OutlineObject outlineWhite = component.GetComponent<OutlineObject>();
                    if (outlineWhite != null)
                    {
                        outlineWhite.Color = Color.white;
                        outlineWhite.enabled = false;
                    }
                }
            }
            else
            {
                OutlineObject outlineWhite = gameObject.GetComponent<OutlineObject>();
                if (outlineWhite != null)
                {
                    outlineWhite.Color = Color.white;
                    outlineWhite.enabled = false;
                }
            }
            highlighted = false;
        }
    }
    #endregion

    #region Event Handlers

    /// <summary>
    /// Reacts only while the pointer hovers this object, and only when ManagerUI reports the mouse
    /// over an EditorView window, so clicks over other panels never select.
    /// </summary>
    private void OnApplicationPlayerInputActionTriggered(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (highlighted)
        {
            switch (context.action.name)
            {
                case "LeftButton":
                    {
                        if (context.action.phase == UnityEngine.InputSystem.InputActionPhase.Started)
                        {
                            if (managerUI != null && managerUI.MouseOverWindow != null && managerUI.MouseOverWindow.GetType() == typeof(EditorView))
                            {
                                if (highlighted && !selected)
                                {
                                    // Only the id is written here and selected is not set in this
                                    // handler; the blue outline is started at once.
                                    managerObjects.DataObjectSelectedId = DataObjectId;
                                    StartCoroutine(HighlightSelected());
                                }
                            }
                        }
                        break;
                    }
                case "DoubleClick":
                    {
                        // Uses the Performed phase, unlike the click, which uses Started; a double
                        // click while hovered opens the inspector whether or not the object is
                        // already selected.
                        if (context.action.phase == UnityEngine.InputSystem.InputActionPhase.Performed)
                        {
                            if (managerUI != null && managerUI.MouseOverWindow != null && managerUI.MouseOverWindow.GetType() == typeof(EditorView))
                            {
                                if (highlighted)
                                {
                                    managerUI.OpenWindow("InspectorWindow");
                                }
                            }
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Each initialised instance receives this event, so one change of the selected id selects the
    /// matching object and deselects the others, removing their handles.
    /// </summary>
    private void OnObjectSelected(object obj, EventArgs args)
    {
        // Check if this object is selected
        if (managerObjects.DataObjectSelectedId == DataObjectId)
        {
            SelectObject();
        }
        else
        {
            DeselectObject();
        }
    }

    /// <summary>
    /// Sets the dragging flag on every step, and it stays set until OnEndDrag clears it.
    /// </summary>
    private void OnDragging(object obj, EventArgs args)
    {
        Dragging?.Invoke(this, null);

        managerObjects.DraggingObject = true;
    }

    /// <summary>
    /// Which value is stored depends on ManagerUI's current tool, not on which handle fired;
    /// rotation is saved as Euler angles in degrees, so a quarter turn about Y becomes (0, 90, 0).
    /// </summary>
    private void OnEndDrag(object obj, EventArgs args)
    {
        switch (managerUI.TransformTool)
        {
            case ManagerUI.TransformTools.Move:
                {
                    managerCommands.AddCommand(new ManagerCommands.SetObjectProperty(DataObjectId, new DataParameterVector3("position", transform.localPosition)));
                    break;
                }
            case ManagerUI.TransformTools.Rotate:
                {
                    managerCommands.AddCommand(new ManagerCommands.SetObjectProperty(DataObjectId, new DataParameterVector3("rotation", transform.localRotation.eulerAngles)));
                    break;
                }
            case ManagerUI.TransformTools.Scale:
                {
                    managerCommands.AddCommand(new ManagerCommands.SetObjectProperty(DataObjectId, new DataParameterVector3("scale", transform.localScale)));
                    break;
                }
        }

        // EndDrag is raised after the command is queued and before the dragging flag is cleared.
        EndDrag?.Invoke(this, null);

        managerObjects.DraggingObject = false;
    }

    /// <summary>
    /// Reopens the handle so it matches the newly chosen tool, but only on a selected object that
    /// is movable.
    /// </summary>
    private void OnTransformToolChanged(object obj, EventArgs args)
    {
        // Open Transform tool if object is selected
        if (selected && managerObjects.GetDataObject(DataObjectId) != null)
        {
            if (managerObjects.GetDataObject(DataObjectId).IsMovable)
            {
                OpenTransformTool();
            }
        }
    }

    #endregion

    #region Update and Destroy
    // Update is called once per frame
    void Update()
    {
        // No hover checks happen until Initialise has run.
        if (initialized)
        {
            if (managerUI.MouseOverWindow != null && managerUI.MouseOverWindow.GetType() == typeof(EditorView))
            {
                bool childObjectHovered = false;
                // Check if mouse over this object
                RaycastHit[] hits;
                // RaycastAll returns hits in no guaranteed order, so the loop below picks the
                // nearest one by distance.
                hits = Physics.RaycastAll(managerUI.EditorCamera.ScreenPointToRay(UnityEngine.InputSystem.Mouse.current.position.ReadValue()));
                if (hits.Length > 0)
                {
                    RaycastHit closestObject = hits[0];
                    foreach (RaycastHit hit in hits)
                    {
                        // Check if hover over ignore raycast layer(s)
                        if (hit.transform.gameObject.layer == 6)
                        {
                            // A hit on layer 6 anywhere along the ray, even behind the nearest
                            // hit, clears the hover and ends this frame's check.
                            RemoveHighlight();
                            return;
                        }
                        // Because the test uses <=, a tie in distance keeps the later hit.
                        if (hit.distance <= closestObject.distance)
                        {
                            closestObject = hit;
                        }

                    }

                    // The object counts as hovered only if the nearest hit's transform equals a
                    // listed component's transform, or this transform when the list is empty;
                    // another object in front blocks the hover.
                    if (Components != null && Components.Count > 0)
                    {
                        // Compare against component list
                        foreach (GameObject component in Components)
                        {
                            if (closestObject.transform == component.transform)
                            {
                                childObjectHovered = true;
                            }
                        }
                    }
                    else
                    {
                        if (closestObject.transform == transform)
                        {
                            childObjectHovered = true;
                        }
                    }

                    if (childObjectHovered)
                    {
                        // Checking highlighted first avoids re-enabling the outlines every frame
                        // while the mouse stays on the object.
                        if (!highlighted)
                        {
                            HighlightMouseOver();
                        }
                    }
                    else
                    {
                        RemoveHighlight();
                        return;
                    }
                }
                else
                {
                    RemoveHighlight();
                    return;
                }
            }
            else
            {
                // A pointer outside the editor view clears the hover, while RemoveHighlight leaves
                // a selected object's outline in place.
                RemoveHighlight();
            }
        }
    }


    /// <summary>
    /// The null checks cover objects destroyed before Initialise ran, when no handlers were
    /// attached.
    /// </summary>
    void OnDestroy()
    {
        if (managerUI != null)
        {
            managerUI.TransformToolChanged -= OnTransformToolChanged;
            managerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;
        }
        if (managerObjects != null)
        {
            managerObjects.ObjectSelectedChanged -= OnObjectSelected;
        }
    }
    #endregion
}
