// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>): runtime listeners, and the one call
// that a view sets as the editor would ({persistentTarget path; persistentMethod name}: that method of the target's components).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();
        internal GameObject persistentTarget;
        internal string persistentMethod;

        protected void Add(Delegate call) { if (call != null) listeners.Add(call); }
        protected void Remove(Delegate call) { listeners.Remove(call); }
        protected Delegate[] Calls() { return listeners.ToArray(); }
        public void RemoveAllListeners() { listeners.Clear(); }

        protected void InvokePersistent()
        {
            if (persistentTarget == null) return;
            foreach (Component c in persistentTarget.GetComponents<Component>()) c.GetType().GetMethod(persistentMethod, Type.EmptyTypes)?.Invoke(c, null);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction call in Calls()) call(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) call(arg0); }
    }
}
