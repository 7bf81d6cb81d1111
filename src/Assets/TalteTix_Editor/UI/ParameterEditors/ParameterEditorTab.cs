/*
 * Base class for one tab page of the parameter editor. Initialize stores the data item id, finds
 * the EditorView and the selected DataObject, and prepares an optional UiFadeCanvas; Initialize
 * and Close are virtual for subclasses.
 */
using UnityEngine;
using UnityEngine.UI;
using TalteTix;

public abstract class ParameterEditorTab : Manager
{
    public Transform Content;
    public System.Guid DataItemId;
    public TalteTix.DataObject DataObjectSelected { get; private set; }
    public EditorView EditorView { get; private set; }

    public virtual void Initialize(System.Guid dataItemId)
    {
        base.Initialize();
        DataItemId = dataItemId;

        EditorView = UnityEngine.Object.FindObjectOfType<EditorView>();

        DataObjectSelected = ManagerObjects.GetDataObjectSelected();

        // Optional here, but ParameterEditorTabs calls SetVisibility on it without a check, so
        // tabs used there need one.
        UiFadeCanvas uiFadeCanvas = GetComponent<UiFadeCanvas>();
        if (uiFadeCanvas != null) uiFadeCanvas.Initialize();
    }

    public void RebuildContentLayout()
    {
        // GetComponentsInChildren includes this object's own RectTransform. Content is rebuilt
        // once more at the end so its size reflects all the rebuilt children.
        foreach (RectTransform rectTransformChild in GetComponentsInChildren<RectTransform>())
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransformChild);
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(Content.GetComponent<RectTransform>());
    }

    public virtual void Close()
    {
        Destroy(gameObject);
    }
}
