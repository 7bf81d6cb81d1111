/*
 * Builds the header row of a parameter group and reports its user actions to the owner through
 * public delegates. Initialize shows or hides each control from its flags and sets the starting
 * toggle states without raising events. Reset, move, add and remove only invoke the owner's
 * callbacks; the header itself acts on none of them. The show-content toggle also shows or hides
 * the child ParametersEditorBuilder and forces a layout rebuild, so enclosing scroll views and
 * size fitters resize. The Set...Enable methods change visibility later without touching
 * listeners, and Close shuts the builder's editors before the base close.
 */
using UnityEngine;
using UnityEngine.UI;

public class ParameterEditorHeader : ParameterEditor
{
    [SerializeField] private UiToggleImage toggleShowContent;
    [SerializeField] private Toggle toggleIsActive;
    [SerializeField] private Button buttonReset;
    [SerializeField] private Button buttonMoveDown;
    [SerializeField] private Button buttonMoveUp;
    [SerializeField] private Button buttonRemove;
    [SerializeField] private Button buttonAdd;
    [SerializeField] private GameObject listTypeSelector;
    [SerializeField] private Toggle toggleGridView;
    [SerializeField] private ParametersEditorBuilder parametersEditorBuilder;
    /// <summary>
    /// Null until Initialize copies the serialized parametersEditorBuilder into it. ShowContent and
    /// RebuildContentLayout go through this property, so they need Initialize to have run first.
    /// </summary>
    public ParametersEditorBuilder ParametersEditorBuilder { get; set; }

    public delegate void ToggleShowContentChanged(bool enable);

    public ToggleShowContentChanged ToggleShowContentChangedCallBack;

    public delegate void ToggleIsActiveChanged(bool value);

    public ToggleIsActiveChanged ToggleIsActiveChangedCallBack;

    public delegate void ResetPressed();

    public ResetPressed ResetPressedCallBack;

    public delegate void MoveDownPressed();

    public MoveDownPressed MoveDownPressedCallBack;

    public delegate void MoveUpPressed();

    public MoveUpPressed MoveUpPressedCallBack;

    public delegate void RemovePressed();

    public RemovePressed RemovePressedCallBack;

    public delegate void AddPressed();

    public AddPressed AddPressedCallBack;

    /// <summary>
    /// Each enable flag shows or hides one control, and showContent and toggleIsActiveValue give
    /// the starting toggle states. The callbacks are invoked without null checks, so the owner must
    /// assign every callback whose control it enables before the user can click. Listeners are
    /// added on each call, so calling Initialize twice on one instance makes each action invoke its
    /// callback twice.
    /// </summary>
    public void Initialize(string label, bool toggleShowContentEnable, bool toggleIsActiveEnable, bool resetEnable, bool moveEnable, bool addEnable, bool removeEnable, bool showContent = true, bool toggleIsActiveValue = true, TalteTix.DataParameter dataParameter = null, System.Guid dataItemId = default(System.Guid))
    {
        base.Initialize(dataParameter, dataItemId);

        ParametersEditorBuilder = parametersEditorBuilder;
        ParametersEditorBuilder.Initialize();

        SetLabel(label);

        // The toggle's parent is hidden rather than the toggle, so the whole container around it
        // disappears; SetToggleShowContentEnable does the same.
        toggleShowContent.transform.parent.gameObject.SetActive(toggleShowContentEnable);
        // Setting state without notify keeps the starting values from firing
        // ToggleShowContentChangedCallBack or ToggleIsActiveChangedCallBack during setup.
        toggleShowContent.SetIsOnWithoutNotify(showContent);
        ParametersEditorBuilder.gameObject.SetActive(showContent);
        toggleShowContent.OnToggleImageEvent += (value) =>
        {
            // The owner's callback runs before ShowContent, so it sees the new value before the
            // builder is shown or hidden and the layout is rebuilt.
            ToggleShowContentChangedCallBack(value);
            ShowContent(value);
        };


        toggleIsActive.gameObject.SetActive(toggleIsActiveEnable);
        toggleIsActive.SetIsOnWithoutNotify(toggleIsActiveValue);
        toggleIsActive.onValueChanged.AddListener(delegate (bool value)
        {
            ToggleIsActiveChangedCallBack(value);
        });

        buttonReset.gameObject.SetActive(resetEnable);
        buttonReset.onClick.AddListener(delegate {
            ResetPressedCallBack();
        });
        buttonMoveDown.gameObject.SetActive(moveEnable);
        buttonMoveDown.onClick.AddListener(delegate {
            MoveDownPressedCallBack();
        });
        buttonMoveUp.gameObject.SetActive(moveEnable);
        buttonMoveUp.onClick.AddListener(delegate {
            MoveUpPressedCallBack();
        });

        buttonAdd.gameObject.SetActive(addEnable);
        buttonAdd.onClick.AddListener(delegate {
            AddPressedCallBack();
        });
        buttonRemove.gameObject.SetActive(removeEnable);
        buttonRemove.onClick.AddListener(delegate {
            RemovePressedCallBack();
        });

        // The list type selector always starts hidden; only SetListViewToggleEnable shows it.
        this.listTypeSelector.SetActive(false);
    }

    public void SetToggleShowContentEnable(bool enable)
    {
        toggleShowContent.transform.parent.gameObject.SetActive(enable);
    }

    public void SetToggleIsActiveEnable(bool enable)
    {
        toggleIsActive.gameObject.SetActive(enable);
    }

    public void SetResetEnable(bool enable)
    {
        buttonReset.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Both move buttons share one flag, so up and down are always shown or hidden together.
    /// </summary>
    public void SetMoveEnable(bool enable)
    {
        buttonMoveDown.gameObject.SetActive(enable);
        buttonMoveUp.gameObject.SetActive(enable);
    }

    public void SetAddEnable(bool enable)
    {
        buttonAdd.gameObject.SetActive(enable);
    }

    public void SetRemoveEnable(bool enable)
    {
        buttonRemove.gameObject.SetActive(enable);
    }

    public void ShowContent(bool enable)
    {
        ParametersEditorBuilder.gameObject.SetActive(enable);
        // Showing or hiding the builder changes this element's height, and the forced rebuild
        // makes the parent layouts resize at once instead of on a later layout pass.
        RebuildContentLayout();
    }

    public void SetListViewToggleEnable(bool enable)
    {
        listTypeSelector.SetActive(enable);
    }

    public void RebuildContentLayout()
    {
        // Rebuild current content
        Canvas.ForceUpdateCanvases();
        // Only the nearest ScrollRect ancestor is rebuilt, and only if one exists.
        UnityEngine.UI.ScrollRect scrollRect = GetComponentInParent<UnityEngine.UI.ScrollRect>();
        if (scrollRect != null)
        {
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.GetComponent<RectTransform>());
        }
        
        // GetComponentsInParent includes this object itself, so every ContentSizeFitter from here
        // up to the root is rebuilt and each nested fitter picks up the new size.
        ContentSizeFitter[] contentSizeFitters = GetComponentsInParent<ContentSizeFitter>();
        foreach(var contentSizeFitter in contentSizeFitters)
        {
            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(contentSizeFitter.GetComponent<RectTransform>());
        }
    }

    /// <summary>
    /// Updates the toggle from code without invoking ToggleIsActiveChangedCallBack, so syncing it
    /// from data is not reported as a user change.
    /// </summary>
    public void SetToggleIsActive(bool value)
    {
        toggleIsActive.SetIsOnWithoutNotify(value);
    }

    public override void Close()
    {
        // Uses the serialized field rather than the property, so it does not depend on Initialize
        // having copied it. The builder's editors close before this header's base close.
        parametersEditorBuilder.CloseEditors();

        base.Close();
    }
}
