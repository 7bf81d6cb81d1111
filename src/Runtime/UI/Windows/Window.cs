/*
 * Ties a UI panel to the layout entry found under WindowName. Initialize must run first: it stores
 * the click and close callbacks, hooks ResizableWindow events when that component exists, shows
 * any fade canvas, then applies stored properties through UpdtateWindow. User moves, resizes and
 * state changes flow back into the current layout's entry, and UpdateTargetDisplay reparents the
 * panel under either a display target when fullscreen or the main editor view otherwise. Close
 * unhooks the events, reports the name through closeCallback and destroys the object.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TalteTix;

public class Window : Manager, IPointerDownHandler
{
    [SerializeField] private TMP_Text textTitle;
    public Transform Content;
    private ResizableWindow resizableWindow;
    public string WindowName { get;  set; }
    /// <summary>
    /// Display index handed to the ResizableWindow when the Resizable type is applied; Initialize
    /// defaults it to 0.
    /// </summary>
    public int FullScreenTargetNumber { get; set; }

    private ClickCallback clickCallback;
    public delegate void ClickCallback(string windowName);

    private CloseCallback closeCallback;
    public delegate void CloseCallback(string windowName);

    public virtual void Initialize(string windowName, ClickCallback clickCallback, CloseCallback closeCallback, int fullScreenTargetNumber = 0)
    {
        FindManagers();
        WindowName = windowName;
        this.clickCallback = clickCallback;
        this.closeCallback = closeCallback;
        FullScreenTargetNumber = fullScreenTargetNumber;
        resizableWindow = GetComponent<ResizableWindow>(); 

        if (resizableWindow != null)
        {
            resizableWindow.Initialize();
            resizableWindow.StartToBeModified += OnStartToBeModified;
            resizableWindow.PositionChanged += OnResizableWindowModified;
            resizableWindow.SizeChanged += OnResizableWindowModified;
            resizableWindow.StateChanged += OnResizableWindowModified;
            resizableWindow.Closed += OnResizableWindowClose;
        }

        var fadeCanvas = GetComponent<UiFadeCanvas>();

        if(fadeCanvas != null)
        {
            fadeCanvas.Initialize();
            fadeCanvas.SetVisibility(true);
        }

        UpdateTargetDisplay();
        UpdtateWindow();
    }

    /// <summary>
    /// Reads the current layout's entry and picks the parent: a fullscreen state moves the panel
    /// under the chosen display target, any other state under the main window's content view when
    /// both exist; with no entry nothing changes.
    /// </summary>
    private void UpdateTargetDisplay()
    {
        DataUILayout.WindowProperties windowProperties = ManagerUI.GetCurrentLayout().GetWindow(WindowName);

        if (windowProperties != null)
        {
            // An out-of-range stored index is reset to 0 in the layout data itself, e.g. index 2
            // with two targets (0 and 1) becomes 0.
            if (windowProperties.FullScreenTargetDisplay >= ManagerUI.DisplayTargets.Count)
            {
                windowProperties.FullScreenTargetDisplay = 0;
            }

            if (windowProperties.State == DataUILayout.WindowProperties.States.Fullscreen)
            {
                transform.SetParent(ManagerUI.DisplayTargets[windowProperties.FullScreenTargetDisplay].Item1.transform);
            }
            else
            {
                if (ManagerUI.MainWindow != null && ManagerUI.MainWindow.ContentEditorView != null)
                {
                    transform.SetParent(ManagerUI.MainWindow.ContentEditorView);
                }
            }
        }
    }
    
    /// <summary>
    /// Uses the layout selected by the application's UILayoutId, reparents first, then shapes the
    /// panel by window type.
    /// </summary>
    public void UpdtateWindow()
    {
        DataUILayout.WindowProperties windowProperties = ManagerUI.GetLayout(ManagerApplication.DataApplication.UILayoutId).GetWindow(WindowName);

        if(windowProperties != null)
        {
            UpdateTargetDisplay();
            var rectTransform = GetComponent<RectTransform>();

            switch (windowProperties.WindowType)
            {
                case DataUILayout.WindowProperties.WindowTypes.Hidden:
                case DataUILayout.WindowProperties.WindowTypes.Main:

                    // Hidden and Main stretch over the whole parent with zero offsets.
                    rectTransform.anchorMin = Vector2.zero;
                    rectTransform.anchorMax = Vector2.one;

                    rectTransform.pivot = new Vector2(0.5f, 0.5f);
                    rectTransform.anchoredPosition = Vector3.zero;

                    rectTransform.offsetMin = Vector2.zero;
                    rectTransform.offsetMax = Vector2.zero;

                    break;
                case DataUILayout.WindowProperties.WindowTypes.Box:

                    // Box is centred on the parent at the stored Size.
                    rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
                    rectTransform.anchorMax = new Vector2(0.5f, 0.5f);

                    rectTransform.pivot = new Vector2(0.5f, 0.5f);
                    rectTransform.anchoredPosition = Vector3.zero;
                    rectTransform.sizeDelta = windowProperties.Size;

                    break;
                case DataUILayout.WindowProperties.WindowTypes.Resizable:

                    // Resizable relies on the ResizableWindow component found in Initialize and
                    // hands it title, position, size, state and display number.
                    resizableWindow.SetTitle(windowProperties.Title);
                    resizableWindow.SetPositionWithoutNotify(windowProperties.Position);
                    resizableWindow.SetSizeWithoutNotify(windowProperties.Size);
                    resizableWindow.SetStateWithoutNotify(windowProperties.State);
                    resizableWindow.SetFullScreenTargetDisplayNumber(FullScreenTargetNumber);
                    resizableWindow.UpdateWindow();

                    break;
            }

            // SetParent keeps world scale by default, so the local scale is reset to one after
            // reparenting.
            rectTransform.localScale = Vector3.one;
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }
    }

    public void SetTitle(string value)
    {
        textTitle.SetText(value);
    }

    public void SetTitleFormat(string styleName)
    {
        textTitle.textStyle = textTitle.styleSheet.GetStyle(styleName);
    }

    public void ExitFullScreen()
    {
        // Leaving fullscreen stores Minimized as the state, then reparents back to the editor
        // view.
        DataUILayout.WindowProperties windowProperties = ManagerUI.GetCurrentLayout().GetWindow(WindowName);

        if (windowProperties != null)
        {
            windowProperties.State = DataUILayout.WindowProperties.States.Minimized;

            resizableWindow?.ExitFullScreen();
            UpdateTargetDisplay();
        }
    }

    public void RebuildContentLayout()
    {
        foreach (var rectTransform in GetComponentsInChildren<RectTransform>())
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        LayoutRebuilder.ForceRebuildLayoutImmediate(GetComponent<RectTransform>());
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Any press on the panel, like the start of a move or resize below, reports the window
        // name to the owner.
        clickCallback?.Invoke(WindowName);
    }

    private void OnStartToBeModified(object obj, EventArgs args)
    {
        clickCallback?.Invoke(WindowName);
    }

    /// <summary>
    /// Copies the ResizableWindow's state, position and size into the current layout, then
    /// reparents so a switch into or out of fullscreen moves the panel.
    /// </summary>
    private void OnResizableWindowModified(object obj, EventArgs args)
    {
        var windowProperties = ManagerUI.GetCurrentLayout().GetWindow(WindowName);

        windowProperties.State = resizableWindow.State;
        windowProperties.Position = resizableWindow.Position;
        windowProperties.Size = resizableWindow.Size;

        UpdateTargetDisplay();
    }

    private void OnResizableWindowClose(object obj, EventArgs args)
    {
        // The entry is marked closed before Close so the layout records it.
        ManagerUI.GetCurrentLayout().GetWindow(WindowName).IsOpen = false;
        Close();
    }

    public virtual void Close()
    {
        // Handlers are removed before destruction so the ResizableWindow's events keep no
        // references to this window.
        if(resizableWindow != null)
        {
            resizableWindow.StartToBeModified -= OnStartToBeModified;
            resizableWindow.PositionChanged -= OnResizableWindowModified;
            resizableWindow.SizeChanged -= OnResizableWindowModified;
            resizableWindow.StateChanged -= OnResizableWindowModified;
            resizableWindow.Closed -= OnResizableWindowClose;
        }

        // closeCallback is called without a null check, so Initialize must have received one.
        closeCallback(WindowName);
        Destroy(gameObject);
    }
}
