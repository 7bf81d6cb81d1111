/*
 * Hosts a control panel. It loads the current layout's items as prefabs into the window and scales
 * a fixed-width content area to fit the window. It also offers an edit mode with an add-item
 * pop-up and a layout picker. Awake gathers the nine layout divisions and sizes the content to
 * targetFullScreenWidth in canvas units. Initialize wires the controls, subscribes to layout and
 * input events, and starts a coroutine that waits for the layout manager before the first build.
 * Each layout or content change closes the loaded items and builds them again; Close stops the
 * wait, unsubscribes, and closes the items.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using System.Collections;
using TMPro;

public class ControlPanelWindow : Window
{
    [SerializeField] private Transform contentEditMenu;
    [SerializeField] private Transform contentLayout;
    [SerializeField] private RectTransform contentFullScreenWidth;
    /// <summary>
    /// Design width in screen pixels; dividing it by the root canvas scale factor gives canvas
    /// units, e.g. 1920 at factor 1.5 gives 1280.
    /// </summary>
    [SerializeField] private float targetFullScreenWidth = 1920;
    /// <summary>
    /// Scaled as a whole by UpdateContentLayoutScale so that the fixed-width layout fits the window
    /// width.
    /// </summary>
    [SerializeField] public RectTransform ContentSizer;
    [SerializeField] private Transform contentTopLeft;
    [SerializeField] private Transform contentTopCenter;
    [SerializeField] private Transform contentTopRight;
    [SerializeField] private Transform contentMiddleLeft;
    [SerializeField] private Transform contentMiddleCenter;
    [SerializeField] private Transform contentMiddleRight;
    [SerializeField] private Transform contentBottomLeft;
    [SerializeField] private Transform contentBottomCenter;
    [SerializeField] private Transform contentBottomRight;
    [SerializeField] private Toggle toggleEdit;
    [SerializeField] private Button buttonAdd;
    [SerializeField] private TMP_Dropdown dropdownLayout;
    public Transform ContentLayout { get; private set; }
    /// <summary>
    /// Nine slots in row order, from top-left to bottom-right: index 0 is top-left, 4 is
    /// middle-center and 8 is bottom-right.
    /// </summary>
    public Transform[] LayoutDivisions { get; private set; }
    public event System.EventHandler EditModeChanged;
    private bool editMode = false;
    public bool EditMode
    {
        get
        {
            return editMode;
        }
        set
        {
            // EditModeChanged is raised on every assignment, even when the value does not change.
            editMode = value;
            EditModeChanged?.Invoke(this, null);
        }
    }
    private ControlPanelAddItemPopUp controlPanelAddItemPopUp;
    /// <summary>
    /// Items loaded by the last build; CloseItems closes and clears them before each new build.
    /// </summary>
    private System.Collections.Generic.List<ControlPanelItem> controlPanelItems;
    private Canvas rootCanvas;
    private RectTransform windowRectTransform;
    public ToggleGroup ToggleGroupSources { get; private set; }
    private EventSystem eventSystem;

    private void Awake()
    {
        ContentLayout = contentLayout;
        LayoutDivisions = new Transform[]
        {
            contentTopLeft,
            contentTopCenter,
            contentTopRight,
            contentMiddleLeft,
            contentMiddleCenter,
            contentMiddleRight,
            contentBottomLeft,
            contentBottomCenter,
            contentBottomRight,
        };

        windowRectTransform = GetComponent<RectTransform>();

        // The root canvas's scaleFactor is the one that every later width calculation divides by.
        rootCanvas = GetComponentInParent<Canvas>().rootCanvas;
        eventSystem = FindObjectOfType<EventSystem>();
        // Only the width is set; the current height is kept.
        contentFullScreenWidth.sizeDelta = new Vector2(targetFullScreenWidth / rootCanvas.scaleFactor, contentFullScreenWidth.rect.height);
        ContentSizer.sizeDelta = contentFullScreenWidth.sizeDelta;
    }

    public override void Initialize(string windowName, Window.ClickCallback clickCallback, Window.CloseCallback callback, int fullScreenTargetNumber = 0)
    {
        base.Initialize(windowName, clickCallback, callback, fullScreenTargetNumber);
        // One toggle group is created per window, on the layout content, and exposed through
        // ToggleGroupSources.
        ToggleGroupSources = contentLayout.gameObject.AddComponent<ToggleGroup>();
        controlPanelItems = new System.Collections.Generic.List<ControlPanelItem>();
        toggleEdit.onValueChanged.AddListener((value) =>
        {
            contentEditMenu.gameObject.SetActive(value);
            EditMode = value;

            // The layout is rebuilt after the edit menu is shown or hidden, so the content resizes
            // around it.
            RebuildContentLayout();
        });
        buttonAdd.onClick.AddListener(() =>
        {
            OpenControlPanelAddItemPopUp();
        });
        dropdownLayout.onValueChanged.AddListener((value) =>
        {
            // The dropdown index is used as an index into ManagerControlPanel.Layouts, which
            // UpdtateDropdownLayout listed in the same order. The change is queued as a command
            // rather than applied here.
            ManagerCommands.AddCommand(new ManagerCommands.SetControlPanelLayout(ManagerControlPanel.Layouts[value].Id));
        });
        UpdtateDropdownLayout();

        // The toggle is set off silently while EditMode starts true with the edit menu visible.
        toggleEdit.SetIsOnWithoutNotify(false);
        EditMode = true;
        contentEditMenu.gameObject.SetActive(EditMode);

        ManagerControlPanel.LayoutChanged += OnLayoutChanged;

        // The first build has to wait until ManagerControlPanel.LayoutLoaded is true.
        StartCoroutine(WaitLayoutLoaded());

        ManagerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;

        Initialized = true;
    }

    private IEnumerator WaitLayoutLoaded()
    {
        // WaitUntil checks once per frame; StopAllCoroutines in Close ends the wait if the window
        // closes first.
        yield return new WaitUntil(() => ManagerControlPanel.LayoutLoaded);
        // With no current layout, nothing is subscribed or built here; a later LayoutChanged event
        // still triggers a build.
        if (ManagerControlPanel.GetCurrentLayout() != null)
        {
            ManagerControlPanel.GetCurrentLayout().LayoutContentChanged += OnLayoutContentChanged;
            BuildControlPanelLayout();
        }
    }

    private void UpdtateDropdownLayout()
    {
        dropdownLayout.ClearOptions();
        foreach (TalteTix.DataControlPanelLayout controlPanelLayout in ManagerControlPanel.Layouts)
        {
            dropdownLayout.options.Add(new TMP_Dropdown.OptionData(controlPanelLayout.GetName()));
        }
        // Selects the layout whose Id matches the project's saved setting; if none matches,
        // FindIndex returns -1 and that value is passed on.
        dropdownLayout.SetValueWithoutNotify(ManagerControlPanel.Layouts.FindIndex(layout => layout.Id == ManagerProject.DataProject.GetSettingControlPanelLayoutId().Value));
        // The options were added straight to the list and the value was set silently, so the shown
        // caption must be refreshed by hand.
        dropdownLayout.RefreshShownValue();
    }

    private void BuildControlPanelLayout()
    {
        UpdateContentLayoutScale();
        CloseItems();
        foreach (TalteTix.DataControlPanelItem item in ManagerControlPanel.GetCurrentLayout().Items)
        {
            // LoadItem returns null for data already marked Loaded, and such items are not added
            // to the list.
            ControlPanelItem controlPanelItem = LoadItem(item);
            if (controlPanelItem != null)
            {
                controlPanelItems.Add(controlPanelItem);
            }
        }
        // A second pass, run after every item exists, updates group cell sizes. The exact type
        // match skips subclasses, and only enabled groups that have a component are touched.
        foreach (TalteTix.DataControlPanelGroup item in ManagerControlPanel.GetCurrentLayout().Items.FindAll(item => item.GetType() == typeof(TalteTix.DataControlPanelGroup)))
        {
            if (item.GetEnable() == true)
            {
                if (item.ControlPanelItem != null)
                {
                    (item.ControlPanelItem as ControlPanelGroup).UpdateCellSize();
                }
            }
        }
    }

    private ControlPanelItem LoadItem(TalteTix.DataControlPanelItem item)
    {
        ControlPanelItem controlPanelItem = null;

        // The Loaded flag stops a second copy from being created for data that already has one.
        if (item.Loaded == false)
        {
            // The path combines language and prefab name, e.g. language FR loads
            // UI/FR/ControlPanelWindow/ followed by the prefab name.
            GameObject gameObject = Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/ControlPanelWindow/" + item.GetPrefabName()), transform) as GameObject;
            controlPanelItem = gameObject.GetComponent<ControlPanelItem>();
            gameObject.name = "Control Panel Item " + item.GetPrefabName();
            // The active state comes from the enable setting before Initialize, and from GetEnable
            // again afterwards.
            gameObject.SetActive((item.GetSetting("enable") as TalteTix.DataParameterBoolean).Value);

            // This back-reference from data to component is what the group pass in
            // BuildControlPanelLayout uses.
            item.ControlPanelItem = controlPanelItem;
            controlPanelItem.Initialize(this, item.Id);
            item.Loaded = true;

            controlPanelItem.gameObject.SetActive(item.GetEnable());
        }

        return controlPanelItem;
    }

    public ControlPanelItem GetItemHovered()
    {
        System.Collections.Generic.List<RaycastResult> raycastResults = new System.Collections.Generic.List<RaycastResult>();
        GraphicRaycaster graphicRaycaster = contentLayout.GetComponentInParent<GraphicRaycaster>();
        PointerEventData pointerEvent = new PointerEventData(eventSystem);
        pointerEvent.position = Mouse.current.position.ReadValue();
        // Raycasts the UI under the mouse through the layout's GraphicRaycaster.
        graphicRaycaster.Raycast(pointerEvent, raycastResults);

        for (int i = 0; i < raycastResults.Count; i++)
        {
            // The ControlPanelItem must sit on the hit object itself; a hit on one of its child
            // graphics does not match.
            ControlPanelItem controlPanelItem = raycastResults[i].gameObject.GetComponent<ControlPanelItem>();
            if (controlPanelItem != null)
            {
                return controlPanelItem;
            }
        }

        return null;
    }

    private void UpdateContentLayoutScale()
    {
        if (windowRectTransform != null)
        {
            // Scale is the window width over the design width in canvas units, e.g. a 640-unit
            // window with 1920 at factor 1.5 (1280 units) gives 0.5.
            float scale = windowRectTransform.rect.width / (targetFullScreenWidth / rootCanvas.scaleFactor);
            ContentSizer.localScale = new Vector3(scale, scale, 1);

            // Dividing by scale keeps the padding constant after scaling: at scale 0.5 and factor
            // 1.5 it is round(10 / 0.5 × 1.5) = 30.
            int padding = (int)System.Math.Round((10.0f / scale) * rootCanvas.scaleFactor);
            contentLayout.GetComponent<VerticalLayoutGroup>().padding.right = padding;
        }
    }

    private void OpenControlPanelAddItemPopUp()
    {
        // Only one add-item pop-up exists at a time; an open one is closed before a new one is
        // created.
        if (controlPanelAddItemPopUp != null)
        {
            controlPanelAddItemPopUp.Close();
        }
        controlPanelAddItemPopUp = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/ControlPanelWindow/ControlPanelAddItemPopUp"), transform) as GameObject).GetComponent<ControlPanelAddItemPopUp>();
        controlPanelAddItemPopUp.Initialize();
    }

    private void OnLayoutChanged(object obj, System.EventArgs args)
    {
        UpdtateDropdownLayout();
        // Removing a handler that was never added does nothing in C#, so this clears the
        // subscription from whichever layout held it.
        ManagerControlPanel.Layouts.ForEach(layout => layout.LayoutContentChanged -= OnLayoutContentChanged);
        ManagerControlPanel.GetCurrentLayout().LayoutContentChanged += OnLayoutContentChanged;
        BuildControlPanelLayout();
    }

    private void OnLayoutContentChanged(object obj, System.EventArgs args)
    {
        BuildControlPanelLayout();
    }

    private void OnApplicationPlayerInputActionTriggered(InputAction.CallbackContext context)
    {
        if (ManagerUI.ManagerUI.MouseOverWindow == this)
        {
            // Only the Started phase of a right-click, while the mouse is over this window, opens
            // the hovered item's properties, so one press opens one pop-up.
            if (context.action.name == "RightButton")
            {
                if (context.action.phase == InputActionPhase.Started)
                {
                    ControlPanelItem item = GetItemHovered();
                    if (item != null)
                    {
                        item.OpenPopUpProperties();
                    }
                }
            }
        }
    }

    private void CloseItems()
    {
        foreach (ControlPanelItem controlPanelItem in controlPanelItems)
        {
            if (controlPanelItem != null)
            {
                controlPanelItem.Close();
            }
        }
        controlPanelItems.Clear();
    }

    public override void Close()
    {
        // Stopping the coroutine first keeps WaitLayoutLoaded from subscribing and building after
        // the window has closed.
        StopAllCoroutines();
        ManagerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;
        if (ManagerControlPanel.GetCurrentLayout() != null)
        {
            ManagerControlPanel.GetCurrentLayout().LayoutContentChanged -= OnLayoutContentChanged;
        }
        ManagerControlPanel.LayoutChanged -= OnLayoutChanged;
        CloseItems();
        base.Close();
    }

    private void LateUpdate()
    {
        if (Initialized == true)
        {
            // The flag is reset after it is read, so the scale is recomputed once per change of
            // the parent transform instead of every frame.
            if (contentFullScreenWidth.transform.parent.hasChanged == true)
            {
                contentFullScreenWidth.transform.parent.hasChanged = false;
                UpdateContentLayoutScale();
            }
        }
    }
}
