// Stand-in for Unity's UnityEngine.Object: names, instance ids, destroy, instantiate, find, null-equality of destroyed objects.
using System;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId;
        /// <summary>
        /// Ids here count up from 1 in creation order, while Unity gives objects created at runtime
        /// negative instance ids.
        /// </summary>
        internal int instanceId = ++nextId;
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
        public HideFlags hideFlags { get; set; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }
        public override int GetHashCode() { return instanceId; }
        public override bool Equals(object other)
        {
            if (other is Object o) return this == o;
            return other == null && destroyed;
        }

        static bool IsNull(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        // Copy for non-hierarchy assets (materials, textures, meshes...).
        protected internal virtual Object CloneAsset()
        {
            var c = (Object)MemberwiseClone();
            c.instanceId = ++nextId;
            return c;
        }

        // Destroy
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            if (t > 0f) World.delayedDestroys.Add((obj, Time.time + t));
            else World.pendingDestroys.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { World.DestroyNow(obj); }
        /// <summary>
        /// The flag is ignored and the object is destroyed either way, while Unity refuses to
        /// destroy an asset unless allowDestroyingAssets is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { World.DestroyNow(obj); }

        // Instantiate
        public static Object Instantiate(Object original) { return World.Instantiate(original, null, false, null, null); }
        public static Object Instantiate(Object original, Transform parent) { return World.Instantiate(original, parent, false, null, null); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return World.Instantiate(original, parent, instantiateInWorldSpace, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return World.Instantiate(original, parent, true, position, rotation); }
        public static T Instantiate<T>(T original) where T : Object { return (T)World.Instantiate(original, null, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)World.Instantiate(original, parent, false, null, null); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)World.Instantiate(original, parent, worldPositionStays, null, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)World.Instantiate(original, null, true, position, rotation); }

        // Find
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T), false); }
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object { return (T)FindObjectOfType(typeof(T), includeInactive); }
        public static Object FindObjectOfType(Type type) { return FindObjectOfType(type, false); }
        public static Object FindObjectOfType(Type type, bool includeInactive) { return World.FindObjects(type, includeInactive).FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object { return World.FindObjects(typeof(T), false).Cast<T>().ToArray(); }
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object { return World.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public static T FindFirstObjectByType<T>() where T : Object { return FindObjectOfType<T>(); }
    }

    [Flags]
    public enum HideFlags
    {
        None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8,
        DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61
    }
}
