/*
 * Routes input actions to editor operations from two sources: the application's PlayerInput, whose
 * fixed actions either move between text input fields or trigger undo, redo, save, delete, window
 * hiding and tool changes, and a user map built from a shortcut layout whose entries each carry a
 * command line for ManagerCommands. Initialize creates one default layout, builds the user map
 * from it, then subscribes both handlers. Both handlers check ManagerUI.InputFieldSelected first,
 * so typing in a field never runs editor shortcuts. currentShortcutLayoutId ties the built map to
 * the layout whose command lines are later looked up by action name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using TMPro;
using TalteTix;

/// <summary>
/// Class ManagerShortcuts.
/// Implements the <see cref="Manager" />
/// </summary>
/// <seealso cref="Manager" />
public class ManagerShortcuts : Manager
{
    #region Attributes

    /// <summary>
    /// User shortcut input action map.
    /// </summary>
    [SerializeField]
    private InputActionMap userShortcutInputActionMap;

    /// <summary>
    /// Current shortcut layout id.
    /// </summary>
    private Guid currentShortcutLayoutId;

    /// <summary>
    /// The hide windows modifier.
    /// </summary>
    private Boolean hideWindowsModifier;

    /// <summary>
    /// The previous input field modifier.
    /// </summary>
    private Boolean previousInputFieldModifier;

    #endregion

    #region Accessors

    /// <summary>
    /// Gets or sets the shortcut layouts.
    /// </summary>
    /// <value>The shortcut layouts.</value>
    public List<DataShortcutLayout> ShortcutLayouts { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Initializes this manager.
    /// </summary>
    public override void Initialize()
    {
        FindManagers();
        ShortcutLayouts = new List<DataShortcutLayout>();
        DataShortcutLayout dataShortcutLayoutCurrent = new DataShortcutLayout();
        ShortcutLayouts.Add(dataShortcutLayoutCurrent);
        // The layout must be in ShortcutLayouts before this call, because LoadLayout looks it up
        // by id.
        LoadLayout(dataShortcutLayoutCurrent.Id);
        // Listen to events
        ManagerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;
        // This runs after LoadLayout because LoadLayout replaces the serialized map with a new
        // one; subscribing earlier would attach the handler to the discarded map.
        userShortcutInputActionMap.actionTriggered += OnUserShortcutInputActionMap;
        Initialized = true;
    }

    /// <summary>
    /// Loads the layout.
    /// </summary>
    /// <param name="layoutId">The layout id.</param>
    public void LoadLayout(Guid layoutId)
    {
        // Stored so OnUserShortcutInputActionMap reads command lines from the same layout the map
        // was built from.
        currentShortcutLayoutId = layoutId;
        userShortcutInputActionMap = new InputActionMap("UserShortcuts");
        foreach (var shortcut in GetShortcutLayout(layoutId).Shortcuts)
        {
            // Each action is named after its shortcut; that name is the key matched in
            // OnUserShortcutInputActionMap, and the binding string is passed unchanged as the
            // button's binding.
            userShortcutInputActionMap.AddAction(shortcut.Name, InputActionType.Button, shortcut.Binding);
        }
        // Actions in a map only trigger once the map is enabled.
        userShortcutInputActionMap.Enable();
        ManagerUI.ApplicationPlayerInput.actions.FindActionMap("UserShortcuts", false);
    }

    /// <summary>
    /// Called when [application player input action triggered].
    /// </summary>
    /// <param name="context">The context.</param>
    private void OnApplicationPlayerInputActionTriggered(InputAction.CallbackContext context)
    {
        // While a text field has focus, only the two navigation actions are handled and every
        // editor shortcut below is ignored.
        if (ManagerUI.InputFieldSelected != null)
        {
            // Browse inputs with arrow keys
            switch (context.action.name)
            {
                case "PreviousInputField":
                    {
                        // PlayerInput reports several phases per press, so the work is tied to
                        // Started to run once; Canceled marks release.
                        if (context.action.phase == InputActionPhase.Started)
                        {
                            // The flag stays true until the Canceled phase, and while it is set
                            // NextInputField starts are skipped; a press and release of
                            // PreviousInputField sets it true then false.
                            previousInputFieldModifier = true;
                            // The move happens only when the neighbour is a TMP_InputField; a null
                            // neighbour or any other selectable leaves focus where it is.
                            if (ManagerUI.InputFieldSelected.FindSelectableOnLeft() is TMP_InputField inputFieldLeft)
                            {
                                inputFieldLeft.ActivateInputField();
                            }
                        }
                        else if (context.action.phase == InputActionPhase.Canceled)
                        {
                            previousInputFieldModifier = false;
                        }
                        break;
                    }
                case "NextInputField":
                    {
                        if (context.action.phase == InputActionPhase.Started && previousInputFieldModifier == false)
                        {
                            if (ManagerUI.InputFieldSelected.FindSelectableOnRight() is TMP_InputField inputFieldRight)
                            {
                                inputFieldRight.ActivateInputField();
                            }
                        }
                        break;
                    }
            }
        }
        else
        {
            // Reached only when no text field is selected.
            switch (context.action.name)
            {
                // Undo
                case "Undo":
                    {
                        if (context.action.phase == InputActionPhase.Started)
                        {
                            ManagerCommands.Undo();
                        }

                        break;
                    }
                // Redo
                case "Redo":
                    {
                        if (context.action.phase == InputActionPhase.Started)
                        {
                            ManagerCommands.Redo();
                        }

                        break;
                    }
                // Save
                case "Save":
                    {
                        if (context.action.phase == InputActionPhase.Started)
                        {
                            ManagerCommands.SaveProject();
                        }

                        break;
                    }
                // Exit full screen
                case "ExitFullScreen":
                    {
                        if (context.action.phase == InputActionPhase.Started)
                        {
                            ManagerUI.ExitFullScreen();
                        }

                        break;
                    }
                // Delete
                case "DeleteObject":
                    {
                        // The exact type is compared, so only objects whose runtime type is
                        // DataObjectTarget itself are kept from deletion; nothing happens when no
                        // object is selected.
                        if (context.action.phase == InputActionPhase.Started && ManagerObjects.GetDataObjectSelected() != null && (ManagerObjects.GetDataObjectSelected().GetType() != typeof(DataObjectTarget)))
                        {
                            // Deletion goes through AddCommand with the selected id instead of
                            // removing the object here.
                            ManagerCommands.AddCommand(new ManagerCommands.DeleteObject(ManagerObjects.DataObjectSelectedId));
                        }
                        break;
                    }
                // Hide Windows
                case "HideWindows":
                    {
                        if (context.action.phase == InputActionPhase.Started)
                        {
                            // The flag alternates the same key between two actions: starting from
                            // false, the first press closes windows and sets it true, the second
                            // restores them and sets it false.
                            if (!hideWindowsModifier)
                            {
                                ManagerUI.CloseWindowsWithoudNotify();
                            }
                            else
                            {
                                ManagerUI.RestoreWindows();
                            }
                            hideWindowsModifier = !hideWindowsModifier;
                        }

                        break;
                    }

                // Tools
                case "ToolMove":
                    {
                        // There is no phase check, so the tool is assigned again for each phase
                        // the action reports, always with the same value.
                        ManagerUI.TransformTool = ManagerUI.TransformTools.Move;
                        break;
                    }
                case "ToolRotate":
                    {
                        ManagerUI.TransformTool = ManagerUI.TransformTools.Rotate;
                        break;
                    }
                case "ToolScale":
                    {
                        ManagerUI.TransformTool = ManagerUI.TransformTools.Scale;
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Called when [shortcut input action map action triggered].
    /// </summary>
    /// <param name="context">Context.</param>
    private void OnUserShortcutInputActionMap(InputAction.CallbackContext context)
    {
        if (ManagerUI.InputFieldSelected == null)
        {
            // Every shortcut in the current layout is compared, so if two shortcuts share a name,
            // both command lines run on one press.
            foreach (var shortcut in GetShortcutLayout(currentShortcutLayoutId).Shortcuts)
            {
                // Only the started phase runs a command, so one press runs each matching command
                // line once.
                if (context.started && context.action.name == shortcut.Name)
                {
                    ManagerCommands.ProcessCommandLine(shortcut.CommandLine);
                }
            }
        }
    }

    /// <summary>
    /// Gets the shortcut layout.
    /// </summary>
    /// <param name="layoutId">The layout id.</param>
    /// <returns>DataShortcutLayout.</returns>
    public DataShortcutLayout GetShortcutLayout(Guid layoutId)
    {
        // List.Find returns null when no layout has the id; LoadLayout and the user shortcut
        // handler read Shortcuts from the result directly, so they need an id that is in the list.
        return ShortcutLayouts.Find(shortcut => (shortcut.Id == layoutId));
    }

    /// <summary>
    /// Gets the current shortcut layout.
    /// </summary>
    /// <returns>DataShortcutLayout.</returns>
    public DataShortcutLayout GetCurrentShortcutLayout()
    {
        return GetShortcutLayout(currentShortcutLayoutId);
    }

    #endregion

    #region Behaviors
    /// <summary>
    /// Built-in Unity method called when the gameObject will be destroyed.
    /// </summary>
    private void OnDestroy()
    {
        // Remove listener
        userShortcutInputActionMap.actionTriggered -= OnUserShortcutInputActionMap;
        // ManagerUI may already be gone during teardown, so only the PlayerInput unsubscription is
        // guarded.
        if (ManagerUI != null)
        {
            ManagerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;
        }
    }

    #endregion
}
