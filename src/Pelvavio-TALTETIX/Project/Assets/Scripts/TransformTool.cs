using System;
using UnityEngine;
using UnityEngine.EventSystems;

// Gizmo on the selected object: its three axis handles are dragged through the pointer events
public abstract class TransformTool : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private Transform handleX;
    [SerializeField] private Transform handleY;
    [SerializeField] private Transform handleZ;

    public event EventHandler EndDrag;

    protected ManagerUI managerUI;
    private Transform handleDragged;

    protected Transform Target { get { return transform.parent; } }

    protected virtual bool LocalAxes { get { return managerUI.TransformModeLocal; } }

    public void Initialize(bool xEnable, bool yEnable, bool zEnable)
    {
        managerUI = FindObjectOfType<ManagerUI>();

        handleX.gameObject.SetActive(xEnable);
        handleY.gameObject.SetActive(yEnable);
        handleZ.gameObject.SetActive(zEnable);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        Transform handle = eventData.pointerPressRaycast.gameObject.transform;

        if (handle.IsChildOf(handleX)) handleDragged = handleX;
        else if (handle.IsChildOf(handleY)) handleDragged = handleY;
        else if (handle.IsChildOf(handleZ)) handleDragged = handleZ;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (handleDragged != null)
        {
            Drag(eventData.delta);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (handleDragged != null)
        {
            handleDragged = null;
            EndDrag?.Invoke(this, null);
        }
    }

    protected abstract void Drag(Vector2 delta);

    // Direction of the dragged handle, in world space and in the target's own space
    protected Vector3 GetAxis()
    {
        return handleDragged == handleX ? transform.right : handleDragged == handleY ? transform.up : transform.forward;
    }

    protected Vector3 GetLocalAxis()
    {
        return handleDragged == handleX ? Vector3.right : handleDragged == handleY ? Vector3.up : Vector3.forward;
    }

    // Distance covered along a world axis by a pointer move, measured on the editor camera's screen
    protected float GetDistanceAlongAxis(Vector3 axis, Vector2 delta)
    {
        Camera editorCamera = managerUI.EditorCamera;
        Vector2 origin = editorCamera.WorldToScreenPoint(Target.position);
        Vector2 axisOnScreen = (Vector2)editorCamera.WorldToScreenPoint(Target.position + axis) - origin;

        return axisOnScreen.sqrMagnitude > 0 ? Vector2.Dot(delta, axisOnScreen) / axisOnScreen.sqrMagnitude : 0;
    }

    void LateUpdate()
    {
        if (managerUI != null && Target != null)
        {
            transform.rotation = LocalAxes ? Target.rotation : Quaternion.identity;
        }
    }
}
