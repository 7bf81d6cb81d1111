/*
 * Turns horizontal pointer drags over this element into changes of a float value, passing each new
 * value to one callback and reporting the end of the drag to another. It shows a custom cursor
 * while hovering and keeps it during a drag, even after the pointer leaves.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class DragValue : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Texture2D dragCursor;

    private bool dragging;

    /// <summary>
    /// Grows without bound and can be set from outside to start a drag from a given value.
    /// </summary>
    public float Value { get; set; }

    // Drag value event with a float in parameter
    public delegate void DragValueCallBack(float value );
    private DragValueCallBack dragValueCallBack;

    // Drag end event
    public delegate void EndDragCallBack();
    private EndDragCallBack endDragCallBack;

    // Initialise event
    public void Initialize(DragValueCallBack dragValueCallBack, EndDragCallBack endDragCallBack)
    {
        this.dragValueCallBack = dragValueCallBack;
        this.endDragCallBack = endDragCallBack;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // The hotspot is placed at the center of the cursor texture.
        Cursor.SetCursor(dragCursor, new Vector2(dragCursor.width / 2f, dragCursor.height / 2f), CursorMode.Auto);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!dragging)
        {
            // Reset cursor
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // 100 pixels of horizontal movement change the value by 1, so a delta.x of 25 adds 0.25.
        Value += eventData.delta.x / 100;

        dragValueCallBack(Value);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;

        // Reset cursor
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

        endDragCallBack();
    }
}
