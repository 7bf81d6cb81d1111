// Stand-in for Unity's UnityEngine.EventSystems core: UIBehaviour, EventSystem (current, selection), BaseRaycaster and the handler dispatch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        static EventSystem() { EngineLoop.Resetting += systems.Clear; }

        public static EventSystem current { get { return systems.FirstOrDefault(s => s != null); } }
        public GameObject currentSelectedGameObject { get { return selected; } }
        public bool alreadySelecting { get; private set; }

        protected override void OnEnable() { systems.Add(this); }
        protected override void OnDisable() { systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A re-entrant call, such as one made from a select or deselect handler, returns here
            // with no message, unlike Unity, which logs an error when asked to select while
            // already selecting. Selecting the object that is already selected is ignored in both.
            if (alreadySelecting || selected == this.selected) return;
            alreadySelecting = true;
            try
            {
                ExecuteEvents.Execute<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
                this.selected = selected;
                ExecuteEvents.Execute<ISelectHandler>(selected, h => h.OnSelect(pointer));
            }
            finally { alreadySelecting = false; }
        }

        // The pointer is over a UI object when the user's pointer was last put on one (UserPointer).
        public bool IsPointerOverGameObject() { return UserPointer.Over != null; }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    // Unity's ExecuteEvents: a handler is every active component of the object that implements the interface.
    internal static class ExecuteEvents
    {
        static List<T> Handlers<T>(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return new List<T>();
            return target.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).Cast<T>().ToList();
        }

        internal static bool Execute<T>(GameObject target, Action<T> handler)
        {
            var handlers = Handlers<T>(target);
            foreach (var h in handlers)
            {
                try { handler(h); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
            return handlers.Count > 0;
        }

        internal static GameObject GetEventHandler<T>(GameObject root)
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        internal static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> handler)
        {
            var target = GetEventHandler<T>(root);
            Execute(target, handler);
            return target;
        }
    }
}
