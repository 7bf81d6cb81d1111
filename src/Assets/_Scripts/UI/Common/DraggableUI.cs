using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    public event EventHandler BeginDrag;
    public event EventHandler Dragging;
    public event EventHandler EndDrag;

    public bool Enable { get; set; } = true;
    public bool MouseOver { get; private set; }

    // Pointer position in screen pixels, and its move since the drag began (in pixels, and in canvas units)
    public Vector2 Position { get; private set; }
    public Vector2 DeltaStartPosition { get; private set; }
    public Vector2 DeltaStartPositionScaled { get; private set; }

    private Vector2 startPosition;
    private bool dragging;

    public void OnPointerEnter(PointerEventData eventData)
    {
        MouseOver = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        MouseOver = false;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Enable)
        {
            dragging = true;
            Position = eventData.position;
            startPosition = Position;
            DeltaStartPosition = Vector2.zero;
            DeltaStartPositionScaled = Vector2.zero;

            BeginDrag?.Invoke(this, null);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragging)
        {
            Position = eventData.position;
            DeltaStartPosition = Position - startPosition;
            DeltaStartPositionScaled = DeltaStartPosition / GetComponentInParent<Canvas>().rootCanvas.scaleFactor;

            Dragging?.Invoke(this, null);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (dragging)
        {
            dragging = false;

            EndDrag?.Invoke(this, null);
        }
    }
}
