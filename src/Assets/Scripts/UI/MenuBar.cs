/*
 * Builds the editor's main menu bar. Initialize connects its buttons, toggles and dropdown to
 * opening windows, object-creation commands, transform-tool and editor-view settings, layout
 * loading, saving and undo/redo. It also subscribes to manager events so the bar follows outside
 * state: the transform toggles track the current tool and the selected object, the output-window
 * buttons are rebuilt from the mixer list, the layout dropdown from the user layouts, and
 * undo/redo from the command history. Two coroutines wait for the object and mixer managers to
 * initialize before their first refresh. OnDestroy removes each of the five event handlers that
 * Initialize adds.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using TriLibCore.SFB;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TalteTix;

public class MenuBar : Window
{
    [SerializeField] private Button buttonFileWindow;
    [SerializeField] private Button buttonInspectorWindow;
    [SerializeField] private Button buttonSceneWindow;
    [SerializeField] private Button buttonRemoteWindow;
    [SerializeField] private Button buttonAnimationWindow;
    [SerializeField] private Button buttonSourcesWindow;
    [SerializeField] private Button buttonRenderingWindow;

    [SerializeField] private Button buttonMixersWindow;
    [SerializeField] private Transform contentOutputWindowButtons;

    [SerializeField] private Button buttonControlPanelWindow;
    [SerializeField] private Button buttonAIGenratorlWindow;

    [SerializeField] private Button buttonAddObjectMeshCameraFacingPlane;
    [SerializeField] private Button buttonAddObjectFromLibrary;
    [SerializeField] private Button buttonAddObjectFromFile;
    [SerializeField] private Button buttonAddObjectVirtualCamera;
    [SerializeField] private Button buttonAddObjectGroup;

    [SerializeField] private Toggle toggleTransformToolMove;
    [SerializeField] private Toggle toggleTransformToolRotate;
    [SerializeField] private Toggle toggleTransformToolScale;
    [SerializeField] private Toggle toggleTransformModeLocal;

    [SerializeField] private Toggle toggleEditorQualityOff;
    [SerializeField] private Toggle toggleEditorQualityDraft;
    [SerializeField] private Toggle toggleEditorQualityFull;

    [SerializeField] private Button buttonViewFront;
    [SerializeField] private Button buttonViewBack;
    [SerializeField] private Button buttonViewLeft;
    [SerializeField] private Button buttonViewRight;
    [SerializeField] private Button buttonViewTop;
    [SerializeField] private Button buttonViewBottom;

    [SerializeField] private Toggle togglePerspectiveView;
    [SerializeField] private Toggle toggleIsometricView;

    [SerializeField] private Button buttonSave;
    [SerializeField] private Button buttonUndo;
    [SerializeField] private Button buttonRedo;

    [SerializeField] private TMP_Dropdown dropdownUILayout;

    [SerializeField] private Button buttonAccount;
    [SerializeField] private Button buttonPreferences;
    [SerializeField] private Button buttonHelp;
    [SerializeField] private Button buttonQuit;
    

    /// <summary>
    /// Holds the buttons created by UpdateOutputWindowButtons, one per mixer. Each refresh destroys
    /// them and creates them again.
    /// </summary>
    private List<Button> outputWindowButtons;

    /// <summary>
    /// The serialized value is replaced in Initialize by the component found on the "System"
    /// object. ShowAiGen uses it to reach AiGen; the other command calls go through ManagerCommands
    /// statically.
    /// </summary>
    [SerializeField] ManagerCommands managerCommand;

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);
        // The list must exist before the mixer coroutine or a MixersListChanged event calls
        // UpdateOutputWindowButtons, because that method loops over it.
        outputWindowButtons = new List<Button>();
        // Requires an active object named "System" with a ManagerCommands component.
        // GameObject.Find returns null when none exists, and the next line would then throw.
        GameObject systemObject = GameObject.Find("System");
        managerCommand = systemObject.GetComponent<ManagerCommands>();

        buttonFileWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("FileWindow");
        });

        buttonInspectorWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("InspectorWindow");
        });

        buttonSceneWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("SceneWindow");
        });

        buttonRemoteWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("CameraRemoteWindow");
        });

        buttonAnimationWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("AnimationWindow");
        });

        buttonSourcesWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("SourcesWindow");
        });

        buttonRenderingWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("RenderingWindow");
        });

        buttonMixersWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("MixersWindow");
        });

        buttonControlPanelWindow.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("ControlPanelWindow");
        });

        buttonAIGenratorlWindow.onClick.AddListener(() =>
        {
            ShowAiGen();
        });
        ManagerMixers.MixersListChanged += OnMixersListChanged;

        buttonAddObjectMeshCameraFacingPlane.onClick.AddListener(() =>
        {
            // Objects are created by queuing an AddObject command with the data type, not by
            // instantiating here.
            ManagerCommands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectMeshCameraFacingPlane)));
        });

        buttonAddObjectFromLibrary.onClick.AddListener(OpenLibraryWindow);

        buttonAddObjectFromFile.onClick.AddListener(OpenImportObjectDialog);
       
        buttonAddObjectVirtualCamera.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectVirtualCamera)));
        });

        buttonAddObjectGroup.onClick.AddListener(() =>
        {
            ManagerCommands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectGroup)));
        });

        // Only a toggle that is switched on acts. The toggle its group switches off reports false
        // and is ignored, so each click sets the tool once.
        toggleTransformToolMove.onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                ManagerUI.TransformTool = ManagerUI.TransformTools.Move;
            }
        });

        toggleTransformToolRotate.onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                ManagerUI.TransformTool = ManagerUI.TransformTools.Rotate;
            }
        });

        toggleTransformToolScale.onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                ManagerUI.TransformTool = ManagerUI.TransformTools.Scale;
            }
        });

        // Both the tool and the selection affect which transform toggles are on and usable, so
        // both events refresh them through UpdateTransformTools.
        ManagerUI.TransformToolChanged += OnTransformToolChanged;
        ManagerObjects.ObjectSelectedChanged += OnOjectSelectedChanged;

        toggleTransformModeLocal.onValueChanged.AddListener((bool value) =>
        {
            ManagerUI.TransformModeLocal = value;
        });

        toggleEditorQualityOff.onValueChanged.AddListener((bool value) =>
        {
            // While the Off toggle is on, the editor view is disabled. The Draft and Full toggles
            // below act only when they are switched on.
            ManagerUI.MainWindow.EditorView.EditorViewEnable = !value;
        });

        toggleEditorQualityDraft.onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                ManagerUI.MainWindow.EditorView.SetEditorFullQuality(false);
            }
        });

        toggleEditorQualityFull.onValueChanged.AddListener((bool value) =>
        {
            if (value)
            {
                ManagerUI.MainWindow.EditorView.SetEditorFullQuality(true);
            }
        });

        buttonViewFront.onClick.AddListener(() =>
        {
            ManagerUI.MainWindow.EditorView.GotoToFrontView();
        });

        buttonViewBack.onClick.AddListener(() =>
        {
            ManagerUI.MainWindow.EditorView.GotoBackView();
        });

        buttonViewLeft.onClick.AddListener(() =>
        {
            ManagerUI.MainWindow.EditorView.GotoLeftView();
        });

        buttonViewRight.onClick.AddListener(() =>
        {
            ManagerUI.MainWindow.EditorView.GotoRightView();
        });

        buttonViewTop.onClick.AddListener(() =>
        {
            ManagerUI.MainWindow.EditorView.GotoTopView();
        });

        buttonViewBottom.onClick.AddListener(() =>
        {
            ManagerUI.MainWindow.EditorView.GotoBottomView();
        });

        toggleIsometricView.onValueChanged.AddListener((bool value) =>
        {
            ManagerUI.MainWindow.EditorView.IsometricView(value);
        });

        dropdownUILayout.onValueChanged.AddListener((int value) =>
        {
            // Dropdown values start at 0 and layout numbers at 1, so option 0 loads layout 1. The
            // three action entries added by UpdateDropdownUILayout follow the user layouts. With
            // three layouts, "> Reset current" has value 3 and is passed as 4.
            ManagerUI.LoadLayout(value + 1);
        });

        ManagerUI.UILayoutsChanged += OnUILayoutsChanged;
        // Fills the dropdown once now; after that, UILayoutsChanged refreshes it.
        UpdateDropdownUILayout();

        buttonSave.onClick.AddListener(() =>
        {
            // A temporary project opens the File window at Save As. Any other project is saved
            // directly with an empty completion callback.
            if (ManagerProject.DataProject.TempProject)
            {
                (ManagerUI.OpenWindow("FileWindow") as FileWindow).SelectMenuSaveAs();
            }
            else
            {
                ManagerProject.SaveProject(() => {}, false);
            }
        });

        buttonUndo.onClick.AddListener(() =>
        {
            ManagerCommands.Undo();
        });

        buttonRedo.onClick.AddListener(() =>
        {
            ManagerCommands.Redo();
        });

        // Both stay disabled until the first HistoryIndexChanged event updates them.
        buttonUndo.interactable = false;
        buttonRedo.interactable = false;

        ManagerCommands.HistoryIndexChanged += OnHistoryIndexChanged;

        buttonPreferences.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("PreferencesWindow");
        });

        buttonHelp.onClick.AddListener(() =>
        {
            ManagerUI.OpenWindow("HelpWindow");
        });

        // Quit does not exit here; it opens the File window on its exit menu.
        buttonQuit.onClick.AddListener(() =>
        {
            (ManagerUI.OpenWindow("FileWindow") as FileWindow).SelectMenuExit();
        });

        // These refreshes depend on manager state that may not be ready yet, so each waits in a
        // coroutine.
        StartCoroutine(WaitManagerObjectIsLoaded());
        StartCoroutine(WaitManagerMixersIsLoaded());
    }

    /// <summary>
    /// Checks a fixed folder before showing the AI generator canvas. The generator's init coroutine
    /// is started only while IsIntialized is false. It runs on this MenuBar, so Unity stops it if
    /// this object is deactivated or destroyed.
    /// </summary>
    void ShowAiGen()
    {
        if (Directory.Exists("C:\\AI_Engine"))
        {
            Canvas canv = managerCommand.AiGen.GetComponent<Canvas>();
            ComfyUI3DGenerator gen = managerCommand.AiGen.GetComponent<ComfyUI3DGenerator>();
            canv.enabled = true;
            if (gen.IsIntialized==false)
            {
                StartCoroutine(gen.InitializeApplication());
            }
        }
        else
        {
            DisplayErrorMessage("Don't forget to install AI Engine in your C: drive", 2f);
        }
    }

    /// <summary>
    /// Reuses an active object named "ErrorText" if one exists. Otherwise it creates a red,
    /// centered 600x100 label under a Canvas. In both cases it sets the message and schedules the
    /// object's destruction after duration seconds.
    /// </summary>
    void DisplayErrorMessage(string message, float duration)
    {
        GameObject errorTextObject = GameObject.Find("ErrorText");

        if (errorTextObject == null)
        {
            // FindObjectOfType returns whichever active Canvas Unity finds first. Without one,
            // nothing is shown and only an error is logged.
            Canvas rootCanvas = FindObjectOfType<Canvas>();
            if (rootCanvas == null)
            {
                Debug.LogError("A root Canvas is required to display the error message.");
                return;
            }

            errorTextObject = new GameObject("ErrorText");
            errorTextObject.transform.SetParent(rootCanvas.transform);

            // Adding a UI text component gives the object a RectTransform, which the next line
            // depends on.
            TextMeshProUGUI textComponent = errorTextObject.AddComponent<TextMeshProUGUI>();

            RectTransform rectTransform = errorTextObject.GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta = new Vector2(600, 100);

            textComponent.alignment = TextAlignmentOptions.Center;
            textComponent.fontSize = 36;
            textComponent.color = Color.red;
        }

        TextMeshProUGUI errorText = errorTextObject.GetComponent<TextMeshProUGUI>();
        errorText.text = message;
        StartCoroutine(HideErrorMessageAfterDuration(errorTextObject, duration));
    }

    IEnumerator HideErrorMessageAfterDuration(GameObject errorTextObject, float duration)
    {
        // WaitForSeconds counts scaled time, so a changed Time.timeScale changes how long the
        // message stays.
        yield return new WaitForSeconds(duration);
        Destroy(errorTextObject);
    }

    IEnumerator WaitManagerMixersIsLoaded()
    {
        // WaitUntil checks the condition once per frame until the mixer manager reports it is
        // initialized.
        yield return new WaitUntil(() => ManagerMixers.Initialized);
        UpdateOutputWindowButtons();
    }

    IEnumerator WaitManagerObjectIsLoaded()
    {
        yield return new WaitUntil(() => ManagerObjects.Initialized);           
        UpdateTransformTools();
    }

    private void OpenLibraryWindow()
    {
        ManagerUI.OpenWindow("LibraryWindow");
    }

    private void OpenImportObjectDialog()
    {
        string title;
        // "FR" gets the French title; any other language code gets English.
        if (ManagerApplication.DataApplication.GetLanguage() == "FR")
        {
            title = "Sélectionner un modèle";
        }
        else
        {
            title = "Select a model";
        }

        var extensions = new[]
        {
            new ExtensionFilter("*.*"),
        };
        // The single "*.*" filter accepts any file. Multiple selection is allowed, and the result
        // arrives in OnDataObjectMeshImportedFilesSelected.
        StandaloneFileBrowser.OpenFilePanelAsync(title, null, extensions, true, OnDataObjectMeshImportedFilesSelected);
    }

    private void OnDataObjectMeshImportedFilesSelected(IList<ItemWithStream> files)
    {
        // Only the first file's HasData is checked. If it passes, every selected file is queued as
        // an imported mesh by its name.
        if (files != null && files.Count > 0 && files[0].HasData)
        {
            foreach (ItemWithStream file in files)
            {
                ManagerCommands.AddCommand(new ManagerCommands.AddObject(typeof(DataObjectMeshImported), file.Name));
            }
        }
    }

    /// <summary>
    /// First marks the toggle for the current tool without raising events, so the tool is not set
    /// again in a loop. It then either clears and disables all three toggles (no selection, or an
    /// object that cannot move) or enables each toggle by the object's capabilities.
    /// </summary>
    private void UpdateTransformTools()
    {
        switch (ManagerUI.TransformTool)
        {
            case ManagerUI.TransformTools.Move: toggleTransformToolMove.SetIsOnWithoutNotify(true); break;
            case ManagerUI.TransformTools.Rotate: toggleTransformToolRotate.SetIsOnWithoutNotify(true); break;
            case ManagerUI.TransformTools.Scale: toggleTransformToolScale.SetIsOnWithoutNotify(true); break;
        }

        DataObject dataObject = ManagerObjects.GetDataObjectSelected();
        if (dataObject == null)
        {
            // allowSwitchOff must be true before turning the toggles off. A ToggleGroup that
            // forbids switch-off keeps its last toggle on.
            toggleTransformToolMove.group.allowSwitchOff = true;
            toggleTransformToolMove.SetIsOnWithoutNotify(false);
            toggleTransformToolRotate.SetIsOnWithoutNotify(false);
            toggleTransformToolScale.SetIsOnWithoutNotify(false);
            toggleTransformToolMove.interactable = false;
            toggleTransformToolRotate.interactable = false;
            toggleTransformToolScale.interactable = false;
        }
        else if (dataObject.IsMovable == false)
        {
            toggleTransformToolMove.group.allowSwitchOff = true;
            toggleTransformToolMove.SetIsOnWithoutNotify(false);
            toggleTransformToolRotate.SetIsOnWithoutNotify(false);
            toggleTransformToolScale.SetIsOnWithoutNotify(false);
            toggleTransformToolMove.interactable = false;
            toggleTransformToolRotate.interactable = false;
            toggleTransformToolScale.interactable = false;
        }
        else
        {
            toggleTransformToolMove.group.allowSwitchOff = false;
            // In this branch IsMovable is true, so Move is always usable here. Rotate and Scale
            // follow IsOrientable and IsScalable.
            toggleTransformToolMove.interactable = dataObject.IsMovable;
            toggleTransformToolRotate.interactable = dataObject.IsOrientable;
            toggleTransformToolScale.interactable = dataObject.IsScalable;
        }
    }

    public void UpdateOutputWindowButtons()
    {
        for (int i = 0; i < outputWindowButtons.Count; i++)
        {
            // Destroy takes effect at the end of the frame, so the old buttons still exist until
            // then. Clearing the list drops their references now.
            Destroy(outputWindowButtons[i].gameObject);
        }

        outputWindowButtons.Clear();

        for (int i = 0; i < ManagerMixers.Mixers.Count; i++)
        {
            // The prefab path depends on the language: for "FR" it is
            // "UI/FR/MainWindow/ButtonOutputWindow". Each copy is placed under
            // contentOutputWindowButtons.
            Button buttonOutputWindow = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/MainWindow/ButtonOutputWindow"), contentOutputWindowButtons) as GameObject).GetComponent<Button>();
            // A fresh local per iteration is captured by the click handler. Capturing i would give
            // every button the final loop value. With three mixers, the buttons read 1, 2, 3 and
            // open OutputWindow1 to OutputWindow3.
            int outputNumber = i + 1;
            buttonOutputWindow.GetComponentInChildren<TMP_Text>().SetText(outputNumber.ToString());
            buttonOutputWindow.onClick.AddListener(() =>
            {
                ManagerUI.OpenWindow("OutputWindow" + outputNumber.ToString());
            });

            outputWindowButtons.Add(buttonOutputWindow);
        }

        // Forces the bar's layout to resize for the new buttons now instead of on a later layout
        // pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    private void UpdateDropdownUILayout()
    {
        dropdownUILayout.ClearOptions();
        dropdownUILayout.AddOptions(ManagerUI.GetUserLayoutNames());
        dropdownUILayout.options.Add(new TMP_Dropdown.OptionData("> Reset current"));
        dropdownUILayout.options.Add(new TMP_Dropdown.OptionData("> Delete current"));
        dropdownUILayout.options.Add(new TMP_Dropdown.OptionData("> New"));
        // Set without notify so that restoring the selection does not call LoadLayout. If the
        // current layout's index is 2, the dropdown shows option 1.
        dropdownUILayout.SetValueWithoutNotify(ManagerUI.GetLayoutIndex(ManagerUI.GetCurrentLayout().Id) - 1);
        // The action entries were added straight to options, so the shown caption must be
        // refreshed by hand.
        dropdownUILayout.RefreshShownValue();
    }

    void OnTransformToolChanged(object obj, System.EventArgs args)
    {
        UpdateTransformTools();
    }

    void OnOjectSelectedChanged(object obj, System.EventArgs args)
    {
        UpdateTransformTools();
    }

    void OnMixersListChanged(object obj, System.EventArgs eventArgs)
    {
        UpdateOutputWindowButtons();
    }


    /// <summary>
    /// Undo is enabled while HistoryIndex is 0 or more, and its tooltip names the command at that
    /// index. Redo is enabled while a later entry exists, and its tooltip names the next command.
    /// With 3 entries and index 1, undo shows entry 1 and redo shows entry 2. At index 2, redo is
    /// disabled; at -1, undo is disabled and redo shows entry 0.
    /// </summary>
    void OnHistoryIndexChanged(object obj, System.EventArgs eventArgs)
    {
        if (ManagerCommands.CommandHistory.Count > 0 && ManagerCommands.HistoryIndex > -1)
        {
            buttonUndo.interactable = true;
            buttonUndo.GetComponent<UiToolTip>().SetMessage(ManagerCommands.CommandHistory[ManagerCommands.HistoryIndex].UndoCommandName);
        }
        else
        {
            buttonUndo.interactable = false;
            buttonUndo.GetComponent<UiToolTip>().SetMessage("");
        }

        if (ManagerCommands.CommandHistory.Count > 0 && ManagerCommands.HistoryIndex < (ManagerCommands.CommandHistory.Count - 1))
        {
            buttonRedo.interactable = true;
            buttonRedo.GetComponent<UiToolTip>().SetMessage(ManagerCommands.CommandHistory[ManagerCommands.HistoryIndex + 1].DoCommandName);
        }
        else
        {
            buttonRedo.interactable = false;
            buttonRedo.GetComponent<UiToolTip>().SetMessage("");
        }
    }

    void OnUILayoutsChanged(object obj, System.EventArgs eventArgs)
    {
        UpdateDropdownUILayout();
    }

    void OnDestroy()
    {
        ManagerUI.TransformToolChanged -= OnTransformToolChanged;
        ManagerObjects.ObjectSelectedChanged -= OnOjectSelectedChanged;
        ManagerMixers.MixersListChanged -= OnMixersListChanged;
        ManagerCommands.HistoryIndexChanged -= OnHistoryIndexChanged;
        ManagerUI.UILayoutsChanged -= OnUILayoutsChanged;
    }
}
