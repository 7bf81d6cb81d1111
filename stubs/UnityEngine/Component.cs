// Stand-in for Unity's UnityEngine.Component and UnityEngine.Behaviour: the parts attached to a GameObject.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject go;
        internal HashSet<string> leftEmpty;   // serialized references that the view leaves empty (= Type.member null)
        internal bool wired;                   // the serialized references have been filled (once, before Awake)
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public bool TryGetComponent<T>(out T component) { return go.TryGetComponent(out component); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>() { return go.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return go.GetComponentsInParent<T>(includeInactive); }
    }

    public partial class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken;
        internal bool started;
        internal bool startQueued;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (go == null || go.template || !awoken || !go.activeInHierarchy) return;
                if (value) World.CallEnable(this); else World.CallDisable(this);
            }
        }
        public bool isActiveAndEnabled { get { return isEnabled && go != null && go.activeInHierarchy; } }
    }
}
