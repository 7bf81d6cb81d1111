/*
 * Implements a movable, resizable window for Unity UI that switches among floating, collapsed,
 * maximized, full-screen, edge-docked and corner-pinned layouts. Initialize must run first: it
 * caches the RectTransform and root canvas, wires the title-bar buttons and the five DraggableUI
 * handles, and applies the starting layout. Dragging the background moves the window, or docks it
 * when the pointer comes within 50 pixels of a display edge. Dragging a border resizes it. Each
 * state change passes through UpdateState, which picks the layout method and the buttons to show.
 * Committed position, size, state and display choice go out through change events.
 */
using System;
using System.Collections.Generic;
using static TalteTix.DataUILayout;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.InputSystem.UI;
using UnityEngine.EventSystems;

public class ResizableWindow : MonoBehaviour
{
    /// <summary>
    /// Smallest floating size a border drag can reach. It is also the size a window falls back to
    /// when it leaves a docked or other state, and its width/height gives the aspect ratio for
    /// keepRatio.
    /// </summary>
    [SerializeField]
    private Vector2 sizeMin = new Vector2(100f, 100f);
    [SerializeField]
    private float reducedWidth = 240f;
    [SerializeField]
    private bool keepRatio = false;
    [SerializeField]
    private bool reduceEnable = false;
    /// <summary>
    /// Window chrome that FullScreen hides and every other layout shows again.
    /// </summary>
    [SerializeField]
    private Transform windowElements;
    [SerializeField]
    private TMP_Text textTitle;
    /// <summary>
    /// Its height, plus the heights of the top and bottom border handles, gives reducedHeight.
    /// </summary>
    [SerializeField]
    private RectTransform contentTitle;
    [SerializeField]
    private Button buttonReduce;
    [SerializeField]
    private Button buttonMinimize;
    [SerializeField]
    private Button buttonMaximize;
    [SerializeField]
    private Button buttonFullScreen;
    [SerializeField]
    private Button buttonClose;
    /// <summary>
    /// When false, SetFullScreenTargetDisplayNumber creates no display toggles.
    /// </summary>
    [SerializeField]
    private bool displayTargetEnable;
    [SerializeField]
    private Transform contentFullScreenTargetDisplayToggles;
    [SerializeField]
    private DraggableUI draggableUIBackground;
    [SerializeField]
    private DraggableUI draggableUILeftBorder;
    [SerializeField]
    private DraggableUI draggableUIRightBorder;
    [SerializeField]
    private DraggableUI draggableUITopBorder;
    [SerializeField]
    private DraggableUI draggableUIBottomBorder;
    /// <summary>
    /// Holds the window body. SetContentParent moves it under contentNormal or contentFullScreen,
    /// depending on the layout.
    /// </summary>
    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private RectTransform contentNormal;
    [SerializeField]
    private RectTransform contentFullScreen;

    private RectTransform rectTransform;
    private Canvas rootCanvas;
    /// <summary>
    /// Height of the collapsed window (title bar plus both horizontal borders), computed once in
    /// Initialize.
    /// </summary>
    private float reducedHeight;

    /// <summary>
    /// Snapshot of the transform taken when a drag starts. Move and resize deltas are applied to
    /// it, not to the current values, so the change does not add up from frame to frame.
    /// </summary>
    private Vector3 startPosition;
    private Vector2 startSize;
    /// <summary>
    /// Thickness of a docked window, measured across the docked edge. Dock methods add 10 to it.
    /// </summary>
    private Vector2 dockingSize;

    /// <summary>
    /// Width/height of sizeMin. Falls back to 1 if either component is not positive, which keeps
    /// the division defined.
    /// </summary>
    private float ratio;

    private ToggleGroup fullScreenTargetDisplayToggleGroup;
    private List<Toggle> fullScreenTargetDisplayToggles;

    private int fullScreenTargetDisplay;
    /// <summary>
    /// Raised by every set, even when the value does not change. The same holds for the other three
    /// notifying properties below.
    /// </summary>
    public event EventHandler FullScreenTargetDisplayChanged;
    public int FullScreenTargetDisplay
    {
        get
        {
            return fullScreenTargetDisplay;
        }
        set
        {
            fullScreenTargetDisplay = value;
            FullScreenTargetDisplayChanged?.Invoke(this, null);
        }
    }

    private Vector2 position;
    public event EventHandler PositionChanged;
    public Vector2 Position
    {
        get
        {
            return position;
        }
        set
        {
            position = value;
            PositionChanged?.Invoke(this, null);
        }
    }

    private Vector2 size;
    public event EventHandler SizeChanged;
    public Vector2 Size
    {
        get
        {
            return size;
        }
        set
        {
            size = value;
            SizeChanged?.Invoke(this, null);
        }
    }

    /// <summary>
    /// Layout currently applied to the transform. During a background drag it can differ from
    /// State, which only catches up in OnEndDragBackground. UpdatePositionAndSize switches on this
    /// value rather than on State.
    /// </summary>
    private WindowProperties.States dragingState;
    private WindowProperties.States previousState;
    private WindowProperties.States state;
    public event EventHandler StateChanged;
    public WindowProperties.States State
    {
        get
        {
            return state;
        }
        set
        {
            state = value;
            StateChanged?.Invoke(this, null);
        }
    }

    /// <summary>
    /// Raised when a move or resize drag begins.
    /// </summary>
    public event EventHandler StartToBeModified;

    public event EventHandler Closed;

    public void Initialize()
    {
        // Switch-off is allowed so the group can start with no display selected.
        fullScreenTargetDisplayToggleGroup = gameObject.AddComponent<ToggleGroup>();
        fullScreenTargetDisplayToggleGroup.allowSwitchOff = true;
        fullScreenTargetDisplayToggleGroup.SetAllTogglesOff();

        fullScreenTargetDisplayToggles = new List<Toggle>();

        rectTransform = GetComponent<RectTransform>();

        Canvas canvas = GetComponentInParent<Canvas>();
        rootCanvas = canvas.rootCanvas;

        // Example: sizeMin (200, 100) gives ratio 2, so a kept-ratio height of 150 becomes a width
        // of 300.
        if (sizeMin.x > 0 && sizeMin.y > 0)
        {
            ratio = sizeMin.x / sizeMin.y;
        }
        else
        {
            ratio = 1;
        }

        textTitle.SetText("");

        buttonReduce.onClick.AddListener(() =>
        {
            State = WindowProperties.States.Reduced;
            previousState = State;
            UpdateState();
        });
        buttonMinimize.onClick.AddListener(() =>
        {
            State = WindowProperties.States.Minimized;
            previousState = State;
            UpdateState();
        });
        buttonMaximize.onClick.AddListener(() =>
        {
            State = WindowProperties.States.Maximized;
            previousState = State;
            UpdateState();
        });
        // Unlike the other buttons, this one records the state before the switch, not the new
        // state.
        buttonFullScreen.onClick.AddListener(() =>
        {
            previousState = State;
            State = WindowProperties.States.Fullscreen;
            UpdateState();
        });
        buttonClose.onClick.AddListener(() =>
        {
            Close();
        });

        // The background handle moves and docks the window. The four border handles share a begin
        // handler but each has its own drag handler. All four border handles commit the final size
        // on release.
        draggableUIBackground.BeginDrag += OnBeginDragBackground;
        draggableUIBackground.Dragging += OnDragBackground;
        draggableUIBackground.EndDrag += OnEndDragBackground;

        draggableUITopBorder.BeginDrag += OnBeginResize;
        draggableUIBottomBorder.BeginDrag += OnBeginResize;
        draggableUILeftBorder.BeginDrag += OnBeginResize;
        draggableUIRightBorder.BeginDrag += OnBeginResize;

        draggableUITopBorder.Dragging += OnDragTopBorder;
        draggableUIBottomBorder.Dragging += OnDragBottomBorder;
        draggableUILeftBorder.Dragging += OnDragLeftBorder;
        draggableUIRightBorder.Dragging += OnDragRightBorder;

        draggableUITopBorder.EndDrag += OnSizeModified;
        draggableUIBottomBorder.EndDrag += OnSizeModified;
        draggableUILeftBorder.EndDrag += OnSizeModified;
        draggableUIRightBorder.EndDrag += OnSizeModified;

        // Example: a 30-unit title with 5-unit top and bottom borders gives a collapsed height of
        // 40.
        reducedHeight = contentTitle.sizeDelta.y + draggableUITopBorder.GetComponent<RectTransform>().sizeDelta.y + draggableUIBottomBorder.GetComponent<RectTransform>().sizeDelta.y;

        previousState = WindowProperties.States.Minimized;
        dragingState = WindowProperties.States.Minimized;

        // Writes the field directly, so SizeChanged does not fire during setup.
        size = sizeMin;

        UpdateState();
    }

    /// <summary>
    /// Pulls a docked or otherwise non-floating window back to sizeMin as it is grabbed. The pivot
    /// is bottom-left after Minimize, so the window is lowered by its scaled height, which puts its
    /// top edge at the pointer.
    /// </summary>
    public void OnBeginDragBackground(object obj, EventArgs args)
    {
        if (dragingState != WindowProperties.States.Minimized)
        {
            size = sizeMin;
            Minimize();
            rectTransform.position = new Vector2(draggableUIBackground.Position.x, draggableUIBackground.Position.y - size.y * rootCanvas.scaleFactor);
            dragingState = WindowProperties.States.Minimized;
        }
        startSize = rectTransform.sizeDelta;
        startPosition = rectTransform.position;

        StartToBeModified?.Invoke(this, null);
    }

    /// <summary>
    /// The drag point is compared against a 50-pixel margin of the rendering display. Inside the
    /// margin the window moves freely. In one of the four edge bands it docks to that edge. In a
    /// corner square, no branch matches and nothing changes. Example, on a 1920x1080 display: (30,
    /// 500) docks left, (960, 1060) docks top, (30, 30) does nothing.
    /// </summary>
    void OnDragBackground(object obj, EventArgs args)
    {
        // Inside
        if (draggableUIBackground.Position.x > 50 && draggableUIBackground.Position.x < rootCanvas.renderingDisplaySize.x - 50 &&
            draggableUIBackground.Position.y > 50 && draggableUIBackground.Position.y < rootCanvas.renderingDisplaySize.y - 50)
        {
            // Coming back from a dock during the same drag restores floating layout at the stored
            // size.
            if (dragingState != WindowProperties.States.Minimized)
            {
                rectTransform.sizeDelta = size;
                Minimize();
                dragingState = WindowProperties.States.Minimized;
            }

            // Offset from the snapshot taken at drag start, not from the previous frame.
            position = startPosition + new Vector3(draggableUIBackground.DeltaStartPosition.x, draggableUIBackground.DeltaStartPosition.y, 0);

            UpdatePositionAndSize();
        }
        // Dockings
        if (draggableUIBackground.Position.x < 50 &&
            draggableUIBackground.Position.y > 50 && draggableUIBackground.Position.y < rootCanvas.renderingDisplaySize.y - 50)
        {
            // Docking thickness is reset to the minimum on every dock.
            dockingSize = sizeMin;
            DockLeft();
            dragingState = WindowProperties.States.DockedLeft;
        }
        if (draggableUIBackground.Position.x > rootCanvas.renderingDisplaySize.x - 50 &&
            draggableUIBackground.Position.y > 50 && draggableUIBackground.Position.y < rootCanvas.renderingDisplaySize.y - 50)
        {
            dockingSize = sizeMin;
            DockRight();
            dragingState = WindowProperties.States.DockedRight;
        }
        if (draggableUIBackground.Position.x > 50 && draggableUIBackground.Position.x < rootCanvas.renderingDisplaySize.x - 50 &&
            draggableUIBackground.Position.y < 50)
        {
            dockingSize = sizeMin;
            DockBottom();
            dragingState = WindowProperties.States.DockedBottom;
        }
        if (draggableUIBackground.Position.x > 50 && draggableUIBackground.Position.x < rootCanvas.renderingDisplaySize.x - 50 &&
            draggableUIBackground.Position.y > rootCanvas.renderingDisplaySize.y - 50)
        {
            dockingSize = sizeMin;
            DockTop();
            dragingState = WindowProperties.States.DockedTop;
        }
    }

    /// <summary>
    /// Publishes the final transform position, then commits the dragged layout as State. The size
    /// is reset to sizeMin only when the state actually changes.
    /// </summary>
    void OnEndDragBackground(object obj, EventArgs args)
    {
        Position = rectTransform.position;

        if (state != dragingState)
        {
            size = sizeMin;
            State = dragingState;
        }
        previousState = State;
    }

    public void OnBeginResize(object obj, EventArgs args)
    {
        startSize = rectTransform.sizeDelta;
        startPosition = rectTransform.position;

        StartToBeModified?.Invoke(this, null);
    }

    /// <summary>
    /// Each border handler rebuilds its size from startSize plus the handle delta, converted to
    /// canvas units by the scale factor. If the result falls below sizeMin on the dragged axis, the
    /// frame is ignored, so the window stays at the last accepted size.
    /// </summary>
    void OnDragTopBorder(object obj, EventArgs args)
    {
        // The floating pivot is bottom-left, so growing the height moves the top edge and leaves
        // the position alone when the ratio is not kept.
        Vector2 size = startSize + new Vector2(0, draggableUITopBorder.DeltaStartPosition.y) / rootCanvas.scaleFactor;
        if (size.y >= sizeMin.y)
        {
            if (keepRatio)
            {
                size.x = size.y * ratio;
                // Example: ratio 2 and an upward delta of 40 shift the position by (-40, -20),
                // half of each size change.
                position = startPosition + new Vector3(-(draggableUITopBorder.DeltaStartPosition.y*ratio)/2, -draggableUITopBorder.DeltaStartPosition.y/2, 0);
            }

            this.size = size;
            UpdatePositionAndSize();
        }
    }

    void OnDragBottomBorder(object obj, EventArgs args)
    {
        // Example: dragging down by 30 pixels gives a delta of -30 and adds 30/scale to the
        // height. The position moves down 30, so the top edge stays where it was.
        Vector2 size = startSize + new Vector2(0, -draggableUIBottomBorder.DeltaStartPosition.y) / rootCanvas.scaleFactor;

        if (size.y >= sizeMin.y)
        {
            if (keepRatio)
            {
                size.x = size.y * ratio;
                position = startPosition + new Vector3(draggableUIBottomBorder.DeltaStartPosition.y*ratio/2, draggableUIBottomBorder.DeltaStartPosition.y/2, 0);
            }
            else
            {
                position = startPosition + new Vector3(0, draggableUIBottomBorder.DeltaStartPosition.y, 0);
            }

            this.size = size;
            UpdatePositionAndSize();
        }
    }

    void OnDragLeftBorder(object obj, EventArgs args)
    {
        // Dragging left gives a negative delta, which widens the window. The position follows the
        // delta, so the right edge stays put.
        Vector2 size = startSize + new Vector2(-draggableUILeftBorder.DeltaStartPosition.x, 0) / rootCanvas.scaleFactor;

        if (size.x >= sizeMin.x)
        {
            if (keepRatio)
            {
                size.y = size.x / ratio;
                position = startPosition + new Vector3(draggableUILeftBorder.DeltaStartPosition.x / 2, draggableUILeftBorder.DeltaStartPosition.x /ratio/ 2, 0);
            }
            else
            {
                position = startPosition + new Vector3(draggableUILeftBorder.DeltaStartPosition.x, 0, 0);
            }

            this.size = size;
            UpdatePositionAndSize();
        }
    }

    void OnDragRightBorder(object obj, EventArgs args)
    {
        // The pivot is bottom-left, so widening to the right needs no position change unless the
        // ratio is kept.
        Vector2 size = startSize + new Vector2(draggableUIRightBorder.DeltaStartPosition.x, 0) / rootCanvas.scaleFactor;

        if (size.x >= sizeMin.x)
        {
            if (keepRatio)
            {
                size.y = size.x / ratio;
                position = startPosition + new Vector3(-draggableUIRightBorder.DeltaStartPosition.x / 2, -(draggableUIRightBorder.DeltaStartPosition.x / ratio) / 2, 0);
            }

            this.size = size;
            UpdatePositionAndSize();
        }
    }

    /// <summary>
    /// Only the size is published when a border is released. The position changed by a border drag
    /// is not sent through Position.
    /// </summary>
    void OnSizeModified(object obj, EventArgs args)
    {
        Size = rectTransform.sizeDelta;
    }

    void OnFullScreenTargetDisplayToggle()
    {
        // Runs only for a toggle switched on, so an active toggle exists. Its list index is the
        // zero-based display number.
        Toggle toggle = fullScreenTargetDisplayToggleGroup.GetFirstActiveToggle();
        FullScreenTargetDisplay = fullScreenTargetDisplayToggles.IndexOf(toggle);

        // Writes the field, so StateChanged does not fire for this switch.
        state = WindowProperties.States.Fullscreen;
        UpdateWindow();
    }

    /// <summary>
    /// Re-snapshots the transform and aligns dragingState with state before choosing a layout.
    /// Button rule: Reduced hides Reduce; Minimized, docked and corner states hide Minimize;
    /// Maximized and Fullscreen hide Maximize. Reduce is otherwise shown only when reduceEnable is
    /// set. A state with no case here changes nothing.
    /// </summary>
    void UpdateState()
    {
        startSize = rectTransform.sizeDelta;
        startPosition = rectTransform.position;
        dragingState = state;

        switch (state)
        {
            case WindowProperties.States.Reduced:
                buttonReduce.gameObject.SetActive(false);
                buttonMinimize.gameObject.SetActive(true);
                buttonMaximize.gameObject.SetActive(true);
                Reduce();
                break;
            case WindowProperties.States.Minimized:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                Minimize();
                break;
            case WindowProperties.States.DockedCenter:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                DockCenter();
                break;
            case WindowProperties.States.DockedTop:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                DockTop();
                break;
            case WindowProperties.States.DockedLeft:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                DockLeft();
                break;
            case WindowProperties.States.DockedRight:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                DockRight();
                break;
            case WindowProperties.States.DockedBottom:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                DockBottom();
                break;
            case WindowProperties.States.Maximized:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(true);
                buttonMaximize.gameObject.SetActive(false);
                Maximize();
                break;
            case WindowProperties.States.Fullscreen:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(true);
                buttonMaximize.gameObject.SetActive(false);
                FullScreen();
                break;

            case WindowProperties.States.TopLeft:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                TopLeft();
                break;
            case WindowProperties.States.TopRight:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                TopRight();
                break;
            case WindowProperties.States.BottomLeft:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                BottomLeft();
                break;
            case WindowProperties.States.BottomRight:
                buttonReduce.gameObject.SetActive(reduceEnable);
                buttonMinimize.gameObject.SetActive(false);
                buttonMaximize.gameObject.SetActive(true);
                BottomRight();
                break;
        }
    }

    void UpdatePositionAndSize()
    {
        // A collapsed window is raised by the difference between its full and collapsed heights,
        // in scaled units, so its top edge stays where the full window's top edge was. Example:
        // size.y 300, reducedHeight 40 and scale 1.5 lift it by 390.
        if (State == WindowProperties.States.Reduced)
        {
            rectTransform.position = new Vector2(position.x, position.y + (size.y - reducedHeight) * rootCanvas.scaleFactor);
        }
        else
        {
            rectTransform.position = position;
        }

        // For docked states, the offsets written here fully define anchoredPosition and sizeDelta,
        // so they replace the position just assigned. Layouts without a case keep only that
        // position.
        switch (dragingState)
        {
            case WindowProperties.States.DockedCenter:
                rectTransform.offsetMin = new Vector2(-size.x/2, -size.y/2);
                rectTransform.offsetMax = new Vector2(size.x/2, size.y/2);
                break;
            case WindowProperties.States.DockedTop:
                rectTransform.offsetMin = new Vector2(0, -size.y);
                rectTransform.offsetMax = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, 0);
                break;
            case WindowProperties.States.DockedBottom:
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(0, size.y);
                break;
            case WindowProperties.States.DockedLeft:
                rectTransform.offsetMin = new Vector2(0, 0);
                rectTransform.offsetMax = new Vector2(size.x, 0);
                break;
            case WindowProperties.States.DockedRight:
                rectTransform.offsetMin = new Vector2(-size.x, 0);
                rectTransform.offsetMax = new Vector2(0, 0);
                break;
            case WindowProperties.States.Minimized:
                rectTransform.sizeDelta = size;
                break;
        }

        RebuildContentLayout();
    }

    /// <summary>
    /// Collapses the window to its title bar at reducedWidth by reducedHeight. All border resizing
    /// is turned off.
    /// </summary>
    void Reduce()
    {
        windowElements.gameObject.SetActive(true);

        SetContentParent(contentNormal);

        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.zero;
        rectTransform.pivot = Vector2.zero;
        rectTransform.localScale = Vector3.one;

        rectTransform.sizeDelta = new Vector2(reducedWidth, reducedHeight);
        rectTransform.position = new Vector2(position.x, position.y + (size.y - reducedHeight) * rootCanvas.scaleFactor);
        RebuildContentLayout();

        SetDragBordersEnable(false);
    }

    void Minimize()
    {
        windowElements.gameObject.SetActive(true);

        SetContentParent(contentNormal);

        // Anchors and pivot go to the parent's bottom-left, and the offsets are cleared before
        // position and size are applied. Stretch anchors left by a dock or by Maximize would
        // otherwise distort sizeDelta.
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.zero;
        rectTransform.pivot = Vector2.zero;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        rectTransform.localScale = Vector3.one;
        rectTransform.position = position;
        rectTransform.sizeDelta = size;

        // Taken from the stored fields, so the next drag starts from the committed floating rect.
        startSize = size;
        startPosition = position;

        SetDragBordersEnable(true);
        RebuildContentLayout();
    }

    /// <summary>
    /// Stretches the window over its whole parent with zero offsets.
    /// </summary>
    void Maximize()
    {
        windowElements.gameObject.SetActive(true);

        SetContentParent(contentNormal);

        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.anchoredPosition = Vector3.zero;
        rectTransform.localScale = Vector3.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;
        startSize = size;
        startPosition = position;

        SetDragBordersEnable(true);
        RebuildContentLayout();
    }

    void DockCenter()
    {
        windowElements.gameObject.SetActive(true);

        SetContentParent(contentNormal);

        // Set as dragging position (offset is used afterwards)
        rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
        rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.anchoredPosition = Vector3.zero;
        rectTransform.sizeDelta = size;
        content.localScale = Vector3.one;

        SetDragBordersEnable(true);
        RebuildContentLayout();
    }

    /// <summary>
    /// Stretches the window over the full parent height along the left edge. Example: dockingSize.x
    /// 100 gives a width of 110. Only the inner, right border stays resizable.
    /// </summary>
    void DockLeft()
    {
        windowElements.gameObject.SetActive(true);

        SetContentParent(contentNormal);

        // Set as dragging position (offset is used afterwards)
        rectTransform.anchorMin = new Vector2(0, 0);
        rectTransform.anchorMax = new Vector2(0, 1);
        rectTransform.pivot = new Vector2(0, 0.5f);
        rectTransform.offsetMin = new Vector2(0, 0);
        rectTransform.offsetMax = new Vector2(dockingSize.x + 10, 0);
        content.localScale = Vector3.one;

        SetDragBordersEnable(false);
        draggableUIRightBorder.Enable = true;
        RebuildContentLayout();
    }
    
    /// <summary>
    /// Mirror of DockLeft on the right edge. Only the left border stays resizable.
    /// </summary>
    void DockRight()
    {
        windowElements.gameObject.SetActive(true);

        SetContentParent(contentNormal);

        // Set as dragging position (offset is used afterwards)
        rectTransform.anchorMin = new Vector2(1, 0);
        rectTransform.anchorMax = new Vector2(1, 1);
        rectTransform.pivot = new Vector2(1, 0.5f);
        rectTransform.offsetMin = new Vector2(-(dockingSize.x + 10), 0);
        rectTransform.offsetMax = new Vector2(0, 0);
        content.localScale = Vector3.one;

        SetDragBordersEnable(false);
        draggableUILeftBorder.Enable = true;
        RebuildContentLayout();
    }

    /// <summary>
    /// Full-width strip along the top edge. Only the bottom border stays resizable.
    /// </summary>
    void DockTop()
    {
        windowElements.gameObject.SetActive(true);

        SetContentParent(contentNormal);

        // Set as dragging position (offset is used afterwards)
        rectTransform.anchorMin = new Vector2(0, 1);
        rectTransform.anchorMax = new Vector2(1, 1);
        rectTransform.pivot = new Vector2(0.5f, 1);
        rectTransform.offsetMin = new Vector2(0, -(dockingSize.y + 10));
        rectTransform.offsetMax = new Vector2(0, 0);
        content.localScale = Vector3.one;

        SetDragBordersEnable(false);
        draggableUIBottomBorder.Enable = true;
        RebuildContentLayout();
    }
    /// <summary>
    /// Full-width strip along the bottom edge. Only the top border stays resizable.
    /// </summary>
    void DockBottom()
    {
        windowElements.gameObject.SetActive(true);

        SetContentParent(contentNormal);

        // Set as dragging position (offset is used afterwards)
        rectTransform.anchorMin = new Vector2(0, 0);
        rectTransform.anchorMax = new Vector2(1, 0);
        rectTransform.pivot = new Vector2(0.5f, 0);
        rectTransform.offsetMin = new Vector2(0, 0);
        rectTransform.offsetMax = new Vector2(0, dockingSize.y + 10);
        content.localScale = Vector3.one;

        SetDragBordersEnable(false);
        draggableUITopBorder.Enable = true;
        RebuildContentLayout();
    }

    /// <summary>
    /// Hides the chrome and moves the body into the full-screen container, stretched over the whole
    /// parent.
    /// </summary>
    void FullScreen()
    {
        windowElements.gameObject.SetActive(false);

        SetContentParent(contentFullScreen);

        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.pivot = new Vector2(0.5f, 0.5f);
        rectTransform.anchoredPosition = Vector3.zero;
        rectTransform.localScale = Vector3.one;
        rectTransform.offsetMin = Vector2.zero;
        rectTransform.offsetMax = Vector2.zero;

        SetDragBordersEnable(false);
        RebuildContentLayout();
    }

    /// <summary>
    /// Leaving full screen returns to the floating layout. Called in any other state, it centres
    /// the window instead. The field is written directly, so StateChanged does not fire.
    /// </summary>
    public void ExitFullScreen()
    {
        if (state == WindowProperties.States.Fullscreen)
        {
            state = WindowProperties.States.Minimized;
            SetContentParent(contentNormal);
        }
        else
        {
            state = WindowProperties.States.DockedCenter;
        }

        UpdateState();
    }

    /// <summary>
    /// Minimize runs first because it resets the anchors to bottom-left. Anchor and pivot are then
    /// set to the same corner, so the anchored position insets the window 5 units from that corner.
    /// </summary>
    void TopLeft()
    {
        Minimize();
        rectTransform.anchorMin = Vector2.up;
        rectTransform.anchorMax = Vector2.up;
        rectTransform.pivot = Vector2.up;
        rectTransform.anchoredPosition = new Vector2(5, -5);
    }

    void TopRight()
    {
        Minimize();
        rectTransform.anchorMin = Vector2.one;
        rectTransform.anchorMax = Vector2.one;
        rectTransform.pivot = Vector2.one;
        rectTransform.anchoredPosition = new Vector2(-5, -5);
    }

    void BottomLeft()
    {
        Minimize();
        rectTransform.anchorMin = Vector2.zero;
        rectTransform.anchorMax = Vector2.zero;
        rectTransform.pivot = Vector2.zero;
        rectTransform.anchoredPosition = new Vector2(5, 5);
    }

    void BottomRight()
    {
        Minimize();
        rectTransform.anchorMin = Vector2.right;
        rectTransform.anchorMax = Vector2.right;
        rectTransform.pivot = Vector2.right;
        rectTransform.anchoredPosition = new Vector2(-5, 5);
    }

    /// <summary>
    /// After reparenting, the anchors and offsets are reset so the body fills its new container.
    /// </summary>
    void SetContentParent(RectTransform parent)
    {
        content.SetParent(parent);

        content.anchorMin = Vector2.zero;
        content.anchorMax = Vector2.one;
        content.offsetMin = Vector2.zero;
        content.offsetMax = Vector2.zero;
        content.pivot = new Vector2(0.5f, 0.5f);
    }

    void SetDragBordersEnable(bool value)
    {
        draggableUILeftBorder.Enable = value;
        draggableUIRightBorder.Enable = value;
        draggableUITopBorder.Enable = value;
        draggableUIBottomBorder.Enable = value;
    }

    public void SetTitle(string value)
    {
        textTitle.SetText(value);
    }

    /// <summary>
    /// Rebuilds the display-choice toggles. Existing ones are destroyed, and toggles are created
    /// only when there is more than one display. Labels are 1-based, while list positions stay
    /// 0-based. Example: with 3 displays, choosing the toggle labelled "2" sets
    /// FullScreenTargetDisplay to 1.
    /// </summary>
    public void SetFullScreenTargetDisplayNumber(int fullScreenTargetNumber)
    {
        if (displayTargetEnable)
        {
            for (int i = 0; i < contentFullScreenTargetDisplayToggles.childCount; i++)
            {
                // Destroy is deferred until the end of the frame, so childCount does not shrink
                // while this loop runs.
                Destroy(contentFullScreenTargetDisplayToggles.GetChild(i).gameObject);
            }
            fullScreenTargetDisplayToggles.Clear();

            if (fullScreenTargetNumber > 1)
            {
                for (int i = 0; i < fullScreenTargetNumber; i++)
                {
                    Toggle toggle = (Instantiate(Resources.Load("UI/Common/WindowToggleFullScreen"), contentFullScreenTargetDisplayToggles) as GameObject).GetComponent<Toggle>();
                    toggle.gameObject.SetActive(true);
                    toggle.name = "Target display toggle " + (i+1).ToString();

                    TMP_Text text = toggle.GetComponentInChildren<TMP_Text>();
                    if (text != null)
                    {
                        text.SetText((i+1).ToString());
                    }

                    toggle.group = fullScreenTargetDisplayToggleGroup;
                    fullScreenTargetDisplayToggles.Add(toggle);

                    toggle.onValueChanged.AddListener(value => {

                        if (value)
                        {
                            OnFullScreenTargetDisplayToggle();
                        }
                    });
                }         
            }

            RebuildContentLayout();
        }
    }

    /// <summary>
    /// Writes the backing field without raising PositionChanged, then reapplies the layout.
    /// </summary>
    public void SetPositionWithoutNotify(Vector2 value)
    {
        position = value;
        UpdatePositionAndSize();
    }

    public void SetSizeWithoutNotify(Vector2 value)
    {
        size = value;
        // Docked layouts then use the given size as their thickness.
        dockingSize = size;
        UpdatePositionAndSize();
    }

    /// <summary>
    /// Writes the backing field without raising StateChanged, then reapplies the layout.
    /// </summary>
    public void SetStateWithoutNotify(WindowProperties.States value)
    {
        state = value;
        previousState = state;

        UpdateState();
    }

    public void UpdateWindow()
    {
        UpdateState();
    }

    
    /// <summary>
    /// Rebuilds every active descendant first, then the window itself, so the root layout uses its
    /// children's updated sizes.
    /// </summary>
    void RebuildContentLayout()
    {
        var itemRects = gameObject.GetComponentsInChildren<RectTransform>();
        foreach (var r in itemRects)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(r);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
    }

    public void Close()
    {
        // Subscribers are notified while the object still exists. Destroy only takes effect at the
        // end of the frame.
        Closed?.Invoke(this, null);
        Destroy(gameObject);
    }
}
