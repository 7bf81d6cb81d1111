/*
 * Shows a pop-up menu at the mouse cursor, keeps it inside the display and destroys it when a
 * click lands outside it. Initialize places and fades in the menu, subscribes to the application
 * input, and starts a coroutine that corrects the position after the first layout pass and then
 * marks the menu open. Each later change to the transform triggers the same bounds check from
 * Update. The public childOpen flag, set by ContextualMenuChild, stops outside clicks from closing
 * the menu while a sub-panel is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UiFadeCanvas))]
public class ContextualMenu : Window
{
    /// <summary>
    /// While true, outside clicks leave the menu open.
    /// </summary>
    public bool childOpen;

    UiFadeCanvas uiFadeCanvas;

    RectTransform rectTransform;
    Canvas rootCanvas;

    GraphicRaycaster graphicRaycaster;
    EventSystem eventSystem;

    /// <summary>
    /// Stays false until the first position check has run, so clicks before then never close the
    /// menu.
    /// </summary>
    bool isOpen;

    private void Awake()
    {
        graphicRaycaster = GetComponentInParent<GraphicRaycaster>();
    }

    public override void Initialize()
    {
        FindManagers();

        rootCanvas = gameObject.GetComponent<Canvas>().rootCanvas;

        rectTransform = gameObject.GetComponent<RectTransform>();

        // Offsets the menu 20 pixels left and up from the cursor, so the cursor starts just inside
        // its top-left area.
        rectTransform.position = (Vector2)Mouse.current.position.ReadValue() + new Vector2(-20, 20);

        uiFadeCanvas = GetComponent<UiFadeCanvas>();
        uiFadeCanvas.Initialize();
        SetVisibility(true);

        RebuildContentLayout();

        // Close removes this handler again before the object is destroyed.
        ManagerUI.ApplicationPlayerInput.onActionTriggered += OnApplicationPlayerInputActionTriggered;

        StartCoroutine(FirstCheckPosition());

        Initialized = true;
    }

    // Check position after the first layout rebuild
    IEnumerator FirstCheckPosition()
    {
        // Waiting for the end of the frame lets the layout rebuild give the rect its real size
        // before it is measured.
        yield return new WaitForEndOfFrame();

        CheckPosition();

        isOpen = true;
    }

    public void SetVisibility(bool visible)
    {
        if (uiFadeCanvas != null)
            uiFadeCanvas.SetVisibility(visible);
    }

    public void CheckPosition()
    {
        var position = rectTransform.position;

        // Converts the rect size from canvas units to screen pixels.
        Vector2 size = new Vector2(rectTransform.rect.width, rectTransform.rect.height) * rootCanvas.scaleFactor;

        int displayWidth = Display.displays[rootCanvas.targetDisplay].renderingWidth;

        var delta = new Vector3();

        // The bounds math treats position as the top-left corner, with the menu extending down and
        // to the right, and keeps a 10-pixel margin. For example, y 50 with height 100 gives
        // delta.y 60, leaving the bottom edge at 10.
        if (position.y - size.y < 10)
        {
            delta.y = (10 + size.y) - position.y;
        }

        if (position.x + size.x > displayWidth - 10)
        {
            // For example, display width 1920, x 1850 and width 200 give delta.x -140, which puts
            // the right edge at 1910.
            delta.x = -(size.x - (displayWidth - position.x) + 10);
        }

        rectTransform.position += delta / rootCanvas.scaleFactor;
    }

    private void OnApplicationPlayerInputActionTriggered(InputAction.CallbackContext context)
    {
        switch (context.action.name)
        {
            case "Click":
                // Both left and right clicks close the menu only on the performed phase, once it
                // is open, when the pointer is not over it, and when no child panel is open.
                if (context.action.phase == InputActionPhase.Performed && isOpen && !IsHovered() && !childOpen)
                {
                    Close();
                }
                break;

            case "RightClick":
                if (context.action.phase == InputActionPhase.Performed && isOpen && !IsHovered() && !childOpen)
                {
                    Close();
                }
                break;
        }
    }

    bool IsHovered()
    {
        bool isHovered = false;

        // Raycast using the Graphics Raycaster and mouse click position
        List<RaycastResult> results = new List<RaycastResult>();

        PointerEventData pointerData = new PointerEventData(eventSystem);
        pointerData.position = Mouse.current.position.ReadValue();

        graphicRaycaster.Raycast(pointerData, results);

        for (int i = 0; i < results.Count; i++)
        {
            // Any hit on the menu itself or on one of its descendants counts as hovering.
            if (results[i].gameObject == gameObject || results[i].gameObject.transform.IsChildOf(transform))
            {
                isHovered = true;
            }
        }

        return isHovered;
    }

    public override void Close()
    {
        ManagerUI.ApplicationPlayerInput.onActionTriggered -= OnApplicationPlayerInputActionTriggered;

        Destroy(gameObject);
    }

    private void Update()
    {
        if (Initialized)
        {
            // Clearing the flag first means only the next change to the transform triggers another
            // check.
            if (rectTransform.hasChanged)
            {
                rectTransform.hasChanged = false;
                CheckPosition();
            }
        }
    }
}
