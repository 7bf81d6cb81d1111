// Part of the UnityEngine.EventSystems stand-in (host-facing): the user's pointer. Hover, Click, Drag and Select raise the
// pointer and selection events on the target's handlers, bubbling up the hierarchy as Unity's input module does; Hold,
// MoveBy and LetGo make a drag that lasts several frames, with the Input System's left button held meanwhile.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine.EventSystems
{
    public static class UserPointer
    {
        static readonly List<GameObject> hovered = new List<GameObject>();

        // The drag being made: its event data, the object the button went down on, the object that takes the drag once it began
        static PointerEventData holding;
        static GameObject held, dragged;

        static UserPointer() { EngineLoop.Resetting += () => { hovered.Clear(); holding = null; held = dragged = null; }; }

        // The object the pointer is over, null when it is over none.
        public static GameObject Over { get { return hovered.Count > 0 && hovered[0] != null && hovered[0].activeInHierarchy ? hovered[0] : null; } }

        // Moves the pointer onto the target (null: off every object): exit, enter and move events.
        public static PointerEventData Hover(GameObject target)
        {
            var data = NewData(target);
            var chain = new List<GameObject>();
            for (var t = target != null ? target.transform : null; t != null; t = t.parent) chain.Add(t.gameObject);
            foreach (var old in hovered.ToArray())
                if (old != null && !chain.Contains(old)) ExecuteEvents.Execute<IPointerExitHandler>(old, h => h.OnPointerExit(data));
            var before = hovered.ToList();
            hovered.Clear();
            hovered.AddRange(chain);
            for (int i = chain.Count - 1; i >= 0; i--)
                if (!before.Contains(chain[i])) ExecuteEvents.Execute<IPointerEnterHandler>(chain[i], h => h.OnPointerEnter(data));
            foreach (var g in chain) ExecuteEvents.Execute<IPointerMoveHandler>(g, h => h.OnPointerMove(data));
            return data;
        }

        // A left click on the target: enter, down (which selects a Selectable), click.
        public static void Click(GameObject target)
        {
            var data = Press(target);
            // No pointer-up event comes before the click, unlike Unity's input module, which sends
            // OnPointerUp and then OnPointerClick.
            ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        // A left-button drag that starts on the target at 'from' and ends at 'to': enter, down, begin drag, drag, end drag.
        public static void Drag(GameObject target, Vector2 from, Vector2 to)
        {
            var data = Press(target, from);
            var dragged = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            data.position = to;
            data.delta = to - from;
            SetPosition(to);
            // The drag begins at once, with no threshold check. Unity's input module begins it
            // only after the pointer has moved past the event system's pixel drag threshold.
            ExecuteEvents.Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            ExecuteEvents.Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            foreach (var g in hovered.ToArray()) ExecuteEvents.Execute<IPointerMoveHandler>(g, h => h.OnPointerMove(data));
            ExecuteEvents.Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(data));
        }

        // The left button put down on the target and kept down.
        public static void Hold(GameObject target)
        {
            holding = Press(target);
            held = target;
            InputSimulation.HoldMouse("left", true);
        }

        // The held pointer moved by delta pixels: the first move begins the drag, each one drags.
        public static void MoveBy(Vector2 delta)
        {
            var data = holding;
            data.position += delta;
            data.delta = delta;
            InputSimulation.MoveMouse(delta);
            if (dragged == null)
            {
                dragged = ExecuteEvents.GetEventHandler<IDragHandler>(held);
                // As in Drag, the first move begins the drag however small it is, with no drag
                // threshold.
                ExecuteEvents.Execute<IBeginDragHandler>(dragged, h => h.OnBeginDrag(data));
            }
            ExecuteEvents.Execute<IDragHandler>(dragged, h => h.OnDrag(data));
            foreach (var g in hovered.ToArray()) ExecuteEvents.Execute<IPointerMoveHandler>(g, h => h.OnPointerMove(data));
        }

        // The held button let go: the drag ends.
        public static void LetGo()
        {
            if (dragged != null) ExecuteEvents.Execute<IEndDragHandler>(dragged, h => h.OnEndDrag(holding));
            InputSimulation.HoldMouse("left", false);
            holding = null;
            held = dragged = null;
        }

        // Gives the target the selection of the current event system (deselect the old one, select the new one).
        public static void Select(GameObject target)
        {
            var system = EventSystem.current;
            if (system != null) system.SetSelectedGameObject(target, new BaseEventData(system));
        }

        static PointerEventData Press(GameObject target, Vector2? at = null)
        {
            if (at.HasValue) SetPosition(at.Value);
            else if (target != null) SetPosition(target.transform.position);
            var data = Hover(target);
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            // Pressing elsewhere than on the selection clears it; a Selectable then selects itself on pointer down.
            var system = EventSystem.current;
            if (system != null && ExecuteEvents.GetEventHandler<ISelectHandler>(target) != system.currentSelectedGameObject)
                system.SetSelectedGameObject(null, data);
            ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            return data;
        }

        static PointerEventData NewData(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current);
            data.position = Mouse.current.position.ReadValue();
            data.button = PointerEventData.InputButton.Left;
            if (target != null)
                data.pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = data.position, module = target.GetComponentInParent<BaseRaycaster>() };
            return data;
        }

        static void SetPosition(Vector2 position)
        {
            Mouse.current.position.value = position;
            Input.SetMousePosition(position);
        }
    }
}
