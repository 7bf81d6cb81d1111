/*
 * Tracks whether the pointer is over this UI object by raycasting on each pointer move, and tells
 * the scene's ManagerUI which window is hovered. Raycasters on child objects are checked first,
 * and a hit there clears IsOver, so nested canvases take priority. Otherwise this object's
 * raycaster decides IsOver and, on a hit, publishes this object's Window.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TalteTix;

namespace TalteTix
{
    public class MouseOver : MonoBehaviour, IPointerMoveHandler
    {
        public bool IsOver { get; private set; } = false;
        public bool IsOverChild { get; private set; } = false;

        private GraphicRaycaster graphicRaycaster;
        private ManagerUI managerUI;

        /// <summary>
        /// Uses the first ManagerUI found in the scene, and takes the raycaster from this object or
        /// else its nearest ancestor that has one.
        /// </summary>
        private void Awake()
        {
            managerUI = FindObjectOfType<ManagerUI>();

            graphicRaycaster = GetComponent<GraphicRaycaster>();
            if (graphicRaycaster == null)
            {
                graphicRaycaster = GetComponentInParent<GraphicRaycaster>();
            }
        }

        public void OnPointerMove(PointerEventData eventData)
        {
            if (OverChildren(eventData))
            {
                IsOver = false;
                return;
            }

            List<RaycastResult> hits = new List<RaycastResult>();
            graphicRaycaster.Raycast(eventData, hits);

            // IsOver becomes true only when this exact object is among the hits; hits on other
            // objects set it false until a match ends the loop.
            foreach (RaycastResult ray in hits)
            {
                if (ray.gameObject == this.gameObject)
                {
                    IsOver = true;
                    managerUI.MouseOverWindow = this.GetComponent<Window>();
                    if (managerUI.MouseOverWindow != null)
                        Debug.Log(managerUI.MouseOverWindow.WindowName);
                    break;
                }
                else
                {
                    IsOver = false;
                }
            }
        }

        private bool OverChildren(PointerEventData eventData)
        {
            List<RaycastResult> hits = new List<RaycastResult>();

            // The search also returns this object's own raycaster, which is skipped below; hits
            // from all child raycasters go into one list, so any child hit makes the result true.
            GraphicRaycaster[] graphicRaycastersChildren = GetComponentsInChildren<GraphicRaycaster>();
            if (graphicRaycastersChildren.Length > 0)
            {
                bool overChildren = false;
                foreach (GraphicRaycaster graphic in graphicRaycastersChildren)
                {
                    if (graphic.gameObject == this.gameObject)
                        continue;
                    graphic.Raycast(eventData, hits);
                    if (hits.Count > 0)
                    {
                        overChildren = true;
                    }
                }
                IsOverChild = overChildren;
                return overChildren;
            }
            return false;
        }
    }
}
