/*
 * Binds one view in the control panel window to a data item from the current layout. Initialize
 * looks up the item, subscribes to seven of its setting events, and applies each setting once.
 * After that, each event re-runs only the matching update. Parenting places the view inside its
 * group's Content, or in the window's layout division when it has no group. Size comes from the
 * sizes table indexed by the item's size setting, and the group's grid cells are recalculated to
 * match. Close undoes the subscriptions, destroys the view and marks the item as unloaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using TalteTix;
    
public class ControlPanelItem : Manager
{
    public TalteTix.DataControlPanelItem Item { get; private set; }

    [SerializeField]
    private TMP_Text            label;

    [SerializeField]
    private Image               backgroundImage;

    [SerializeField]
    private Transform           content;

    /// <summary>
    /// Preset sizes for Content. The item's size setting is an index into this array.
    /// </summary>
    [SerializeField]
    private Vector2[]           sizes;

    public ControlPanelWindow   ControlPanelWindow  { get; set; }

    public Transform            Content             { get; private set; }

    public System.Guid          SourceId            { get; set; }
    private RectTransform       rectTransform;

    private ControlPanelItemSettings controlPanelItemSettings;

    /// <summary>
    /// ItemId must resolve in the current layout, because Item is dereferenced right away. Handlers
    /// are attached before the first updates, so any later change is picked up.
    /// </summary>
    public virtual void Initialize(ControlPanelWindow controlPanelWindow, System.Guid ItemId)
    {
        base.Initialize();
        Content = content;
        ControlPanelWindow = FindObjectOfType<ControlPanelWindow>();
        Item                = ManagerControlPanel.GetCurrentLayout().GetItem(ItemId);
        rectTransform       = gameObject.GetComponent<RectTransform>();

        Item.GetSettingName().ValueChanged += OnNameChanged;
        Item.GetSettingSourceId().ValueChanged += OnSourceIdValueChanged;
        Item.GetSettingBackgroundColor().ValueChanged += OnColorChanged;
        Item.GetSettingGroupId().ValueChanged += OnGroupChanged;
        Item.GetSettingDivIndex().ValueChanged += OnDivIndexChanged;
        Item.GetSettingPosition().ValueChanged += OnPositionChanged;
        Item.GetSettingSize().ValueChanged += OnSizeChanged;

        UpdateLabel();
        UpdateSource();
        UpdateColor();
        UpdateParent();
        UpdatePosition();
        UpdateSize();
    }

    public virtual void OnNameChanged(object obj, System.EventArgs args)
    {
        UpdateLabel();
    }

    private void OnSourceIdValueChanged(object obj, System.EventArgs args)
    {
        UpdateSource();
    }

    public virtual void OnColorChanged(object obj, System.EventArgs args)
    {
        UpdateColor();
    }

    public virtual void OnDivIndexChanged(object obj, System.EventArgs args)
    {
        UpdateParent();
    }

    public virtual void OnGroupChanged(object obj, System.EventArgs args)
    {
        UpdateParent();
    }

    public virtual void OnPositionChanged(object obj, System.EventArgs args)
    {
        UpdatePosition();
    }

    public virtual void OnSizeChanged(object obj, System.EventArgs args)
    {
        UpdateSize();
    }

    /// <summary>
    /// Only one settings popup exists per item. Unity treats a destroyed popup as null, so once it
    /// is gone the next call loads the prefab for the current language again.
    /// </summary>
    public void OpenPopUpProperties()
    {
        if (controlPanelItemSettings == null)
        {
            controlPanelItemSettings = (Instantiate(Resources.Load("UI/" + ManagerApplication.DataApplication.GetLanguage() + "/ControlPanelWindow/ControlPanelItemSettings"), ControlPanelWindow.transform) as GameObject).GetComponent<ControlPanelItemSettings>();
            controlPanelItemSettings.Initialize(Item.Id);
        }
    }

    public virtual void UpdateSource()
    {
        SourceId = Item.GetSourceId();
    }

    private void UpdateLabel()
    {
        label.SetText(Item.GetName());
    }

    private void UpdateColor()
    {
        backgroundImage.color = Item.GetBackgroundColor();
    }

    /// <summary>
    /// If the group is found but not loaded yet, a coroutine retries this later. The scale reset
    /// and size refresh still run now with the current parent. With no group, the division index
    /// must be within LayoutDivisions. The scale is reset because SetParent keeps world scale by
    /// default.
    /// </summary>
    private void UpdateParent()
    {
        TalteTix.DataControlPanelItem group = ManagerControlPanel.GetCurrentLayout().GetItem(Item.GetGroupId());
        if (group != null)
        {
            if (group.Loaded)
            {
                Item.ControlPanelItem.transform.SetParent((group.ControlPanelItem as ControlPanelGroup).Content);
            }
            else
            {
                StartCoroutine(WaitParentIsLoaded());
            }
        }
        else
        {
            Item.ControlPanelItem.transform.SetParent(ControlPanelWindow.LayoutDivisions[Item.GetDivIndex()]);
        }
        
        GetComponent<RectTransform>().localScale = Vector3.one;
        UpdateSize();
        RebuildContentLayout();
    }

    /// <summary>
    /// The group is looked up once and then polled every frame until it reports Loaded. The
    /// coroutine stops if this object is destroyed first.
    /// </summary>
    private IEnumerator WaitParentIsLoaded()
    {
        TalteTix.DataControlPanelItem parent = ManagerControlPanel.GetCurrentLayout().GetItem(Item.GetGroupId());
        yield return new WaitUntil(()=>parent.Loaded);
        UpdateParent();
    }

    private void UpdatePosition()
    {
        // The value is read by the key "position", not through GetSettingPosition, so it must be a
        // Vector2 parameter.
        rectTransform.anchoredPosition = (Item.GetSetting("position") as TalteTix.DataParameterVector2).Value;
    }

    private void UpdateSize()
    {
        // Item.GetSize() must be a valid index into sizes. For example, with sizes
        // {(100,100),(200,100)} and size 1, Content becomes 200x100. The group is then asked to
        // recompute its grid cells.
        Content.GetComponent<RectTransform>().sizeDelta = sizes[Item.GetSize()];

        TalteTix.DataControlPanelItem group = ManagerControlPanel.GetCurrentLayout().GetItem(Item.GetGroupId());

        if ( group!= null)
        {
            if(group.Loaded)
            { 
                (group.ControlPanelItem as ControlPanelGroup).UpdateCellSize();
            }
        }
    }

    /// <summary>
    /// This returns the preset size for the current setting, not the rect's live size.
    /// </summary>
    public Vector2 GetCurrentSize() { return sizes[Item.GetSize()]; }

    /// <summary>
    /// Descendants are rebuilt first, then the root. GetComponentsInChildren includes this object,
    /// so the root is rebuilt twice, the last time after all its children.
    /// </summary>
    public void RebuildContentLayout()
    {
        RectTransform[] rectTrans = gameObject.GetComponentsInChildren<RectTransform>();
        foreach (RectTransform rt in rectTrans)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rt);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(gameObject.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Subclasses remove their own handlers before calling this. Destroy takes effect at the end of
    /// the frame, so the Loaded reset after it still runs.
    /// </summary>
    public virtual void Close()
    {
        if(controlPanelItemSettings != null)
        {
            controlPanelItemSettings.Close();
        }
        Item.GetSettingName()           .ValueChanged -= OnNameChanged;
        Item.GetSettingSourceId()       .ValueChanged -= OnSourceIdValueChanged;
        Item.GetSettingBackgroundColor().ValueChanged -= OnColorChanged;
        Item.GetSettingGroupId()        .ValueChanged -= OnGroupChanged;
        Item.GetSettingDivIndex()       .ValueChanged -= OnDivIndexChanged;
        Item.GetSettingPosition()       .ValueChanged -= OnPositionChanged;
        Item.GetSettingSize()           .ValueChanged -= OnSizeChanged;
        Destroy(gameObject);
        Item.Loaded = false;
    }
}
