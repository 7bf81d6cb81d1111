/*
 * Finds which Window is under the pointer on every pointer move and reports it to ManagerUI. It
 * raycasts through each GraphicRaycaster below this canvas, and also through nested raycasters
 * under a window named "EditorView". Among all hits on objects that carry a Window, it picks the
 * one with the highest sorting order. It also shows or hides a RawImage screen from a given
 * texture and sets the canvas's target display.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;


public class DisplayCanvas : MonoBehaviour, IPointerMoveHandler
{
    [SerializeField]
    private RawImage screen;

    private ManagerUI ManagerUI;

    /// <summary>
    /// Reused between calls and cleared at the end of each OnPointerMove.
    /// </summary>
    List<RaycastResult> mouseOverRayResults;

    public void Initialize()
    {
        ManagerUI = FindObjectOfType<ManagerUI>();

        mouseOverRayResults = new List<RaycastResult>();

        ActivateScreen(false);
    }

    public void OnPointerMove(PointerEventData eventData)
    {
        Window mouseOverNamedWindow = null;

        var graphicRaycasters = GetComponentsInChildren<GraphicRaycaster>();

        foreach (var graphicRaycaster in graphicRaycasters)
        {

            List<RaycastResult> results = new List<RaycastResult>();

            graphicRaycaster.Raycast(eventData, results);

            foreach (RaycastResult result in results)
            {
                if (result.gameObject.GetComponent<Window>() != null)
                {
                    mouseOverNamedWindow = result.gameObject.GetComponent<Window>();
                    mouseOverRayResults.Add(result);
                }

                // This runs for each result after any Window hit, so an EditorView hit earlier in
                // the list also makes later results raycast through their own child raycasters.
                if (mouseOverNamedWindow?.WindowName == "EditorView")
                {
                    // Raycast through editor raycasters
                    var editorGraphicRaycasters = result.gameObject.GetComponentsInChildren<GraphicRaycaster>();

                    foreach (var scoreGraphicRaycaster in editorGraphicRaycasters)
                    {
                        List<RaycastResult> scoreResults = new List<RaycastResult>();

                        scoreGraphicRaycaster.Raycast(eventData, scoreResults);

                        foreach (RaycastResult result2 in scoreResults)
                        {
                            if (result2.gameObject.GetComponent<Window>() != null)
                            {
                                mouseOverNamedWindow = result2.gameObject.GetComponent<Window>();
                                mouseOverRayResults.Add(result2);
                            }
                        }
                    }
                }
            }
        }

        if (mouseOverRayResults.Count > 0)
        {
            // When no hits carry a Window, the list is empty and the reported window is null.
            mouseOverNamedWindow = mouseOverRayResults.OrderByDescending(result => result.sortingOrder).ToList().FirstOrDefault().gameObject.GetComponent<Window>();
        }

        ManagerUI.MouseOverWindow = mouseOverNamedWindow;

        mouseOverRayResults.Clear();
    }

    public void SetTargetDisplay(int index)
    {
        GetComponent<Canvas>().targetDisplay = index;
    }

    public void ActivateScreen(bool enable)
    {
        // White shows the texture unchanged, and clear makes the image fully transparent.
        if (enable)
            screen.color = Color.white;
        else
            screen.color = Color.clear;
    }

    public void SetSreenTexture(Texture texture)
    {
        // A null texture hides the screen and leaves the previous texture assigned.
        if (texture == null)
        {
            ActivateScreen(false);
            return;
        }
        else
        {
            ActivateScreen(true);
        }

        screen.texture = texture;
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
