// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster (uGUI). With no layout or drawing, what lies under the pointer is the
// object the user's pointer was put on (UserPointer): the raycaster reports it and its parents within its own canvas.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Adds every ancestor up to the canvas as a result; Unity adds one result per Graphic hit.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var over = UserPointer.Over;
            if (over == null || !IsActive() || !over.transform.IsChildOf(transform)) return;
            var canvas = GetComponent<Canvas>();
            for (var t = over.transform; ; t = t.parent)
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = t.gameObject, module = this,
                    sortingOrder = canvas != null ? canvas.sortingOrder : 0, screenPosition = eventData.position
                });
                if (t == transform) break;
            }
        }
    }
}
