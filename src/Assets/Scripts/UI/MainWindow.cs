/*
 * Main window that owns the menu bar, the status bar and the editor view as its parts. Initialize
 * runs the base window setup first. It then exposes the serialized references through read-only
 * properties and initializes each part with callbacks of its own. A click on a part is reported
 * under this window's name. The status display is taken from the status bar only after the bar has
 * been initialized.
 */
using UnityEngine;

public class MainWindow : Window
{
    [SerializeField] private MenuBar menuBar;
    [SerializeField] private StatusBar statusBar;
    [SerializeField] private InfoBar infoBar;
    [SerializeField] private EditorView editorView;
    [SerializeField] private Transform contentEditorView;

    public StatusDisplay StatusDisplay { get; private set; }
    public EditorView EditorView { get; private set; }
    public InfoBar InfoBar { get; private set; }
    public Transform ContentEditorView { get; private set; }

    public override void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, closeCallback, fullScreenTargetNumber);

        EditorView = editorView;
        InfoBar = infoBar;
        ContentEditorView = contentEditorView;

        // The bars and the editor view are parts of this window: a click on them is a click on the main window
        ClickCallback partClickCallback = partName => clickCallback?.Invoke(WindowName);
        // A part's close callback does nothing, so a bar or the editor view has no close of its
        // own to pass on.
        CloseCallback partCloseCallback = partName => { };

        menuBar.Initialize("MenuBar", partClickCallback, partCloseCallback, fullScreenTargetNumber);
        statusBar.Initialize("StatusBar", partClickCallback, partCloseCallback, fullScreenTargetNumber);
        editorView.Initialize("EditorView", partClickCallback, partCloseCallback, fullScreenTargetNumber);

        StatusDisplay = statusBar.StatusDisplay;
    }

    /// <summary>
    /// Refreshes the menu bar's output window buttons, for callers that hold only this window.
    /// </summary>
    public void UpdateMenuBar()
    {
        menuBar.UpdateOutputWindowButtons();
    }
}
