/*
 * Runs the application's UI: it loads and saves named window layouts in an XML file, builds one
 * canvas and camera per connected display, and opens, closes, stacks and focuses windows.
 * Initialize must run first. It loads the layouts before LoadUI because LoadUI reads the current
 * layout's MainWindow entry, and it creates the window list before any window is opened. Each
 * window's layout entry keeps an IsOpen flag, which RestoreWindows uses to reopen windows after a
 * layout change. Output windows follow the mixers, with one layout entry per mixer, and the
 * transform tool is kept in line with what the selected object allows.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.HighDefinition;
using TMPro;
using TalteTix;

public class ManagerUI : Manager
{

    /// <summary>
    /// Index 0 holds the default layout that Reset copies from. Entries from index 1 on are the
    /// user layouts that GetUserLayoutNames lists.
    /// </summary>
    public List<TalteTix.DataUILayout> DataUILayouts { get; set; }
    public event EventHandler UILayoutsChanged;

    /// <summary>
    /// Stays null until Initialize copies the serialized applicationPlayerInput into it.
    /// </summary>
    public PlayerInput ApplicationPlayerInput { get; private set; }

    [SerializeField]
    PlayerInput applicationPlayerInput;

    /// <summary>
    /// Entry i holds the canvas and camera whose targetDisplay is i. LoadUI fills it.
    /// </summary>
    public List<(Canvas, Camera)> DisplayTargets { get; set; }

    public MainWindow MainWindow { get; private set; }
    public ProgressionBox ProgressionBox { get; set; }

    public Window MouseOverWindow { get; set; }

    public Window FocusedWindow { get; set; }

    public Camera EditorCamera { get; private set; }

    [SerializeField]
    private Camera editorCamera;

    public bool fullscreen = false;

    /// <summary>
    /// The setter raises SourcesWindowTabSelectedChanged on every assignment, even when the value
    /// does not change.
    /// </summary>
    public int SourcesWindowTabSelected
    {
        get { return sourcesWindowTabSelected; }
        set { sourcesWindowTabSelected = value; SourcesWindowTabSelectedChanged?.Invoke(this, null); }
    }
    int sourcesWindowTabSelected;
    public event EventHandler SourcesWindowTabSelectedChanged;

    public enum TransformTools
    {
        Move,
        Rotate,
        Scale,
        None
    }
    /// <summary>
    /// The setter raises TransformToolChanged on every assignment and passes the new tool as the
    /// sender instead of this manager.
    /// </summary>
    public TransformTools TransformTool
    {
        get { return transformTool; }
        set { transformTool = value; TransformToolChanged?.Invoke(transformTool, null); }
    }
    TransformTools transformTool;
    public event EventHandler TransformToolChanged;
    public bool TransformModeLocal { get; set; }

    string dataUILayoutsFilePath;

    /// <summary>
    /// Windows stacked from back to front. Their position decides each canvas sortingOrder, and
    /// windows of the Hidden layout type are never added here.
    /// </summary>
    List<Window> windows;

    public TMP_InputField InputFieldSelected { get; set; }

    #region Initialization

    /// <summary>
    /// The order matters here: layouts must exist before LoadUI reads them, and windows must exist
    /// before OpenWindow searches it.
    /// </summary>
    public override void Initialize()
    {
        DataUILayouts = new List<TalteTix.DataUILayout>();

        ApplicationPlayerInput = applicationPlayerInput;

        FindManagers();

        EditorCamera = editorCamera;

        DisplayTargets = new List<(Canvas, Camera)>();

        dataUILayoutsFilePath = System.IO.Path.Combine(ManagerApplication.CommonFilePath, "UILayouts.xml");

        LoadUILayouts();

        windows = new List<Window>();

        LoadUI();

        ManagerObjects.ObjectSelectedChanged += OnOjectSelectedChanged;

        Initialized = true;
    }

    /// <summary>
    /// Starts at 1 because Unity keeps the primary display (index 0) active by default, and only
    /// the extra displays need Activate.
    /// </summary>
    private void ActivateDisplays()
    {
        if (Display.displays.Length > 1)
        {
            for (int i = 1; i < Display.displays.Length; i++)
            {
                Display.displays[i].Activate();
            }
        }
    }

    private void LoadUI()
    {
        // Destroy canvas and cameras for each display
        if (DisplayTargets.Count > 0)
        {
            for (int i = 0; i < DisplayTargets.Count; i++)
            {
                Destroy(DisplayTargets[i].Item1.gameObject);

                // The editor camera is shared with the main scene view, so it is only taken back,
                // never destroyed.
                if (DisplayTargets[i].Item2 != editorCamera)
                    Destroy(DisplayTargets[i].Item2.gameObject);
            }
        }

        // Create a canvas and camera for each display
        int displayCount = Display.displays.Length;

        // A layout saved with more displays may point past the displays now attached. For example,
        // target 2 with only 2 displays fails 2 < 2, so it falls back to display 0.
        var mainWindowLayout = GetCurrentLayout().GetWindow("MainWindow");
        if (mainWindowLayout.FullScreenTargetDisplay >= displayCount)
            mainWindowLayout.FullScreenTargetDisplay = 0;

        for (int i = 0; i < displayCount; i++)
        {
            var displayCanvas = Instantiate(Resources.Load("UI/Common/DisplayCanvas") as GameObject, transform) as GameObject;

            displayCanvas.GetComponent<DisplayCanvas>().Initialize();

            Canvas canvas = displayCanvas.GetComponent<Canvas>();
            canvas.name = "Display canvas " + i;

            var text = canvas.GetComponentInChildren<TMP_Text>();
            if (text != null)
                text.SetText("DISPLAY " + (i+1) + "\n" + Display.displays[i].renderingWidth + " x " + Display.displays[i].renderingHeight);

            canvas.targetDisplay = i;

            Camera camera;

            // if window options fullscreen target display is equal to display index
            if (i == mainWindowLayout.FullScreenTargetDisplay)
            {
                // The display chosen for the main window's fullscreen shows the editor camera, not
                // a blank UI camera.
                camera = EditorCamera;
            }
            else
            {
                camera = new GameObject("UI camera " + i).AddComponent<Camera>();

                // A culling mask of 0 renders no scene layers and an event mask of 0 sends no
                // mouse events, so this camera only clears to black behind the canvas.
                camera.cullingMask = 0;
                camera.eventMask = 0;

                HDAdditionalCameraData hdCamData = camera.gameObject.AddComponent<HDAdditionalCameraData>();
                hdCamData.volumeLayerMask = 0;
                hdCamData.clearColorMode = HDAdditionalCameraData.ClearColorMode.Color;
                hdCamData.backgroundColorHDR = Color.black;

                camera.transform.SetParent(canvas.transform);
                camera.transform.position = Vector3.zero;
                camera.transform.rotation = Quaternion.identity;
                camera.transform.localScale = Vector3.one;
            }

            camera.targetDisplay = i;

            DisplayTargets.Add((canvas, camera));
        }

        // A main window from an earlier LoadUI is closed before the new one is opened.
        if (this.MainWindow != null)
            this.MainWindow.Close();

        MainWindow = OpenWindow("MainWindow").GetComponent<MainWindow>();

        UpdateWindowsCanvasOrder();

        StartCoroutine(WaitManagerMixersIsLoaded());

        ManagerMixers.MixersListChanged += OnMixersListChanged;
    }

    /// <summary>
    /// Output window entries depend on the mixer count, so the layout update waits until the mixers
    /// manager reports it is initialized.
    /// </summary>
    IEnumerator WaitManagerMixersIsLoaded()
    {
        yield return new WaitUntil(() => { return ManagerMixers.Initialized; });

        UpdateWidowsList();
    }

    void OnMixersListChanged(object obj, EventArgs eventArgs)
    {
        UpdateWidowsList();
    }

    #endregion

    #region Windows & dialogs

    /// <summary>
    /// Returns the existing window if it is already in the list. Otherwise it builds one from a
    /// Resources prefab, but only when the current layout has an entry for that name. It returns
    /// null when no window can be produced.
    /// </summary>
    public Window OpenWindow(string windowName)
    {
        var window = GetWindow(windowName);

        var currentLayout = GetCurrentLayout();

        // The lookup uses the full name, such as "OutputWindow3", so each output view keeps its
        // own layout entry even though they share one prefab.
        var windowLayout = currentLayout.GetWindow(windowName);

        if (window == null)
        {
            int windowOutputViewLayoutIndex = 0;
            if (windowName.IndexOf("OutputWindow") == 0)
            {
                // "OutputWindow" is 12 characters long, so the rest is a 1-based number. For
                // example, "OutputWindow3" parses to 3 and gives index 2, which must be a valid
                // mixer index or no window is opened.
                windowOutputViewLayoutIndex = int.Parse(windowName.Substring(12, windowName.Length - 12)) - 1;

                if (windowOutputViewLayoutIndex > ManagerMixers.Mixers.Count - 1)
                    return null;

                windowName = windowName.Substring(0, 12);
            }

            // The prefab path is "UI/<language>/<name>/<name>", so each language has its own
            // window prefabs.
            var windowResource = "UI/" + ManagerApplication.DataApplication.GetLanguage() + "/" + windowName + "/" + windowName;

            if (windowLayout != null)
            {
                window = (Instantiate(Resources.Load(windowResource), transform) as GameObject).GetComponent<Window>();

                if (window != null)
                {
                    window.Initialize(windowLayout.Name, clickedWindowName =>
                    {
                        BringWindowToFront(clickedWindowName);

                        FocusedWindow = GetWindow(clickedWindowName);
                    },

                    closedWindowName =>
                    {
                        var closedWindow = GetWindow(closedWindowName);
                        if (closedWindow != null)
                            currentLayout.GetWindow(closedWindow.WindowName).IsOpen = false;

                        windows.Remove(closedWindow);

                        if (FocusedWindow == GetWindow(closedWindowName))
                            FocusedWindow = null;
                    }, 
                    
                    DisplayTargets.Count);

                    if (windowName == "OutputWindow")
                        window.GetComponent<OutputWindow>().InitializeOutputView(windowOutputViewLayoutIndex);

                    windowLayout.IsOpen = true;

                    // Hidden windows stay out of the stack, so GetWindow cannot find them and they
                    // get no stacking order.
                    if (windowLayout.WindowType != TalteTix.DataUILayout.WindowProperties.WindowTypes.Hidden)
                        windows.Add(window);
                }
                else
                {
                    ModalBox("UI", "Error while loading window", true);
                }
            }
        }

        if (window != null)
        {
            BringWindowToFront(window.WindowName);

            FocusedWindow = window;
        }

        return window;
    }

    public void CloseWindow(string windowName)
    {
        var window = GetWindow(windowName);

        if (window != null)
        {
            window.Close();
        }
    }

    public void CloseWindows()
    {
        // This loop ends only if each Close removes the window from the list, which the closed
        // callback set in OpenWindow does.
        while (windows.Count > 0)
        {
            windows[0].Close();
        }
    }

    public void CloseWindowsWithoudNotify()
    {
        while (windows.Count > 0)
        {
            var windowLayout = GetCurrentLayout().GetWindow(windows[0].WindowName);
            // Closing clears IsOpen through the callback. Putting the saved value back keeps the
            // layout's record of open windows, so RestoreWindows can reopen them later.
            bool isOpen = windowLayout.IsOpen;
            CloseWindow(windows[0].WindowName);
            windowLayout.IsOpen = isOpen;
        }
    }

    public void RestoreWindows()
    {
        UpdateWidowsList();

        MainWindow.UpdateMenuBar();

        // Only windows of the Resizable type are reopened, and OpenWindow returns the existing
        // instance for any that are still in the stack.
        foreach (var window in GetCurrentLayout().Windows)
        {
            if (window.WindowType == TalteTix.DataUILayout.WindowProperties.WindowTypes.Resizable)
                if (window.IsOpen)
                    OpenWindow(window.Name);
        }

        UpdateWindowsCanvasOrder();
    }

    public void ModalBox(string title, string message, bool error = true)
    {
        var modalBox = (Instantiate(Resources.Load("UI/Common/ModalBox"), transform) as GameObject).GetComponent<ModalBox>();

        modalBox.DisplayMessage(title, message, error);

        Debug.Log(title + " - " + message);
    }

    public void OpenProgressionBox(string title, List<string> steps)
    {
        var layout = GetCurrentLayout().GetWindow("ProgressionBox");

        // The progress box is placed on the same display as the main window's fullscreen target.
        var mainWindowLayout = ManagerUI.GetCurrentLayout().GetWindow("MainWindow");
        layout.FullScreenTargetDisplay = mainWindowLayout.FullScreenTargetDisplay;

        ProgressionBox = OpenWindow(layout.Name).GetComponent<ProgressionBox>();

        var window = ProgressionBox.GetComponent<Window>();
        window.SetTitle(title);
        // Order 100 lifts it above the 1..n orders that UpdateWindowsCanvasOrder gives out. A
        // later reorder resets it if the box is in the stack.
        window.GetComponent<Canvas>().sortingOrder = 100;

        ProgressionBox.SetSteps(steps);
    }

    #endregion

    #region Window focus

    public Window GetWindow(string windowName)
    {
        return windows.Find(window => window.WindowName == windowName);
    }

    /// <summary>
    /// Moves the window to the end of the stack so it gets the highest order. For example, [A,B,C]
    /// with A brought forward becomes [B,C,A] with orders 1, 2 and 3. MainWindow is never moved.
    /// </summary>
    public void BringWindowToFront(string windowName)
    {
        if (windowName != "MainWindow")
        {
            var window = GetWindow(windowName);

            if (window == null)
                return;

            windows.Remove(window);

            windows.Add(window);

            UpdateWindowsCanvasOrder();
        }
    }

    private void UpdateWindowsCanvasOrder()
    {
        foreach (Window window in windows)
        {
            window.GetComponent<Canvas>().sortingOrder = windows.IndexOf(window) + 1;
        }
    }

    /// <summary>
    /// Adds a missing "OutputWindow&lt;n&gt;" entry for each mixer n (1-based) and saves after each
    /// one it adds. Entries left over from removed mixers are kept.
    /// </summary>
    public void UpdateWidowsList()
    {
        for (int i = 0; i < ManagerMixers.Mixers.Count; i++)
        {
            int layoutIndex = i + 1;
            string windowName = "OutputWindow" + layoutIndex;

            if (GetCurrentLayout().GetWindow(windowName) == null)
            {
                GetCurrentLayout().AddOutputWindow(layoutIndex);

                SaveUILayouts();
            }
        }
    }

    public void ExitFullScreen()
    {
        FocusedWindow?.ExitFullScreen();
    }

    #endregion

    #region UI Layout

    /// <summary>
    /// If reading the file fails, or the file does not exist, AddLayout creates a default layout
    /// plus a first user layout so that GetCurrentLayout is not left without a match.
    /// </summary>
    private void LoadUILayouts()
    {
        if (System.IO.File.Exists(dataUILayoutsFilePath))
        {
            try
            {
                ManagerUI.DataUILayouts = TalteTix.XmlFileOperation.Deserialize<List<TalteTix.DataUILayout>>(dataUILayoutsFilePath);
            }
            catch (Exception e)
            {
                ManagerApplication.Log(e.Message);
                ManagerUI.ModalBox("Failed to load UI layouts", e.Message, true);
                AddLayout();
            }

            ManagerApplication.UpdateData(ManagerUI.DataUILayouts);
        }
        else
        {
            AddLayout();
        }
    }

    // Serialize UI layouts
    public void SaveUILayouts()
    {
        try
        {
            TalteTix.XmlFileOperation.Serialize(DataUILayouts, dataUILayoutsFilePath);
        }
        catch (Exception e)
        {
            ManagerApplication.Log(e.Message);
            ManagerUI.ModalBox("Failed to save layouts", e.Message, true);
        }
    }

    // Get current UI Layout
    public TalteTix.DataUILayout GetCurrentLayout()
    {
        return GetLayout(ManagerApplication.DataApplication.UILayoutId);
    }

    // Select new UI layout
    public void LoadLayout(int layoutIndex)
    {
        // Save current layout
        SaveUILayouts();

        // Close windows
        CloseWindowsWithoudNotify();

        // Select UI
        if (layoutIndex < DataUILayouts.Count)
        {
            ManagerApplication.DataApplication.UILayoutId = DataUILayouts[layoutIndex].Id;
        }
        // Reset UI
        else if (layoutIndex == DataUILayouts.Count)
        {
            foreach (var window in GetCurrentLayout().Windows)
            {
                // Reset copies the settings of each window from the default layout at index 0,
                // matched by name. Windows with no match there keep their settings.
                var defaultWindowProperties = DataUILayouts[0].GetWindow(window.Name);

                if (defaultWindowProperties != null)
                {
                    window.Position = defaultWindowProperties.Position;
                    window.Size = defaultWindowProperties.Size;
                    window.State = defaultWindowProperties.State;
                    window.IsOpen = defaultWindowProperties.IsOpen;
                    window.FullScreenTargetDisplay = 0;
                }
            }

            UpdateWidowsList();
        }
        // Delete UI
        else if (layoutIndex == DataUILayouts.Count + 1)
        {
            // Deletion requires more than two layouts, so the default and at least one user layout
            // remain. The current layout then becomes index 1, and the user layouts are renumbered
            // "Layout 1", "Layout 2" and so on.
            if (DataUILayouts.Count > 2)
            {
                DataUILayouts.Remove(GetCurrentLayout());

                ManagerApplication.DataApplication.UILayoutId = DataUILayouts[1].Id;

                // Rename user layouts
                for (int i = 1; i < DataUILayouts.Count; i++)
                {
                    DataUILayouts[i].GetSettingName().Value = "Layout " + i;
                }
            }
        }
        // New UI
        else
        {
            AddLayout();
        }

        UILayoutsChanged?.Invoke(this, null);

        ManagerApplication.SaveSettings();

        RestoreWindows();
    }

    public TalteTix.DataUILayout GetLayout(Guid dataLayoutId)
    {
        return DataUILayouts.Find(layout => layout.Id == dataLayoutId);
    }

    /// <summary>
    /// When no current layout exists, a base layout is created first and becomes entry 0. The new
    /// layout then copies each window's settings, by name, from whichever layout is current. It is
    /// named from the count before it is added, so on first run it becomes "Layout 1" at index 1
    /// and is made current.
    /// </summary>
    public void AddLayout()
    {
        if (GetCurrentLayout() == null)
        {
            TalteTix.DataUILayout dataUILayout = new TalteTix.DataUILayout();
            dataUILayout.Initialize();
            DataUILayouts.Add(dataUILayout);
            ManagerApplication.DataApplication.UILayoutId = dataUILayout.Id;
        }

        TalteTix.DataUILayout newLayout = new TalteTix.DataUILayout();
        newLayout.Initialize();

        for (int i = 0; i < newLayout.Windows.Count; i++)
        {
            newLayout.Windows[i] = new TalteTix.DataUILayout.WindowProperties(GetCurrentLayout().GetWindow(newLayout.Windows[i].Name));
        }

        newLayout.GetSettingName().Value = "Layout " + DataUILayouts.Count;
        DataUILayouts.Add(newLayout);

        SaveUILayouts();

        ManagerApplication.DataApplication.UILayoutId = newLayout.Id;
        ManagerApplication.SaveSettings();

        UILayoutsChanged?.Invoke(this, null);
    }

    public List<string> GetUserLayoutNames()
    {
        List<string> dataUILayoutNames = new List<string>();

        // Index 0 is the default layout and is left out of the user-facing list.
        for (int i = 1; i < DataUILayouts.Count; i++)
        {
            dataUILayoutNames.Add(DataUILayouts[i].GetName());
        }

        return dataUILayoutNames;
    }

    public int GetLayoutIndex(Guid layoutId)
    {
        // Returns -1 when no layout has this id.
        return DataUILayouts.FindIndex(layout => layout.Id == layoutId);
    }

    #endregion

    #region Tool Manager

    /// <summary>
    /// Keeps the tool usable for the new selection. A tool the object does not allow falls back to
    /// Move, and an object that cannot be moved forces None. An empty selection leaves the tool as
    /// it is. It compares the field but assigns the property, so each change still raises
    /// TransformToolChanged.
    /// </summary>
    void OnOjectSelectedChanged(object obj, EventArgs args)
    {
        var dataObject = ManagerObjects.GetDataObjectSelected();

        if (dataObject != null)
        {
            if (dataObject.IsMovable)
            {
                if (!dataObject.IsScalable)
                {
                    if (transformTool == TransformTools.Scale)
                        TransformTool = TransformTools.Move;
                }

                if (!dataObject.IsOrientable)
                {
                    if (transformTool == TransformTools.Rotate)
                        TransformTool = TransformTools.Move;
                }

                if (transformTool == TransformTools.None)
                    TransformTool = TransformTools.Move;
            }
            else
            {
                TransformTool = TransformTools.None;
            }
        }
    }


    #endregion

    private void OnDestroy()
    {
        // Saves the layouts one last time so that window positions and open states are kept when
        // this manager is destroyed.
        SaveUILayouts();

        if (ManagerObjects != null)
            ManagerObjects.ObjectSelectedChanged -= OnOjectSelectedChanged;
    }
}
